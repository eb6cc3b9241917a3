using System;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.InnoSpec;

/// <summary>
/// StepperTable NT: the move.
/// </summary>
public partial class StepperTableNtMotor
{
    /// <summary>
    /// Moves the table (absolute, relative or homing) at the given speed in mm/s and blocks until the run is finished.
    /// </summary>
    public override void Move(float location, MotorDriveMode driveMode, MotorDirection direction, float speed, Time timeout)
    {
        var positionType = GetPositionType(driveMode);
        if (positionType == PositionType.NotSupported)
            throw new InvalidOperationException("The specified drive mode is not supported");

        var driverDirection = GetDirection(direction);
        if (driverDirection == DriverDirection.NotSupported)
            throw new InvalidOperationException("The specified direction is not supported");

        var steps = StepsRequired(location);
        var frequency = SpeedDesired(speed);
        MotorOperation(() => _motor.SetPositionType((int)positionType), "PositionType");
        MotorOperation(() => _motor.SetDirection((int)driverDirection), "Direction");
        MotorOperation(() => _motor.SetSteps(steps), "Steps");
        MotorOperation(() => _motor.SetMaxFrequency(frequency), "MaxFrequency");
        MotorOperation(() => _motor.SetRamp(CalculateRamp(500, frequency, 200d)), "Ramp");

        var endPosition = positionType switch
        {
            PositionType.Absolute => steps,
            PositionType.Relative => _motor.GetPosition() + (driverDirection == DriverDirection.Right ? steps : -steps),
            _ => 0
        };

        // A Stop made while nothing ran, or the one after a position error, leaves the abort event set; cleared
        // here so this run is waited for.
        _detectFinishAbortEvent.Reset();
        _isHoming = positionType == PositionType.Homing;
        IsRunning = true;
        if (!_motor.StartTravelProfile())
        {
            IsRunning = false;
            _isHoming = false;
            throw StepperTableNTMotorHelper.CreateMotorException(_motor, "Could not start travel profile");
        }

        DetectRunFinished(endPosition);
    }
}
