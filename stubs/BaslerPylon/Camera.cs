// Stands in for the pylon .NET camera API (namespace Basler.Pylon): the list of connected cameras, opening one by
// serial number, its parameters and its stream grabber. Two simulated cameras are connected: a USB one whose
// user-defined values carry an imager calibration (type, wavelength polynomial, ROI offsets) and a GigE one reached
// through 127.0.0.1. Both are found in single-frame acquisition (one frame per grabber start) until continuous
// acquisition is configured. Binning rescales the ROI; each grab is paced by the resulting frame rate and holds Mono12
// (or Mono8) pixels computed from the ROI, the binning and the exposure time.
using System.Diagnostics;

namespace Basler.Pylon;

public static class CameraInfoKey
{
    public const string VendorName = "VendorName";
    public const string ModelName = "ModelName";
    public const string SerialNumber = "SerialNumber";
    public const string UsbDriverTypeName = "UsbDriverTypeName";
    public const string NetworkInterfaceIpAddress = "NetworkInterfaceIpAddress";
}

public interface ICameraInfo
{
    /// <summary>Null when the camera has no such key.</summary>
    string? this[string key] { get; }
    bool ContainsKey(string key);
    string GetValueOrDefault(string key, string defaultValue);
}

internal class CameraInfo(Dictionary<string, string> values) : ICameraInfo
{
    public string? this[string key] => values.GetValueOrDefault(key);
    public bool ContainsKey(string key) => values.ContainsKey(key);
    public string GetValueOrDefault(string key, string defaultValue) => values.GetValueOrDefault(key, defaultValue);
}

/// <summary>A connected camera: its info, sensor size and user-defined values 1 to 5.</summary>
internal record SimulatedDevice(ICameraInfo Info, int SensorWidth, int SensorHeight, long[] UserDefinedValues);

public static class CameraFinder
{
    internal static readonly SimulatedDevice[] Devices =
    [
        new(new CameraInfo(new()
        {
            [CameraInfoKey.VendorName] = "Basler", [CameraInfoKey.ModelName] = "sim1936u",
            [CameraInfoKey.SerialNumber] = "22000002", [CameraInfoKey.UsbDriverTypeName] = "USB3Vision",
        }), 1936, 1216, Calibration(0x0A, 1e-5f, 0.5f, 380f, 500, 300)),
        new(new CameraInfo(new()
        {
            [CameraInfoKey.VendorName] = "Basler", [CameraInfoKey.ModelName] = "sim1280g",
            [CameraInfoKey.SerialNumber] = "22000003", [CameraInfoKey.NetworkInterfaceIpAddress] = "127.0.0.1",
        }), 1280, 1024, new long[5]),
    ];

    public static List<ICameraInfo> Enumerate() => Devices.Select(d => d.Info).ToList();

    /// <summary>Imager type in the top byte of value 1, the float bits of a, b and c (wavelength = a*row^2 + b*row + c)
    /// in values 2 to 4, the ROI offsets (x high, y low 16 bits) in value 5.</summary>
    private static long[] Calibration(byte type, float a, float b, float c, int offsetX, int offsetY) =>
        [type << 24, BitConverter.SingleToInt32Bits(a), BitConverter.SingleToInt32Bits(b), BitConverter.SingleToInt32Bits(c), offsetX << 16 | offsetY];
}

public static class Configuration
{
    /// <summary>Sets up continuous acquisition on the camera that raised the event.</summary>
    public static void AcquireContinuous(object? sender, EventArgs e)
    {
        ((Camera)sender!).Parameters[PLCamera.AcquisitionMode].SetValue(PLCamera.AcquisitionMode.Continuous);
    }
}

public enum TimeoutHandling { ThrowException }

public class Camera : IDisposable
{
    private const long WidthIncrement = 4, HeightIncrement = 2;
    private readonly SimulatedDevice _device;
    private readonly Stopwatch _sinceOpen = new();
    private long _width, _height, _offsetX, _offsetY, _binningHorizontal = 1, _binningVertical = 1;
    private double _exposureTime = 5000, _acquisitionFrameRate = 100;
    private bool _acquisitionFrameRateEnable;
    private string _pixelFormat = "Mono8", _userDefinedValueSelector = "Value1", _acquisitionMode = "SingleFrame";

