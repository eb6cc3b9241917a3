/*
 * Drives the HTTP sample movers against an HttpSampleMover server on its own fixed port per test.
 * The tests check start and stop, positioning, the errors for a wrong path, and a reply that
 * arrives too late.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Jallavia.Hardware.Jallavia;
using Stubs.HttpSampleMover;
using Xunit;

namespace Tests.HardwareJallavia;

public class SampleMoverTests
{
    private static CommandArgs Args(params (string Key, object Value)[] values) => new(values.ToDictionary(v => v.Key, v => v.Value));

    [Fact]
    public void GenericSampleMoverForwardsToTheHttpMover()
    {
        // Each test uses a different port, so a listener left over from one test cannot answer
        // another.
        using var server = new HttpSampleMover(4302);
        using var mover = new GenericSampleMover();
        mover.Initialize(Args(("MotorInterfaceType", "http"), ("Host", server.Uri)));
        mover.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 0.5f, Time.TenSeconds);
        Assert.True(mover.IsRunning);
        Assert.True(server.Running);
        Assert.True(mover.Stop());
        Assert.False(mover.IsRunning);
        Assert.False(server.Running);
        // With "Http" and no Host, Initialize throws ArgumentException.
        Assert.Throws<ArgumentException>(() => new GenericSampleMover().Initialize(Args(("MotorInterfaceType", "Http"))));
    }

    [Fact]
    public void HttpMoverMovesToTheDestinationAndReportsErrors()
    {
        using var server = new HttpSampleMover(4303);
        using var mover = new GenericHttpSampleMover();
        mover.Initialize(Args(("Host", server.Uri)));
        // A SpecificPosition move sends the destination, and the server's position becomes −1.
        mover.Move(-1, MotorDriveMode.SpecificPosition, MotorDirection.Negative, 1, Time.TenSeconds);
        Assert.Equal(-1, server.Position);
        mover.Move(0.5f, MotorDriveMode.Relative, MotorDirection.Positive, 2, Time.TenSeconds);
        // A relative move leaves the server's position at −1.
        Assert.Equal(-1, server.Position);

        using var wrongPath = new GenericHttpSampleMover();
        wrongPath.Initialize(Args(("Host", server.Uri + "/x")));
        // With "/x" appended to the host, Stop's request fails and the failure surfaces as
        // HttpRequestException.
        Assert.Throws<HttpRequestException>(() => wrongPath.Stop());
    }

    [Fact]
    public void HttpMoverGivesUpWhenTheServerAnswersAfterTheTimeout()
    {
        using var server = new HttpSampleMover(4304) { AnswerDelay = TimeSpan.FromSeconds(3) };
        using var mover = new GenericHttpSampleMover();
        mover.Initialize(Args(("Host", server.Uri)));
        // The server answers after 3 s, but the move allows only 0.5 s, so it throws
        // TimeoutException and the mover is not marked as running.
        Assert.Throws<TimeoutException>(() => mover.Move(0, MotorDriveMode.Continuous, MotorDirection.Positive, 0.5f, new Time.Seconds(0.5)));
        Assert.False(mover.IsRunning);
    }
}
