/*
 * Describes one device control, read from controls/info. GetRange uses only Format.Range, whose
 * floats pass through FloatConverter, so numbers and numeric strings both work.
 */
namespace Solravio.Jallavia.Models
{
    public class ControlsDto
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public string Description { get; set; }
        public FormatDto Format { get; set; }
    }
    
    public class FormatDto {
        public string Type { get; set; }
        public RangeDto Range { get; set; }
    }

    public class RangeDto
    {
        public float Min { get; set; }
        public float Max { get; set; }
        public float Step { get; set; }
    }
}
