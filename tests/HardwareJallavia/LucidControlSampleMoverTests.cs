/*
 * Checks the LucidControl path of the sample movers against a SimulatedModule on a COMn link. Each
 * test reads the module's channel values after Move and Stop, and one test checks that Initialize
 * fails for a module flagged as faulty.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Jallavia.Hardware.Jallavia;
using Stubs.LucidControlModule;
using Xunit;

namespace Tests.HardwareJallavia;

public class LucidControlSampleMoverTests
{
    private static CommandArgs Args(params (string Key, object Value)[] values) => new(values.ToDictionary(v => v.Key, v => v.Value));

    [Fact]
    public void CurrentOutputGetsTheStartSpeedAndStopLevels()
    {
        using var module = new SimulatedModule("AO4", 0x1100).AttachSerial("COM36");
        using var mover = new GenericSampleMover();
        // GenericSampleMover with MotorInterfaceType "lucidControl" must drive the module exactly
        // as the dedicated mover would.
        mover.Initialize(Args(("MotorInterfaceType", "lucidControl"), ("comPort", "COM36"), ("isDigital", "false"), ("channelStartStop", "1"),
            ("startValue", "0.015"), ("stopValue", "0.004"), ("channelSpeed", "2"), ("valuesSpeed", "0.010")));
        mover.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 1, Time.TenSeconds);
        Assert.True(mover.IsRunning);
        // The start value goes to channel 1 and the speed value to channel 2.
        Assert.Equal((0.015, 0.010), (module.GetValue(1), module.GetValue(2)));
        mover.Stop();
        Assert.False(mover.IsRunning);
        // Stop writes the stop value to the same start/stop channel.
        Assert.Equal(0.004, module.GetValue(1));
    }

    [Fact]
    public void DigitalOutputIsSwitchedOnAndOff()
    {
        using var module = new SimulatedModule("DO4").AttachSerial("COM37");
        using var mover = new LucidControlSampleMover();
        // On a digital module the start and stop values are both 5, yet the output reads 1 after
        // Move and 0 after Stop, so only on and off are written.
        mover.Initialize(Args(("comPort", "COM37"), ("isDigital", "true"), ("channelStartStop", "3"), ("startValue", "5"), ("stopValue", "5")));
        mover.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 1, Time.TenSeconds);
        Assert.Equal(1, module.GetValue(3));
        mover.Stop();
        Assert.Equal(0, module.GetValue(3));
    }

    [Fact]
    public void InitializeFailsWhenTheModuleCannotBeIdentified()
    {
        // Faulty is set before AttachSerial, so identification already fails inside Initialize.
        using var module = new SimulatedModule("AO4", 0x1100) { Faulty = true }.AttachSerial("COM39");
        using var mover = new LucidControlSampleMover();
        Assert.Throws<ArgumentException>(() => mover.Initialize(Args(("comPort", "COM39"), ("isDigital", "false"), ("channelStartStop", "1"),
            ("startValue", "0.015"), ("stopValue", "0.004"))));
    }
}
