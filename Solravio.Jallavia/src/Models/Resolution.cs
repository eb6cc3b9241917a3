/*
 * Sent and read as {"width":w,"height":h} under snake_case naming.
 */
namespace Solravio.Jallavia.Models
{
    public class Resolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
