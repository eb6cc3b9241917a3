using System.Diagnostics;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Jallavia.Hardware.InnoSpec;
using Stubs.Pty;
using Stubs.StepperController;
using Xunit;

namespace Tests.InnoSpec;

/// <summary>
/// The NT stepper table against the controller stand-in on COM21, motor address 2 (the second factory setting:
/// SpeedMax 10000, DistancePerTurn 2500).
/// </summary>
public sealed class StepperTableNtMotorTests : IDisposable
{
    private static readonly Time Timeout = new Time.Seconds(30);
    private readonly ControllerSimulation _controller = new("COM21", 2);
    private readonly StepperTableNtMotor _motor = new();

    public void Dispose()
    {
        _motor.Dispose();
        _controller.Dispose();
    }

    /// <summary>
    /// Port "21" names COM21 directly. Without it, Initialize searches for the port, as the next
    /// test shows.
    /// </summary>
    private void Initialize() =>
        _motor.Initialize(new CommandArgs(new Dictionary<string, object> { ["SerialPort"] = "21", ["Direction"] = "Left" }));

    [Fact]
    public void InitializeFindsThePortAndTheMotorAddressAndConfiguresTheController()
    {
        _motor.Initialize(new CommandArgs(new Dictionary<string, object> { ["Direction"] = "Left" }));

        Assert.Equal("COM21", _motor.SerialPortName);
        Assert.Equal(10f, _motor.MaxSpeedMm);
        // After setup the controller holds DistancePerTurn 2500, and Speed is 5 before any move.
        Assert.Equal("ZFN2500", _controller[2].Execute("ZFN"));
        Assert.Equal("ZI67", _controller[2].Execute("ZI6"));
        Assert.Equal(5f, _motor.Speed);
    }

    [Fact]
    public void DetectionRejectsPortsWithoutAMotorOfAKnownAddress()
    {
        using (new PseudoTerminal("COM22", _ => null))
        {
            // There are three distinct failures: a port that never replies, a motor at address 7,
            // and a port that does not exist.
            var silent = Assert.Throws<Exception>(() => StepperTableNTMotorHelper.DetectSerialPort(22, 115200));
            Assert.Equal("SMCI error: No or wrong response.", silent.Message);
        }

        using (new ControllerSimulation("COM23", 7))
        {
            var unknown = Assert.Throws<Exception>(() => StepperTableNTMotorHelper.DetectSerialPort(23, 115200));
            Assert.Equal("SMCI error: Cannot detect motor address.", unknown.Message);
        }

        var missing = Assert.Throws<Exception>(() => StepperTableNTMotorHelper.DetectSerialPort(24, 115200));
        Assert.Equal("SMCI error: Impossible to open serial port.", missing.Message);
    }

    [Fact]
    public void MovesAbsoluteRelativeAndHomeBlockUntilDone()
    {
        Initialize();

        _motor.Move(1.5f, MotorDriveMode.Absolute, MotorDirection.Right, 10, Timeout);
        Assert.False(_controller[2].IsMoving);
        Assert.Equal(1.5f, _motor.Position);
        // Speed follows the speed passed with the last move.
        Assert.Equal(10f, _motor.Speed);

        _motor.Move(0.5f, MotorDriveMode.Relative, MotorDirection.Left, 5, Timeout);
        // A relative move to the Left subtracts: 1.5 − 0.5 = 1.0.
        Assert.Equal(1.0f, _motor.Position);

        _motor.Move(0, MotorDriveMode.Homing, MotorDirection.Left, 10, Timeout);
        Assert.False(_controller[2].IsMoving);
        Assert.Equal("ZS3", _controller[2].Execute("ZS"));
        Assert.Equal(0f, _motor.Position);
        Assert.False(_motor.IsRunning);
    }

    [Fact]
    public async Task StopHaltsARunningMove()
    {
        Initialize();
        var move = Task.Run(() => _motor.Move(50, MotorDriveMode.Absolute, MotorDirection.Right, 10, Timeout));
        // This lets the move get under way before Stop is called.
        Thread.Sleep(300);

        Assert.True(_motor.Stop());

        await move.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.False(_controller[2].IsMoving);
        // The move was stopped part way, past the start and short of 50.
        Assert.InRange(_motor.Position, 0.1f, 45f);
    }

    [Fact]
    public void MoveAfterAnIdleStopStillWaitsForTheRun()
    {
        Initialize();
        // A Stop while idle must not let the next Move return before its run ends.
        _motor.Stop();

        _motor.Move(3, MotorDriveMode.Absolute, MotorDirection.Right, 10, Timeout);

        Assert.False(_controller[2].IsMoving);
        Assert.Equal(3f, _motor.Position);
    }

    [Fact]
    public async Task PositionErrorResetsToTheEndPositionAndCheckPositionErrorHomes()
    {
        Initialize();
        var move = Task.Run(() => _motor.Move(50, MotorDriveMode.Absolute, MotorDirection.Right, 10, Timeout));
        Thread.Sleep(300);
        _controller[2].InjectPositionError();
        await move.WaitAsync(TimeSpan.FromSeconds(5));
        // After the injected position error, the reported position resets to the move's end
        // position, 50.
        Assert.Equal(50f, _motor.Position);

        Assert.True(_motor.CheckPositionError(100, Timeout));
        Assert.Equal(0f, _motor.Position);
        // The homing done by the first check clears the error, so a second check finds none.
        Assert.False(_motor.CheckPositionError(100, Timeout));
    }
}
