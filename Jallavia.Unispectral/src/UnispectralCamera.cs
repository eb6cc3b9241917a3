/*
 * Presents the Unispectral sensor to the capture pipeline as a Camera. Initialize connects the
 * shared UnispectralLib and applies band selection, gain and dark level. A warmup or capture start
 * then sizes the output buffer, and CaptureFrame either emits a flat reference frame or grabs a
 * full cube and passes it to OnFrameCallback one image line at a time. The selected wavelengths
 * set ImageHeight, so changing SpectralROI discards the buffer to force reallocation.
 */
#region

using System;

using System.Collections.Generic;
using System.Linq;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;
using Jallavia.Hardware.Device.Util;

#endregion

namespace Jallavia.Unispectral;

// ReSharper disable once InconsistentNaming
public class UnispectralCamera : Camera
{
    #region Constructor

    public UnispectralCamera(
        IRuntime runtime)
        : base(runtime)
    {
    }

    #endregion

    #region Static methods

    /// <summary>
    /// Returns a fixed single entry; the arguments are not consulted.
    /// </summary>
    public static string[] GetAvailableDevices(CommandArgs arguments)
    {
        return new List<string> { "Monarch II" }.ToArray();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// The library must be connected before SpectralROI or Gain reach it. _imageBuffer always holds
    /// all ten bands, whatever the ROI.
    /// </summary>
    public override void Initialize(CommandArgs arguments)
    {
        _lib = UnispectralLib.Instance();

        DeviceType = arguments.GetValue("CameraType", "");
        _lib.Connect(arguments.ProgressManager);
        SpectralROI = arguments.GetValue("SpectralRoi", "1;1;1;1;1;1;1;1;1;1");

        _imageBuffer = new ushort[ImageWidth, ImageLines, AllWaveLengthsList.Length];

        Gain = arguments.GetValueFloat("Gain",1);
        DarkReferenceValue = (ushort) arguments.GetValueShort("DarkReferenceValue",0);

    }

    public override void PreCaptureWarmup()
    {
        StartAcquisition();
    }

    /// <summary>
    /// Keeps _buffer unless SpectralROI cleared it. The buffer holds one line of the selected bands
    /// at 2 bytes per sample, e.g. 1280 × 3 × 2 = 7680 bytes.
    /// </summary>
    private void StartAcquisition()
    {
        if (_buffer == null)
        {
            var arr = new byte[ImageWidth * ImageHeight * sizeof(ushort)];
            _buffer = new DataBuffer(ref arr);
        }

        _referenceArray = new ushort[ImageWidth * ImageHeight];

        _currentFrame = 0;
    }

    public override void PreCaptureFrames()
    {
        StartAcquisition();
    } 

    public override void CaptureFrame()
    {
        if (OnFrameCallback == null)
            return;

        var timestamp = PrecisionTime.UtcTicks;
        // Reference states skip the hardware and send one constant frame: dark uses
        // DarkReferenceValue, and white uses 90% of MaxSignal, 921.6, which the cast truncates to
        // 921.
        if (State.Equals(StateType.ClosingShutter) || State.Equals(StateType.WhiteReference)) //Take reference
        {
            var referenceValue = State.Equals(StateType.ClosingShutter)
                ? DarkReferenceValue
                : MaxSignal * 0.9f;

            Array.Fill(_referenceArray, (ushort) referenceValue);

            Buffer.BlockCopy(_referenceArray, 0, _buffer.Data, 0, _referenceArray.Length*sizeof(ushort));
            OnFrameCallback.OnFrame(_buffer, timestamp, _currentFrame, 0, 0);
            _currentFrame++;

            return;
        }

        _lib.Capture(_imageBuffer);

        var widthLength = ImageWidth * 2 /*Bytes*/;
        var planeLength = widthLength * ImageLines;
        
        // One frame is sent per image line, 1024 in all. Band j of line i is read from byte offset
        // widthLength·i + planeLength·j of the cube and written as row j of _buffer. A false
        // callback return stops capture without counting that line.
        for (var i = 0; i < ImageLines; i++)
        {
            var lengthOffsetSource = widthLength * i;

            for (var j = 0; j < ImageHeight; j++)
            {
                Buffer.BlockCopy(_imageBuffer, lengthOffsetSource + planeLength * j, _buffer.Data, j * widthLength,
                                 widthLength);
            }

            if (!OnFrameCallback.OnFrame(_buffer, timestamp, _currentFrame, 0, 0))
                return;
                        
            _currentFrame++;
        }
    }

    public override void PostCaptureFrames() { }

    public override void AddSpecificProperties(MetaDictionary dictionary)
    {
    }

    /// <summary>
    /// The flag makes repeated calls release the library only once; base disposal still runs every
    /// time.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            _isDisposed = true;
            if (disposing)
            {
                _lib?.Dispose();
                try
                {
                    _buffer = null;
                }
                catch
                {
                    
                }
            }
        }
        
