/*
 * Tests shared device-layer types without any hardware: CommandArgs lookups and defaults, default
 * RGB band choice, the frame callback's return value, and how BaseConveyor turns moves into calls
 * to RunBelt and StopBelt.
 */
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;
using Xunit;

namespace Tests.Framework;

public class FrameworkTests
{
    [Fact]
    public void CommandArgsLooksUpKeysIgnoringCaseAndFallsBackToDefaults()
    {
        var args = new CommandArgs(new Dictionary<string, object> { ["SpatialROI"] = "0;10", ["comPort"] = "COM3", ["Address"] = "3", ["IsDigital"] = "1" });
        // The lookup ignores case, so "SpatialRoi" finds the key "SpatialROI". The string "1"
        // reads as true, and the string "3" converts to a nullable byte.
        Assert.Equal("0;10", args.GetValue("SpatialRoi"));
        Assert.Equal("COM3", args.GetValue<string>("COMPORT", null));
        Assert.Equal((byte?)3, args.GetValueOrDefault<byte?>("address"));
        Assert.True(args.GetValueBool("isDigital"));
        Assert.Null(args.GetValue("Host"));
        Assert.Null(args.GetValueOrDefault<byte?>("Missing"));
        // A missing key yields null, the given default, or 0 from GetValueInt, and only
        // GetValueOrThrowException throws for it.
        Assert.Equal(-1, args.GetValue("Missing", -1));
        Assert.Equal(0, args.GetValueInt("Missing"));
        Assert.Equal(MotorDirection.Negative, args.GetValue("Direction", MotorDirection.Negative));
        Assert.Throws<ArgumentException>(() => args.GetValueOrThrowException("Host"));
    }

    [Fact]
    public void RgbBandsDefaultToVisibleWavelengthsOrQuartersOfTheBands()
    {
        // 450, 530 and 600 all lie in the visible range, so the reddest band comes first: bands 2,
        // 1 and 0.
        Assert.Equal("2,1,0", RgbBands.FromDefault(new BandCount(3), BandNames.FromSemiColonSeparatedWavelengthList("450;530;600")).ToCommaSeparatedString());
        var nir = string.Join(";", Enumerable.Range(0, 10).Select(i => 720 + 20 * i));
        // 720 to 900 nm has no visible band, so the quarters of 10 bands are used with integer
        // division: 10/4 = 2, 10/2 = 5 and 30/4 = 7.
        Assert.Equal("2,5,7", RgbBands.FromDefault(new BandCount(10), BandNames.FromSemiColonSeparatedWavelengthList(nir)).ToCommaSeparatedString());
    }

    [Fact]
    public void FrameCallbackPassesTheReceiversWishToStop()
    {
        var received = new List<long>();
        var callback = new OnFrameCallback((data, ticks, number, size, temperature) =>
        {
            received.Add(number);
            return received.Count < 2;
        });
        // OnFrame returns what the delegate returns: true after one frame and false after the
        // second.
        Assert.True(callback.OnFrame(new DataBuffer(4), 0, 1));
        Assert.False(callback.OnFrame(new DataBuffer(4), 0, 2));
        Assert.Equal(new long[] { 1, 2 }, received);
    }

    /// <summary>
    /// Belt only records calls, so the test sees the exact sequence that BaseConveyor produces.
    /// </summary>
    private sealed class Belt : BaseConveyor
    {
        public readonly List<string> Calls = new();
        protected override void RunBelt(double velocity) => Calls.Add("run " + velocity);
        protected override void StopBelt() => Calls.Add("stop");
        public override void Initialize(CommandArgs arguments) { }
        public override void Dispose() { }
    }

    [Fact]
    public void ConveyorTurnsMovesIntoTimedRunsAndStopIntoStopBelt()
    {
        var belt = new Belt();
        // A continuous move in the negative direction runs the belt at −5 until Stop.
        belt.Move(0, MotorDriveMode.Continuous, MotorDirection.Negative, 5, Time.TenSeconds);
        Assert.True(belt.IsRunning);
        Assert.True(belt.Stop());
        Assert.False(belt.IsRunning);
        // A relative move becomes a run at 20 followed by an automatic stop, and Position advances
        // by the distance of 1.
        belt.Move(1, MotorDriveMode.Relative, MotorDirection.Positive, 20, Time.TenSeconds);
        Assert.Equal(new[] { "run -5", "stop", "run 20", "stop" }, belt.Calls);
        Assert.Equal(1f, belt.Position);
    }
}
