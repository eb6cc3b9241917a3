/*
 * Drives a height motor on the Smci serial stepper base at 200 steps per millimetre. Initialize
 * lets the base read the port, baud rate and address, then sends a sinusoidal relative ramp
 * profile. The base Move calls VerifyHoming before any command and StepsRequired to turn the
 * target into steps, so homing toward the right is rejected and 2.5 mm becomes 500 steps. The
 * current height is added to metadata as text.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using CommandsPD4I;

using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class IxvaniaInspectorHeightMotor : Smci
{
    #region Public Members
    
    public override void Initialize(CommandArgs arguments)
    {
        // Must run first, because it fills SerialPort, BaudRate and MotorAddress, which the lines
        // below read.
        base.Initialize(arguments);
        
        // Connection settings must be assigned before the motion parameters below are sent to the
        // controller.
        this.Motor.SelectedPort = $"COM{this.SerialPort}";
        this.Motor.Baudrate = this.BaudRate;
        this.Motor.MotorAddresse = this.MotorAddress;
        this.Motor.SetPositionType((int) PositionType.Relative);
        this.Motor.SetRampType((int) RampType.Sinusoidal);
        this.Motor.SetRamp(10);
        this.Motor.SetJerk(1);
        this.Motor.SetBrakeRamp(10);
        this.Motor.SetBrakeJerk(0);
        this.Motor.SetBreak(0.0);
        this.Motor.SetRepeat(1);
        this.Motor.SetMaxFrequency(1500);
    }

    /// <summary>
    /// Converts steps to millimetres, e.g. 1000 steps is 5 mm.
    /// </summary>
    public override float Position => this.Motor.GetPosition() / 200f;
    
    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    public override float Speed => 5;
    
    protected override void VerifyHoming(PositionType posType, DriverDirection driverDir)
    {
        // Only the left direction can be homed.
        if (driverDir == DriverDirection.Right && posType == PositionType.Homing) {
            throw new InvalidOperationException("Cannot home in that direction; no switch!");
        }
    }

    protected override int StepsRequired(float mm)
    {
        // The cast truncates toward zero, e.g. 0.004 mm gives 0.8 and so 0 steps, and -1.2 mm
        // gives -240 steps.
        return (int)(mm * 200);
    }

    public override void AddSpecificProperties(MetaDictionary dictionary)
    {
        // Invariant culture keeps a dot as the decimal separator, e.g. "5.5", whatever the system
        // locale.
        dictionary.Add("Height", Position.ToString(CultureInfo.InvariantCulture));
    }
    #endregion
}
