// Stands in for the imaging runtime server that BreezeClient (007) talks to: JSON commands on TCP 2000 (one reply
// per CRLF line), JSON event lines on 2500 and binary stream frames on 3000, all on 127.0.0.1. It simulates a line
// camera (properties, shutter, dark/white references, a scene with objects passing by, or lines read from files),
// a workflow store with the loaded workflow, runtime properties and motors that move in time. Capture streams raw
// (or RGB) lines; prediction turns each raw line into the loaded workflow's prediction lines and reports objects.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.BreezeServer;

public sealed class RuntimeServer : IDisposable
{
    private sealed class CommandError(string error, int code, string message) : Exception(message)
    {
        public string Error { get; } = error;
        public int Code { get; } = code;
    }

    private sealed class Motor
    {
        public double Position;
    }

    private const double Gain = 1500; // counts per ms of integration time at reflectance 1
    private readonly object _lock = new();
    private readonly List<TcpListener> _listeners = new();
    private readonly List<Socket> _commandSockets = new();
    private readonly List<Socket> _eventSockets = new();
    private readonly List<Socket> _streamSockets = new();
    private readonly Dictionary<string, JsonObject> _workflows = new();
    private readonly HashSet<string> _testWorkflows = new();
    private readonly Dictionary<string, string> _properties = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, Motor> _motors = new();
    private volatile bool _disposed;

    // Simulated camera
    private string? _cameraType;
    private DateTime _cameraStarted;
    private double _integrationTime = 2.0;
    private double _frameRate = 100;
    private readonly int _bandCount = 10;
    private readonly int _pixelWidth = 32;
    private readonly int _dataSize = 16;
    private readonly int _maxSignal = 4095;
    private bool _shutterOpen = true;
    private double[,]? _dark;
    private double[,]? _white;
    private List<ushort[,]>? _fileLines;
    private long _lineNumber;

    // Runtime state
    private string _state = "Idle";
    private JsonObject? _loadedWorkflow;
    private Thread? _runThread;
    private volatile bool _stopRun;

    public RuntimeServer(int commandPort = 2000, int eventPort = 2500, int streamPort = 3000, string? workspace = null)
    {
        Workspace = workspace ?? Path.Combine(Path.GetTempPath(), "BreezeWorkspace");
        AddWorkflow("wf-sort", "Sorting", false, "SampleClassificationVector", "ClassificationVector", "QuantificationVector");
        AddWorkflow("wf-test", "Classes only (test)", true, "ClassificationVector");
        CommandPort = Listen(commandPort, socket =>
        {
            lock (_commandSockets)
            {
                _commandSockets.Add(socket);
            }
            new Thread(() => ServeCommands(socket)) { IsBackground = true }.Start();
        });
        EventPort = Listen(eventPort, socket => { lock (_eventSockets) _eventSockets.Add(socket); });
        StreamPort = Listen(streamPort, socket => { lock (_streamSockets) _streamSockets.Add(socket); });
    }

    public int CommandPort { get; }
    public int EventPort { get; }
    public int StreamPort { get; }
    public string Workspace { get; }

    /// <summary>
    /// Replies go out in writes of at most 4096 bytes, this far apart, as from a server that flushes a buffered
    /// writer over a slow link.
    /// </summary>
    public TimeSpan ReplyPause { get; set; }

    /// <summary>Number of clients connected to both the event and the stream port.</summary>
    public int ListeningClients
    {
        get
        {
            lock (_eventSockets) lock (_streamSockets) return Math.Min(_eventSockets.Count, _streamSockets.Count);
        }
    }

    private void AddWorkflow(string id, string name, bool isTest, params string[] lineTypes)
    {
        _workflows[id] = new JsonObject
        {
            ["Id"] = id,
            ["Name"] = name,
            ["Settings"] = new JsonObject { ["PredictionMode"] = "Normal", ["LineBinning"] = 1, ["Chunks"] = 1, ["BufferSize"] = 10 },
            ["StreamFormat"] = new JsonObject { ["PredictionLineTypes"] = new JsonArray(lineTypes.Select(t => (JsonNode)t!).ToArray()) },
            ["ObjectFormat"] = new JsonObject { ["Descriptors"] = new JsonArray("MeanReflectance", "Area", "Length") },
            ["Nodes"] = new JsonArray(new JsonObject
            {
                ["Name"] = "Threshold", ["Id"] = "n1", ["Index"] = 0,
                ["Params"] = new JsonArray(new JsonObject { ["Name"] = "Level", ["Value"] = "0.3" }),
                ["Nodes"] = new JsonArray()
            })
        };
        if (isTest)
        {
            _testWorkflows.Add(id);
        }
    }

