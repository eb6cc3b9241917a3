using System.Net;
using System.Net.Http;
using System.Text;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Solravio.Jallavia;
using Stubs.SolravioServer;
using Xunit;

namespace Tests.Solravio;

/// <summary>SolravioCamera against the camera stand-in on 127.0.0.1 (HTTP 5000, frame stream 12345).</summary>
public class SolravioCameraTests
{
    private static CommandArgs Args(params (string Key, object Value)[] values) =>
        new(values.ToDictionary(v => v.Key, v => v.Value));

    private static SolravioCamera Open(params (string Key, object Value)[] values)
    {
        var camera = new SolravioCamera(null);
        camera.Initialize(Args(values.Append(("Host", "127.0.0.1")).ToArray()));
        return camera;
    }

    /// <summary>Starts a capture that keeps copies of the frames and their numbers.</summary>
    private static List<(long Number, byte[] Data)> StartCapture(SolravioCamera camera)
    {
        var frames = new List<(long, byte[])>();
        camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            frames.Add((number, data.Data.Take(size).ToArray()));
            return true;
        });
        camera.FrameRate = 200;
        camera.PreCaptureFrames();
        return frames;
    }

    private static long SampleSum(byte[] data) =>
        Enumerable.Range(0, data.Length / 2).Sum(i => (long)BitConverter.ToUInt16(data, 2 * i));

    [Fact]
    public void DiscoversTheCameraAtHost()
    {
        using var server = new CameraServer();
        Assert.Equal(new[] { "Oculus" }, SolravioCamera.GetAvailableDevices(Args(("Host", "127.0.0.1"))));
    }

    [Fact]
    public async Task DiscoversNothingAtAHostThatIsNotACamera()
    {
        Assert.Empty(SolravioCamera.GetAvailableDevices(Args(("Host", "127.0.0.1"))));

        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:5000/");
        listener.Start();
        var answered = listener.GetContextAsync().ContinueWith(t =>
        {
            t.Result.Response.OutputStream.Write(Encoding.UTF8.GetBytes("<html><body>Printer status</body></html>"));
            t.Result.Response.Close();
        });
        Assert.Empty(SolravioCamera.GetAvailableDevices(Args(("Host", "127.0.0.1"))));
        await answered.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void InitializeSetsFormatBandsAndBinningAndKeepsARejectedBinningAsWarning()
    {
        using var server = new CameraServer();
        using var camera = Open(("PixelFormat", "byte"), ("SpectralRoi", "1;0;1;1"), ("BinningSpatial", "2"), ("BinningSpectral", "3"));

        Assert.Equal(CameraServer.SensorHeight, camera.AllWavelengths.Split(';').Length);
        Assert.Equal("400;430.77;446.15", camera.Wavelengths);
        Assert.Equal(3, camera.ImageHeight);
        Assert.Equal(32, camera.ImageWidth);
        Assert.Equal(255, camera.MaxSignal);
        Assert.Equal(DataSize._8bit, camera.DataSize);
        Assert.Equal(2, camera.BinningSpatial);
        Assert.Equal(1, camera.BinningSpectral);
        Assert.Equal("Spectral Binning=Failed to set Spectral Binning (Vertical)", camera.Warnings);
        Assert.Equal("2,2,2", camera.RgbBands);

        camera.BinningSpectral = 2;
        Assert.Equal("", camera.Warnings);
    }

    [Fact]
    public void ReadsAndSetsExposureFrameRateRoiAndBinning()
    {
        using var server = new CameraServer();
        using var camera = Open();
        Assert.Equal(65535, camera.MaxSignal);

        camera.IntegrationTime = 1500;
        camera.FrameRate = 50;
        camera.SpatialROI = "8;40";
        camera.SpectralROI = "0;1;1";
        camera.BinningSpatial = 4;
        Assert.Equal(1500, camera.IntegrationTime);
        Assert.Equal(50, camera.FrameRate);
        Assert.Equal("8;40", camera.SpatialROI);
        Assert.Equal("0;1;1" + string.Concat(Enumerable.Repeat(";0", CameraServer.SensorHeight - 3)), camera.SpectralROI);
        Assert.Equal(8, camera.ImageWidth);
        Assert.Equal(2, camera.ImageHeight);

        camera.SpectralROI = "1";
        camera.SpatialROI = "";
        camera.BinningSpectral = 2;
        Assert.Equal(string.Join(";", Enumerable.Repeat("1", CameraServer.SensorHeight)), camera.SpectralROI);
        Assert.Equal("0;64", camera.SpatialROI);
        Assert.Equal(16, camera.ImageWidth);
        Assert.Equal(20, camera.ImageHeight);
        Assert.Throws<SolravioClientException>(() => camera.BinningSpatial = 3);
    }

    [Fact]
    public void CapturesFramesOfTheCurrentGeometryAfterDiscardingTheFirst20()
    {
        using var server = new CameraServer();
        using var camera = Open(("SpectralRoi", "0;1;1;1"));
        var frames = StartCapture(camera);
        camera.CaptureFrame();
        camera.CaptureFrame();
        camera.PostCaptureFrames();

        Assert.Equal(new long[] { 20, 21 }, frames.Select(f => f.Number));
        Assert.All(frames, f => Assert.Equal(64 * 3 * 2, f.Data.Length));
        Assert.NotEqual(frames[0].Data, frames[1].Data);
        Assert.Equal(0, server.OpenStreams);
    }

    [Fact]
    public void FramesArrivingInSmallSegmentsKeepTheirNumbers()
    {
        using var server = new CameraServer { SegmentSize = 3 };
        using var camera = Open(("PixelFormat", "byte"), ("SpectralRoi", "1;0"), ("BinningSpatial", "4"));
        var frames = StartCapture(camera);
        camera.CaptureFrame();
        camera.CaptureFrame();
        camera.PostCaptureFrames();

        Assert.Equal(new long[] { 20, 21 }, frames.Select(f => f.Number));
        Assert.All(frames, f => Assert.Equal(16, f.Data.Length));
    }

    [Fact]
    public void ChangingExposureDuringCaptureReconnectsAndFramesFollowIt()
    {
        using var server = new CameraServer();
        using var camera = Open();
        var frames = StartCapture(camera);
        camera.CaptureFrame();
        camera.IntegrationTime = 2000;
        camera.CaptureFrame();
        camera.PostCaptureFrames();

        Assert.Equal(new long[] { 20, 0 }, frames.Select(f => f.Number));
        var before = SampleSum(frames[0].Data);
        var after = SampleSum(frames[1].Data);
        Assert.InRange(after, 2 * before - 64 * 40, 2 * before + 64 * 40);
        Assert.Equal(2000, camera.IntegrationTime);
    }

    [Fact]
    public void SettingExposureWhileTheStreamIsOpenReportsBusy()
    {
        using var server = new CameraServer();
        using var camera = Open();
        StartCapture(camera);
        using var http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:5000") };

        var error = Assert.Throws<SolravioClientException>(() => new SolravioClient(http).SetExposure(3000));
        Assert.StartsWith("Must stop camera capture", error.Message);
        camera.PostCaptureFrames();
        Assert.Equal(1000, camera.IntegrationTime);
    }
}
