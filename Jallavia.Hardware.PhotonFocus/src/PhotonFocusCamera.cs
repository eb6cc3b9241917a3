using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Jallavia.Breeze.Api;
using Jallavia.Breeze.Api.ErrorHandling;
using Jallavia.Breeze.Api.Util;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;
using Jallavia.Hardware.Device.Util;

using Logger = NLog.Logger;
using LogManager = NLog.LogManager;

namespace Jallavia.Hardware.PhotonFocus
{
    public abstract class PhotonFocusCamera : Camera
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private bool _isDisposed;
        protected PhotonFocusLib Lib;
        protected DataBuffer FrameBuffer;
        private long _currentFrame;
        private ulong _currentTimeStamp;
        private uint _missingPacketCount;
        protected List<string> AllWaveLengthsList;
        private string[] _waveLengthsInUse;
        private int _imageHeight;
        private int _imageWidth;
        private int _halfRows;
        private int _rowSize;
        private GCHandle _pinnedDataBuffer;
        private string DeviceType { get; set; } = "";

        protected abstract void ApplySmileCorrection(DataBuffer dataBuffer);

        public override float IntegrationTime
        {
            get => Lib.ExposureTime;
            set => Lib.ExposureTime = value;
        }

        /// <summary>
        /// Set/get the spatial (horizontal) binning strategy. 
        /// Lib will always have this value
        /// </summary>
        public override int BinningSpatial // horizontal
        {
            get => Lib.BinningHorizontal;
            set
            {
                Lib.BinningHorizontal = value;
                // The null mask keeps the current band selection while the wavelength data is
                // rebuilt for the new binning.
                UpdateWaveLengthsInUse(null);
            }
        }

        /// <summary>
        /// set the spectral region of interest via the lower and upper wavelength bounds.
        /// Dash / hyphen separated string of format: lower wavelength - higher wavelength
        /// Lib will always have this value
        /// </summary>
        public string SpectralRange
        {
            // Returns the first and last wavelength in use, joined as "low-high".
            get => Wavelengths.Split(";").First() + "-" + Wavelengths.Split(";").Last();
            set
            {
                // The text before the first '-' is the lower bound, and the text after the last
                // '-' is the upper bound.
                SetSpectralRoi(
                    value.Split("-").First().ToNumberFloat(),
                    value.Split("-").Last().ToNumberFloat()
                ); // update hardware
            }
        }

        /// <summary>
        /// binning strategy vertical / spectral
        /// Lib will always have this value
        /// </summary>
        public override int BinningSpectral
        {
            get => Lib.BinningVertical;
            set
            {
                Lib.BinningVertical = value;
                // Only every value-th row is kept as a band name. For example, binning 2 keeps
                // rows 0, 2, 4 and so on.
                UpdateWaveLengthsInUse(Enumerable.Range(0, Lib.HeightMax).Select(i => i % value == 0).ToArray());
            }
        }

        /// <summary>
        /// frame rate / repetition rate
        /// </summary>
        public override float FrameRate
        {
            get => Lib.AcquisitionFrameRate;
            set => Lib.AcquisitionFrameRate = value;
        }

        /// <summary>
        /// X / spatial pixels
        /// </summary>
        public override int ImageWidth => Lib.Width;

        /// <summary>
        /// Y / spectral pixels (bands)
        /// </summary>
        public override int ImageHeight => Lib.Height;

        /// <summary>
        /// wavelengths - if null return all available.
        /// Will reverse from the camera order to have the shortest wavelength first 
        /// </summary>
        public override string Wavelengths => string.Join(";", _waveLengthsInUse ?? AllWaveLengthsList.ToArray());

        /// <summary>
        /// digital saturation value of pixels - maximum allowable value
        /// </summary>
        public override float MaxSignal => 4096;

        public override float Temperature => Lib.Temperature;

        /// <summary>
        /// BPP / bits per pixel
        /// </summary>
        public override DataSize DataSize => DataSize.UnsignedShort;

        public override Interleave Interleave => Interleave.Bsq; // bip is not available for photon focus!

        public override string GetCameraType => DeviceType;

        public override bool Shutter => false;

        public int GevScpsPacketSize
        {
            get => Lib.GevSCPSPacketSize;
            set => Lib.GevSCPSPacketSize = value;
        }

