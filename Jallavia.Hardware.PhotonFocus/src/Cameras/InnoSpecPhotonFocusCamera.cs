/*
 * Extends the PhotonFocus camera with an optional TOML configuration file whose chosen mode
 * supplies wavelength coefficients, binning and a smile correction, along with a spectral range
 * and device identity. LoadConfigurationFromFile sets the flag that later blocks spectral ROI
 * changes and switches how wavelength names are built. Initialize and the ROI and range setters
 * rebuild the smile map from the current geometry, and ApplySmileCorrection rewrites each incoming
 * buffer with the corrected frame.
 */
using System.Diagnostics.Metrics;
using System.Linq;
using NLog;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Util;
using System;
using System.IO;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Breeze.Api.Util;
using System.Runtime.Serialization.Json;
using Tomlyn;
using Tomlyn.Model;
using static Jallavia.Breeze.Api.Util.RtDataFormat;

namespace Jallavia.Hardware.PhotonFocus.Cameras
{
    public class InnoSpecPhotonFocusCamera : PhotonFocusCamera
    {
        /// <summary>
        /// Null when there is no configuration file; every smile-related step checks it first.
        /// </summary>
        private SmilesCorrection? _smilesCorrection;
        /// <summary>
        /// Bounds for the exclusion percentages: 950 and 1700 without a file, otherwise parsed from
        /// spectral_range.
        /// </summary>
        private float _spectralLow;
        private float _spectralHigh;
        private bool _usingConfig;

        public override string GetName => "INNO-SPEC RedEye";

        public override string SpatialROI
        {
            get => base.SpatialROI;
            set
            {
                base.SpatialROI = value;
                // The map is indexed in absolute sensor coordinates, so it must follow the new
                // offsets.
                _smilesCorrection?.CalculateSmilesMap(ImageWidth, ImageHeight, Lib.OffsetX, Lib.OffsetY);
            }
        }

        public override string SpectralROI
        {
            get => base.SpectralROI;
            set
            {
                if (_usingConfig)
                {
                    Logger.Info("Setting MROI not supported in combination with config file");
                    return;
                }

                base.SpectralROI = value;
            }
        }

        public string SpectralRange
        {
            get => base.SpectralRange;
            set
            {
                base.SpectralRange = value;
                _smilesCorrection?.CalculateSmilesMap(Lib.Width, Lib.Height, Lib.OffsetX, Lib.OffsetY);
            }
        }

        /// <summary>
        /// An auto-property override stores the value here only; the base accessors are not run.
        /// </summary>
        public override int BinningSpectral { get; set; }


        public new static string[] GetAvailableDevices(CommandArgs args) => PhotonFocusCamera.GetAvailableDevices(args);

        public new static string[] GetModes(CommandArgs arguments)
        {
            // Without a path no modes are offered; otherwise entries look like "2x1#name#default".
            var configFilePath = arguments.GetValue("ConfigFilePath", "");
            if (string.IsNullOrEmpty(configFilePath))
            {
                return Array.Empty<string>();
            }
            var modes = new Modes(configFilePath);
            return modes.ModeKeys.ToArray();
        }

        protected override void LoadConfigurationFromFile(CommandArgs arguments)
        {
            var configFilePath = arguments.GetValue("ConfigFilePath", "");
            // Set on every load, so a later load without a path returns to the built-in defaults.
            _usingConfig = !string.IsNullOrEmpty(configFilePath);

            if (_usingConfig)
            {
                LoadConfigFile(arguments);
            }
            else
            {
                _smilesCorrection = null;
                _spectralLow = 950;
                _spectralHigh = 1700;
                base.LoadConfigurationFromFile(arguments);
            }
        }

        public override string Wavelengths
        {
            get
            {
                if (_usingConfig)
                {
                    // Gives one name per sensor row, last row first: OffsetY 10 and height 3 give
                    // rows 12, 11, 10, joined by semicolons.
                    return string.Join(";", Enumerable.Range(Lib.OffsetY, ImageHeight).Reverse()
                        .Select(Lib.GetWavelengthName));
                }

                return base.Wavelengths;
            }
        }

        protected override void SetBinningFromArguments(CommandArgs arguments)
        {
            // When a mode supplied a smile correction, binning stays as the mode key set it rather
            // than coming from the arguments.
            if (_smilesCorrection == null) base.SetBinningFromArguments(arguments);
        }

