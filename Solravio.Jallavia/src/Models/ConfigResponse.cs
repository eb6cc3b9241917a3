/*
 * Shape of the device config response. In SolravioClient, SensorCropHeight sets the full band
 * range and the ROI row count, and SensorCropWidth sets the default horizontal crop end.
 */
using System.Collections.Generic;

namespace Solravio.Jallavia.Models
{
    public class ConfigResponse
    {
        public Spectrograph Spectrograph { get; set; }
        public Calibration Calibration { get; set; }
    }
    
    public class Spectrograph
    {
        public List<int> SpectralRangeNm { get; set; }
        public int SensorCropHeight { get; set; }
        public int SensorCropWidth { get; set; }
    }

    public class Calibration
    {
        public int CropTop { get; set; }
        public int CropLeft { get; set; }
    }
}
