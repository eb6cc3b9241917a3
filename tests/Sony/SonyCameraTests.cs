using System.Runtime.InteropServices;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Sony;
using Xunit;

namespace Tests.Sony;

/// <summary>OpenCV's native runtime package is linux-x64 only.</summary>
public sealed class X64FactAttribute : FactAttribute
{
    public X64FactAttribute()
    {
        if (RuntimeInformation.ProcessArchitecture != Architecture.X64)
            Skip = "needs OpenCV's native library, which is shipped for x64 only; this process is " + RuntimeInformation.ProcessArchitecture;
    }
}

/// <summary>SonyCamera against the native stand-in libSonyCameraRemoteSdkWrapper.so (stubs/SonyCameraRemoteSdkWrapper).</summary>
public class SonyCameraTests : IDisposable
{
    private const string Camera = "StandInCam (s/n: 10597059)";
    private sealed class Runtime : IRuntime { }

    // The stand-in reads the process environment natively; .NET's SetEnvironmentVariable does not reach it.
    [DllImport("libc", EntryPoint = "setenv")]
    private static extern int SetNativeEnvironment(string name, string value, int overwrite);
    [DllImport("libc", EntryPoint = "unsetenv")]
    private static extern int UnsetNativeEnvironment(string name);

    private readonly string _home = Directory.CreateTempSubdirectory("sony").FullName;
    private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");

    public SonyCameraTests()
    {
        Environment.SetEnvironmentVariable("HOME", _home);
    }

    public void Dispose()
    {
        UnsetNativeEnvironment("SONY_STANDIN_CAMERAS");
        UnsetNativeEnvironment("SONY_STANDIN_VERSION");
        Environment.SetEnvironmentVariable("HOME", _oldHome);
        Directory.Delete(_home, true);
        Assert.True(SonyLibHandle.IsCleanedUp());
        Assert.Empty(GlobalCameraEvents.Events);
    }

    private static CommandArgs Args(params (string Key, object Value)[] values) =>
        new(values.ToDictionary(v => v.Key, v => v.Value));

    private static SonyCamera Connected()
    {
        var camera = new SonyCamera(new Runtime());
        camera.Initialize(Args(("CameraType", Camera)));
        return camera;
    }

    [Fact]
    public void ListsAttachedCamerasByModelAndSerial()
    {
        SetNativeEnvironment("SONY_STANDIN_CAMERAS", "D10A1B2C3|StandInCam|USB;N0000FF|Other|Network", 1);
        Assert.Equal(new[] { Camera, "Other (s/n: 255)" }, SonyCamera.GetAvailableDevices(Args()));
        Assert.Equal(new[] { "DummySonyCamera" }, SonyCamera.GetAvailableDevices(Args(("UseServerCameraForTest", true))));
    }

    [Fact]
    public void SharedSdkSessionIsReleasedWithTheLastHandle()
    {
        Assert.Equal("1.13.0", ISonyLib.GetSdkVersion());
        var first = SonyLibHandle.OpenLibHandle();
        var second = SonyLibHandle.OpenLibHandle();
        Assert.Same(first.Lib, second.Lib);
        first.Dispose();
        Assert.False(SonyLibHandle.IsCleanedUp());
        second.Dispose();
        Assert.True(SonyLibHandle.IsCleanedUp());
    }

    [Fact]
    public void AnotherSdkVersionIsRefused()
    {
        SetNativeEnvironment("SONY_STANDIN_VERSION", "1.12.0", 1);
        var e = Assert.Throws<NotSupportedException>(() => new SonyCamera(new Runtime()));
        Assert.Contains("1.12.0", e.Message);
    }

    [Fact]
    public void InitializeConnectsBySerialTurnsLiveViewOffAndDownloadsSettingsAndDisposeDisconnects()
    {
        SetNativeEnvironment("SONY_STANDIN_CAMERAS", "D20000FF|Other|USB;D10A1B2C3|StandInCam|USB", 1);
        SCRSDK.CrError? disconnected = null;
        using (var camera = Connected())
        {
            Assert.True(camera.ArePropertiesReady);
            Assert.Single(GlobalCameraEvents.Events).Value.OnDisconnected += (sender, e) => disconnected = e.Error;
            Assert.StartsWith(Path.Join(_home, ".Jallavia", "Breeze", "Sony", "SonyCameraSettings", "DOWNLOADED_SETTINGS_"), camera.LastDownloadedSettingsFilePath);
            Assert.Contains("2 2 100", File.ReadAllLines(camera.LastDownloadedSettingsFilePath));
            using var lib = SonyLibHandle.OpenLibHandle();
            var pointer = Assert.Single(GlobalCameraEvents.Events).Key;
            Assert.Equal(SCRSDK.CrDeviceSetting.CrDeviceSetting_Disable, lib.Lib.GetDeviceSetting(pointer, SCRSDK.SettingKey.Setting_Key_EnableLiveView));
        }
        Assert.Equal(SCRSDK.CrError.CrError_None, disconnected);
    }

    [Fact]
    public void ASerialThatNoCameraHasIsNotConnected()
    {
        using var camera = new SonyCamera(new Runtime());
        Assert.Throws<InvalidOperationException>(() => camera.Initialize(Args(("CameraType", "Other (s/n: 255)"))));
        Assert.Empty(GlobalCameraEvents.Events);
    }

