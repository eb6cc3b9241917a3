using Jallavia.Breeze.Api.ErrorHandling;
using Jallavia.Hardware.Device.Devices.Cameras.IDS;
using Jallavia.Hardware.IDS;
using peak.core;
using Xunit;

namespace Tests.IDS;

/// <summary>
/// xUnit builds a new instance for every test, so each test starts from a fresh device with default
/// node values.
/// </summary>
public class NodeMapServiceTests
{
    private readonly Device _device = new("4104000123");
    private readonly NodeMapService _service;

    public NodeMapServiceTests()
    {
        _service = new NodeMapService(new IDSCamera(_device)) { NodeMap = _device.RemoteNodeMap };
    }

    [Fact]
    public void SetValueWritesFloatIntegerBooleanAndEnumNodesRoundedDownToTheIncrement()
    {
        _service.SetValue("ExposureTime", 123.7f);
        _service.SetValue("Width", 1030);
        _service.SetValue("ReverseX", true);
        _service.SetValue("PixelFormat", "Mono12");
        // Writes round down to the increment above the minimum. ExposureTime (min 10, step 0.5):
        // 123.7 becomes 123.5. Width (min 16, step 4): 1030 becomes 16 + 253 × 4 = 1028.
        Assert.Equal(123.5f, _service.GetValueFloat("ExposureTime"));
        Assert.Equal(1028, _service.GetValueInt("Width"));
        Assert.True(_service.GetValueBool("ReverseX"));
        Assert.Equal("Mono12", _service.GetCurrentEnumValue("PixelFormat"));
    }

    [Fact]
    public void SetValueClampsToTheRangeAndKeepsValuesOfNodesWithoutIncrement()
    {
        _service.SetValue("ExposureTime", 3.7f);
        _service.SetValue("Width", 5000);
        _service.SetValue("AcquisitionFrameRate", 33.3f);
        // Out-of-range writes clamp: 3.7 goes to the minimum 10 and 5000 to the maximum 2048.
        // AcquisitionFrameRate has no increment, so 33.3 stays as written.
        Assert.Equal(10f, _service.GetValueFloat("ExposureTime"));
        Assert.Equal(2048, _service.GetValueInt("Width"));
        Assert.Equal(33.3f, _service.GetValueFloat("AcquisitionFrameRate"));
    }

    [Fact]
    public void SetValueMaximumWritesTheMaximumOfIntegerAndFloatNodesOnly()
    {
        _service.SetValue("Width", 1024);
        // This is set before SetValueMaximum, so the frame-rate maximum asserted below is taken
        // with this exposure in place.
        _service.SetValue("ExposureTime", 100000f);
        _service.SetValueMaximum("Width");
        _service.SetValueMaximum("AcquisitionFrameRate");
        _service.SetValueMaximum("ReverseX");
        Assert.Equal(2048, _service.GetValueInt("Width"));
        Assert.Equal(10f, _service.GetValueFloat("AcquisitionFrameRate"));
        // A boolean node has no maximum, so ReverseX keeps its default false.
        Assert.False(_service.GetValueBool("ReverseX"));
    }

    [Fact]
    public void GetValueReadsEachNodeType()
    {
        Assert.Equal(1536, _service.GetValueInt("Height"));
        Assert.True(_service.GetValueLong("Timestamp") > 0);
        Assert.Equal(10000f, _service.GetValueFloat("ExposureTime"));
        Assert.Equal("4104000123", _service.GetValueString("DeviceSerialNumber"));
        Assert.False(_service.GetValueBool("ReverseX"));
        Assert.Equal("Mono8", _service.GetCurrentEnumValue("PixelFormat"));
    }

    [Fact]
    public void ExecuteCommandRunsItAndEnumEntriesOfLockedNodesAreLeftAlone()
    {
        _service.ExecuteCommand("AcquisitionStart");
        Assert.True(_device.Acquiring);
        // While acquiring, PixelFormat is locked and the write is dropped without an exception.
        _service.SetValue("PixelFormat", "Mono10");
        Assert.Equal("Mono8", _service.GetCurrentEnumValue("PixelFormat"));

        _service.ExecuteCommand("AcquisitionStop");
        _service.SetValue("PixelFormat", "Mono10");
        Assert.Equal("Mono10", _service.GetCurrentEnumValue("PixelFormat"));
    }

    [Fact]
    public void GetDataTypeSettingsGivesRangesAndFollowsTheGainSelector()
    {
        Assert.Equal(new Jallavia.Hardware.Device.Devices.Cameras.Camera.DataTypeSettings(true, 16, 2048, 4), _service.GetDataTypeSettings("Width"));
        Assert.Equal((true, 10d, 1000000d, 0.5), Tuple(_service.GetDataTypeSettings("ExposureTime")));
        // Gain ranges depend on the selector entry: AnalogAll gives 1–4 and DigitalAll gives 1–8,
        // neither with an increment (NaN).
        Assert.Equal((true, 1d, 4d, double.NaN), Tuple(_service.GetDataTypeSettings("AnalogAll")));
        Assert.Equal((true, 1d, 8d, double.NaN), Tuple(_service.GetDataTypeSettings("DigitalAll")));
        // Nodes without a range report false and NaN for every bound.
        Assert.Equal((false, double.NaN, double.NaN, double.NaN), Tuple(_service.GetDataTypeSettings("ReverseX")));
        Assert.Equal((false, double.NaN, double.NaN, double.NaN), Tuple(_service.GetDataTypeSettings("Gamma")));
    }

    /// <summary>
    /// Value-tuple equality counts NaN as equal to NaN, so the NaN fields can be asserted directly.
    /// </summary>
    private static (bool, double, double, double) Tuple(Jallavia.Hardware.Device.Devices.Cameras.Camera.DataTypeSettings s)
    {
        return (s.IsRange, s.Min, s.Max, s.Increment);
    }

    [Fact]
    public void HasNodeIsFalseForMissingNodesAndOnErrors()
    {
        Assert.True(_service.HasNode("Width"));
        Assert.False(_service.HasNode("NoSuchNode"));
        _device.Close();
        // Errors from the closed device make HasNode return false rather than throw.
        Assert.False(_service.HasNode("Width"));
    }

    [Fact]
    public void InvalidHandleReopensTheCameraAndRetries()
    {
        _device.Close();
        _service.SetValue("ExposureTime", 200f);
        // The device is closed again before the read, so both the write and the read go through
        // the reopen-and-retry path.
        _device.Close();
        Assert.Equal(200f, _service.GetValueFloat("ExposureTime"));
        Assert.True(_device.IsOpen);
    }

    [Fact]
    public void IoErrorOnReadBecomesCodedException()
    {
        // A disconnected device gives an I/O error, which reaches the caller as a CodedException
        // carrying IDSError.
        _device.Connected = false;
        var e = Assert.Throws<CodedException>(() => _service.GetValueFloat("ExposureTime"));
        Assert.Equal(CodedMessage.IDSError, e.Code);
    }

    [Fact]
    public void MissingNodeThrowsCodedException()
    {
        Assert.Throws<CodedException>(() => _service.GetValueFloat("NoSuchNode"));
        Assert.Throws<CodedException>(() => _service.SetValue("NoSuchNode", 1f));
    }
}
