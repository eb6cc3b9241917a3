/*
 * Wraps one float as {"value":x} for the framerate endpoints.
 */
namespace Solravio.Jallavia.Models
{
    public class SimpleFloatValue
    {
        public float Value { get; set; }
    }
}
