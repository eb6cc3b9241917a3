/*
 * Drives the CDA3000 and CDE3000 belt drivers against a ConveyorDrive on a COMn link and checks
 * the direction and frequency values the drive holds after each call.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Jallavia.Hardware.Jallavia;
using Stubs.ConveyorDrive;
using Xunit;

namespace Tests.HardwareJallavia;

public class ConveyorDriveTests
{
    /// <summary>
    /// The port number has to match the COMn link the test created, 31 for COM31.
    /// </summary>
    private static CommandArgs Port(int n) => new(new Dictionary<string, object> { ["SerialPort"] = n });

    [Fact]
    public void Cda3000RunsTheBeltInReverseForAPositiveSpeedAndStopsAtTheStopFrequency()
    {
        using var drive = new ConveyorDrive("COM31");
        using var belt = new CDA3000();
        belt.Initialize(Port(31));
        // Initialize already sets the frequency that Stop sets again below.
        Assert.Equal(4u, drive.Frequency);
        belt.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 50, Time.TenSeconds);
        // Per the test name, a positive speed runs the belt in reverse, which shows up as
        // direction value 2.
        Assert.Equal((2u, 215u), (drive.Direction, drive.Frequency));
        belt.Stop();
        Assert.Equal(4u, drive.Frequency);
        belt.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 500, Time.TenSeconds);
        // A speed of 500 is expected to give 1000, the highest frequency this test sees.
        Assert.Equal(1000u, drive.Frequency);
    }

    [Fact]
    public void Cde3000ScalesTheSpeedByItsGearFactor()
    {
        using var drive = new ConveyorDrive("COM32");
        using var belt = new CDE3000();
        belt.Initialize(Port(32));
        belt.Move(0, MotorDriveMode.Continuous, MotorDirection.Negative, 50, Time.TenSeconds);
        // A negative speed gives direction 1, and the same speed of 50 gives a far higher
        // frequency than on the CDA3000.
        Assert.Equal((1u, 9373u), (drive.Direction, drive.Frequency));
    }

    [Fact]
    public void ARejectedDirectionWriteStillSendsTheFrequency()
    {
        using var drive = new ConveyorDrive("COM33");
        using var belt = new CDA3000();
        belt.Initialize(Port(33));
        // The next write, the direction, is rejected, so the direction stays 0 while the frequency
        // write still goes through.
        drive.CorruptNextWrite = true;
        belt.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 50, Time.TenSeconds);
        Assert.Equal(1, drive.RejectedWrites);
        Assert.Equal((0u, 215u), (drive.Direction, drive.Frequency));
    }
}
