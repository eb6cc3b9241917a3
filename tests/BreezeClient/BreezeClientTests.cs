/*
 * Runs BreezeClient over loopback against an in-process RuntimeServer. The constructor waits until
 * the server counts one listening client, then initializes the camera and raises the frame rate to
 * 1000 so captures end quickly. Capture clears the line queue, starts a capture of a given length
 * and waits until that many lines have arrived and the runtime is Idle again. Errors raised
 * outside a command call are collected in _errors. Dispose closes the client before the server and
 * removes the temporary folder that holds the file-based test data.
 */
using System.Collections.Concurrent;
using Jallavia.Breeze.Client.Core;
using Jallavia.Breeze.Client.Core.Commands;
using Stubs.BreezeServer;
using Xunit;
using Client = Jallavia.Breeze.Client.Core.BreezeClient;

namespace Tests.BreezeClient;

public class BreezeClientTests : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so the server is already listening when
    /// the client connects.
    /// </summary>
    private readonly RuntimeServer _server = new();
    private readonly ConcurrentQueue<Exception> _errors = new();
    private readonly ConcurrentQueue<RawLine> _rawLines = new();
    private readonly Client _client;
    private readonly string _folder = Directory.CreateTempSubdirectory("breeze").FullName;

    public BreezeClientTests()
    {
        // Errors that do not belong to a command reply arrive through this handler; the disconnect
        // test expects exactly one.
        _client = new Client(_errors.Enqueue, hostName: "127.0.0.1");
        // Commands are sent only after the server sees the client's listening connection, so no
        // stream data is lost at the start.
        Wait(() => _server.ListeningClients == 1);
        _client.InitializeCamera();
        _client.FrameRate = 1000;
    }

    public void Dispose()
    {
        _client.Dispose();
        _server.Dispose();
        Directory.Delete(_folder, true);
    }

    private static void Wait(Func<bool> condition)
    {
        // SpinUntil returns false on timeout, so a hang becomes a failed assertion after 10 s
        // instead of a stuck test.
        Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10)));
    }

    private List<RawLine> Capture(int count, bool rgb = false)
    {
        _rawLines.Clear();
        _client.StartCapture(_rawLines.Enqueue, count, rgb);
        // The test waits for both conditions so that the next command is never sent while the
        // capture is still running, even after its last line has arrived.
        Wait(() => _rawLines.Count == count && _client.GetStatus().State == Status.RuntimeState.Idle);
        return _rawLines.ToList();
    }

    [Fact]
    public void StatusFollowsTheRuntimeState()
    {
        Assert.Equal(Status.RuntimeState.Idle, _client.GetStatus().State);
        // Without a count the capture runs until StopCapture, so the state reads Capturing right
        // after the call returns.
        _client.StartCapture(_rawLines.Enqueue);
        Assert.Equal(Status.RuntimeState.Capturing, _client.GetStatus().State);
        Assert.False(_client.IsServerPredicting());
        _client.StopCapture();
        Assert.Equal(Status.RuntimeState.Idle, _client.GetStatus().State);
    }

    [Fact]
    public void CaptureDeliversRawLinesOfTheCamerasGeometry()
    {
        var lines = Capture(5);
        // Using the geometry asserted below, 10 bands × 32 pixels × 16 bits / 8 = 640 bytes per
        // line.
        var bytes = _client.BandCount * _client.PixelWidth * _client.DataSize / 8;
        Assert.All(lines, l => Assert.Equal(bytes, l.Data.Length));
        // Frame numbers must run on without gaps from whatever the first line carries, not from
        // zero.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => lines[0].FrameNumber + i), lines.Select(l => l.FrameNumber));
        Assert.InRange(lines[0].Time, DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now);
    }

    [Fact]
    public void CaptureAsRgbDeliversThreeBytesPerPixel()
    {
        var lines = Capture(3, true);
        // An RGB line has 3 bytes per pixel, 96 for 32 pixels. The plain capture that follows
        // shows that a normal capture still completes after an RGB one.
        Assert.All(lines, l => Assert.Equal(3 * _client.PixelWidth, l.Data.Length));
        Capture(1);
    }

    [Fact]
    public void CameraAndRuntimePropertiesReadBackWhatWasSet()
    {
        _client.IntegrationTime = 1.5f;
        Assert.Equal(1.5f, _client.IntegrationTime);
        Assert.Equal(1000f, _client.FrameRate);
        Assert.Equal((10, 32, 16, 4095), (_client.BandCount, _client.PixelWidth, _client.DataSize, _client.MaxSignal));
        Assert.InRange(_client.Temperature, 25, 35);
        _client.SetProperty("Operator", "Ann");
        Assert.Equal("Ann", _client.GetProperty<string>("Operator"));
    }

    [Fact]
    public void RejectedCommandThrowsTheServersError()
    {
        var e = Assert.Throws<Client.RuntimeException>(() => _client.GetCameraProperty<int>("Nope"));
        // The message joins the command name, the event name, its code in parentheses and the
        // detail.
        Assert.Equal("GetCameraProperty: UnknownProperty (4): Nope", e.Message);
        Assert.Equal(4, e.RuntimeEvent.Code);
    }

    [Fact]
    public void InitializesCameraSimulatorAndMotorAndDisconnectsTheCamera()
    {
        Assert.StartsWith("LineCamera initialized", _client.Initialize(1, 1));
        // Two lines of 10 × 32 UInt16 values counting up from 1000, 1280 bytes in all. The first
        // 640 bytes, one line, become the dark reference and the rest the white one.
        var raw = Enumerable.Range(0, 2 * 10 * 32).SelectMany(i => BitConverter.GetBytes((ushort)(1000 + i))).ToArray();
        File.WriteAllBytes(Path.Combine(_folder, "raw.bin"), raw);
        File.WriteAllBytes(Path.Combine(_folder, "dark.bin"), raw[..640]);
        File.WriteAllBytes(Path.Combine(_folder, "white.bin"), raw[640..]);
        _client.InitializeSimulatorCamera(Path.Combine(_folder, "raw.bin"), Path.Combine(_folder, "dark.bin"), Path.Combine(_folder, "white.bin"), "FileCamera");
        var lines = Capture(2);
        // The two captured lines joined together must equal raw.bin byte for byte, so the file is
        // replayed in order, one line per frame.
        Assert.Equal(raw, lines[0].Data.Concat(lines[1].Data).ToArray());
        Assert.StartsWith("SimulatorCamera initialized", _client.InitializeSimulatorCamera());
        Assert.Equal("Motor m1 initialized at 0", _client.InitializeMotor("m1"));
        _client.DisconnectCamera();
        // Once the camera is disconnected, even a geometry read fails with CameraNotInitialized
        // instead of returning a stale value.
        Assert.Contains("CameraNotInitialized", Assert.Throws<Client.RuntimeException>(() => _client.BandCount).Message);
    }

    [Fact]
    public void ShutterAndReferencesDecideTheSignal()
    {
        _client.CloseShutter();
        var dark = BitConverter.ToUInt16(Capture(1)[0].Data, 0);
        _client.OpenShutter();
        var open = BitConverter.ToUInt16(Capture(1)[0].Data, 0);
        Assert.Equal(100, dark);
        Assert.Equal(250, open); // dark 100 + background reflectance 0.05 * 1500 counts/ms * 2 ms
        Assert.Equal("Dark reference taken: mean 103.8", _client.TakeDarkReference());
        Assert.Equal("White reference taken: mean 3103.8", _client.TakeWhiteReference());
    }

    [Fact]
    public void WorkflowsAreListedDeletedAndLoadedFromServerOrFile()
    {
        // Passing true lists wf-test as well, and after the delete only one workflow remains in
        // that list.
        Assert.Equal(new[] { "wf-sort" }, _client.GetServerWorkflows(false).Select(w => w.Id));
        Assert.Equal(new[] { "wf-sort", "wf-test" }, _client.GetServerWorkflows(true).Select(w => w.Id));
        _client.DeleteWorkflow("wf-test");
        Assert.Single(_client.GetServerWorkflows(true));

        _client.LoadWorkflowFromServer("wf-sort");
        Assert.Equal(32, _client.WorkflowSetup.StreamFormat.LineWidth);
        Assert.Equal(3, _client.WorkflowSetup.GetPredictionLineTypes().Count);

        var file = Path.Combine(_folder, "workflow.json");
        File.WriteAllText(file, """{"Id":"wf-file","Settings":{"PredictionMode":"ObjectToPixelsPipeline"},"StreamFormat":{"PredictionLineTypes":["ClassificationVector"]}}""");
        _client.LoadWorkflowFromClient(file);
        Assert.Equal(PredictionMode.ObjectToPixelsPipeline, _client.WorkflowSetup.Settings.PredictionMode);
        _client.GetAndStoreWorkflowSetup();
        // The stored setup keeps the file's Id but now has LineWidth 32, which the file never set,
        // so the setup is read back from the server. Loading the deleted wf-test fails.
        Assert.Equal(("wf-file", 32), (_client.WorkflowSetup.Id, _client.WorkflowSetup.StreamFormat.LineWidth));
        Assert.Throws<Client.RuntimeException>(() => _client.LoadWorkflowFromServer("wf-test"));
    }

    [Fact]
    public void PredictionDeliversTheWorkflowsLinesAndObjects()
    {
        _client.LoadWorkflowFromServer("wf-sort");
        var predictions = new ConcurrentQueue<PredictionLines>();
        var objects = new ConcurrentQueue<PredictionObject>();
        _client.StartPredict(predictions.Enqueue, objects.Enqueue);
        Assert.True(_client.IsServerPredicting());
        Wait(() => objects.Count >= 2 && predictions.Any(p => p.FrameNumber == 30));
        Assert.StartsWith("Stopped at line", _client.StopPredict());
        Assert.Equal(Status.RuntimeState.Idle, _client.GetStatus().State);

        var line = predictions.First(p => p.FrameNumber == 30);
        // Each prediction frame holds one line per type, in the order the workflow lists them.
        Assert.Equal(new[] { PredictionLine.PredictionLineType.SampleClassificationVector, PredictionLine.PredictionLineType.ClassificationVector, PredictionLine.PredictionLineType.QuantificationVector }, line.Select(l => l.Type));
        Assert.Equal(1, line[0].GetFloatValue(8));
        Assert.Equal(0, line[0].GetFloatValue(7));
        Assert.Equal(2, line[1].GetFloatValue(8));
        Assert.Equal(0.5f, line[2].GetFloatValue(8), 3);
        var first = objects.ToArray();
        Assert.Equal((20, 39, 8, 23, 2), (first[0].StartLine, first[0].EndLine, first[0].StartPixel, first[0].EndPixel, first[0].Class));
        Assert.Equal(1, first[1].Class);
        Assert.Equal(320, first[0].Descriptors["Area"]);
        Assert.Equal(0.5f, first[0].Descriptors["MeanReflectance"], 3);
    }

    [Fact]
    public void ErrorEventReachesTheErrorHandler()
    {
        _client.StartCapture(_rawLines.Enqueue);
        Wait(() => !_rawLines.IsEmpty);
        // Disconnecting during a running capture produces no exception at the call. The failure
        // arrives later through the error handler.
        _client.DisconnectCamera();
        Wait(() => !_errors.IsEmpty);
        var e = Assert.IsType<Client.RuntimeException>(Assert.Single(_errors));
        Assert.Equal("Camera disconnected while capturing", e.Message);
    }

    [Fact]
    public void MotorMovesAndScansWhileLinesAreCaptured()
    {
        _client.InitializeMotor("m1");
        _client.Move("m1", 100, 5, null, "Absolute");
        // An absolute move to 5 followed by a backward relative move of 2 leaves the motor at 3.
        _client.Move("m1", 100, 2, "Backward", "Relative");
        Assert.Equal(3, _client.GetProperty<double>("Motor.m1.Position"));

        // This capture completes before the scan starts, and the queue is cleared so that only the
        // scan's lines are counted.
        Capture(1);
        _rawLines.Clear();
        _client.Scan("m1", 10, 4, 200, 4);
        Assert.Equal(14, _client.GetProperty<double>("Motor.m1.Position"));
        Wait(() => _rawLines.Count == 4);
        // Each scanned line carries the motor position as a double in its first 8 metadata bytes,
        // 11 through 14, ending at the position read above.
        Assert.Equal(new[] { 11.0, 12, 13, 14 }, _rawLines.Select(l => BitConverter.ToDouble(l.MetaData, 0)));
    }

    [Fact]
    public void StreamIsStillReadAfterAFailedStartAndNoLongerAfterDispose()
    {
        // After the failed StartPredict, the capture that follows shows the client still reads the
        // stream.
        Assert.Throws<Client.RuntimeException>(() => _client.StartPredict()); // no workflow loaded
        _client.StartCapture(_rawLines.Enqueue);
        Wait(() => !_rawLines.IsEmpty);
        _client.StopCapture();
        _client.Dispose();
        Assert.False(_client.IsListeningToServer);
    }

    [Fact]
    public void LargeReplyArrivingInPiecesIsReadWhole()
    {
        // Per the test name, the 10000-character reply is delivered in pieces. The frame-rate read
        // afterwards shows that the reply was taken whole, leaving the next reply to be read
        // correctly.
        _server.ReplyPause = TimeSpan.FromMilliseconds(50);
        var notes = new string('n', 10000);
        _client.SetProperty("Notes", notes);
        Assert.Equal(notes, _client.GetProperty<string>("Notes"));
        Assert.Equal(1000f, _client.FrameRate);
    }

    [Fact]
    public void SendsAnyCommandAndKnowsTheLocalPaths()
    {
        // A command object sent through SendToServer returns the same result as the typed helper.
        Assert.Equal(_server.Workspace, _client.SendToServer(new GetWorkspacePathCommand()));
        Assert.Equal(_server.Workspace, _client.GetWorkspacePath());
        var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        Assert.Equal(Path.Combine(home, ".Jallavia", "Breeze", "Sony"), BreezePaths.BreezeSonyFolderPath);
    }
}