        /// <summary>
        /// Gets or sets the trigger source.
        /// </summary>
        /// <exception cref="GenericException">
        /// A generic exception might be thrown for GigE cameras.
        ///   Thrown when the value is different from the one set in the camera.
        /// </exception>
        /// <value>
        /// The trigger source.
        /// </value>
        public string TriggerSource
        {
            get => Lib.TriggerSource;
            set =>  Lib.TriggerSource = value;
        }
        /// <summary>
        /// Gets or sets the trigger activation.
        /// </summary>
        /// <exception cref="GenericException">
        /// A generic exception might be thrown for GigE cameras.
        ///   Thrown when the value is different from the one set in the camera.
        /// </exception>
        /// <value>
        /// The trigger activation.
        /// </value>
        public string TriggerActivation
        {
            get => Lib.TriggerActivation;
            set =>  Lib.TriggerActivation = value;
        }
        /// <summary>
        /// Gets or sets the trigger delay.
        /// </summary>
        /// <exception cref="GenericException">
        /// A generic exception might be thrown for GigE cameras.
        ///   Thrown when the value is different from the one set in the camera.
        /// </exception>
        /// <value>
        /// The trigger delay.
        /// </value>
        public double TriggerDelay
        {
            get => Lib.TriggerDelay;
            set =>  Lib.TriggerDelay = value;
        }
        /// <summary>
        /// Gets or sets the trigger mode.
        /// </summary>
        /// <exception cref="NotSupportedException">
        /// Thrown when trigger is on and the camera only has the trigger mode ON.
        /// </exception>
        /// <value>
        /// The trigger mode on or off.
        /// </value>
        public bool TriggerMode
        {
            get => Lib.TriggerMode;
            set => Lib.TriggerMode = value;
        }
        
        public PhotonFocusCamera(IRuntime runtime) : base(runtime)
        {
        }
        protected static string[] GetAvailableDevices(CommandArgs args)
        {
            var availableIps = PhotonFocusLib.GetAvailableIps();
            var available = new String[availableIps.Count];
            for (int i = 0; i < availableIps.Count; i++)
            {
                // Entries shorter than 7 characters stay null in the returned array.
                if (availableIps[i].Length >= 7)
                {
                    available[i] = "GigE Camera - " + availableIps[i];
                }
            }
            return available;
        }
        
        public override string SpectralROI
        {
            get => GetSpectralRoi();
            set
            {
                bool[] spectralRoi;
                // "1" is shorthand for all bands. Any other value must be a ';'-separated list
                // with one entry per band, where only "1" counts as selected.
                if (value.Equals("1"))
                {
                    // all
                    spectralRoi = Enumerable.Range(0, Lib.HeightMax).Select(_ => true).ToArray();
                }
                else
                {
                    spectralRoi = value.Split(";").Select(v => v == "1").ToArray();
                }
                // Validation runs before any hardware write, so a rejected mask leaves the camera
                // unchanged.
                ValidateSpectralRoi(spectralRoi);
                SetSpectralRoi(spectralRoi); // update hardware
                UpdateWaveLengthsInUse(spectralRoi);
            }
        }

