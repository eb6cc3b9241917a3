/*
 * Drives a white-reference motor on the Smci base at 200 steps per millimetre. Initialize reads
 * the connection arguments through the base, resets the controller and then sends a trapezoidal
 * relative profile. Its VerifyHoming accepts homing in either direction.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using CommandsPD4I;
using Jallavia.Hardware.Device;

namespace Jallavia.Hardware.Jallavia;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class IxvaniaInspectorWhiteRefMotor : Smci
{
    public override void Initialize(CommandArgs arguments)
    {
        base.Initialize(arguments);
        Motor.SelectedPort = $"COM{SerialPort}";
        Motor.Baudrate = BaudRate;
        Motor.MotorAddresse = MotorAddress;
        // Clears earlier controller settings so only the values below apply; a failed step-mode
        // change aborts initialization.
        Motor.ResetAllSettings();
        Motor.SetPositionType((int) PositionType.Relative);
        if (!Motor.SetStepMode(1))
        {
            throw new Exception("SMCI error: Setting StepMode.");
        }
        Motor.SetRampType((int) RampType.Trapezoidal);
        Motor.SetRamp(25);
        Motor.SetJerk(1);
        Motor.SetBrakeRamp(0);
        Motor.SetBrakeJerk(0);
        Motor.SetBreak(0.0);
        Motor.SetRepeat(1);
        Motor.SetMaxFrequency(1200);
    }

    /// <summary>
    /// Divides by the same 200 that StepsRequired multiplies by, e.g. 600 steps reads as 3 mm.
    /// </summary>
    public override float Position => Motor.GetPosition() / 200f;
    
    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    public override float Speed => 5;
    /// <summary>
    /// Left empty, so Move passes homing in both directions on to the controller.
    /// </summary>
    protected override void VerifyHoming(PositionType posType, DriverDirection driverDir)
    {
    }
    protected override int StepsRequired(float mm) => (int)(mm * 200);
}
