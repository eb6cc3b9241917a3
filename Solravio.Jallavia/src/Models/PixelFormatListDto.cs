/*
 * One entry of the format list. DataSize is derived client-side from Description.
 */
using System;

namespace Solravio.Jallavia.Models
{
    public class PixelFormatListDto
    {
        public string Pixelformat { get; set; }
        public string Description { get; set; }
        public int? Index { get; set; }
        public string DataSize { get; set; }
    }
}