        /// <summary>
        /// Converts a wavelength range into a single contiguous camera window of OffsetY and
        /// Height, with multi ROI turned off.
        /// </summary>
        private void SetSpectralRoi(float spectralLow, float spectralHigh)
        {
            // sorted descending
            var waveLengths = AllWaveLengthsList.Select(RtDataFormat.ToNumberFloat).Reverse().ToList();

            // to capture a bit outside of the range - will still cut off to be inside
            int offsetYmin = waveLengths.FindLastIndex(x => x > spectralLow);

            // to capture a bit outside of the range - will still cut off to be inside
            int offsetYmax = waveLengths.FindIndex(x => x < spectralHigh);

            if (offsetYmin == -1 && offsetYmax == -1)
            {
                // configure corresponding settings
                Lib.Height = Lib.HeightMax;
                Lib.OffsetY = 0;
                Logger.Debug($"Entire spectral range outside of available wavelenghts, resetting to max values");
                return;
            }
            // If no wavelength lies above the low bound, the last row is taken as the low edge.
            if (offsetYmin == -1)
            {
                offsetYmin = Lib.HeightMax - 1;
                Logger.Debug($"Failed to find spectral low: {spectralLow} index inclusion max to: {offsetYmin}");
            }
            // If no wavelength lies below the high bound, the window starts at row 0.
            if (offsetYmax == -1)
            {
                offsetYmax = 0;
                Logger.Debug($"Failed to find spectral high: {spectralHigh} index inclusion low to 0");
            }

            int inc = Lib.GetOffsetYInc();
            // Both edges are snapped to the hardware increment, and the top edge is moved one step
            // inward. Example with inc 4, offsetYmax 10 and offsetYmin 50: offY = 8 + 4 = 12 and
            // height = 48 - 12 = 36.
            int offY = offsetYmax - (offsetYmax % inc) + inc;
            int height = offsetYmin - (offsetYmin % inc) - offY;
            Logger.Debug($"Setting spectral range to {waveLengths[offsetYmin]:F2}-{waveLengths[offsetYmax]:F2}, " +
                         $"requested: {spectralLow:F0}-{spectralHigh:F0}");
            Logger.Debug($"OffsetY:{offY} Height:{height}");
            
            // configure corresponding settings
            Lib.MRoiEnabled = false;
            Lib.Height = height;
            Lib.OffsetY = offY;
            UpdateWaveLengthsInUse(Enumerable.Range(0, Lib.HeightMax).Select(i => i >= offY && i < offY + height).ToArray());
        }

        /// <summary>
        /// Rebuilds the wavelength list and the derived band data. A null mask keeps the previous
        /// selection, or selects everything on the first call. A non-null mask is indexed by camera
        /// row, the reverse of AllWaveLengthsList.
        /// </summary>
        private void UpdateWaveLengthsInUse(IReadOnlyList<bool> bandsInUse)
        {
            if (AllWaveLengthsList == null)
            {
                AllWaveLengthsList = new List<string>();
            }

            AllWaveLengthsList.Clear();
            // Camera rows are added from last to first, so the list is shortest wavelength first.
            // Index k in the list corresponds to camera row HeightMax-1-k.
            for (var i = Lib.HeightMax - 1; i >= 0; i--)
            {
                AllWaveLengthsList.Add(Lib.GetWavelengthName(i));
            }

            if (bandsInUse != null)
            {
                _waveLengthsInUse = AllWaveLengthsList
                    .Where((_, i) => bandsInUse[bandsInUse.Count - 1 - i])
                    .ToArray();
            }
            else if (_waveLengthsInUse == null)
            {
                _waveLengthsInUse = AllWaveLengthsList.ToArray();
            }

            // The frame buffer is resized to the current payload, because binning or ROI changes
            // alter it.
            FrameBuffer = new DataBuffer(Lib.PayloadSize, 0);
            RgbBands = Jallavia.Breeze.Api.Util.Type.RgbBands.FromDefault(new BandCount(_waveLengthsInUse.Length), BandNames.FromSemiColonSeparatedWavelengthList(Wavelengths)).ToCommaSeparatedString();
        }

        public override string AllWavelengths => string.Join(";", AllWaveLengthsList);
        
        public override void OpenShutter()
        {
            // not implemented for photon focus
        }

        public override void CloseShutter()
        {
            // not implemented for photon focus
        }

