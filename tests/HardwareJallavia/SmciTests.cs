using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Jallavia.Hardware.Jallavia;
using Stubs.StepperController;
using Xunit;

namespace Tests.HardwareJallavia;

public class SmciTests
{
    private static CommandArgs Port(int n) => new(new Dictionary<string, object> { ["SerialPort"] = n });

    [Fact]
    public void HeightMotorMovesRelativeAbsoluteAndHomesOnlyToTheLeft()
    {
        using var controller = new ControllerSimulation("COM34", 1);
        using var motor = new IxvaniaInspectorHeightMotor();
        motor.Initialize(Port(34));
        motor.Move(2, MotorDriveMode.Relative, MotorDirection.Positive, 5, Time.TenSeconds);
        Assert.Equal(2f, motor.Position);
        Assert.False(controller[1].IsMoving);
        motor.Move(1, MotorDriveMode.Absolute, MotorDirection.Positive, 5, Time.TenSeconds);
        Assert.Equal(1f, motor.Position);
        Assert.Throws<InvalidOperationException>(() => motor.Move(0, MotorDriveMode.Homing, MotorDirection.Positive, 5, Time.TenSeconds));
        motor.Move(0, MotorDriveMode.Homing, MotorDirection.Negative, 5, Time.TenSeconds);
        Assert.Equal(0f, motor.Position);
        var meta = new MetaDictionary();
        motor.AddSpecificProperties(meta);
        Assert.Equal("0", meta["Height"]);
    }

    [Fact]
    public void AMoveAfterAStopMadeWhileNothingRanWaitsForTheMotor()
    {
        using var controller = new ControllerSimulation("COM35", 1);
        using var motor = new IxvaniaInspectorWhiteRefMotor();
        motor.Initialize(Port(35));
        motor.Stop();
        motor.Move(1.5f, MotorDriveMode.Relative, MotorDirection.Positive, 5, Time.TenSeconds);
        Assert.False(controller[1].IsMoving);
        Assert.Equal(1.5f, motor.Position);
        Assert.False(motor.IsRunning);
    }

    [Fact]
    public void AMoveThatOutlastsItsTimeoutThrows()
    {
        using var controller = new ControllerSimulation("COM38", 1);
        using var motor = new IxvaniaInspectorHeightMotor();
        motor.Initialize(Port(38));
        Assert.Throws<TimeoutException>(() => motor.Move(20, MotorDriveMode.Relative, MotorDirection.Positive, 5, new Time.Seconds(0.5)));
        Assert.True(controller[1].IsMoving);
        Assert.False(motor.IsRunning);
    }
}
