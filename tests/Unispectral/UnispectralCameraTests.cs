/*
 * These tests drive UnispectralCamera through its public properties and capture calls and check
 * what it reports back. Open builds a camera and passes key/value settings plus an optional
 * progress recorder to Initialize. Capture installs a frame callback that copies every frame, then
 * runs PreCaptureFrames and CaptureFrame in that order. The assertions cover band selection, how
 * exposure and frame rate are tied, gain scaling, dark and white reference frames, and the console
 * output of UnispectralLib.Main.
 */
using Jallavia.Breeze.Api.Util;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Unispectral;
using Xunit;

namespace Tests.Unispectral;

/// <summary>UnispectralCamera and UnispectralLib against the native stand-in UnispectralWrapper.dll.</summary>
public class UnispectralCameraTests
{
    /// <summary>
    /// Records every InfoText assignment in order, so a test can compare the whole message
    /// sequence. Reading InfoText returns the latest message, or null before any is set.
    /// </summary>
    private sealed class Progress : IBreezeProgress
    {
        public readonly List<string> Texts = new();
        public string InfoText { get => Texts.LastOrDefault(); set => Texts.Add(value); }
        public void SetIndeterminate(bool indeterminate) { }
        public CancellationToken Token => CancellationToken.None;
    }

    /// <summary>
    /// The setting pairs become a dictionary, so passing the same key twice makes ToDictionary
    /// throw before Initialize runs.
    /// </summary>
    private static UnispectralCamera Open(IBreezeProgress progress = null, params (string Key, object Value)[] values)
    {
        var camera = new UnispectralCamera(null);
        camera.Initialize(new CommandArgs(values.ToDictionary(v => v.Key, v => v.Value), progress));
        return camera;
    }