        /// <summary>
        /// The order matters. Maximums come first, then the config file, binning, spatial ROI,
        /// triggers, wavelengths and spectral ROI. SpectralRange, when given, comes last and
        /// overrides the band mask with a single window.
        /// </summary>
        public override void Initialize(CommandArgs arguments)
        {
            DeviceType = arguments.GetValue("CameraType", "");
            // The IP address is the last space-separated token, which matches the "GigE Camera -
            // <ip>" names from GetAvailableDevices.
            var deviceTypeParts = DeviceType.Split(" ");
            var ipAddr = deviceTypeParts[^1];
            Logger.Info($"Connecting to camera at: {ipAddr}");
            Lib = PhotonFocusLib.Instance(ipAddr);
            
            // sets camera to max values and timeout refresh / poll values
            ConfigureCameraToMaximumValues();
            // load settings from file after maximizing but before binning and spatial + spectral roi etc
            LoadConfigurationFromFile(arguments);


            SetBinningFromArguments(arguments);
            
            SpatialROI = arguments.GetValue("SpatialRoi", "");

            TriggerSource = arguments.GetValueOrThrowException("TriggerSource");
            TriggerActivation = arguments.GetValueOrThrowException("TriggerActivation");
            TriggerDelay = arguments.GetValueFloat("TriggerDelay", 0);
            TriggerMode = arguments.GetValueBool("TriggerMode", false);

            // The list must exist before SpectralROI is set, because the mask is applied against
            // it.
            AllWaveLengthsList = new List<string>();
            for (var i = Lib.HeightMax - 1; i >= 0; i--)
            {
                AllWaveLengthsList.Add(Lib.GetWavelengthName(i));
            }

            try
            {
                SpectralROI = arguments.GetValue("SpectralRoi", "1");
            }
            catch (ArgumentException)
            {
                Logger.Warn("Bad settings for spectral roi");
                SpectralROI = "1";
            }

            var spectralRange = arguments.GetValue("SpectralRange");

            if (spectralRange is {Length: > 0})
            {
                SpectralRange = spectralRange;
            }
            Warnings = string.Join(";", EthernetCameraUtils.GetEthernetWarnings(Lib.NicId, EthernetCameraUtils.Driver.PhotonFocus));
            RgbBands = Jallavia.Breeze.Api.Util.Type.RgbBands.FromDefault(new BandCount(_waveLengthsInUse.Length), BandNames.FromSemiColonSeparatedWavelengthList(Wavelengths)).ToCommaSeparatedString();
        }

        /// <summary>
        /// Every consecutive group of inc bands must be either all on or all off. For example, with
        /// inc 4, 1111 0000 1111 passes but 1110 0000 fails. The number of selected segments is also
        /// checked against the chunk limit. Selecting all bands skips both checks.
        /// </summary>
        private void ValidateSpectralRoi(bool[] bands)
        {
            if (bands.All(x => x))
            {
                return;
            }

            var inc = Lib.GetSpectralRoiIncrement();
            var groupsInc = bands
                .Select((x, i) => new {Index = i, Value = x})
                .GroupBy(x => x.Index / inc)
                .Select(x => x.DistinctBy(xx => xx.Value).Count() == 1)
                .ToArray();
            if (!groupsInc.All(x => x))
            {
                throw new ArgumentException("Band selection not valid!");
            }
            if (bands.Where((x, i) => x && (i == 0 || !bands[i - 1])).Count() > Lib.GetMaxNumberOfMRoiChunks())
            {
                throw new ArgumentException("To many spectral roi segments");
            }
        }

        /// <summary>
        /// Writes each contiguous run of selected bands into its own multi ROI chunk. Each run must
        /// start on a multiple of inc and be a multiple of inc tall, otherwise an ArgumentException
        /// is thrown. Multi ROI is only enabled again once every chunk has been written.
        /// </summary>
        private void SetSpectralRoi(IReadOnlyList<bool> bandsInUse)
        {
            var chunkIndex = 0;
            Lib.MRoiEnabled = false;

            // quick escape if all are selected - deactivate mroi. This will add more to total time but will make it possible to use more different mroi configurations
            if (bandsInUse.All(i => i))
            {
                return;
            }
            
            // get the min selected row increment - MultiROIRowIncrement;MultiROIMinRowIncrement
            var inc = Lib.GetSpectralRoiIncrement(); // same as inc above
            // loop through indices
            for (var i = 0; i < bandsInUse.Count; i++)
            {
                // check start of segment
                if (bandsInUse[i])
                {
                    if (i % inc != 0)
                    {
                        throw new ArgumentException
                        (
                            "Vertical starting position of a region must be a multiple of " + inc
                        );
                    }
                    // we have the start of a segment
                    // count height of segment:
                    var h = 0;
                    var ii = i;
                    while (ii < bandsInUse.Count && bandsInUse[ii++])
                    {
                        ++h;
                    }
                    if (h % inc != 0)
                    {
                        throw new ArgumentException
                        (
                            "Vertical height of a region must be a multiple of " + inc
                        );
                    }
                    Lib.SetSpectralRoiAtIndex(chunkIndex++, i, h);
                    // jump to end of this segment
                    i += h;
                }
            }
            // disable the rest just in case it was enabled earlier
            while (chunkIndex <= Lib.MRoiIndexMax)
            {
                Lib.SetSpectralRoiAtIndex(chunkIndex++, 0, 0);
            }
            Lib.MRoiEnabled = true;
        }

