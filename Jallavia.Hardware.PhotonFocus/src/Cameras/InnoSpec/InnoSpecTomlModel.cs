/*
 * Plain data classes for a camera configuration document: device identifiers, image size and
 * spectral text, wavelength-calibration coefficients and smile-correction coefficients. Each class
 * has a parameterless constructor and settable properties, so a serializer can fill them.
 */
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device.Devices.Cameras;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Jallavia.Hardware.PhotonFocus.Cameras.InnoSpec
{
    public class InnoSpecTomlModel
    {
        public Device Device { get; set; }
        public Image Image { get; set; }
        /// <summary>
        /// The DataMember names give the document keys wherever they differ from the property
        /// spelling.
        /// </summary>
        [DataMember(Name = "Wavelength_Calibration")]
        public WavelengthCalibration WavelengthCalibration { get; set; }
        [DataMember(Name = "Smile_Correction")]
        public SmileCorrection SmileCorrection { get; set; }

        public InnoSpecTomlModel()
        {
        }
    }

    public class Device
    {
        [DataMember(Name = "Device_name")]
        public string Name { get; set; }
        [DataMember(Name = "HSI_Serialno")]
        public string SpectrographSerial { get; set; }
        [DataMember(Name = "Camera_Serialno")]
        public string CameraSerial { get; set; }

        public Device()
        {
        }
    }

    public class Image
    {    
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Spectral is kept as raw text and is not parsed here.
        /// </summary>
        public string Spectral { get; set; }
    
        public Image()
        {
        }
    }

    public class WavelengthCalibration
    {
        [DataMember(Name = "WL_coefficients")]
        public List<double> Coefficients { get; set; }

        /// <summary>
        /// A through D read the first four coefficients, so they throw if Coefficients is still
        /// null or holds fewer than four entries; any later entries are ignored.
        /// </summary>
        public double A => Coefficients[0];
        public double B => Coefficients[1];
        public double C => Coefficients[2];
        public double D => Coefficients[3];

        public WavelengthCalibration()
        {
        }
    }

    public class SmileCorrection
    {
        [DataMember(Name = "coefficients")]
        public List<double> Coefficients { get; set; }

        public SmileCorrection()
        {
        }
    }
}