    /// <summary>One CaptureFrame (after PreCaptureFrames); returns copies of the frames it gave.</summary>
    private static List<(long Number, ushort[] Samples)> Capture(UnispectralCamera camera)
    {
        var frames = new List<(long, ushort[])>();
        camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            // size is a byte count and each sample is two bytes. For example, two bands of 1280
            // pixels give 5120 bytes and 2560 samples. Copying into a new array gives each
            // recorded frame its own storage.
            var samples = new ushort[size / 2];
            Buffer.BlockCopy(data.Data, 0, samples, 0, size);
            frames.Add((number, samples));
            return true;
        });
        camera.PreCaptureFrames();
        camera.CaptureFrame();
        return frames;
    }

    [Fact]
    public void ListsTheCamera()
    {
        Assert.Equal(new[] { "Monarch II" }, UnispectralCamera.GetAvailableDevices(new CommandArgs()));
    }

    [Fact]
    public void InitializeConnectsWithProgressAndSelectsAllBands()
    {
        var progress = new Progress();
        using var camera = Open(progress, ("CameraType", "Monarch II"), ("Gain", "1.5"));

        Assert.Equal(new[] { "Initializing camera controller", "Initializing camera" }, progress.Texts);
        Assert.Equal("Monarch II", camera.GetCameraType);
        // With no SpectralRoi setting, all ten bands are selected and ImageHeight is 10, one row
        // per band.
        Assert.Equal("1;1;1;1;1;1;1;1;1;1", camera.SpectralROI);
        Assert.Equal(camera.AllWavelengths, camera.Wavelengths);
        Assert.Equal(10, camera.ImageHeight);
        Assert.Equal(1.5f, camera.Gain);
        Assert.Equal(10, camera.FrameRate);
    }

    [Fact]
    public void SpectralRoiChoosesTheBands()
    {
        using var camera = Open(null, ("SpectralRoi", "0;1;0;1;0;0;0;0;0;1"));
        // The ones at positions 2, 4 and 10 select these three wavelengths, so ImageHeight drops
        // to 3.
        Assert.Equal("736;782;920", camera.Wavelengths);
        Assert.Equal(3, camera.ImageHeight);
        Assert.Equal("0;1;0;1;0;0;0;0;0;1", camera.SpectralROI);
        Assert.Equal("1,1,2", camera.RgbBands);

        // The single value "1" is expanded back to all ten bands, as the following asserts show.
        camera.SpectralROI = "1";
        Assert.Equal(10, camera.ImageHeight);
        Assert.Equal("1;1;1;1;1;1;1;1;1;1", camera.SpectralROI);
        Assert.Equal("2;5;7", camera.RgbBands);
    }

    [Fact]
    public void ReadsAndSetsExposureFrameRateGainAndTemperature()
    {
        using var camera = Open();
        // Frame rate and integration time are reciprocal in microseconds: 1,000,000 / 50000 gives
        // 20, and a frame rate of 25 gives 40000.
        camera.IntegrationTime = 50000;
        Assert.Equal(20, camera.FrameRate);
        Assert.Equal(50000, camera.IntegrationTime);
        camera.FrameRate = 25;
        Assert.Equal(40000, camera.IntegrationTime);
        camera.Gain = 3;
        Assert.Equal(3, camera.Gain);
        Assert.InRange(camera.Temperature, 25, 35);
        // A gain of zero is rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => camera.Gain = 0);
    }

    [Fact]
    public void OneCaptureGives1024LineFramesOfTheSelectedBandsFollowingExposureAndGain()
    {
        using var camera = Open(null, ("SpectralRoi", "1;0;0;0;0;0;0;0;0;1"));
        camera.FrameRate = 20;
        var first = Capture(camera);
        camera.Gain = 2;
        var second = Capture(camera);

        // One capture yields 1024 frames numbered 0 to 1023. Each frame holds 1280 samples per
        // selected band, with the bands stored one after another.
        Assert.Equal(Enumerable.Range(0, 1024).Select(i => (long)i), first.Select(f => f.Number));
        Assert.All(first, f => Assert.Equal(1280 * 2, f.Samples.Length));
        Assert.All(first[0].Samples, s => Assert.InRange(s, (ushort)1, (ushort)1023));
        // The second selected band, the tenth wavelength, carries more signal than the first.
        Assert.True(first[0].Samples.Skip(1280).Sum(s => s) > first[0].Samples.Take(1280).Sum(s => s));
        Assert.NotEqual(first[0].Samples, first[1].Samples);
        for (var i = 0; i < first[5].Samples.Length; i++)
        {
            // Doubling the gain doubles each sample; the allowance of one covers rounding.
            Assert.InRange(second[5].Samples[i], 2 * first[5].Samples[i], 2 * first[5].Samples[i] + 1);
        }
    }

    [Fact]
    public void CapturesAfterTheBandSelectionGrows()
    {
        using var camera = Open(null, ("SpectralRoi", "0;0;0;0;1;0;0;0;0;0"));
        var one = Capture(camera);
        camera.SpectralROI = "1";
        var all = Capture(camera);

        Assert.Equal(1024, one.Count);
        Assert.Equal(1280, one[0].Samples.Length);
        Assert.Equal(1024, all.Count);
        Assert.Equal(1280 * 10, all[0].Samples.Length);
        // Band 5 captured alone matches the fifth 1280-sample block of the ten-band frame, which
        // starts at offset 4 * 1280 = 5120.
        Assert.Equal(one[7].Samples, all[7].Samples.Skip(4 * 1280).Take(1280));
        Assert.All(all[1023].Samples, s => Assert.InRange(s, (ushort)1, (ushort)1023));
    }

    [Fact]
    public void DarkAndWhiteReferenceFramesAreSynthetic()
    {
        using var camera = Open(null, ("DarkReferenceValue", "64"), ("SpectralRoi", "1;1;0;0;0;0;0;0;0;0"));
        // With the shutter closed, a capture gives one frame filled with DarkReferenceValue
        // instead of 1024 frames.
        camera.CloseShutter();
        var dark = Capture(camera);
        // The WhiteReference state also gives one frame, and every sample in it has the same
        // constant value.
        camera.State = StateType.WhiteReference;
        var white = Capture(camera);
        camera.OpenShutter();
        var light = Capture(camera);

        Assert.Single(dark);
        Assert.All(dark[0].Samples, s => Assert.Equal(64, s));
        Assert.Single(white);
        Assert.All(white[0].Samples, s => Assert.Equal(921, s));
        Assert.Equal(1024, light.Count);
    }

    [Fact]
    public void MainRunsTheWrapperSelfTest()
    {
        var output = new StringWriter();
        // The original writer is restored in finally, so output from later tests is not left
        // redirected if Main throws.
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            UnispectralLib.Main();
        }
        finally
        {
            Console.SetOut(console);
        }

        var lines = output.ToString().Split(Environment.NewLine);
        Assert.Contains("ExposureTime: 100", lines);
        Assert.Contains("Gain: 1", lines);
        // Skips to the first line starting with "0,". It expects that line, then "LUT IN USE",
        // then the same line again.
        Assert.Equal(new[] { "0,0,0,1,0,1,0,0,0,1", "LUT IN USE", "0,0,0,1,0,1,0,0,0,1" }, lines.SkipWhile(l => !l.StartsWith("0,")).Take(3));
    }
}