        /// <summary>
        /// Reads the multi ROI segments back into a ';'-separated mask of length HeightMax. When
        /// multi ROI is off, every band reads as selected.
        /// </summary>
        private string GetSpectralRoi()
        {
            if (!Lib.MRoiEnabled)
            {
                return string.Join(";", Enumerable.Range(0, Lib.HeightMax).Select(_ => "1"));
            }

            int totHeight = Lib.MRoiHTot;
            int SegmentIndex = 0;
            int h = 0;
            string[] output = Enumerable.Range(0, Lib.HeightMax).Select(_ =>"0").ToArray();
            // disable so we can query the roi segments
            Lib.MRoiEnabled = false;
            while (h < totHeight)
            {
                var segment = Lib.GetSpectralRoiFromIndex(SegmentIndex++);
                for (var i = segment.startIndex; i < segment.startIndex + segment.totalSegmentHeight; ++i)
                {
                    output[i] = "1";
                }
                h += segment.totalSegmentHeight;
            }
            // enable it again (we always keep mroi enabled)
            Lib.MRoiEnabled = true;
            return string.Join(";", output);
        }

        protected virtual void LoadConfigurationFromFile(CommandArgs arguments)
        {
            Lib.LoadWavelengthCoefficients(); // no wavelength file from PF 
            Lib.CorrectionMode = Enum.Parse<CorrectionMode>(
                arguments.GetValue(
                    "CorrectionMode", 
                    "OffsetGainHotpixel"
                )
            );
        }

        protected virtual void SetBinningFromArguments(CommandArgs arguments)
        {
            BinningSpatial = arguments.GetValueInt("BinningSpatial", 1);
            BinningSpectral = arguments.GetValueInt("BinningSpectral", 1);
        }