    public Camera(string serialNumber)
    {
        _device = CameraFinder.Devices.FirstOrDefault(d => d.Info[CameraInfoKey.SerialNumber] == serialNumber)
            ?? throw new ArgumentException("No camera with serial number " + serialNumber + " is connected");
        (_width, _height) = (_device.SensorWidth, _device.SensorHeight);
        var p = Parameters = new ParameterCollection();
        p.Add("ExposureTime", new FloatParameter("ExposureTime", () => _exposureTime, v => _exposureTime = v, () => 20, () => 10000000));
        p.Add("AcquisitionFrameRate", new FloatParameter("AcquisitionFrameRate", () => _acquisitionFrameRate, v => _acquisitionFrameRate = v, () => 1, () => 1000));
        p.Add("ResultingFrameRate", new FloatParameter("ResultingFrameRate", () => ResultingFrameRate, null, () => 0, () => 1000));
        p.Add("DeviceTemperature", new FloatParameter("DeviceTemperature", () => 30 + 12 * (1 - Math.Exp(-_sinceOpen.Elapsed.TotalSeconds / 600)), null, () => -40, () => 100));
        p.Add("AcquisitionFrameRateEnable", new BooleanParameter(v => _acquisitionFrameRateEnable = v));
        p.Add("Width", new IntegerParameter("Width", () => _width, v => _width = v,
            () => 16, () => _device.SensorWidth / _binningHorizontal - _offsetX, WidthIncrement));
        p.Add("Height", new IntegerParameter("Height", () => _height, v => _height = v,
            () => HeightIncrement, () => _device.SensorHeight / _binningVertical - _offsetY, HeightIncrement));
        p.Add("OffsetX", new IntegerParameter("OffsetX", () => _offsetX, v => _offsetX = v,
            () => 0, () => _device.SensorWidth / _binningHorizontal - _width, WidthIncrement));
        p.Add("OffsetY", new IntegerParameter("OffsetY", () => _offsetY, v => _offsetY = v,
            () => 0, () => _device.SensorHeight / _binningVertical - _height, HeightIncrement));
        p.Add("BinningHorizontal", new IntegerParameter("BinningHorizontal", () => _binningHorizontal, v =>
        {
            (_offsetX, _width) = Rescale(_offsetX, _width, _binningHorizontal, v, _device.SensorWidth, WidthIncrement);
            _binningHorizontal = v;
        }, () => 1, () => 4, 1));
        p.Add("BinningVertical", new IntegerParameter("BinningVertical", () => _binningVertical, v =>
        {
            (_offsetY, _height) = Rescale(_offsetY, _height, _binningVertical, v, _device.SensorHeight, HeightIncrement);
            _binningVertical = v;
        }, () => 1, () => 4, 1));
        p.Add("AcquisitionMode", new EnumParameter("AcquisitionMode", () => _acquisitionMode, v => _acquisitionMode = v, "SingleFrame", "Continuous"));
        p.Add("PixelFormat", new EnumParameter("PixelFormat", () => _pixelFormat, v => _pixelFormat = v, "Mono8", "Mono12"));
        p.Add("UserDefinedValueSelector", new EnumParameter("UserDefinedValueSelector", () => _userDefinedValueSelector,
            v => _userDefinedValueSelector = v, "Value1", "Value2", "Value3", "Value4", "Value5"));
        p.Add("UserDefinedValue", new IntegerParameter("UserDefinedValue", () => _device.UserDefinedValues[SelectedUserValue],
            null, () => int.MinValue, () => int.MaxValue, 1));
        StreamGrabber = new StreamGrabber(this);
    }

    public ICameraInfo CameraInfo => _device.Info;

    public ParameterCollection Parameters { get; }

    public StreamGrabber StreamGrabber { get; }

    public event EventHandler? CameraOpened;

    private int SelectedUserValue => _userDefinedValueSelector[^1] - '1';

    internal bool SingleFrame => _acquisitionMode == "SingleFrame";

    /// <summary>Limited by the frame rate setting when enabled, by the exposure time and by the sensor's row readout.</summary>
    internal double ResultingFrameRate =>
        Math.Min(Math.Min(_acquisitionFrameRateEnable ? _acquisitionFrameRate : double.MaxValue, 1e6 / _exposureTime),
            200000.0 / (_height * _binningVertical));

