using ixberel;
using Stubs.LucidControlModule;
using Xunit;

namespace Tests.Ixberel;

public class IxberelTests
{
    /// <summary>
    /// Each setup step is asserted, so a failed connection shows at the step that broke rather than
    /// at the first I/O call.
    /// </summary>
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
        // The third argument is the serial number the module reports. Without it, as for the AO4
        // module below, the module reports 12345678.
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
        // Once closed, identity getters throw instead of returning the identity read earlier.
        Assert.Throws<InvalidOperationException>(() => serial.GetDeviceSnr());
        // This is built with only the interface type, and the port name is set afterwards. Open
        // must still reach the same module.
        var named = new LucidControlDO4(ComInterface.SERIAL);
        Assert.True(named.SetPortName("COM11"));
        Assert.True(named.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, named.Identify(0));
        Assert.Equal(4711u, named.GetDeviceSnr());
        named.Close();

        using var tcpModule = new SimulatedModule("AO4", 0x1100).ListenTcp(4101);
        var tcp = OpenTcp(new LucidControlAO4(ComInterface.SOCKET), 4101);
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.Identify(0));
        Assert.Equal(LucidControl.DeviceClass.AO4, tcp.GetDeviceClass());
        // The AO4 module built with 0x1100 reports the current range named here.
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
        // The module records a set digital output as 1.0.
        Assert.Equal(1.0, module.GetValue(2));
        var value = new ValueDI1();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(2, value));
        Assert.True(value.GetValue());

        var channels = new[] { true, false, true, true };
        // Only selected channels are written. Channel 1 keeps false and channel 2 is overwritten
        // from true to false, giving true, false, false, true.
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIoGroup(channels, new[] { new ValueDI1(true), new ValueDI1(true), new ValueDI1(false), new ValueDI1(true) }));
        var values = new ValueDI1[4];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(new[] { true, true, true, true }, values));
        Assert.Equal(new[] { true, false, false, true }, values.Select(v => v.GetValue()));
        device.Close();

        using var dido = new SimulatedModule("DI4DO4").AttachSerial("COM15");
        var combined = new LucidControlDI4DO4("COM15");
        Assert.True(combined.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, combined.SetIo(5, new ValueDI1(true)));
        Assert.Equal(1.0, dido.GetValue(5));
        // On the combined module, channel 5 is an output, and GetParamValue reads back the value
        // just set.
        Assert.Equal(IoReturn.IO_RETURN_OK, combined.GetParamValue(5, value));
        Assert.True(value.GetValue());
        combined.Close();
    }

    [Fact]
    public void SetsAndReadsBackAnalogOutputsAsVoltsAmpsAndRaw()
    {
        using var volts = new SimulatedModule("AO4", 0x1001).AttachSerial("COM13");
        var device = new LucidControlAO4("COM13");
        Assert.True(device.Open());
        // The value is written as a 4-byte value and read back as 2-byte and raw values. The
        // channel holds one voltage whatever width is used.
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(1, new ValueVOS4(2.5)));
        Assert.Equal(2.5, volts.GetValue(1), 6);
        var mv = new ValueVOS2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(1, mv));
        Assert.Equal(2.5, mv.GetVoltage(), 6);
        var raw = new ValueANU2();
        // Raw counts match V / 10 × 65535 rounded to nearest: 2.5 V gives 16383.75, which becomes
        // 16384.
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
        var selected = new[] { true, false, true, false };
        var currents = new[] { new ValueCUS4(0.004), new ValueCUS4(), new ValueCUS4(0.02), new ValueCUS4() };
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.SetIoGroup(selected, currents));
        var read = new ValueCUS2[4];
        Assert.Equal(IoReturn.IO_RETURN_OK, tcp.GetIoGroup(new[] { true, true, true, true }, read));
        // Channels 1 and 3 were not selected. Channel 1 reads 0 and channel 3 keeps the 0.015 from
        // the single write above.
        Assert.Equal(new[] { 0.004, 0.0, 0.02, 0.015 }, read.Select(v => v.GetCurrent()));
        tcp.Close();
    }

    [Fact]
    public void ReadsDigitalInputsAndCountersOneChannelAndAGroup()
    {
        using var module = new SimulatedModule("DI8").ListenTcp(4104);
        // Three edges on channel 0 end at level 1 with two rising edges counted. Channel 7 gets
        // one rising edge and channel 6 none.
        module.SetInput(0, 1);
        module.SetInput(0, 0);
        module.SetInput(0, 1);
        module.SetInput(7, 1);
        var device = OpenTcp(new LucidControlDI8(ComInterface.SOCKET), 4104);
        var level = new ValueDI1();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(0, level));
        Assert.True(level.GetValue());
        var count = new ValueCNT2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(0, count));
        Assert.Equal(2, count.GetValue());
        // channels 0 and 7: the mask needs its second byte
        var selected = new[] { true, false, false, false, false, false, true, true };
        var levels = new ValueDI1[8];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(selected, levels));
        Assert.Equal(new[] { true, false, true }, new[] { levels[0], levels[6], levels[7] }.Select(v => v.GetValue()));
        var counts = new ValueCNT2[8];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(selected, counts));
        Assert.Equal(new[] { 2, 0, 1 }, new[] { counts[0], counts[6], counts[7] }.Select(v => v.GetValue()));
        device.Close();

        using var dido = new SimulatedModule("DI4DO4").AttachSerial("COM16");
        dido.SetInput(3, 1);
        var combined = new LucidControlDI4DO4("COM16");
        Assert.True(combined.Open());
        // Channel 3 of the combined module is an input. The value objects from above are reused
        // and overwritten.
        Assert.Equal(IoReturn.IO_RETURN_OK, combined.GetIo(3, level));
        Assert.True(level.GetValue());
        Assert.Equal(IoReturn.IO_RETURN_OK, combined.GetIo(3, count));
        Assert.Equal(1, count.GetValue());
        combined.Close();
    }

    [Fact]
    public void ReadsAnalogInputsAsRawVoltsOrAmps()
    {
        using var volts = new SimulatedModule("AI4", 0x1001).ListenTcp(4105);
        volts.SetInput(2, 7.5);
        var device = OpenTcp(new LucidControlAI4(ComInterface.SOCKET), 4105);
        var raw = new ValueANU2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(2, raw));
        // 7.5 / 10 × 65535 = 49151.25, which becomes 49151.
        Assert.Equal(49151, raw.GetValue()); // 7.5 V of 0-10 V
        var mv = new ValueVOS2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(2, mv));
        Assert.Equal(7.5, mv.GetVoltage(), 6);
        var group = new ValueVOS4[4];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(new[] { false, true, true, false }, group));
        // Channel 1 has no input set and reads 0.
        Assert.Equal(new[] { 0.0, 7.5 }, new[] { group[1], group[2] }.Select(v => v.GetVoltage()));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamNrSamples(2, false, 16));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamNrSamples(2, out ushort nrSamples));
        Assert.Equal(16, nrSamples);
        // The module stores the sample count low byte first: 16 is stored as 16, 0.
        Assert.Equal(new byte[] { 16, 0 }, volts.GetParameter(0x1113, 2));
        device.Close();

        using var amps = new SimulatedModule("AI8", 0x1110).ListenTcp(4106);
        amps.SetInput(7, 0.012);
        var current = OpenTcp(new LucidControlAI8(ComInterface.SOCKET), 4106);
        var ua = new ValueCUS4();
        Assert.Equal(IoReturn.IO_RETURN_OK, current.GetIo(7, ua));
        Assert.Equal(0.012, ua.GetCurrent(), 9);
        current.Close();
    }

    [Fact]
    public void ReadsRtdInputsAsResistanceOrTemperature()
    {
        using var module = new SimulatedModule("RI8", 0x1000).ListenTcp(4107);
        module.SetInput(7, 1.385055); // PT1000 at 100 °C
        var device = OpenTcp(new LucidControlRI8(ComInterface.SOCKET), 4107);
        var resistance = new ValueRMU2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(7, resistance));
        Assert.Equal(1.4, resistance.GetResistance(), 6); // nearest 0.1 kΩ
        var temperature = new ValueTMS2();
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIo(7, temperature));
        Assert.Equal(100.0, temperature.GetTemperature(), 6);
        var group = new ValueTMS4[8];
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetIoGroup(new[] { true, false, false, false, false, false, false, true }, group));
        // Channel 0 was never set and reads 0.
        Assert.Equal(new[] { 0.0, 100.0 }, new[] { group[0], group[7] }.Select(v => v.GetTemperature()));
        device.Close();
    }

    [Fact]
    public void GetsAndSetsChannelAndModuleParametersVolatileAndPersistent()
    {
        using var module = new SimulatedModule("DO4").ListenTcp(4108);
        var device = OpenTcp(new LucidControlDO4(ComInterface.SOCKET), 4108);
        // The bool argument chooses persistent storage. False changes only the running value,
        // which a restart drops.
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamCycleTime(1, false, 100000));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamCycleTime(1, out uint cycleTime));
        Assert.Equal(100000u, cycleTime);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamDutyCycle(1, true, 250));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamMode(1, false, LucidControlDO.LCDOMode.CYCLE));
        // This stores the mode already set, CYCLE, as persistent without naming it again.
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamMode(1, true)); // keeps the mode set, now persistent
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamFlagInverted(1, false, true));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamFlagInverted(1, out bool inverted));
        Assert.True(inverted);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetParamFlagSignalCommand(false, true));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamFlagSignalCommand(out bool signal));
        Assert.True(signal);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamFlagMeasSysTemp(out bool measure));
        Assert.False(measure);

        // After the restart the volatile settings are gone: cycle time is back to 0 and inverted
        // is back to false. The persistent duty cycle 250 and mode CYCLE remain.
        Assert.Equal(IoReturn.IO_RETURN_OK, device.InternRestart(false));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamCycleTime(1, out cycleTime));
        Assert.Equal(0u, cycleTime);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamDutyCycle(1, out ushort dutyCycle));
        Assert.Equal(250, dutyCycle);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamMode(1, out LucidControlDO.LCDOMode mode));
        Assert.Equal(LucidControlDO.LCDOMode.CYCLE, mode);
        Assert.Equal(IoReturn.IO_RETURN_OK, device.GetParamFlagInverted(1, out inverted));
        Assert.False(inverted);
        device.Close();
    }

    [Fact]
    public void ConvertsBetweenSiValuesAndWireCounts()
    {
        // Wire counts per type: VOS4 is in µV, VOS2 in mV, CUS2 in mA, CUS4 in µA, TMS2 in 0.1 °C,
        // TMS4 in 0.01 °C, and RMU2 in steps of 0.1.
        Assert.Equal(1.5, new ValueVOS4(1500000).GetVoltage());
        Assert.Equal(-0.25, new ValueVOS2((short)-250).GetVoltage());
        Assert.Equal(0.015, new ValueCUS2((short)15).GetCurrent());
        Assert.Equal(0.0125, new ValueCUS4(12500).GetCurrent());
        Assert.Equal(-12.5, new ValueTMS2((short)-125).GetTemperature());
        Assert.Equal(21.37, new ValueTMS4(2137).GetTemperature());
        Assert.Equal(12.3, new ValueRMU2((ushort)123).GetResistance());

        // SI to wire truncates toward zero: what the module receives shows it
        using var module = new SimulatedModule("AO4", 0x1011).AttachSerial("COM17");
        var device = new LucidControlAO4("COM17");
        Assert.True(device.Open());
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(0, new ValueVOS2(1.2349)));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(1, new ValueVOS2(-1.2349)));
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(2, new ValueVOS4(-0.0000019)));
        // 1.2349 V becomes 1234 mV, −1.2349 V becomes −1234 mV rather than −1235, and −0.0000019 V
        // becomes −1 µV.
        Assert.Equal(new[] { 1.234, -1.234, -0.000001 }, new[] { module.GetValue(0), module.GetValue(1), module.GetValue(2) });
        device.Close();
    }

    [Fact]
    public void DeviceErrorStatusIsReturnedAndTheLinkStaysInStep()
    {
        using var dido = new SimulatedModule("DI4DO4").AttachSerial("COM18");
        var combined = new LucidControlDI4DO4("COM18");
        Assert.True(combined.Open());
        var values = Enumerable.Range(0, 8).Select(_ => new ValueDI1(true)).ToArray();
        var inputAndOutput = new[] { true, false, false, false, true, false, false, false };
        // Channel 0 is an input, so the whole group is refused and output 4 stays 0. The Identify
        // that follows checks that the error reply was read completely and the next exchange lines
        // up.
        Assert.Equal(IoReturn.IO_RETURN_INV_IOCH, combined.SetIoGroup(inputAndOutput, values));
        Assert.Equal(0.0, dido.GetValue(4));
        Assert.Equal(IoReturn.IO_RETURN_OK, combined.Identify(0));
        combined.Close();

        using var amps = new SimulatedModule("AO4", 0x1100).ListenTcp(4109);
        var device = OpenTcp(new LucidControlAO4(ComInterface.SOCKET), 4109);
        Assert.Equal(IoReturn.IO_RETURN_INV_P2, device.SetIo(0, new ValueVOS4(2.5))); // volts to a current output
        Assert.Equal(IoReturn.IO_RETURN_OK, device.SetIo(0, new ValueCUS2(0.01)));
        Assert.Equal(0.01, amps.GetValue(0), 9);
        device.Close();
    }

    [Fact]
    public void MissingOrShortReplyIsAnErrorStatus()
    {
        // With no reply bytes at all, the call returns an error status instead of throwing or
        // blocking.
        var silent = new LucidControlDI4(new ReplyCom());
        Assert.Equal(IoReturn.IO_RETURN_ERR_INTERNAL, silent.GetIo(0, new ValueDI1()));
        var shortPayload = new LucidControlAI4(new ReplyCom(0x00, 0x02, 0x10)); // two bytes announced, one sent
        Assert.Equal(IoReturn.IO_RETURN_ERR_INTERNAL, shortPayload.GetParamNrSamples(0, out _));
    }

    // A transport that hands out the given reply bytes and then nothing, as when a device stops answering.
    private sealed class ReplyCom(params byte[] reply) : Com
    {
        private readonly Queue<byte> _reply = new(reply);

        /// <summary>
        /// This reports every byte as sent and discards the request.
        /// </summary>
        public override int Write(byte[] data) => data.Length;

        /// <summary>
        /// This returns fewer bytes than asked once the queued reply runs out, and 0 from then on.
        /// </summary>
        public override int Read(byte[] data, int len)
        {
            int n = 0;
            while (n < len && _reply.TryDequeue(out var b))
            {
                data[n++] = b;
            }
            return n;
        }

        public override bool Open() => true;
        public override bool Close() => true;
        public override bool SetReadTimeout(int timeout) => true;
        public override bool isOpened() => true;
    }

    [Fact]
    public void ChannelOutOfRangeThrowsBeforeAnythingIsSent()
    {
        using var module = new SimulatedModule("DO4").ListenTcp(4110);
        int requests = 0;
        // This counts exchanges. The count must stay 0 because every call below is rejected before
        // sending.
        module.Exchanged += (_, _) => requests++;
        var device = OpenTcp(new LucidControlDO4(ComInterface.SOCKET), 4110);
        Assert.Throws<ArgumentException>(() => device.SetIo(4, new ValueDI1(true)));
        Assert.Throws<ArgumentException>(() => device.GetParamCycleTime(4, out _));
        // An eight-channel mask on a four-channel module is refused as a whole.
        Assert.Throws<ArgumentException>(() => device.GetIoGroup(new bool[8], new ValueDI1[8]));
        // This module is never opened, because the input-channel check must run before any port
        // access.
        var dido = new LucidControlDI4DO4("COM19");
        Assert.Throws<ArgumentException>(() => dido.SetIo(2, new ValueDI1(true))); // an input
        device.Close();
        Assert.Equal(0, requests);
    }

    [Fact]
    public void IdentifyBeforeOpenThrowsAndIdentityIsUnknownUntilIdentified()
    {
        using var module = new SimulatedModule("AO4").ListenTcp(4111);
        var device = new LucidControlAO4(ComInterface.SOCKET);
        device.SetServerName("127.0.0.1");
        device.SetServerPort(4111);
        // Identify before Open throws IOException, and identity getters throw until an Identify
        // succeeds, even after Open.
        Assert.Throws<IOException>(() => device.Identify(0));
        Assert.Throws<InvalidOperationException>(() => device.GetDeviceClass());
        Assert.True(device.Open());
        Assert.Throws<InvalidOperationException>(() => device.GetDeviceTypeName());
        Assert.Equal(IoReturn.IO_RETURN_OK, device.Identify(0));
        Assert.Equal(LucidControlAO.DeviceType.AO_0_10, device.GetDeviceType());
        device.Close();

        var unopened = new LucidControlDO4("COM19");
        Assert.Throws<IOException>(() => unopened.Identify(0));
        var nobody = new LucidControlDO4(ComInterface.SOCKET);
        nobody.SetServerName("127.0.0.1");
        nobody.SetServerPort(4199);
        // Nothing listens on 4199, so Open reports false rather than throwing.
        Assert.False(nobody.Open());
    }
}
