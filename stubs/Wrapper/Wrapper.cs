// Stand-in for Wrapper, the device layer of the legacy RedEye camera that InnoSpecCamera (002) forwards to: a
// simulated camera with the members the driver calls. A frame is FrameHeight rows (spatial) of FrameWidth columns
// (spectral, one wavelength per column from the device's cubic calibration a + b·i + c·i² + d·i³), 16-bit samples
// clipped to 14 bits: dark level + lamp spectrum at that wavelength × exposure, plus noise; a closed shutter gives
// the dark level only. Pixels listed in the missing-pixels mask ("x,y" per line) read 0.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;

namespace Jallavia.Hardware.InnoSpec;

public sealed class Wrapper : IDisposable
{
    private const int MaxValue = 16383;
    private const double DarkLevel = 900;
    private const double CountsPerSecondAtPeak = 600000;
    private const double ReadoutSeconds = 0.002;
    private const float MaxFrameRate = 100f;
    private const int Width = 320;
    private const int Height = 256;

    private readonly Stopwatch _sinceInit = new();
    private readonly Stopwatch _frameClock = new();
    private readonly Random _noise = new(1);
    private bool[] _missing = new bool[Width * Height];
    private double _exposureSeconds = 0.01;
    private float _frameRate = 50f;
    private long _frameNumber;

    /// <param name="owner">The camera driver this device layer serves.</param>
    public Wrapper(Camera owner)
    {
    }

    public int FrameWidth => Width;

    public int FrameHeight => Height;

    /// <summary>
    /// The device's wavelength calibration a, b, c, d (nm) of a + b·i + c·i² + d·i³ over the frame columns.
    /// </summary>
    public double[] WavelengthCoefficients { get; } = [900.0, 2.6, 0.0005, -0.0000012];

    public bool IsShutterOpen { get; private set; }

    public void Init(string maskPath)
    {
        _missing = new bool[FrameWidth * FrameHeight];
        if (maskPath != null)
        {
            foreach (var line in File.ReadAllLines(maskPath))
            {
                var parts = line.Split([',', ';', ' ', '\t'], StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2)
                    continue;
                var x = int.Parse(parts[0]);
                var y = int.Parse(parts[1]);
                _missing[y * FrameWidth + x] = true;
            }
        }
        IsShutterOpen = true;
        _sinceInit.Restart();
    }

    public float GetFrameRate() => _frameRate;

    /// <summary>
    /// The rate is limited by the exposure plus readout and by the sensor's maximum.
    /// </summary>
    public void SetFrameRate(float frameRate) => _frameRate = Math.Clamp(frameRate, 0.1f, GetCameraFrameRate());

    public double GetExposureTime() => _exposureSeconds;

    /// <summary>
    /// A longer exposure lowers the frame rate when it no longer fits into one frame period.
    /// </summary>
    public void SetExposureTime(double seconds)
    {
        _exposureSeconds = Math.Clamp(seconds, 0.00001, 1.0);
        _frameRate = Math.Min(_frameRate, GetCameraFrameRate());
    }

    public float GetCameraFrameRate() => (float)Math.Min(MaxFrameRate, 1.0 / (_exposureSeconds + ReadoutSeconds));

    /// <summary>
    /// The sensor warms from 20 °C towards 28 °C while the camera is on.
    /// </summary>
    public float GetSensorTemperature() => (float)(20.0 + 8.0 * (1.0 - Math.Exp(-_sinceInit.Elapsed.TotalSeconds / 120.0)));

    public void OpenShutter() => IsShutterOpen = true;

    public void CloseShutter() => IsShutterOpen = false;

    public void PreCaptureFrames()
    {
        _frameNumber = 0;
        _frameClock.Restart();
    }

    /// <summary>
    /// Waits for the next frame period and hands the frame to the callback.
    /// </summary>
    public void CaptureFrame(OnFrameCallback callback)
    {
        var due = TimeSpan.FromSeconds(_frameNumber / (double)_frameRate);
        var wait = due - _frameClock.Elapsed;
        if (wait > TimeSpan.Zero)
            Thread.Sleep(wait);

        var frame = new byte[FrameWidth * FrameHeight * 2];
        for (var x = 0; x < FrameWidth; x++)
        {
            var signal = IsShutterOpen ? LampSpectrum(Wavelength(x)) * CountsPerSecondAtPeak * _exposureSeconds : 0;
            for (var y = 0; y < FrameHeight; y++)
            {
                var index = y * FrameWidth + x;
                var value = _missing[index] ? 0 : (int)Math.Clamp(DarkLevel + signal * Illumination(y) + _noise.NextDouble() * 20 - 10, 0, MaxValue);
                frame[index * 2] = (byte)value;
                frame[index * 2 + 1] = (byte)(value >> 8);
            }
        }

        callback.OnFrame(new DataBuffer(ref frame), PrecisionTime.UtcTicks, _frameNumber++, frame.Length, GetSensorTemperature());
    }

    public void PostCaptureFrames() => _frameClock.Stop();

    public void Dispose()
    {
        IsShutterOpen = false;
    }

    private double Wavelength(int column)
    {
        var c = WavelengthCoefficients;
        return c[0] + c[1] * column + c[2] * column * column + c[3] * column * column * column;
    }

    /// <summary>
    /// Relative lamp power, a broad peak at 1300 nm.
    /// </summary>
    private static double LampSpectrum(double wavelength) => Math.Exp(-Math.Pow((wavelength - 1300) / 350, 2));

    /// <summary>
    /// The line is brightest in the middle of the field of view.
    /// </summary>
    private double Illumination(int row) => 1.0 - 0.3 * Math.Pow((row - FrameHeight / 2.0) / (FrameHeight / 2.0), 2);
}