    private int Listen(int port, Action<Socket> onAccept)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _listeners.Add(listener);
        new Thread(() =>
        {
            try
            {
                while (!_disposed)
                {
                    var socket = listener.AcceptSocket();
                    socket.NoDelay = true;
                    onAccept(socket);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private void ServeCommands(Socket socket)
    {
        try
        {
            using var reader = new StreamReader(new NetworkStream(socket), Encoding.UTF8);
            string? line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var reply = Encoding.ASCII.GetBytes(Handle(line).ToJsonString() + "\r\n");
                for (int offset = 0; offset < reply.Length; offset += 4096)
                {
                    if (offset > 0)
                    {
                        Thread.Sleep(ReplyPause);
                    }
                    socket.Send(reply, offset, Math.Min(4096, reply.Length - offset), SocketFlags.None);
                }
            }
        }
        catch (Exception) when (_disposed)
        {
        }
        catch (IOException)
        {
        }
        catch (SocketException)
        {
        }
    }

    private JsonObject Handle(string line)
    {
        string? id = null;
        try
        {
            var command = JsonNode.Parse(line)!.AsObject();
            id = Text(command, "Id");
            var message = Execute(Text(command, "Command") ?? "", command);
            return new JsonObject { ["Id"] = id, ["Success"] = true, ["Message"] = message };
        }
        catch (CommandError e)
        {
            return new JsonObject { ["Id"] = id, ["Success"] = false, ["Error"] = e.Error, ["Code"] = e.Code, ["Message"] = e.Message };
        }
        catch (Exception e)
        {
            return new JsonObject { ["Id"] = id, ["Success"] = false, ["Error"] = e.GetType().Name, ["Message"] = e.Message, ["StackTrace"] = e.StackTrace };
        }
    }

    private static string? Text(JsonObject node, string key)
    {
        var value = node[key];
        return value == null ? null : value.GetValueKind() == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
    }

    private static double Number(JsonObject node, string key)
    {
        var text = Text(node, key) ?? throw new CommandError("InvalidArgument", 8, key + " is missing");
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value)
            ? value
            : throw new CommandError("InvalidArgument", 8, $"{key} is not a number: {text}");
    }

    private string Execute(string name, JsonObject command)
    {
        switch (name)
        {
            case "GetStatus":
                lock (_lock) return new JsonObject { ["State"] = _state }.ToJsonString();
            case "Initialize":
            case "InitializeCamera":
                return StartCamera("LineCamera", null, null, null);
            case "InitializeSimulatorCamera":
                return StartCamera(Text(command, "CameraType") ?? "SimulatorCamera", Text(command, "RawDataFilePath"),
                    Text(command, "DarkReferenceFilePath"), Text(command, "WhiteReferenceFilePath"));
            case "DisconnectCamera":
                lock (_lock)
                {
                    RequireCamera();
                    _cameraType = null;
                    return "Camera disconnected";
                }
            case "InitializeMotor":
            {
                var device = Text(command, "DeviceName") ?? throw new CommandError("InvalidArgument", 8, "DeviceName is missing");
                lock (_lock) _motors[device] = new Motor();
                return $"Motor {device} initialized at 0";
            }
            case "GetCameraProperty":
                lock (_lock) return GetCameraProperty(Text(command, "Property") ?? "");
            case "SetCameraProperty":
                lock (_lock) return SetCameraProperty(Text(command, "Property") ?? "", Number(command, "Value"));
            case "GetProperty":
                lock (_lock) return GetProperty(Text(command, "Property") ?? "");
            case "SetProperty":
            {
                var property = Text(command, "Property") ?? throw new CommandError("InvalidArgument", 8, "Property is missing");
                lock (_lock) _properties[property] = Text(command, "Value") ?? "";
                return $"{property} set";
            }
            case "GetWorkspacePath":
                return Workspace;
            case "GetWorkflows":
            {
                var includeTest = command["IncludeTestWorkflows"]?.GetValue<bool>() == true;
                lock (_lock) return new JsonArray(_workflows.Where(w => includeTest || !_testWorkflows.Contains(w.Key)).Select(w => w.Value.DeepClone()).ToArray()).ToJsonString();
            }
            case "DeleteWorkflow":
            {
                var workflowId = Text(command, "WorkflowId") ?? "";
                lock (_lock)
                {
                    if (!_workflows.Remove(workflowId))
                    {
                        throw new CommandError("WorkflowNotFound", 2, workflowId);
                    }
                }
                return $"Workflow {workflowId} deleted";
            }
            case "LoadWorkflow":
                return LoadWorkflow(Text(command, "WorkflowId"), Text(command, "FilePath"));
            case "GetWorkflowSetup":
                lock (_lock) return (_loadedWorkflow ?? throw new CommandError("NoWorkflowLoaded", 3, "No workflow is loaded")).ToJsonString();
            case "OpenShutter":
            case "CloseShutter":
                lock (_lock)
                {
                    RequireCamera();
                    _shutterOpen = name == "OpenShutter";
                    return _shutterOpen ? "Shutter open" : "Shutter closed";
                }
            case "TakeDarkReference":
                lock (_lock)
                {
                    RequireIdleCamera();
                    _dark = AverageLines(false, 0);
                    return $"Dark reference taken: mean {Mean(_dark):0.0}";
                }
            case "TakeWhiteReference":
                lock (_lock)
                {
                    RequireIdleCamera();
                    _white = AverageLines(true, 1);
                    return $"White reference taken: mean {Mean(_white):0.0}";
                }
            case "StartCapture":
                return StartRun("Capturing", (int)Number(command, "NumberOfFrames"), command["CaptureAsRGB"]?.GetValue<bool>() == true);
            case "StartPredict":
                return StartRun("Predicting", -1, false);
            case "StopCapture":
            case "StopPredict":
                return StopRun();
            case "Move":
                return Move(Text(command, "MotorId") ?? "", Number(command, "Speed"), Number(command, "Destination"),
                    Text(command, "Direction"), Text(command, "DriveMode"));
            case "Scan":
                return Scan(Text(command, "MotorId") ?? "", Number(command, "StartLocation"), Number(command, "Length"),
                    Number(command, "Speed"), (int)Number(command, "FrameCounts"));
            default:
                throw new CommandError("UnknownCommand", 9, name);
        }
    }

    private void RequireCamera()
    {
        if (_cameraType == null)
        {
            throw new CommandError("CameraNotInitialized", 6, "The camera is not initialized");
        }
    }

    private void RequireIdleCamera()
    {
        RequireCamera();
        if (_state != "Idle")
        {
            throw new CommandError("Busy", 1, _state);
        }
    }

    private string StartCamera(string cameraType, string? rawPath, string? darkPath, string? whitePath)
    {
        var fileLines = rawPath == null ? null : ReadLines(rawPath);
        lock (_lock)
        {
            if (_state != "Idle")
            {
                throw new CommandError("Busy", 1, _state);
            }
            _fileLines = fileLines;
            _cameraType = cameraType;
            _cameraStarted = DateTime.UtcNow;
            _shutterOpen = true;
            _dark = darkPath == null ? AverageLines(false, 0) : Average(ReadLines(darkPath));
            _white = whitePath == null ? AverageLines(true, 1) : Average(ReadLines(whitePath));
            return $"{cameraType} initialized: {_bandCount} bands x {_pixelWidth} pixels" + (_fileLines != null ? $", {_fileLines.Count} lines from {rawPath}" : "");
        }
    }

    /// <summary>Lines as the stream sends them: bands x pixels of 16-bit little-endian samples.</summary>
    private List<ushort[,]> ReadLines(string path)
    {
        var bytes = File.ReadAllBytes(path);
        var lineBytes = _bandCount * _pixelWidth * 2;
        if (bytes.Length == 0 || bytes.Length % lineBytes != 0)
        {
            throw new CommandError("InvalidArgument", 8, $"{path}: {bytes.Length} bytes is not a whole number of {lineBytes}-byte lines");
        }
        var lines = new List<ushort[,]>();
        for (int offset = 0; offset < bytes.Length; offset += lineBytes)
        {
            var line = new ushort[_bandCount, _pixelWidth];
            Buffer.BlockCopy(bytes, offset, line, 0, lineBytes);
            lines.Add(line);
        }
        return lines;
    }

    private double[,] Average(List<ushort[,]> lines)
    {
        var sum = new double[_bandCount, _pixelWidth];
        foreach (var line in lines)
        {
            for (int b = 0; b < _bandCount; b++)
                for (int x = 0; x < _pixelWidth; x++)
                    sum[b, x] += line[b, x] / (double)lines.Count;
        }
        return sum;
    }

    /// <summary>Ten lines of a uniform target of the given reflectance (0 = shutter closed).</summary>
    private double[,] AverageLines(bool shutterOpen, double reflectance)
    {
        return Average(Enumerable.Range(0, 10).Select(_ => Sensor((b, x) => reflectance, shutterOpen)).ToList());
    }

    private static double Mean(double[,] values)
    {
        return values.Cast<double>().Average();
    }

    private ushort[,] Sensor(Func<int, int, double> reflectance, bool shutterOpen)
    {
        var line = new ushort[_bandCount, _pixelWidth];
        for (int b = 0; b < _bandCount; b++)
            for (int x = 0; x < _pixelWidth; x++)
                line[b, x] = (ushort)Math.Min(_maxSignal, 100 + 2 * (x % 5) + (shutterOpen ? reflectance(b, x) * Gain * _integrationTime : 0));
        return line;
    }

    /// <summary>
    /// The next camera line: from the simulator files, or a scene where every 40 lines an object lies under pixels
    /// W/4..3W/4 for 20 lines, its spectrum rising and falling by turns.
    /// </summary>
    private ushort[,] NextLine()
    {
        var n = _lineNumber++;
        if (_fileLines != null)
        {
            return _shutterOpen ? _fileLines[(int)(n % _fileLines.Count)] : Sensor((b, x) => 0, false);
        }
        var isObject = n % 40 >= 20;
        var rising = n / 40 % 2 == 0;
        return Sensor((b, x) =>
        {
            if (!isObject || x < _pixelWidth / 4 || x >= 3 * _pixelWidth / 4)
            {
                return 0.05;
            }
            var t = b / (double)Math.Max(1, _bandCount - 1);
            return rising ? 0.2 + 0.6 * t : 0.8 - 0.6 * t;
        }, _shutterOpen);
    }

    private string GetCameraProperty(string property)
    {
        RequireCamera();
        return property switch
        {
            "IntegrationTime" => _integrationTime.ToString(CultureInfo.InvariantCulture),
            "FrameRate" => _frameRate.ToString(CultureInfo.InvariantCulture),
            "BandCount" => _bandCount.ToString(CultureInfo.InvariantCulture),
            "PixelWidth" => _pixelWidth.ToString(CultureInfo.InvariantCulture),
            "DataSize" => _dataSize.ToString(CultureInfo.InvariantCulture),
            "MaxSignal" => _maxSignal.ToString(CultureInfo.InvariantCulture),
            // The sensor warms from 25 towards 35 degrees after the camera starts.
            "Temperature" => ((int)Math.Round(35 - 10 * Math.Exp(-(DateTime.UtcNow - _cameraStarted).TotalSeconds / 60))).ToString(CultureInfo.InvariantCulture),
            "Wavelengths" => string.Join(";", Enumerable.Range(0, _bandCount).Select(b => Wavelength(b).ToString(CultureInfo.InvariantCulture))),
            _ => throw new CommandError("UnknownProperty", 4, property)
        };
    }

    private double Wavelength(int band)
    {
        return 400 + 600.0 * band / Math.Max(1, _bandCount - 1);
    }

    private string SetCameraProperty(string property, double value)
    {
        RequireCamera();
        if (value <= 0)
        {
            throw new CommandError("InvalidArgument", 8, $"{property} must be positive");
        }
        switch (property)
        {
            case "IntegrationTime":
                _integrationTime = value;
                break;
            case "FrameRate":
                _frameRate = value;
                break;
            default:
                GetCameraProperty(property);
                throw new CommandError("ReadOnlyProperty", 5, property);
        }
        return $"{property} = {value.ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>Runtime properties as stored, plus each motor's position as "Motor.&lt;id&gt;.Position".</summary>
    private string GetProperty(string property)
    {
        var parts = property.Split('.');
        if (parts.Length == 3 && parts[0] == "Motor" && parts[2] == "Position")
        {
            return GetMotor(parts[1]).Position.ToString(CultureInfo.InvariantCulture);
        }
        return _properties.TryGetValue(property, out var value) ? value : throw new CommandError("UnknownProperty", 4, property);
    }

    private string LoadWorkflow(string? workflowId, string? filePath)
    {
        JsonObject workflow;
        if (filePath != null)
        {
            workflow = JsonNode.Parse(File.ReadAllText(filePath))!.AsObject();
        }
        else
        {
            lock (_lock)
            {
                workflow = (_workflows.GetValueOrDefault(workflowId ?? "") ?? throw new CommandError("WorkflowNotFound", 2, workflowId ?? "")).DeepClone().AsObject();
            }
        }
        lock (_lock)
        {
            if (_state == "Predicting")
            {
                throw new CommandError("Busy", 1, _state);
            }
            workflow["StreamFormat"] ??= new JsonObject();
            workflow["StreamFormat"]!["LineWidth"] = _pixelWidth;
            _loadedWorkflow = workflow;
            return workflow.ToJsonString();
        }
    }

    private string StartRun(string state, int count, bool rgb)
    {
        lock (_lock)
        {
            RequireIdleCamera();
            if (state == "Predicting" && _loadedWorkflow == null)
            {
                throw new CommandError("NoWorkflowLoaded", 3, "Load a workflow before predicting");
            }
            _state = state;
            _stopRun = false;
            var workflow = _loadedWorkflow;
            _runThread = new Thread(() => Run(state == "Predicting" ? workflow : null, count, rgb)) { IsBackground = true };
            _runThread.Start();
            return state == "Predicting" ? $"Predicting with {workflow!["Id"]}" : count < 0 ? "Capturing until stopped" : $"Capturing {count} lines";
        }
    }

    private string StopRun()
    {
        Thread? thread;
        lock (_lock)
        {
            thread = _runThread;
            _stopRun = true;
        }
        thread?.Join(5000);
        lock (_lock) return $"Stopped at line {_lineNumber}";
    }

    private void Run(JsonObject? workflow, int count, bool rgb)
    {
        var predictor = workflow == null ? null : new Predictor(this, workflow);
        SendStream(4, _lineNumber, Encoding.ASCII.GetBytes("StreamStarted"));
        for (int n = 0; !_stopRun && !_disposed && (count < 0 || n < count); n++)
        {
            long number;
            ushort[,] line;
            double frameRate;
            lock (_lock)
            {
                if (_cameraType == null)
                {
                    SendEvent("Error", "Camera disconnected while " + _state.ToLowerInvariant());
                    break;
                }
                number = _lineNumber;
                line = NextLine();
                frameRate = _frameRate;
            }
            if (predictor != null)
            {
                SendStream(2, number, predictor.Predict(number, line));
            }
            else
            {
                SendStream(rgb ? (byte)3 : (byte)1, number, rgb ? Rgb(line) : Raw(line));
            }
            Thread.Sleep(TimeSpan.FromSeconds(1 / frameRate));
        }
        predictor?.EndObject();
        lock (_lock)
        {
            SendStream(4, _lineNumber, Encoding.ASCII.GetBytes("EndOfStream"));
            _state = "Idle";
        }
    }

    private static byte[] Raw(ushort[,] line)
    {
        var bytes = new byte[line.Length * 2];
        Buffer.BlockCopy(line, 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private double Reflectance(ushort[,] line, int band, int x)
    {
        return (line[band, x] - _dark![band, x]) / Math.Max(1, _white![band, x] - _dark[band, x]);
    }

    /// <summary>R, G, B bytes per pixel from the bands nearest 640, 550 and 460 nm, as reflectance.</summary>
    private byte[] Rgb(ushort[,] line)
    {
        var bands = new[] { 640, 550, 460 }.Select(w => Enumerable.Range(0, _bandCount).MinBy(b => Math.Abs(Wavelength(b) - w))).ToArray();
        var bytes = new byte[_pixelWidth * 3];
        for (int x = 0; x < _pixelWidth; x++)
            for (int c = 0; c < 3; c++)
                bytes[3 * x + c] = (byte)Math.Clamp(Math.Round(255 * Reflectance(line, bands[c], x)), 0, 255);
        return bytes;
    }

    /// <summary>
    /// Turns raw lines into the workflow's prediction lines: sample mask = mean reflectance above the Threshold
    /// node's Level; class 1 where the first half of the bands reflects more than the second, else 2;
    /// quantification = mean reflectance. Runs of object lines become PredictionObject events.
    /// </summary>
    private sealed class Predictor
    {
        private readonly RuntimeServer _server;
        private readonly string[] _lineTypes;
        private readonly string[] _descriptors;
        private readonly double _threshold;
        private long _startLine, _endLine;
        private int _startPixel, _endPixel, _class, _area;
        private double _sum;

        public Predictor(RuntimeServer server, JsonObject workflow)
        {
            _server = server;
            _lineTypes = workflow["StreamFormat"]?["PredictionLineTypes"]?.AsArray().Select(t => t!.GetValue<string>()).ToArray() ?? [];
            _descriptors = workflow["ObjectFormat"]?["Descriptors"]?.AsArray().Select(t => t!.GetValue<string>()).ToArray() ?? [];
            var level = workflow["Nodes"]?.AsArray().SelectMany(n => n!["Params"]?.AsArray() ?? []).FirstOrDefault(p => p!["Name"]?.GetValue<string>() == "Level");
            _threshold = level == null ? 0.5 : double.Parse(level["Value"]!.GetValue<string>(), CultureInfo.InvariantCulture);
        }

        public byte[] Predict(long number, ushort[,] line)
        {
            int bands = line.GetLength(0), width = line.GetLength(1), half = bands / 2;
            var mean = new float[width];
            var sample = new byte[width];
            var classes = new byte[width];
            for (int x = 0; x < width; x++)
            {
                double first = 0, second = 0;
                for (int b = 0; b < bands; b++)
                {
                    var r = _server.Reflectance(line, b, x);
                    if (b < half) first += r / half; else second += r / (bands - half);
                }
                mean[x] = (float)((first * half + second * (bands - half)) / bands);
                sample[x] = (byte)(mean[x] > _threshold ? 1 : 0);
                classes[x] = (byte)(sample[x] == 0 ? 0 : first > second ? 1 : 2);
            }
            Track(number, sample, classes, mean);
            var body = new MemoryStream();
            foreach (var type in _lineTypes)
            {
                switch (type)
                {
                    case "SampleClassificationVector":
                        body.Write(sample);
                        break;
                    case "ClassificationVector":
                        body.Write(classes);
                        break;
                    case "QuantificationVector":
                        body.Write(mean.SelectMany(BitConverter.GetBytes).ToArray());
                        break;
                }
            }
            return body.ToArray();
        }

        private void Track(long number, byte[] sample, byte[] classes, float[] mean)
        {
            var pixels = Enumerable.Range(0, sample.Length).Where(x => sample[x] == 1).ToList();
            if (pixels.Count == 0)
            {
                EndObject();
                return;
            }
            if (_area == 0)
            {
                _startLine = number;
                _startPixel = pixels.Min();
                _endPixel = pixels.Max();
                _class = classes[pixels[0]];
            }
            _endLine = number;
            _startPixel = Math.Min(_startPixel, pixels.Min());
            _endPixel = Math.Max(_endPixel, pixels.Max());
            _area += pixels.Count;
            _sum += pixels.Sum(x => mean[x]);
        }

        public void EndObject()
        {
            if (_area == 0)
            {
                return;
            }
            var values = _descriptors.Select(d => d switch
            {
                "MeanReflectance" => _sum / _area,
                "Area" => _area,
                "Length" => _endLine - _startLine + 1,
                _ => double.NaN
            });
            var predictionObject = new JsonObject
            {
                ["Id"] = _startLine, ["StartLine"] = _startLine, ["EndLine"] = _endLine, ["StartPixel"] = _startPixel,
                ["EndPixel"] = _endPixel, ["Class"] = _class, ["DescriptorValues"] = new JsonArray(values.Select(v => (JsonNode)v!).ToArray())
            };
            _server.SendEvent("PredictionObject", predictionObject.ToJsonString());
            _area = 0;
            _sum = 0;
        }
    }

    private Motor GetMotor(string motorId)
    {
        return _motors.GetValueOrDefault(motorId) ?? throw new CommandError("UnknownMotor", 7, motorId);
    }

    /// <summary>
    /// Moves in time at the given speed and answers when the motor stands. DriveMode Absolute goes to Destination;
    /// Relative goes Destination units Forward or Backward.
    /// </summary>
    private string Move(string motorId, double speed, double destination, string? direction, string? driveMode)
    {
        Motor motor;
        double target;
        lock (_lock)
        {
            motor = GetMotor(motorId);
            target = driveMode?.ToLowerInvariant() switch
            {
                "absolute" => destination,
                "relative" => direction?.ToLowerInvariant() switch
                {
                    "forward" => motor.Position + destination,
                    "backward" => motor.Position - destination,
                    _ => throw new CommandError("InvalidArgument", 8, "Direction must be Forward or Backward")
                },
                _ => throw new CommandError("InvalidArgument", 8, "DriveMode must be Absolute or Relative")
            };
        }
        if (speed <= 0)
        {
            throw new CommandError("InvalidArgument", 8, "Speed must be positive");
        }
        MoveTo(motor, target, speed, null);
        return $"Motor {motorId} at {motor.Position.ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>Steps the motor towards target (100 steps a second unless given); onStep gets each new position.</summary>
    private void MoveTo(Motor motor, double target, double speed, Action<double>? onStep, int steps = 0)
    {
        var start = motor.Position;
        var distance = Math.Abs(target - start);
        steps = steps > 0 ? steps : Math.Max(1, (int)Math.Ceiling(distance / speed * 100));
        for (int i = 1; i <= steps; i++)
        {
            Thread.Sleep(TimeSpan.FromSeconds(distance / speed / steps));
            lock (_lock) motor.Position = start + (target - start) * i / steps;
            onStep?.Invoke(motor.Position);
        }
        lock (_lock) motor.Position = target;
    }

    /// <summary>
    /// Goes to StartLocation, then over Length at Speed, streaming FrameCounts raw lines at equal steps; each
    /// line's metadata is the motor position (float64). Answers when the scan is done.
    /// </summary>
    private string Scan(string motorId, double startLocation, double length, double speed, int frameCount)
    {
        Motor motor;
        lock (_lock)
        {
            motor = GetMotor(motorId);
            RequireIdleCamera();
            if (speed <= 0 || frameCount <= 0)
            {
                throw new CommandError("InvalidArgument", 8, "Speed and FrameCounts must be positive");
            }
            _state = "Capturing";
        }
        try
        {
            MoveTo(motor, startLocation, speed, null);
            SendStream(4, _lineNumber, Encoding.ASCII.GetBytes("StreamStarted"));
            MoveTo(motor, startLocation + length, speed, position =>
            {
                long number;
                ushort[,] line;
                lock (_lock)
                {
                    number = _lineNumber;
                    line = NextLine();
                }
                SendStream(1, number, Raw(line), BitConverter.GetBytes(position));
            }, frameCount);
            SendStream(4, _lineNumber, Encoding.ASCII.GetBytes("EndOfStream"));
            return $"Scanned {frameCount} lines from {startLocation.ToString(CultureInfo.InvariantCulture)} to {motor.Position.ToString(CultureInfo.InvariantCulture)}";
        }
        finally
        {
            lock (_lock) _state = "Idle";
        }
    }

    /// <summary>A stream frame: type, line number, UTC ticks, metadata length, body length (little-endian), metadata, body.</summary>
    private void SendStream(byte type, long number, byte[] body, byte[]? metaData = null)
    {
        metaData ??= [];
        var frame = new byte[25 + metaData.Length + body.Length];
        frame[0] = type;
        BitConverter.TryWriteBytes(frame.AsSpan(1), number);
        BitConverter.TryWriteBytes(frame.AsSpan(9), DateTime.UtcNow.Ticks);
        BitConverter.TryWriteBytes(frame.AsSpan(17), metaData.Length);
        BitConverter.TryWriteBytes(frame.AsSpan(21), body.Length);
        metaData.CopyTo(frame, 25);
        body.CopyTo(frame, 25 + metaData.Length);
        Broadcast(_streamSockets, frame);
    }

    private void SendEvent(string name, string message)
    {
        Broadcast(_eventSockets, Encoding.UTF8.GetBytes(new JsonObject { ["Event"] = name, ["Message"] = message }.ToJsonString() + "\r\n"));
    }

    private static void Broadcast(List<Socket> sockets, byte[] data)
    {
        lock (sockets)
        {
            foreach (var socket in sockets.ToList())
            {
                try
                {
                    socket.Send(data);
                }
                catch (Exception)
                {
                    sockets.Remove(socket);
                    socket.Dispose();
                }
            }
        }
    }

    public void Dispose()
    {
        _disposed = true;
        _stopRun = true;
        _runThread?.Join(2000);
        foreach (var listener in _listeners)
        {
            listener.Stop();
        }
        foreach (var sockets in new[] { _commandSockets, _eventSockets, _streamSockets })
        {
            lock (sockets)
            {
                sockets.ForEach(s => s.Dispose());
                sockets.Clear();
            }
        }
    }
}
