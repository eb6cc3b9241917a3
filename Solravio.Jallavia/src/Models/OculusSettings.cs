/*
 * Data shapes for the device settings. GetSettings reads OculusSettings, and there Exposure goes
 * through IntArrayConverter, which accepts one number or an array.
 */
using System.Collections.Generic;

namespace Solravio.Jallavia.Models
{
    public class OculusSettings
    {
        public SpectralBandSelection Bands { get; set; }
        public HorizontalCrop HorizontalCrop { get; set; }
       public int[] Exposure { get; set; }

    }

    /// <summary>
    /// Its elements are typed object, so System.Text.Json keeps each element as a JsonElement
    /// instead of a fixed type.
    /// </summary>
    public class SpectralBandSelection : List<object>
    {
    }

    public class HorizontalCrop
    {
        public int Start { get; set; }
        public int End { get; set; }
    }
    
    public class OculusSettingsRequest
    {
        public SpectralBandSelection Bands { get; set; }
        public HorizontalCrop HorizontalCrop { get; set; }
        public object Exposure { get; set; }
    }

    public class ValidationError
    {
        public string Msg { get; set; }
        public string Type { get; set; }
    }
}
