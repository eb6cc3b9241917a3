/*
 * Exposes a camera through the Camera base class by forwarding frame rate, exposure, temperature,
 * capture and shutter calls to a Wrapper built in the constructor. Initialize must run before
 * Wavelengths is read, since it passes the optional missing-pixels mask path to the wrapper and
 * then turns the wrapper's four coefficients into one wavelength per image row.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using System.Text;

namespace Jallavia.Hardware.InnoSpec;

/// <summary>
/// INNOSPEC Camera.
/// </summary>
public class InnoSpecCamera : Camera
{
    private bool _isDisposed;
    private readonly Wrapper _wrapper;
    private string _wavelengths;

    public static string[] GetAvailableDevices(CommandArgs arguments)
    {
        return ["RedEye"];
    }

    #region Parameters

    public override float FrameRate
    {
        get => _wrapper.GetFrameRate();
        set => _wrapper.SetFrameRate(value);
    }

    public override int ImageWidth => _wrapper.FrameHeight;

    public override int ImageHeight => _wrapper.FrameWidth;

    public override string Wavelengths => _wavelengths;

    public override float MaxSignal => 16383.0f;

    public override float IntegrationTime
    {
        // The property value is 1000 times the wrapper's exposure value, so setting 5 passes 0.005
        // to the wrapper.
        get => (float)(_wrapper.GetExposureTime() * 1000.0d);
        set => _wrapper.SetExposureTime(value / 1000.0d);
    }

    /// <summary>
    /// Adding 0.999999 before truncating rounds a fractional rate up, so 29.2 gives 30 while 30.0
    /// stays 30.
    /// </summary>
    public int MaximumFrameRate => (int)(_wrapper.GetCameraFrameRate() + 0.999999f);

    public override float Temperature => _wrapper.GetSensorTemperature();

    public override DataSize DataSize => DataSize.Bits16;

    public override Interleave Interleave => Interleave.Available;

    public override string GetName => "INNO-SPEC RedEye (Legacy)";

    public override string GetCameraType => GetType().ToString();

    #endregion
    #region Management

    public InnoSpecCamera(IRuntime runtime) : base(runtime)
    {
        _wrapper = new Wrapper(this);
    }

    public override void PreCaptureFrames()
    {
        _wrapper.PreCaptureFrames();
    }

    public override void CaptureFrame()
    {
        _wrapper.CaptureFrame(OnFrameCallback);
    }

    public override void PostCaptureFrames()
    {
        _wrapper.PostCaptureFrames();
    }

    protected override void Dispose(bool disposing)
    {
        if (!_isDisposed)
        {
            // The flag is set first so a repeated Dispose never disposes the wrapper twice, while
            // the base class is still called every time.
            _isDisposed = true;
            if (disposing)
                _wrapper.Dispose();
        }

        base.Dispose(disposing);
    }

    public override void Initialize(CommandArgs arguments)
    {
        var maskPath = arguments.GetValue<string>("MissingPixelsFilePath", null);
        _wrapper.Init(maskPath);

        // Update the wavelength ranges
        var coeffs = _wrapper.WavelengthCoefficients;
        var a = coeffs[0];
        var b = coeffs[1];
        var c = coeffs[2];
        var d = coeffs[3];
        var height = ImageHeight;
        var sb = new StringBuilder();

        // Each row index i gets a + b·i + c·i² + d·i³ with one decimal, joined by semicolons; with
        // a=900, b=2, c=d=0 and height 3 this gives "900.0;902.0;904.0".
        for (var i = 0; i < height; i++)
        {
            if (i > 0) sb.Append(';');
            sb.Append($"{a + b * i + c * i * i + d * i * i * i:F1}");
        }
        _wavelengths = sb.ToString();
    }
    #endregion

    #region Shutter methods

    public override bool Shutter => _wrapper.IsShutterOpen;

    public override void CloseShutter() => _wrapper.CloseShutter();

    public override void OpenShutter() => _wrapper.OpenShutter();
    #endregion Shutter methods
}
