using System;
using System.IO.Ports;
using System.Threading;
using Command.BaseClass;
using CommandsPD4I;
using NLog;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Devices.Serial;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.InnoSpec;

/// <summary>
/// StepperTable NT.
/// </summary>
public partial class StepperTableNtMotor : MotorDriver
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly ComMotorCommands _motor = new();
    private bool _isHoming;
    private bool _positionError;
    private readonly AutoResetEvent _detectFinishAbortEvent = new(false);
    private StepperTableNTMotorHelper.FactorySetting _factorySetting;

    public enum DriverDirection
    {
        Left = 0,
        Right = 1,
        NotSupported = -1
    }

    public enum RampType
    {
        Trapezoidal = 0,
        Sinusoidal = 1,
        JerkFree = 2
    }

    public enum PositionType
    {
        Relative = 1,
        Absolute = 2,
        Homing = 4,
        NotSupported = -1
    }

    public override float ScanMargin => 0.05f;

    /// <summary>
    /// Factory SpeedMax is in the same thousandths as positions, so 20000 gives 20 mm/s.
    /// </summary>
    public override float MaxSpeedMm => _factorySetting.SpeedMax / 1000.0f;

    /// <summary>
    /// Gets the mm/s.
    /// </summary>
    public float Speed => _motor.GetMaxFrequency() / 1000.0f;

    /// <summary>
    /// Returns the position in mm.
    /// </summary>
    public override float Position => _motor.GetPosition() / 1000.0f;

    /// <summary>
    /// Gives the controller ramp value from the speed step and acceleration time in ms, clamped to
    /// 1..65535. With start 500, max 5000 and 200 ms the step is 4500, 4500/200 + 11.7 = 34.2, and
    /// (3000/34.2)² gives 7694, the value Initialize sets.
    /// </summary>
    private static int CalculateRamp(int speedStart, int speedMax, double accTime)
    {
        var delta = Math.Max(0, speedMax - speedStart);
        // An acceleration time of zero or below falls back to 200 ms, which also keeps the
        // division defined.
        var tacc = accTime > 0 ? accTime : 200d; // Default to 200 ms.
        var ramp = (int)(Math.Pow(3000 / ((delta / tacc) + 11.7), 2));
        return Math.Max(1, Math.Min(65535, ramp));
    }

    /// <summary>
    /// Only a position error flagged by DetectRunFinished triggers a homing move; the flag is
    /// cleared after the move, so an exception from Move leaves it set for the next call.
    /// </summary>
    public override bool CheckPositionError(float movementSpeed, Time timeout)
    {
        if (_positionError)
        {
            Move(0, MotorDriveMode.Homing, Direction, movementSpeed, timeout);
            _positionError = false;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Detect run finish is a blocking call with a polling interval of 100 ms.
    /// When the run is finished position error is checked, if one is detected the
    /// motor will stop and the position is reset to the expected end position.
    /// </summary>
    /// <param name="endPosition">The position the motor should have finished on.</param>
    private void DetectRunFinished(int endPosition)
    {
        try
        {
            // Polls every 100 ms until Stop or Dispose sets the abort event or one of the exit
            // conditions below is met.
            while (!_detectFinishAbortEvent.WaitOne(100))
            {
                if (_motor.ErrorFlag)
                    throw StepperTableNTMotorHelper.CreateMotorException(_motor, "Motor returned an error during movement");

                if (_isHoming)
                {
                    // During homing, being ready alone is not enough: the motor must also report
                    // the reference position, and position errors are not checked.
                    if (_motor.IsMotorReady() && _motor.IsAtReferencePosition())
                        break;
                    continue;
                }

                // Position error needs to be checked before we check for Motor ready as the motor might stop it its operation.
                if (_motor.HasPositionError())
                {
                    _positionError = true;
                    var position = _motor.GetPosition();
                    // Stop sets the abort event; the loop ends with the break below, so the signal
                    // stays set until the next Move clears it.
                    Stop();
                    // Set the X position to expected end position.
                    _motor.ResetPositionError(false, endPosition);
                    Logger.Warn($"Motor returned an position error at position: {position}, resetting position using end position {endPosition}");
                    break;
                }

                if (_motor.IsMotorReady())
                    break;
            }
        }
        finally
        {
            // Runs on every exit, including the error exception, so the running and homing states
            // never stay set.
            IsRunning = false;
            _isHoming = false;
        }
    }

    /// <summary>
    /// Convert from mm to steps.
    /// </summary>
    /// <param name="mm">mm.</param>
    /// <returns>Steps.</returns>
    private static int StepsRequired(float mm) => (int)Math.Abs(mm * 1000);

    /// <summary>
    /// Convert from mm/s to fr/s.
    /// </summary>
    /// <param name="mmpsec">mm/s.</param>
    /// <returns>fr/s.</returns>
    private static int SpeedDesired(float mmpsec) => (int)(mmpsec * 1000);

    private static DriverDirection GetDirection(MotorDirection direction) => direction switch
    {
        MotorDirection.Right => DriverDirection.Right,
        MotorDirection.Left => DriverDirection.Left,
        _ => DriverDirection.NotSupported,
    };

    private static PositionType GetPositionType(MotorDriveMode driveMode) => driveMode switch
    {
        MotorDriveMode.Relative => PositionType.Relative,
        MotorDriveMode.Absolute => PositionType.Absolute,
        MotorDriveMode.Homing => PositionType.Homing,
        _ => PositionType.NotSupported,
    };

    /// <summary>
    /// This call also cancels any homing.
    /// </summary>
    /// <param name="stopDemo">Passed on to the base implementation.</param>
    public override bool Stop(bool stopDemo = true)
    {
        base.Stop(stopDemo);
        var result = _motor.QuickStopTravelProfile();
        // Wakes DetectRunFinished so it stops polling the halted run.
        _detectFinishAbortEvent.Set();
        return result;
    }

    public override void Initialize(CommandArgs arguments)
    {
        var portNumber = arguments.GetValue<int>("SerialPort", -1);
        var baudRate = arguments.GetValue<int>("BaudRate", 115200);
        Direction = ParseDirection(arguments);
        (var port, _factorySetting) = StepperTableNTMotorHelper.DetectSerialPort(portNumber, baudRate);
        SerialPortName = port.Name;
            
        _motor.SelectedPort = SerialPortName;
        _motor.Baudrate = baudRate;
        _motor.MotorAddresse = _factorySetting.Id;

        //Setup
        MotorOperation(() => _motor.SetStepMode(254), "StepMode");
        MotorOperation(() => _motor.SetFeedConstNum(_factorySetting.DistancePerTurn), "FeedConstNum");
        MotorOperation(() => _motor.SetFeedConstDenum(1), "FeedConstDenum");
        MotorOperation(() => _motor.SetLimitSwitchBehavior(2, 8, 1024, 4096), "LimitSwitchBehavior");
        MotorOperation(() => _motor.SetInput1Selection(Command.Constants.InputSelection.ExtRef), "Input1Selection");
        MotorOperation(() => _motor.SetInput2Selection(Command.Constants.InputSelection.ExtRef), "Input2Selection");
        MotorOperation(() => _motor.SetInput3Selection(Command.Constants.InputSelection.ExtRef), "Input3Selection");
        MotorOperation(() => _motor.SetInput4Selection(Command.Constants.InputSelection.ExtRef), "Input4Selection");
        MotorOperation(() => _motor.SetInput5Selection(Command.Constants.InputSelection.ExtRef), "Input5Selection");
        MotorOperation(() => _motor.SetInput6Selection(Command.Constants.InputSelection.ExtRef), "Input6Selection");

        // The position error is cleared only after the input setup and before the motion
        // parameters, using the current position so the controller's coordinate is kept.
        if (_motor.HasPositionError())
        {
            // On first run after firmware was flashed the position error will be reported.
            _motor.ResetPositionError(false, _motor.GetPosition());
        }

        MotorOperation(() => _motor.SetPositionType((int)PositionType.Relative), "PositionType");
        MotorOperation(() => _motor.SetSteps(10000), "Steps"); // Always overwritten by move.
        MotorOperation(() => _motor.SetDirectionReverse(false), "DirectionReverse");
        MotorOperation(() => _motor.SetDirection((int)DriverDirection.Left), "Direction"); // Always overwritten by move.
        MotorOperation(() => _motor.SetStartFrequency(500d), "StartFrequency");
        MotorOperation(() => _motor.SetMaxFrequency(5000), "MaxFrequency"); // Always overwritten by move.
        MotorOperation(() => _motor.SetRamp(7694), "Ramp");
        MotorOperation(() => _motor.SetBrakeRamp(0), "BrakeRamp");
        MotorOperation(() => _motor.SetBreak(0d), "Break"); // (default: 0; range: 0 bis 100) The analog output can be used for blocking the motor when the motor is stopped. Here the current scaling factor is set.
        MotorOperation(() => _motor.SetRepeat(1), "SetRepeat");
        MotorOperation(() => _motor.SetRampType((int)RampType.Trapezoidal), "RampType");
        MotorOperation(() => _motor.SetMaxFrequency2(5000), "MaxFrequency2");
        MotorOperation(() => _motor.SetJerk(1), "Jerk");
        MotorOperation(() => _motor.SetBrakeJerk(0), "BrakeJerk");
        MotorOperation(() => _motor.SetNextOperation(0), "NextOperation");

    }

    public override void Dispose()
    {
        _detectFinishAbortEvent.Set();
        // The port is taken from the motor settings and disposed there; Close after Dispose has no
        // further effect.
        var port = _motor.SerialPortSetting.GetSerialPort();
        if (port != null)
        {
            port.Dispose();
            port.Close();
        }
    }

    private static void MotorOperation(Func<bool> operation, string message)
    {
        if (!operation())
            throw new Exception("SMCI error: " + message);
    }
}
