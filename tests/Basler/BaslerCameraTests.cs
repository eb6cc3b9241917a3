/*
 * Tests the Basler camera driver against the cameras reported under the two names below. Open
 * stores the camera for disposal, installs a frame callback that appends each frame's number and
 * bytes to _frames, and calls Initialize with the given key/value settings. The tests then read
 * back the geometry, limits, wavelength list and captured frames that the driver reports. Dispose
 * releases whichever camera was opened and removes the temporary wavelength file, which the
 * wavelength tests write or delete first.
 */
using Basler;
using Jallavia.Hardware.Basler.Cameras;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Xunit;

namespace Tests.Basler;

public class BaslerCameraTests : IDisposable
{
    /// <summary>
    /// These are the device names that GetAvailableDevices returns, and the value that CameraType
    /// picks a camera by; the listing test expects the USB camera before the GigE one.
    /// </summary>
    private const string UsbCamera = "USB3Vision sim1936u - 22000002";
    private const string GigECamera = "Basler sim1280g - 22000003";
    /// <summary>
    /// Path.GetTempFileName creates an empty file at once, so a test that needs no file deletes it
    /// first, as the default-wavelength test does.
    /// </summary>
    private readonly string _wavelengthFile = Path.GetTempFileName();
    private readonly List<(long Number, byte[] Data)> _frames = new();
    private BaslerCamera _camera;