        private void LoadConfigFile(CommandArgs arguments)
        {
            var model = Toml.ToModel<TomlTable>(File.ReadAllText(arguments.GetValue("ConfigFilePath")));
            _deviceInfo = new InnoSpecDeviceInfo(model);
            var modes = new Modes(model);
            // Falls back to the file's default mode; an id absent from the modes table throws
            // ArgumentException in the calibration lookup.
            var wantedMode = arguments.GetValue("ModeId", modes.DefaultMode);
            var (a, b, c, d) = modes.GetWavelengthCalibrationFromModeId(wantedMode);
            Lib?.SetWavelengthCoefficients(a, b, c, d);

            // Mode keys read spectral x spatial, so "4x2" gives spectral 4 and spatial 2.
            var (spectral, spatial) = Modes.GetBinningFromMode(wantedMode);
            BinningSpatial = spatial;
            BinningSpectral = spectral;
            // Built with zero offsets; Initialize recalculates it from Lib's size and offsets.
            _smilesCorrection = modes.GetSmilesCorrectionFromModeId(wantedMode, ImageWidth, ImageHeight);

            // Text such as "950-1700" is split at hyphens into low 950 and high 1700.
            var spectralRange = ((TomlTable) model["image"])["spectral_range"].ToString()!;
            _spectralLow = spectralRange.Split("-")[0].ToNumberFloat();
            _spectralHigh = spectralRange.Split("-")[1].ToNumberFloat();
        }

        public InnoSpecPhotonFocusCamera(Jallavia.Hardware.Device.Devices.Cameras.IRuntime runtime) : base(runtime)
        {
            
        }

        public override void Initialize(CommandArgs arguments)
        {
            base.Initialize(arguments);
            _smilesCorrection?.CalculateSmilesMap(Lib.Width, Lib.Height, Lib.OffsetX, Lib.OffsetY);
            
        }

        private InnoSpecDeviceInfo _deviceInfo = new();

        public override void AddSpecificProperties(MetaDictionary dictionary)
        {
            base.AddSpecificProperties(dictionary);
            var (excludeBeginning, excludeEnd) = GetPercentExcluded();
            dictionary.Add("ExcludeWavelengthsBeginningPercent", RtDataFormat.ToString(excludeBeginning, 6));
            dictionary.Add("ExcludeWavelengthsEndPercent", RtDataFormat.ToString(excludeEnd, 6));
        }

        /// <summary>
        /// Gives the percentage of entries below the low bound and above the high bound. Ten
        /// wavelengths 900, 1000 … 1800 with bounds 950-1700 give first index 1, so 10%, and last
        /// index 8, so (10-8-1)/10 = 10%.
        /// </summary>
        private (float ExcludeBeginning, float ExcludeEnd) GetPercentExcluded()
        {
            var wavelengths = AllWaveLengthsList.Select(ToNumberFloat).ToList();
            var first = wavelengths.FindIndex(w => w >= _spectralLow);
            var excludeBeginning = 0f;
            // If no wavelength meets a bound, or the list is empty, the share stays 0 and no
            // division by zero happens.
            if (first != -1)
                excludeBeginning = (float)first / wavelengths.Count * 100;
            var last = wavelengths.FindLastIndex(w => w <= _spectralHigh);
            var excludeEnd = 0f;
            if (last != -1)
                excludeEnd = (float)(wavelengths.Count - last - 1) / wavelengths.Count * 100;
            return (excludeBeginning, excludeEnd);
        }

        protected override void ApplySmileCorrection(DataBuffer dataBuffer)
        {
            if (_smilesCorrection == null) return;
            var corrFrame = _smilesCorrection.Apply(dataBuffer);
            // The corrected frame overwrites the same buffer from offset 0, for the frame size
            // times the integer value of its DataType.
            corrFrame.WriteToBufferInRowMajorFormat(dataBuffer.Data, 0, 0, corrFrame.FrameSize * (int)corrFrame.DataType);
        }

        public override string FormattedCameraType => _deviceInfo.Type;

        public override string SerialNo => _deviceInfo.SerialNo;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private class InnoSpecDeviceInfo
        {
            public string Type { get; } = "RedEye";
            public string SerialNo { get; } = "N/A";
            public string DetectorSerialNo { get; } = "N/A";
            public string SpectrographSerialNo { get; } = "N/A";

            public InnoSpecDeviceInfo()
            {
            }

            /// <summary>
            /// Defaults stay for any key the device table lacks, or for all of them when there is
            /// no device table.
            /// </summary>
            public InnoSpecDeviceInfo(TomlTable model)
            {
                if (model.ContainsKey("device"))
                {
                    var deviceTable = (TomlTable) model["device"];
                    if (deviceTable.TryGetValue("type", out var type))
                        Type = type.ToString()!;
                    if (deviceTable.TryGetValue("serialno", out var serialNo))
                        SerialNo = serialNo.ToString()!;
                    if (deviceTable.TryGetValue("detector_serialno", out var detectorSerialNo))
                        DetectorSerialNo = detectorSerialNo.ToString()!;
                    if (deviceTable.TryGetValue("spectrograph_serial", out var spectrographSerialNo))
                        SpectrographSerialNo = spectrographSerialNo.ToString()!;
                }
            }
        }
    }
}
