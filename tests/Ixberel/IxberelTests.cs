using ixberel;
using Stubs.LucidControlModule;
using Xunit;

namespace Tests.Ixberel;

public class IxberelTests
{
    private static T OpenTcp<T>(T device, int port) where T : LucidControl
    {
        Assert.True(device.SetServerName("127.0.0.1"));
        Assert.True(device.SetServerPort(port));
        Assert.True(device.Open());
        return device;
    }

    [Fact]
    public void OpensIdentifiesAndClosesOverSerialAndTcp()
    {
        using var serialModule = new SimulatedModule("DO4", 0x1100, 4711).AttachSerial("COM11");
        var serial = new LucidControlDO4("COM11");
        Assert.True(serial.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, serial.Identify(0));
        Assert.Equal(LucidControl.DeviceClass.DO4, serial.GetDeviceClass());
        Assert.Equal("DIGITAL OUTPUT 4 CHANNELS", serial.GetDeviceClassName());
        Assert.Equal(LucidControlDO.DeviceType.DO_SPDT, serial.GetDeviceType());
        Assert.Equal(4711u, serial.GetDeviceSnr());
        Assert.Equal(0x0102, serial.GetRevisionFw());
        Assert.True(serial.Close());
        Assert.False(serial.IsOpened());
        Assert.Throws<InvalidOperationException>(() => serial.GetDeviceSnr());

        using var tcpModule = new SimulatedModule("AO4", 0x1100).ListenTcp(4101);
        var tcp = OpenTcp(new LucidControlAO4(ComInterface.SOCKET), 4101);
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.Identify(0));
        Assert.Equal(LucidControl.DeviceClass.AO4, tcp.GetDeviceClass());
        Assert.Equal("0 A ~ 0.02 A", tcp.GetDeviceTypeName());
        Assert.Equal(12345678u, tcp.GetDeviceSnr());
        Assert.True(tcp.Close());
    }

    [Fact]
    public void SwitchesAndReadsBackDigitalOutputs()
    {
        using var module = new SimulatedModule("DO4").AttachSerial("COM12");
        var device = new LucidControlDO4("COM12");
        Assert.True(device.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(2, new ValueDI1(true)));
        Assert.Equal(1.0, module.GetValue(2));
        var value = new ValueDI1();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(2, value));
        Assert.True(value.GetValue());

        var channels = new[] { true, false, true, true };
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIoGroup(channels, new[] { new ValueDI1(true), new ValueDI1(true), new ValueDI1(false), new ValueDI1(true) }));
        var values = new ValueDI1[4];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(new[] { true, true, true, true }, values));
        Assert.Equal(new[] { true, false, false, true }, values.Select(v => v.GetValue()));
        device.Close();
    }

    [Fact]
    public void SetsAndReadsBackAnalogOutputsAsVoltsAmpsAndRaw()
    {
        using var volts = new SimulatedModule("AO4", 0x1001).AttachSerial("COM13");
        var device = new LucidControlAO4("COM13");
        Assert.True(device.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(1, new ValueVOS4(2.5)));
        Assert.Equal(2.5, volts.GetValue(1), 6);
        var mv = new ValueVOS2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(1, mv));
        Assert.Equal(2.5, mv.GetVoltage(), 6);
        var raw = new ValueANU2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(1, raw));
        Assert.Equal(16384, raw.GetValue()); // 2.5 V of 0-10 V
        device.Close();

        using var amps = new SimulatedModule("AO4", 0x1100).ListenTcp(4102);
        var tcp = OpenTcp(new LucidControlAO4(ComInterface.SOCKET), 4102);
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.SetIo(3, new ValueCUS2(0.015)));
        Assert.Equal(0.015, amps.GetValue(3), 9);
        var ua = new ValueCUS4();
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.GetIo(3, ua));
        Assert.Equal(0.015, ua.GetCurrent(), 9);
        tcp.Close();
    }
}
