/*
 * Failure payload shape: an outer message object holding error and message strings.
 */
namespace Solravio.Jallavia.Models
{
    public class ErrorBody
    {
        public ErrorMessage Message { get; set; }
    }

    public class ErrorMessage
    {
        public string Error { get; set; }
        public string Message { get; set; }
    }
}
