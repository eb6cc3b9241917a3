/*
 * Picks a concrete motor driver from the MotorInterfaceType argument and forwards every call to
 * it. Initialize must run first; before that _motorDriver is null and every forwarded member
 * throws a NullReferenceException.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

public class GenericSampleMover : MotorDriver
{
    private MotorDriver _motorDriver;

    public override bool IsRunning
    {
        // The running flag lives only in the inner driver.
        get => _motorDriver.IsRunning;
        set => _motorDriver.IsRunning = value;
    }

    public override void Move(float location, MotorDriveMode driveMode, MotorDirection direction,  float speed, Time timeout)
    {
        _motorDriver.Move(location, driveMode, direction, speed, timeout);
    }

    public override void Scan(ScanDto dto)
    {
        _motorDriver.Scan(dto);
    }

    public override bool Stop(bool stopDemo = true)
    {
        // Runs the base stop for this wrapper, then returns the inner driver's result.
        base.Stop(stopDemo);
        return _motorDriver.Stop(stopDemo);
    }

    public override void Initialize(CommandArgs arguments)
    {
        var motorType = arguments.GetValueOrThrowException("MotorInterfaceType");
        // The match is case-sensitive, and an unknown type throws before any driver is created.
        _motorDriver = motorType switch
        {
            "lucidControl" => new LucidControlSampleMover(),
            "http" => new GenericHttpSampleMover(),
            _ => throw new ArgumentException("No such Motor type: " + motorType)
        };
        // The full argument set is passed on, so the inner driver reads its own keys.
        _motorDriver.Initialize(arguments);
    }

    public override void Dispose()
    {
        _motorDriver.Dispose();
    }
}