        /// <summary>
        /// The format is "start-end" with an exclusive end. For example, "16-528" gives OffsetX 16
        /// and Width 512. An empty value means full width, and the getter returns "" for full
        /// width.
        /// </summary>
        public override string SpatialROI
        {
            get
            {
                var offX = Lib.OffsetX;
                if (offX == 0 && ImageWidth == Lib.WidthMax)
                {
                    return "";
                }

                return $"{offX}-{offX + ImageWidth}";
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Logger.Debug($"Clearing Spatial ROI");
                    Lib.OffsetX = 0;
                    Lib.Width = Lib.WidthMax;
                    return;
                }
                List<int> bounds = value
                    .Split("-")
                    .Select(int.Parse)
                    .ToList();
                int offX = bounds[0];
                if (offX % Lib.GetOffsetXInc() != 0)
                {
                    throw new CodedException(CodedMessage.PhotonFocusSpatialRoiError,
                        $"Starting X position must be in increments of {Lib.GetOffsetXInc()}");
                }

                int width = bounds[1] - offX;
                if (Lib.WidthMax < width)
                {
                    throw new CodedException(CodedMessage.PhotonFocusSpatialRoiError,
                        $"Desired width of ROI ({width}) is greater than max width ({Lib.WidthMax})");
                }
                Logger.Debug($"Setting Spatial ROI to {value} offsetX:{offX} width:{width}");
                // Width is set before the offset.
                Lib.Width = width;
                Lib.OffsetX = offX;
            }
        }

        /// <summary>
        /// Resets the sensor to full size and fixed acquisition settings, so later ROI and binning
        /// calls start from a known state.
        /// </summary>
        private void ConfigureCameraToMaximumValues()
        {
            // configuration methods on lib, method of ordering config will depend on the config file
            Lib.Width = Lib.WidthMax;
            Lib.Height = Lib.HeightMax;
            Lib.PixelType = PixelType.Mono12; // always use Mono12 for these cameras
            Lib.TestPattern = TestPattern.Off;
            Lib.AcquisitionFrameRateMode = AcquisitionFrameRateModes.FrameRateControlled;
            // Frame rate control is enabled only after the mode has been set to
            // FrameRateControlled.
            Lib.EnAcquisitionFrameRate = true; // needs to be after the above
            
            if (!Lib.SetGevScpsPacketSizeMaximum())
            {
                Logger.Warn("Failed to set Ethernet data package size to max, check MUT/Jumbo frames");
            }

            var sb = new System.Text.StringBuilder();
            sb.AppendLine("-- Camera settings --");
            sb.AppendLine($"AcquisitionMode: {Lib.AcquisitionMode}");
            sb.AppendLine($"ExposureTime: {Lib.ExposureTime}");
            sb.AppendLine($"PixelType: {Lib.PixelType}");
            sb.AppendLine($"CorrectionMode: {Lib.CorrectionMode}");
            sb.AppendLine($"GevSCPSPacketSize: {Lib.GevSCPSPacketSize}");

            Logger.Info(sb.ToString());
        }

        public override void PreCaptureFrames()
        {
            int imageSize = Lib.StartGrab();

            FrameBuffer = new DataBuffer(imageSize, 0);

            // The buffer stays pinned for the whole acquisition, so GrabFrame can write to a fixed
            // address. PostCaptureFrames frees the handle, so these two calls must always come in
            // pairs.
            _pinnedDataBuffer = GCHandle.Alloc(FrameBuffer.Data, GCHandleType.Pinned);
            _currentFrame = 0;
            _currentTimeStamp = 0;
            _missingPacketCount = 0;

            SetImageSize();
        }
        /// <summary>
        /// Caches the frame geometry for FlipBandsInFrameBuffer. PreCaptureFrames calls it after
        /// StartGrab, so ROI or binning changes take effect on the next capture.
        /// </summary>
        public void SetImageSize()
        {
            _imageHeight = ImageHeight;
            _imageWidth = ImageWidth;
            _halfRows = _imageHeight / 2;
            _rowSize = _imageWidth * (int) DataSize;
            _dataFlipBuffer = new byte[_rowSize];
        }

        private byte[] _dataFlipBuffer = Array.Empty<byte>();
        public override void CaptureFrame()
        {
            if (OnFrameCallback is null) return;
            
            // A failed grab drops the frame silently, and the callback is not called for it.
            if (!Lib.GrabFrame(FrameBuffer.Data, ref _currentFrame, ref _currentTimeStamp, ref _missingPacketCount)) return;
            // Smile correction runs before the flip, so it sees the bands in camera row order.
            ApplySmileCorrection(FrameBuffer);
            FlipBandsInFrameBuffer(FrameBuffer);

            OnFrameCallback.OnFrame(FrameBuffer, PrecisionTime.UtcTicks, _currentFrame, 0, 0);
        }

        /// <summary>
        /// Reverses the band (row) order of the frame in place, so bands come out in the same
        /// shortest-first order as Wavelengths. It relies on the sizes cached by SetImageSize, so
        /// those must match the current ROI and binning.
        /// </summary>
        public void FlipBandsInFrameBuffer(DataBuffer dataBuffer)
        {
            var data = dataBuffer.Data;
            var row = 0;
            var topStart = 0;
            // Rows are _rowSize bytes (image width times bytes per pixel), and there are
            // _imageHeight of them, one per band. Row r swaps with row _imageHeight-1-r; with an
            // odd height the middle row stays in place.
            var bottomStart = _rowSize * (_imageHeight - 1); // first + last row - data is only byte[] - columns are imageHeight bytes long but rows are imageWidth * dataSize bytes wide
            while (row < _halfRows)
            {
                // _dataFlipBuffer holds exactly one row and is reallocated in SetImageSize
                // whenever the row size may have changed.
                Buffer.BlockCopy(data, topStart, _dataFlipBuffer, 0, _rowSize); // store top
                Buffer.BlockCopy(data, bottomStart, data, topStart, _rowSize); // bottom to top
                Buffer.BlockCopy(_dataFlipBuffer, 0, data, bottomStart, _rowSize); // top to bottom
                ++row;
                topStart += _rowSize;
                bottomStart -= _rowSize;
            }
        }

        public override void PostCaptureFrames()
        {
            Lib.StopGrab();
            _pinnedDataBuffer.Free();
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release Lib only once, while the base class is
            // still called every time.
            if (!_isDisposed)
            {
                _isDisposed = true;
                if (disposing)
                {
                    Lib?.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