    [Fact]
    public void ReadsPropertiesAndBattery()
    {
        using var camera = Connected();
        Assert.Equal(Enum.GetValues<SCRSDK.CrDevicePropertyCode>(), camera.GetAllDeviceProperties().Select(p => p.Code));
        Assert.Equal(100, camera.GetBatteryPercentageRemaining());
        var battery = camera.GetWholeBatteryStatus().ToDictionary(p => p.Code, p => p.Value);
        Assert.Equal(9, battery.Count);
        Assert.Equal(100UL, battery[SCRSDK.CrDevicePropertyCode.CrDeviceProperty_TotalBatteryRemain]);
        Assert.Equal(SCRSDK.CrDataType.CrDataType_UInt32, camera.GetDriveMode().Type);
    }

    [Fact]
    public void SetDriveModeWaitsForTheCamerasReport()
    {
        using var camera = Connected();
        camera.SetDriveMode(SCRSDK.CrDriveMode.CrDrive_Timer_2s);
        Assert.Equal(new[] { SCRSDK.CrDevicePropertyCode.CrDeviceProperty_DriveMode }, camera.LastChangedCodes);
        Assert.Equal((ulong)SCRSDK.CrDriveMode.CrDrive_Timer_2s, camera.GetDriveMode().Value);
    }

    [Fact]
    public void TakePictureDownloadsTheJpeg()
    {
        using var camera = Connected();
        camera.TakePicture();
        Assert.True(camera.HasCapturedImage);
        Assert.Equal(Path.Join(_home, ".Jallavia", "Breeze", "Sony", "SonyCameraPictures", "CAPTURED_IMAGE_00001.JPG"), camera.LastDownloadedImageFilePath);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(camera.LastDownloadedImageFilePath)[..2]);
        Assert.Equal(99, camera.GetBatteryPercentageRemaining());
    }

    [Fact]
    public void SettingsFileRoundTripsAndABadFileIsRefused()
    {
        using var camera = Connected();
        var first = camera.LastDownloadedSettingsFilePath;
        var upload = Path.Join(_home, "upload.dat");
        File.WriteAllText(upload, "2 2 42\n1 3 1\n");
        camera.UploadSettingsFile(upload);
        Assert.Equal(42, camera.GetBatteryPercentageRemaining());
        Thread.Sleep(1000);
        camera.DownloadSettingsFile();
        Assert.NotEqual(first, camera.LastDownloadedSettingsFilePath);
        Assert.Contains("2 2 42", File.ReadAllLines(camera.LastDownloadedSettingsFilePath));
        File.WriteAllText(upload, "1 2 1\n");
        var e = Assert.Throws<ApplicationException>(() => camera.UploadSettingsFile(upload));
        Assert.Contains("UploadSettingsFile failed. bad line in the settings file", e.Message);
    }

    [X64Fact]
    public void DeliversThePhotoAsLineScanFramesWithWhiteAndDarkReferences()
    {
        using var camera = Connected();
        var frames = new List<ushort[]>();
        camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            frames.Add(MemoryMarshal.Cast<byte, ushort>(data.Data.AsSpan(0, size)).ToArray());
            return true;
        });
        void Capture(int count)
        {
            camera.PreCaptureFrames();
            for (int i = 0; i < count; i++) camera.CaptureFrame();
            camera.PostCaptureFrames();
        }
        camera.CloseShutter();
        Capture(1);
        camera.OnTakeWhiteReference();
        Capture(1);
        camera.OnWhiteReferenceTaken();
        Capture(65);
        Assert.All(frames[0], v => Assert.Equal(0, v));
        Assert.All(frames[1], v => Assert.Equal(255, v));
        const int w = 9504;
        ushort[] row0 = frames[2], row64 = frames[66];
        // Blue: 16 x picture number + row / 64; green rises across the columns; red: exposure (2 s) / 10 ms.
        Assert.InRange(row0[w / 2], 15, 17);
        Assert.InRange(row64[w / 2], 16, 18);
        Assert.True(row64[w / 2] > row0[w / 2]);
        Assert.InRange(row0[w], 0, 2);
        Assert.InRange(row0[2 * w - 1], 253, 255);
        Assert.InRange(row0[2 * w + w / 2], 196, 235);
        Assert.False(File.Exists(camera.LastDownloadedImageFilePath));
    }

    [X64Fact]
    public void AnUnreadablePictureIsRefusedBeforeItsRowsAreCopied()
    {
        WithTestImage(camera =>
        {
            camera.OpenShutter();
            camera.PreCaptureFrames();
            var e = Assert.Throws<ApplicationException>(camera.CaptureFrame);
            Assert.Contains("9504x6336", e.Message);
            camera.PostCaptureFrames();
        });
    }

    [Fact]
    public void TestModeCopiesTheUsersImage()
    {
        WithTestImage(camera =>
        {
            camera.TakePicture();
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(camera.LastDownloadedImageFilePath));
            Assert.Empty(GlobalCameraEvents.Events);
        });
    }

    // A camera in test mode whose picture is TestImages/CAPTURED_IMAGE_00001.JPG of three bytes, no JPEG.
    private static void WithTestImage(Action<SonyCamera> use)
    {
        var folder = Path.Join(Directory.GetCurrentDirectory(), "TestImages");
        Directory.CreateDirectory(folder);
        try
        {
            File.WriteAllBytes(Path.Join(folder, "CAPTURED_IMAGE_00001.JPG"), [1, 2, 3]);
            using var camera = new SonyCamera(new Runtime());
            camera.Initialize(Args(("UseServerCameraForTest", true)));
            use(camera);
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