    public void Open()
    {
        _sinceOpen.Restart();
        CameraOpened?.Invoke(this, EventArgs.Empty);
    }

    public void Close()
    {
        StreamGrabber.Stop();
        _sinceOpen.Reset();
    }

    public void Dispose()
    {
        Close();
    }

    /// <summary>The ROI keeps covering the same sensor area: offset and size scale by oldBinning / newBinning.</summary>
    private static (long Offset, long Size) Rescale(long offset, long size, long oldBinning, long newBinning, long sensor, long increment)
    {
        var full = sensor / newBinning / increment * increment;
        size = Math.Clamp(size * oldBinning / newBinning / increment * increment, increment, full);
        offset = Math.Min(offset * oldBinning / newBinning / increment * increment, (full - size) / increment * increment);
        return (offset, size);
    }

    /// <summary>A scene of a bright band across the middle sensor rows and stripes across the columns; a pixel sums
    /// binning x binning sensor pixels, its signal grows with the exposure time and saturates at 4095.</summary>
    internal byte[] Frame()
    {
        int width = (int)_width, height = (int)_height;
        var rows = new double[height];
        var columns = new double[width];
        for (var r = 0; r < height; r++)
        {
            var y = (_offsetY + r) * _binningVertical + (_binningVertical - 1) / 2.0;
            var d = (y - _device.SensorHeight / 2.0) / (_device.SensorHeight / 5.0);
            rows[r] = (0.2 + 0.8 * Math.Exp(-d * d)) * _binningVertical * _exposureTime * 0.4;
        }
        for (var c = 0; c < width; c++)
        {
            var x = (_offsetX + c) * _binningHorizontal + (_binningHorizontal - 1) / 2.0;
            columns[c] = (0.55 + 0.45 * Math.Sin(x * Math.PI / 100)) * _binningHorizontal;
        }

        var mono8 = _pixelFormat == "Mono8";
        var data = new byte[width * height * (mono8 ? 1 : 2)];
        for (var r = 0; r < height; r++)
        {
            for (var c = 0; c < width; c++)
            {
                var value = (int)Math.Min(4095, rows[r] * columns[c]);
                var i = r * width + c;
                if (mono8)
                {
                    data[i] = (byte)(value >> 4);
                }
                else
                {
                    data[2 * i] = (byte)value;
                    data[2 * i + 1] = (byte)(value >> 8);
                }
            }
        }
        return data;
    }
}

public class StreamGrabber(Camera camera)
{
    private readonly Stopwatch _clock = new();
    private TimeSpan _lastFrame;
    private long _imageNumber, _framesSinceStart;

    public void Start()
    {
        _clock.Restart();
        _lastFrame = TimeSpan.Zero;
        _framesSinceStart = 0;
    }

    public void Stop()
    {
        _clock.Reset();
    }

    /// <summary>Waits for the next frame, one frame period after the previous one.</summary>
    public GrabResult RetrieveResult(int timeoutMs, TimeoutHandling timeoutHandling)
    {
        if (!_clock.IsRunning)
            throw new InvalidOperationException("The stream grabber is not started");
        var due = _lastFrame + TimeSpan.FromSeconds(1 / camera.ResultingFrameRate);
        var wait = camera.SingleFrame && _framesSinceStart > 0 ? TimeSpan.MaxValue : due - _clock.Elapsed;
        if (wait > TimeSpan.FromMilliseconds(timeoutMs))
        {
            Thread.Sleep(timeoutMs);
            throw new TimeoutException($"No frame within {timeoutMs} ms");
        }
        if (wait > TimeSpan.Zero)
            Thread.Sleep(wait);
        _lastFrame = wait > TimeSpan.Zero ? due : _clock.Elapsed;
        _framesSinceStart++;
        return new GrabResult(camera.Frame(), ++_imageNumber);
    }
}

public sealed class GrabResult(object pixelData, long imageNumber) : IDisposable
{
    public bool GrabSucceeded => true;

    public object PixelData { get; } = pixelData;

    public long ImageNumber { get; } = imageNumber;

    public void Dispose()
    {
    }
}
