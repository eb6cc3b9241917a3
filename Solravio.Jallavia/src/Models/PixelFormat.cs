/*
 * Shape of the active pixel format reply. GetMaxPixelFormatValue reads only Pixelformat, mapping
 * GREY to 255 and Y16 to 65535.
 */
namespace Solravio.Jallavia.Models
{
    public class PixelFormat
    {
        public int Width { get; set; }
        public int Height { get; set; }
        //GREY
        //Y16
        public string Pixelformat { get; set; }
        public int Size { get; set; }
        public int BytesPerLine { get; set; }
        public bool Priv { get; set; }
        public Flags Flags { get; set; }
        public string Field { get; set; }
        public string Colorspace { get; set; }
    }

    public class Flags
    {
        public bool PremulAlpha { get; set; }
        public bool SetCsc { get; set; }
    }
}