    private T Open<T>(T camera, params (string Key, object Value)[] settings) where T : BaslerCamera
    {
        _camera = camera;
        // The callback always returns true, which OnFrame hands back to the driver, so capture is
        // never asked to stop from here.
        camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            _frames.Add((number, data.Data));
            return true;
        });
        // ToDictionary throws on a repeated key, so each setting may be given only once per call.
        camera.Initialize(new CommandArgs(settings.ToDictionary(s => s.Key, s => s.Value)));
        return camera;
    }

    public void Dispose()
    {
        // _camera stays null in tests that never call Open, such as the device listing.
        // File.Delete does not throw for a file that is already gone.
        _camera?.Dispose();
        File.Delete(_wavelengthFile);
    }

    [Fact]
    public void GetAvailableDevicesNamesDriverTypeOrVendorThenModelAndSerial()
    {
        Assert.Equal([UsbCamera, GigECamera], BaslerCamera.GetAvailableDevices(new CommandArgs()));
    }

    [Fact]
    public void InitializeOpensTheCameraBySerialAndConfiguresMono12BinningAndFrameRateEnable()
    {
        var camera = Open(new BaslerCamera(null), ("CameraType", GigECamera), ("BinningSpatial", "2"), ("BinningSpectral", "4"));
        // With spatial binning 2 and spectral binning 4, the expected 640 × 256 matches a 1280 ×
        // 1024 sensor, the same 1024 rows the capture test sees unbinned.
        Assert.Equal((640, 256, 2, 4), (camera.ImageWidth, camera.ImageHeight, camera.BinningSpatial, camera.BinningSpectral));
        // 4095 is 2¹² − 1, the largest Mono12 value.
        Assert.Equal(4095, camera.MaxSignal);
        Assert.Equal(100, camera.FrameRate);
        Assert.InRange(camera.Temperature, 29, 43);
    }

    [Fact]
    public void InitializeWithASerialNoCameraHasThrows()
    {
        Assert.ThrowsAny<Exception>(() => Open(new BaslerCamera(null), ("CameraType", "Basler sim1280g - 12345678")));
    }

    [Fact]
    public void ExposureFrameRateAndBinningAreCorrectedToWhatTheCameraAccepts()
    {
        var camera = Open(new BaslerCamera(null), ("CameraType", GigECamera));
        camera.IntegrationTime = 20000;
        camera.FrameRate = 30;
        Assert.Equal((20000f, 30f), (camera.IntegrationTime, camera.FrameRate));
        // The expected 50 equals 1e6 / 20000, so the requested 500 is cut to what the current
        // integration time allows.
        camera.FrameRate = 500;
        Assert.Equal(50, camera.FrameRate);
        camera.IntegrationTime = 1e9f;
        Assert.Equal(1e7f, camera.IntegrationTime);
        camera.BinningSpectral = 3;
        // A spatial binning of 7 is corrected to 4, which gives 1280 / 4 = 320 columns. A spectral
        // binning of 3 is kept and yields the expected 340 rows.
        camera.BinningSpatial = 7;
        Assert.Equal((3, 340, 4, 320), (camera.BinningSpectral, camera.ImageHeight, camera.BinningSpatial, camera.ImageWidth));
    }

    [Fact]
    public void WavelengthsAreTheFileLinesAtTheBandStride()
    {
        File.WriteAllLines(_wavelengthFile, Enumerable.Range(0, 512).Select(i => (400 + i) + ",5"));
        var bands = Open(new BaslerCamera(null), ("CameraType", GigECamera), ("BinningSpectral", "4"), ("WavelengthFile", _wavelengthFile)).Wavelengths.Split(';');
        Assert.Equal(256, bands.Length);
        Assert.Equal(["400.5", "402.5", "910.5"], new[] { bands[0], bands[1], bands[^1] });
    }

    [Fact]
    public void WavelengthFileWithFewerLinesThanBandsRepeatsItsFirstLine()
    {
        // Three lines cannot cover 256 bands, so every band takes the first line, "450,25" read as
        // 450.25. The other two lines are ignored.
        File.WriteAllLines(_wavelengthFile, ["450,25", "460", "470"]);
        var bands = Open(new BaslerCamera(null), ("CameraType", GigECamera), ("BinningSpectral", "4"), ("WavelengthFile", _wavelengthFile)).Wavelengths.Split(';');
        Assert.Equal(Enumerable.Repeat("450.25", 256), bands);
    }

    [Fact]
    public void WavelengthsWithoutAFileSpreadEvenlyFrom360()
    {
        File.Delete(_wavelengthFile);
        var bands = Open(new BaslerCamera(null), ("CameraType", GigECamera), ("WavelengthFile", _wavelengthFile)).Wavelengths.Split(';');
        // With no file, each of the 1024 unbinned rows is its own band, spaced 640 / 1024 = 0.625
        // apart from 360. Band 1 is 360.625, and band 1023 is 999.375, shown as 999.4.
        Assert.Equal(1024, bands.Length);
        Assert.Equal(["360", "360.6", "361.2", "999.4"], new[] { bands[0], bands[1], bands[2], bands[^1] });
    }

    [Fact]
    public void CaptureFrameDeliversNumberedMono12FramesThatFollowTheExposure()
    {
        var camera = Open(new BaslerCamera(null), ("CameraType", GigECamera), ("BinningSpatial", "2"));
        // The exposure is changed between two CaptureFrame calls without restarting capture, so
        // the second frame must already use 4000.
        camera.IntegrationTime = 2000;
        camera.PreCaptureFrames();
        camera.CaptureFrame();
        camera.IntegrationTime = 4000;
        camera.CaptureFrame();
        camera.PostCaptureFrames();

        // The frame numbers the driver hands to the callback start at 1, not 0.
        Assert.Equal([1L, 2L], _frames.Select(f => f.Number));
        // 640 binned columns × 1024 rows × 2 bytes per Mono12 sample.
        Assert.All(_frames, f => Assert.Equal(640 * 1024 * 2, f.Data.Length));
        var sums = _frames.Select(f => Enumerable.Range(0, f.Data.Length / 2).Sum(i => (long)BitConverter.ToUInt16(f.Data, 2 * i))).ToArray();
        // Doubling the exposure must double the summed counts to within 1 %, so the frame has no
        // fixed offset that would skew the ratio.
        Assert.InRange(sums[1] / (double)sums[0], 1.99, 2.01);
        // Each sample is read as a little-endian UInt16, and none may exceed the Mono12 maximum.
        Assert.True(_frames.All(f => Enumerable.Range(0, f.Data.Length / 2).All(i => BitConverter.ToUInt16(f.Data, 2 * i) <= 4095)));
    }

    [Fact]
    public void ResononCameraTakesImagerRoiAndWavelengthPolynomialFromTheUserValues()
    {
        // Only CameraType is passed in. The model, the 900 × 300 region, binning 2, the
        // wavelengths and the RGB bands must all come from values stored in the camera itself.
        var camera = Open(new ResononBaslerCamera(null), ("CameraType", UsbCamera));
        Assert.Equal(("Pika L", 900, 300, 2), (camera.GetCameraType, camera.ImageWidth, camera.ImageHeight, camera.BinningSpectral));
        var bands = camera.Wavelengths.Split(';');
        Assert.Equal(300, bands.Length);
        Assert.Equal(["531.15", "532.17", "837.32"], new[] { bands[0], bands[1], bands[^1] });
        Assert.Equal("107,19,0", camera.RgbBands);
    }
}
