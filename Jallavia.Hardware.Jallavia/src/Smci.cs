/*
 * Base for motor drivers that talk to a stepper controller through ComMotorCommands. Move maps and
 * checks the requested mode and direction, lets the subclass check homing, sends position type,
 * direction and step count, and starts the travel profile. It then blocks in DetectRunFinished
 * until the controller reports ready or an error, the timeout passes, or Stop or Dispose signals
 * _resetEvent. _moveLock guards IsRunning so a move cannot start while another runs. Initialize
 * only reads and stores the connection settings.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using CommandsPD4I;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public abstract class Smci : MotorDriver
{
    #region Enums

    /// <summary>
    /// Move sends these values to the controller through int casts, so they must keep their
    /// numbers; NotSupported only marks a rejected input.
    /// </summary>
    public enum DriverDirection
    {
        Left = 0,
        Right = 1,
        NotSupported = -1,
    }

    public enum PositionType
    {
        Relative = 1,
        Absolute = 2,
        Homing = 4,
        NotSupported = -1,
    }

    public enum RampType
    {
        Trapezoidal = 0,
        Sinusoidal = 1,
        JerkFree = 2,
    }

    #endregion

    #region Private fields

    protected readonly ComMotorCommands Motor;
    /// <summary>
    /// Stop and Dispose set it to end DetectRunFinished's wait early; an AutoResetEvent stays set
    /// until a wait consumes it.
    /// </summary>
    private readonly AutoResetEvent _resetEvent;
    /// <summary>
    /// Move holds it for its whole wait, and DetectRunFinished takes it again in its finally;
    /// Monitor locks are reentrant, so the same thread does not deadlock.
    /// </summary>
    private readonly object _moveLock;

    #endregion

    #region Public Members

    public int SerialPort { protected get; set; }
    public int BaudRate { protected get; set; }
    public int MotorAddress { protected get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="Smci"/> class.
    /// </summary>
    protected Smci()
    {
        Motor = new();
        _resetEvent = new AutoResetEvent(false);
        Direction = default;
        _moveLock = new object();
        Handle = this;
    }

    public override void Dispose()
    {
        // Only wakes a Move that is waiting; nothing else is released here.
        _resetEvent.Set();
    }

    public MotorDriver Handle { get; }

    public void Run()
    {
    }

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    public virtual float Speed => 1;

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <value>
    /// The position.
    /// </value>
    public override float Position => Motor.GetPosition();

    /// <summary>
    /// Moves the motor to the specified location and waits until the movement has finished.
    /// </summary>
    /// <param name="location">The target location.</param>
    /// <param name="driveMode"></param>
    /// <param name="direction"></param>
    /// <param name="speed"></param>
    /// <param name="timeout"></param>
    /// <exception cref="System.InvalidOperationException">The motor is already running!</exception>
    /// <exception cref="System.InvalidOperationException">The specified drive mode is not supported.</exception>
    /// <exception cref="System.InvalidOperationException">The specified direction is not supported</exception>
    /// <exception cref="System.Exception">Could not start travel profile</exception>
    public override void Move(float location,
                              MotorDriveMode driveMode,
                              MotorDirection direction,
                              float speed,
                              Time timeout)
    {
#pragma warning disable
        lock (_moveLock) {
            // A caller blocked on the lock behind a running Move finds IsRunning false once that
            // Move returns.
            if (IsRunning) {
                throw new InvalidOperationException("The motor is already running!");
            }

            PositionType positionType = GetPositionType(driveMode);

            if (positionType == PositionType.NotSupported) {
                throw new InvalidOperationException("The specified drive mode is not supported");
            }

            DriverDirection driverDirection = GetDirection(direction);
            if (driverDirection == DriverDirection.NotSupported) {
                throw new InvalidOperationException("The specified direction is not supported");
            }

            // Runs after both mappings succeed and before any command is sent to the controller.
            VerifyHoming(positionType, driverDirection);

            // A false result becomes an exception that carries the controller's error text;
            // settings sent before it stay sent.
            if (!Motor.SetPositionType((int) positionType)) {
                throw CreateMotorException("Set position returned false");
            }

            if (!Motor.SetDirection((int) driverDirection)) {
                throw CreateMotorException("Set direction returned false");
            }

            if (!Motor.SetSteps(StepsRequired(location))) {
                throw CreateMotorException("Set steps returned false");
            }

            // A Stop or Dispose made while no move ran must not end this move's wait.
            _resetEvent.Reset();
            if (!Motor.StartTravelProfile()) {
                throw new Exception("Could not start travel profile");
            }

            // Set only after the profile starts, so a failed start leaves IsRunning false.
            Direction = direction;
            IsRunning = true;
            DetectRunFinished(timeout);
        }
#pragma warning restore
    }
    private Exception CreateMotorException(string message)
    {
        string errorMessage;
        // Reading the error text is itself a controller call; if it throws, "None" is used so the
        // original message is still reported.
        try {
            errorMessage = Motor.ErrorMessageString;
        }
        catch {
            errorMessage = "None";
        }
        return new Exception($"SMCI: {message}\nMotor driver error: {errorMessage}");
    }
    
    private void DetectRunFinished(Time timeout)
    {
        var watch = Stopwatch.StartNew();
        try {
            // Polls every 100 ms, and a signalled event ends the loop normally, as after Stop. The
            // error flag is checked before readiness and the timeout last, e.g. a 5 s timeout
            // fails on the first poll after 5 s with the motor not ready.
            while (!_resetEvent.WaitOne(100)) {
                if (Motor.ErrorFlag) {
                    throw CreateMotorException("Motor returned an error during movement.");
                }
                if (Motor.IsMotorReady()) {
                    return;
                }
                if (watch.Elapsed > timeout.TimeSpan) {
                    throw new TimeoutException("SMCI: the move did not finish within " + timeout);
                }
            }
        }
        finally { 
            // IsRunning is cleared on every exit: ready, signal, error or timeout.
            lock (_moveLock) {
                IsRunning = false;
            }
        }
    }


    protected abstract void VerifyHoming(PositionType posType, DriverDirection driverDir);


    /// <summary>
    /// Treats the value as a step count and truncates toward zero, e.g. 12.9 gives 12 and -12.9
    /// gives -12.
    /// </summary>
    protected virtual int StepsRequired(float mm)
    {
        return (int) mm;
    }

    /// <summary>
    /// Positive maps to Right (1) and Negative to Left (0); any other value is rejected in Move.
    /// </summary>
    private static DriverDirection GetDirection(MotorDirection direction)
    {
        DriverDirection driverDirection;
        switch (direction) {
            case MotorDirection.Positive:
                driverDirection = DriverDirection.Right;
                break;
            case MotorDirection.Negative:
                driverDirection = DriverDirection.Left;
                break;
            default:
                driverDirection = DriverDirection.NotSupported;
                break;
        }

        return driverDirection;
    }

    /// <summary>
    /// A subclass can override this to reject modes by returning NotSupported.
    /// </summary>
    protected virtual PositionType GetPositionType(MotorDriveMode driveMode)
    {
        PositionType positionType;
        switch (driveMode) {
            case MotorDriveMode.Relative:
                positionType = PositionType.Relative;
                break;
            case MotorDriveMode.Absolute:
                positionType = PositionType.Absolute;
                break;
            case MotorDriveMode.Homing:
                positionType = PositionType.Homing;
                break;
            default:
                positionType = PositionType.NotSupported;
                break;
        }

        return positionType;
    }

    public override bool Stop(bool stopDemo = true)
    {
        base.Stop(stopDemo);
        // The quick stop is sent before the event is set, so the waiting Move returns only after
        // the stop command was issued.
        var res = Motor.QuickStopTravelProfile();
        _resetEvent.Set();
        return res;
    }

    #endregion
    
    public override void Initialize(CommandArgs arguments)
    {
        // -1 marks a missing argument, so an explicit -1 counts as missing: SerialPort is
        // required, BaudRate falls back to 115200 and MotorAddress to 1.
        var serialPort = arguments.GetValue("SerialPort", -1);
        if (serialPort == -1) {
            throw new Exception("SMCI error: Argument SerialPort was not correctly set.");
        }
        SerialPort = serialPort;

        var baudRate = arguments.GetValue("BaudRate", -1);
        BaudRate = baudRate == -1 ? 115200 : baudRate;

        var motorAddress = arguments.GetValue("MotorAddress", -1);
        MotorAddress = motorAddress == -1 ? 1 : motorAddress;
    }
}
