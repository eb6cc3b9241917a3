using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.InnoSpec;
using Xunit;

namespace Tests.InnoSpec;

public sealed class InnoSpecCameraTests : IDisposable
{
    private readonly InnoSpecCamera _camera = new(null);
    private readonly string _maskPath = Path.GetTempFileName();
    private readonly List<ushort[]> _frames = new();

    public InnoSpecCameraTests()
    {
        // Each line marks one missing pixel as column,row. Row 10, column 3 must read 0 in every
        // frame.
        File.WriteAllText(_maskPath, "3,10\n100,20\n");
        _camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            // size is in bytes, two per 16-bit sample.
            var samples = new ushort[size / 2];
            Buffer.BlockCopy(data.Data, 0, samples, 0, size);
            _frames.Add(samples);
            return true;
        });
        _camera.Initialize(new CommandArgs(new Dictionary<string, object> { ["MissingPixelsFilePath"] = _maskPath }));
    }

    public void Dispose()
    {
        _camera.Dispose();
        File.Delete(_maskPath);
    }

    private ushort[] Capture()
    {
        _camera.PreCaptureFrames();
        _camera.CaptureFrame();
        _camera.PostCaptureFrames();
        return _frames[^1];
    }

    [Fact]
    public void ListsTheRedEyeAndGivesOneWavelengthPerRowFromTheCubic()
    {
        Assert.Equal(["RedEye"], InnoSpecCamera.GetAvailableDevices(new CommandArgs()));
        var wavelengths = _camera.Wavelengths.Split(';');

        Assert.Equal(_camera.ImageHeight, wavelengths.Length);
        // Row 200: 900 + 520 + 20 − 9.6 = 1430.4, formatted with one decimal.
        Assert.Equal((900.0 + 2.6 * 200 + 0.0005 * 200 * 200 - 0.0000012 * 200 * 200 * 200).ToString("F1"), wavelengths[200]);
    }

    [Fact]
    public void SettingsReadBackInTheDriversUnits()
    {
        _camera.IntegrationTime = 20;
        _camera.FrameRate = 1000;

        Assert.Equal(20f, _camera.IntegrationTime, 3);
        // The requested 1000 is capped. The read-back period is 0.022 s, about 45.45 frames per
        // second, under the maximum of 46.
        Assert.Equal(1 / 0.022f, _camera.FrameRate, 3);
        Assert.Equal(46, _camera.MaximumFrameRate);
        Assert.Equal((256, 320), (_camera.ImageWidth, _camera.ImageHeight));
        Assert.InRange(_camera.Temperature, 19f, 30f);
    }

    [Fact]
    public void FramesFollowExposureShutterAndMask()
    {
        // A frame row holds ImageHeight samples, so this is the row stride.
        var width = _camera.ImageHeight;
        var bright = Capture();
        _camera.IntegrationTime = 5;
        var shorter = Capture();
        _camera.CloseShutter();
        var dark = Capture();

        Assert.Equal(_camera.ImageWidth * width, bright.Length);
        Assert.Equal(0, bright[10 * width + 3]);
        Assert.True(bright[10 * width + 4] > 1000);
        Assert.True(shorter.Average(v => v) < bright.Average(v => v) * 0.7);
        Assert.False(_camera.Shutter);
        // With the shutter closed, the centre pixel (row 128, column 160) still reads about 900,
        // not 0.
        Assert.InRange(dark[128 * width + 160], 880, 920);
        _camera.OpenShutter();
        Assert.True(_camera.Shutter);
    }
}