        base.Dispose(disposing);
    }

    #endregion

    #region Properties

    public string DeviceType { get; private set; } = "";
    /// <summary>
    /// The setter converts the value to a frame rate as 1000 / (value / 1000), so 20000 gives 50
    /// fps.
    /// </summary>
    public override float IntegrationTime {
        get => _lib.GetExposureTime() * 1000f;
        set => _lib.SetExposureFps((uint) (1000 / (value / 1000)));
    }

    public float Gain
    {
        get => _lib.Gain;
        set { _lib.Gain = value; } 
    }
    /// <summary>
    /// Read as 1000 divided by the library exposure time, so an exposure of 20 reads as 50; the
    /// setter passes the value truncated to uint.
    /// </summary>
    public sealed override float FrameRate
    {
        get
        {
            return 1000f / _lib.GetExposureTime();
        }
        set
        {
            _lib.SetExposureFps((uint) value);
        }
    }

    public ushort DarkReferenceValue { get; set; } = 0;
    public override int ImageWidth => 1280;
    public override int ImageHeight => _waveLengthsInUse.Length;
    public override int ImageLines => 1024;
    public override string Wavelengths => string.Join(';', _waveLengthsInUse);
    public override string AllWavelengths => string.Join(';', AllWaveLengthsList);
    public override float MaxSignal => 1024;


    public override float Temperature => _lib.GetTemperature();

    public override DataSize DataSize => DataSize.Int16Bit;

    public override Interleave Interleave => Interleave.BandInterleavedByLine;
    public override string GetName => "Unispectral Camera";
    public override string GetCameraType => DeviceType;
    /// <summary>
    /// CaptureFrame branches on this value; OpenShutter and CloseShutter only set it.
    /// </summary>
    public StateType State { get; set; } = StateType.OpeningShutter;

    public override bool Shutter => State == StateType.ClosingShutter;

    public override void OpenShutter()
    {
        State = StateType.OpeningShutter;
    }

    public override void CloseShutter()
    {
        State = StateType.ClosingShutter;
    }
    public override CameraCaptureType Type => CameraCaptureType.Continuous;
    public override bool DarkReferenceReal => false;

    public override bool WhiteReferenceReal => false;

    /// <summary>
    /// The setter takes one 0/1 flag per wavelength, with anything but 1 meaning off, or a lone "1"
    /// for all bands; "1;0;0;0;0;0;0;0;0;1" keeps 713 and 920. RgbBands returns to 2;5;7 for the
    /// full set and is otherwise derived for the new band count.
    /// </summary>
    public override string SpectralROI
    {
        get => string.Join(";", _lib.GetLutInUse());
        set
        {
            var bands = value.Split(";").Select(int.Parse).Select(v => v == 1).ToArray();
            
            if (value == "1")
                bands = AllWaveLengthsList.Select(_ => true).ToArray();

            _lib.SetSpectralRoi(bands);

            _waveLengthsInUse = AllWaveLengthsList
                               .Where((_, i) => bands[i])
                               .ToArray();

            // ImageHeight has changed, so the next acquisition start must allocate a buffer of the
            // new size.
            _buffer = null;

            if (_waveLengthsInUse.Length != AllWaveLengthsList.Length)
            {
                RgbBands = RgbBands.FromDefault(new BandCount(_waveLengthsInUse.Length), BandNames.FromSemiColonSeparatedWavelengthList(Wavelengths)).ToCommaSeparatedString(); 
            }
            else
                RgbBands = "2;5;7";
        }
    }

    #endregion

    #region Private variables

    private UnispectralLib _lib;
    private DataBuffer _buffer;
    private ushort[] _referenceArray;
    private long _currentFrame;
    private string[] _waveLengthsInUse = AllWaveLengthsList;
    public static readonly string[] AllWaveLengthsList =
        {"713", "736", "759", "782", "805", "828", "851", "874", "897", "920"};

    public override string RgbBands { get; set; } = "2;5;7";

    private bool _isDisposed;
    private ushort[,,] _imageBuffer;
    #endregion
}
