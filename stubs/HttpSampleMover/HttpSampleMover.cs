// Stand-in for a sample mover behind an HTTP server: every command is a JSON POST to one URI,
// {"command":"start"|"stop"|"move","speed":0..1,"destinationPosition":-1..1}, answered with {"status":"ok"|"error",
// "message":...,"id":...}. It keeps a position that integrates the speed (units per second) while started and jumps to
// the destination on a move; a speed or destination out of range or an unknown command is answered with "error", any
// other path with 404. AnswerDelay (ms, the second start argument) makes it a slow server that answers each command late.
// Start: dotnet run --project stubs/HttpSampleMover -- 4301 [delayMs]   (URI http://127.0.0.1:4301/mover)
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.HttpSampleMover;

public sealed class HttpSampleMover : IDisposable
{
    private readonly HttpListener _listener = new();
    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private readonly object _lock = new();
    private double _position;
    private double _speed;
    private bool _running;
    private double _since;
    private int _commands;

    public HttpSampleMover(int port)
    {
        Uri = $"http://127.0.0.1:{port}/mover";
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        Task.Run(Serve);
    }

    public string Uri { get; }

    public TimeSpan AnswerDelay { get; set; }

    public bool Running { get { lock (_lock) return _running; } }

    public double Position
    {
        get
        {
            lock (_lock) return _running ? _position + _speed * (_clock.Elapsed.TotalSeconds - _since) : _position;
        }
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            var response = context.Response;
            if (context.Request.HttpMethod != "POST" || context.Request.Url?.AbsolutePath != "/mover")
            {
                response.StatusCode = 404;
                response.Close();
                continue;
            }
            var body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
            await Task.Delay(AnswerDelay);
            var (status, message) = Execute(JsonNode.Parse(body)?.AsObject());
            var id = Interlocked.Increment(ref _commands).ToString();
            var answer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { status, message, id }));
            response.ContentType = "application/json";
            response.OutputStream.Write(answer);
            response.Close();
        }
    }

    private (string, string) Execute(JsonObject? command)
    {
        var name = (string?)command?["command"];
        var speed = (double?)command?["speed"];
        var destination = (double?)command?["destinationPosition"];
        if (speed is < 0 or > 1) return ("error", $"speed {speed} is outside 0..1");
        if (destination is < -1 or > 1) return ("error", $"destination {destination} is outside -1..1");
        lock (_lock)
        {
            switch (name)
            {
                case "start" when speed != null:
                    _position = Position;
                    (_speed, _running, _since) = (speed.Value, true, _clock.Elapsed.TotalSeconds);
                    return ("ok", $"started at {_position:0.###}");
                case "stop":
                    _position = Position;
                    _running = false;
                    return ("ok", $"stopped at {_position:0.###}");
                case "move" when destination != null:
                    _running = false;
                    _position = destination.Value;
                    return ("ok", $"moved to {_position:0.###}");
                default:
                    return ("error", $"cannot run '{name}' with these values");
            }
        }
    }

    public void Dispose() => _listener.Close();

    public static void Main(string[] args)
    {
        using var mover = new HttpSampleMover(args.Length > 0 ? int.Parse(args[0]) : 4301);
        mover.AnswerDelay = TimeSpan.FromMilliseconds(args.Length > 1 ? int.Parse(args[1]) : 0);
        Console.WriteLine($"sample mover at {mover.Uri}; Ctrl+C ends");
        var last = "";
        while (true)
        {
            var state = $"position {mover.Position:0.###}, running {mover.Running}";
            if (state != last) Console.WriteLine(last = state);
            Thread.Sleep(500);
        }
    }
}
