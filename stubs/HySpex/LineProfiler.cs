// Stand-in for the line-profiler part of the HySpex .NET SDK (namespace hyspex): a profiler manager that reads the
// profilers from a settings file of this stand-in's own format (see settings/hyspex_lineprofiler.json), a profiler
// triggered by a stage that gives one height line each time that stage has travelled another trigger step, and a
// writer that stores the lines in a binary file.
// Settings: { "profilers": [ { "triggerStage": "translation", "triggerStep": <stage units>, "points": <per line>,
// "xStep": <mm between points>, "objects": [ { "x0", "x1" (mm across the line), "y0", "y1" (stage units along the
// travel), "height" (mm) } ] } ] }. A point's height is the tallest object over it, else 0.
using System.Text.Json;

namespace hyspex;

public sealed class ProfilerManager : IDisposable
{
    private JsonElement? _settings;
    private readonly List<Profiler3D> _profilers = [];

    public bool readProfilerConfigFile(string path)
    {
        if (!File.Exists(path))
        {
            return false;
        }
        using var document = JsonDocument.Parse(File.ReadAllText(path));
        _settings = document.RootElement.Clone();
        return true;
    }

    public bool detectProfilers()
    {
        _profilers.Clear();
        if (_settings is not { } settings || !settings.TryGetProperty("profilers", out var profilers))
        {
            return false;
        }
        foreach (var profiler in profilers.EnumerateArray())
        {
            _profilers.Add(new Profiler3D(profiler));
        }
        return true;
    }

    public int getProfilerCount() => _profilers.Count;

    public Profiler3D getProfilerByIndex(int index) => _profilers[index];

    public void Dispose()
    {
        foreach (var profiler in _profilers)
        {
            profiler.stop();
        }
        _profilers.Clear();
    }
}

public sealed class ProfileMeta
{
    public long index;
    /// <summary>Trigger stage position of the line, in stage units.</summary>
    public double position;
    public long timestamp;
}

/// <summary>One line of heights at evenly spaced points; meta is null when no new line was ready.</summary>
public sealed class UniformProfile
{
    public ProfileMeta? meta;
    public double xStep;
    public float[] z = [];
}

public sealed class Profiler3D
{
    public enum ReturnCode
    {
        RC_SUCCESS = 0,
        RC_ERROR = -1,
    }

    private readonly string _triggerStage;
    private readonly double _triggerStep;
    private readonly int _points;
    private readonly double _xStep;
    private readonly (double X0, double X1, double Y0, double Y1, float Height)[] _objects;
    private bool _initialized;
    private Stage? _trigger;
    private double _armedAt;
    private long _lines;

    internal Profiler3D(JsonElement settings)
    {
        _triggerStage = settings.TryGetProperty("triggerStage", out var stage) ? stage.GetString() ?? "translation" : "translation";
        _triggerStep = settings.GetProperty("triggerStep").GetDouble();
        _points = settings.GetProperty("points").GetInt32();
        _xStep = settings.GetProperty("xStep").GetDouble();
        _objects = settings.TryGetProperty("objects", out var objects)
            ? objects.EnumerateArray().Select(o => (o.GetProperty("x0").GetDouble(), o.GetProperty("x1").GetDouble(),
                o.GetProperty("y0").GetDouble(), o.GetProperty("y1").GetDouble(), (float)o.GetProperty("height").GetDouble())).ToArray()
            : [];
    }

    public ReturnCode init()
    {
        _initialized = _triggerStep > 0 && _points > 0;
        return _initialized ? ReturnCode.RC_SUCCESS : ReturnCode.RC_ERROR;
    }

    /// <summary>Arms the trigger at the trigger stage's present position.</summary>
    public ReturnCode start()
    {
        _trigger = _initialized ? Stage.Find(_triggerStage) : null;
        if (_trigger == null)
        {
            return ReturnCode.RC_ERROR;
        }
        _armedAt = _trigger.RawPosition;
        _lines = 0;
        return ReturnCode.RC_SUCCESS;
    }

    public ReturnCode stop()
    {
        _trigger = null;
        return ReturnCode.RC_SUCCESS;
    }

    /// <summary>The next line when the trigger stage has passed another trigger step since the last line (waiting a
    /// little for one), otherwise an empty profile.</summary>
    public UniformProfile getUniformProfile()
    {
        var trigger = _trigger;
        if (trigger == null)
        {
            return new UniformProfile();
        }
        for (var wait = 0; wait < 5; wait++)
        {
            var travel = trigger.RawPosition - _armedAt;
            // The tolerance absorbs the float rounding of positions sent in millimetres.
            var steps = (long)Math.Floor(Math.Abs(travel) / _triggerStep + 1e-4);
            if (steps > _lines)
            {
                _lines++;
                return Line(_armedAt + Math.Sign(travel) * _lines * _triggerStep);
            }
            Thread.Sleep(1);
        }
        return new UniformProfile();
    }

    private UniformProfile Line(double position)
    {
        var z = new float[_points];
        for (var i = 0; i < _points; i++)
        {
            var x = i * _xStep;
            foreach (var o in _objects)
            {
                if (x >= o.X0 && x <= o.X1 && position >= o.Y0 && position <= o.Y1)
                {
                    z[i] = Math.Max(z[i], o.Height);
                }
            }
        }
        var meta = new ProfileMeta { index = _lines - 1, position = position, timestamp = DateTime.UtcNow.Ticks };
        return new UniformProfile { meta = meta, xStep = _xStep, z = z };
    }
}

/// <summary>Writes profile lines to a file: "HSLP", then per line its index (int64), position (double), point count
/// (int32) and heights (float32), little-endian.</summary>
public sealed class ProfileWriter : IDisposable
{
    private BinaryWriter? _writer;

    public bool open(string path)
    {
        try
        {
            _writer = new BinaryWriter(File.Create(path));
            _writer.Write("HSLP"u8);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    public void addUniformProfileLine(UniformProfile profile)
    {
        if (_writer == null || profile.meta == null)
        {
            return;
        }
        _writer.Write(profile.meta.index);
        _writer.Write(profile.meta.position);
        _writer.Write(profile.z.Length);
        foreach (var height in profile.z)
        {
            _writer.Write(height);
        }
    }

    public void close()
    {
        _writer?.Dispose();
        _writer = null;
    }

    public void Dispose() => close();
}
