// Stand-in for the stage part of the HySpex .NET SDK (namespace hyspex): a stage manager that reads the stages from a
// settings file of this stand-in's own format (see settings/hyspex_auxiliary.json) and stages that move in real time
// on a trapezoidal profile (acceleration, cruise, deceleration) within their limits.
// Settings: { "stages": [ { "type": "translation" | "focus" | "rotation", "min", "max", "maxSpeed", "acceleration",
// "deceleration", "home", "position" } ] }, all in stage units (HySpexStepperTableMotor reports stage units × 10 as mm);
// "home" and "position" default to "min". A stage starts at half its maximum speed.
using System.Diagnostics;
using System.Text.Json;

namespace hyspex;

public enum ReturnCode
{
    SUCCESS = 0,
    ERROR = -1,
    OUT_OF_RANGE = -2,
    NOT_CONNECTED = -3,
}

public sealed class StageManager : IDisposable
{
    private JsonElement? _settings;
    private readonly List<Stage> _stages = [];

    public ReturnCode readStagesConfigFile(string path)
    {
        if (!File.Exists(path))
        {
            return ReturnCode.ERROR;
        }
        using var document = JsonDocument.Parse(File.ReadAllText(path));
        _settings = document.RootElement.Clone();
        return ReturnCode.SUCCESS;
    }

    public ReturnCode detectStages()
    {
        DisposeStages();
        if (_settings is not { } settings || !settings.TryGetProperty("stages", out var stages))
        {
            return ReturnCode.NOT_CONNECTED;
        }
        foreach (var stage in stages.EnumerateArray())
        {
            _stages.Add(new Stage(stage));
        }
        return _stages.Count > 0 ? ReturnCode.SUCCESS : ReturnCode.NOT_CONNECTED;
    }

    public uint getStageCount() => (uint)_stages.Count;

    public Stage getStageByIndex(uint index) => _stages[(int)index];

    public void Dispose() => DisposeStages();

    private void DisposeStages()
    {
        foreach (var stage in _stages)
        {
            stage.Dispose();
        }
        _stages.Clear();
    }
}

public sealed class Stage : IDisposable
{
    private static readonly List<Stage> Connected = [];

    private readonly object _lock = new();
    private readonly string _type;
    private readonly double _min;
    private readonly double _max;
    private readonly double _maxSpeed;
    private readonly double _acceleration;
    private readonly double _deceleration;
    private readonly double _home;
    private readonly Stopwatch _clock = new();
    private double _speed;
    private double _position;
    private double _zero;
    private bool _periodicCheck;
    private bool _disposed;

    // The move in progress: from _from towards _to, peak speed _peak, times of the three phases.
    private bool _moving;
    private double _from;
    private double _to;
    private double _peak;
    private double _tAccelerate;
    private double _tCruise;
    private double _tDecelerate;

    internal Stage(JsonElement settings)
    {
        _type = settings.GetProperty("type").GetString() ?? "translation";
        _min = settings.GetProperty("min").GetDouble();
        _max = settings.GetProperty("max").GetDouble();
        _maxSpeed = settings.GetProperty("maxSpeed").GetDouble();
        _acceleration = settings.GetProperty("acceleration").GetDouble();
        _deceleration = settings.GetProperty("deceleration").GetDouble();
        _home = settings.TryGetProperty("home", out var home) ? home.GetDouble() : _min;
        _position = settings.TryGetProperty("position", out var position) ? position.GetDouble() : _home;
        _speed = _maxSpeed / 2;
        lock (Connected)
        {
            Connected.Add(this);
        }
    }

    /// <summary>The connected stage of the given type (the line profiler's trigger source), null when there is none.</summary>
    internal static Stage? Find(string type)
    {
        lock (Connected)
        {
            return Connected.LastOrDefault(s => s._type == type);
        }
    }

    /// <summary>Position in stage units, without the offset set by setCurrentAsZero.</summary>
    internal double RawPosition
    {
        get
        {
            lock (_lock)
            {
                Update();
                return _position;
            }
        }
    }

    public ReturnCode getType(out string type)
    {
        type = _type;
        return Status();
    }

    public void setPeriodicMovementCheckRequired(bool required)
    {
        _periodicCheck = required;
    }

    public ReturnCode getSpeed(out double speed)
    {
        speed = _speed;
        return Status();
    }

    public ReturnCode getMaxSpeed(out double speed)
    {
        speed = _maxSpeed;
        return Status();
    }

    public ReturnCode setSpeed(double speed)
    {
        if (speed <= 0 || speed > _maxSpeed)
        {
            return ReturnCode.OUT_OF_RANGE;
        }
        _speed = speed;
        return Status();
    }

    public ReturnCode getAbsoluteMin(out double min)
    {
        min = _min - _zero;
        return Status();
    }

    public ReturnCode getAbsoluteMax(out double max)
    {
        max = _max - _zero;
        return Status();
    }

    public ReturnCode getAcceleration(out double acceleration)
    {
        acceleration = _acceleration;
        return Status();
    }

    public ReturnCode getDeceleration(out double deceleration)
    {
        deceleration = _deceleration;
        return Status();
    }

    public ReturnCode getPosition(out double position)
    {
        position = RawPosition - _zero;
        return Status();
    }

    public ReturnCode isMoving(out bool moving)
    {
        lock (_lock)
        {
            Update();
            moving = _moving;
        }
        return Status();
    }

    /// <summary>Moving, and whether the move is in its constant-speed phase; needs the periodic check switched on.</summary>
    public ReturnCode getMoveStatusFromPeriodicChecker(out bool moving, out bool reachedConstSpeed)
    {
        lock (_lock)
        {
            Update();
            var t = _clock.Elapsed.TotalSeconds;
            moving = _moving;
            reachedConstSpeed = _periodicCheck && _moving && t >= _tAccelerate && t < _tAccelerate + _tCruise;
        }
        return _periodicCheck ? Status() : ReturnCode.ERROR;
    }

    /// <summary>Starts a move to the position and returns at once.</summary>
    public ReturnCode moveAbsolute(double position) => Go(position + _zero);

    public ReturnCode moveHome() => Go(_home);

    public ReturnCode setCurrentAsZero()
    {
        _zero = RawPosition;
        return Status();
    }

    /// <summary>Halts the stage where it is.</summary>
    public ReturnCode stop()
    {
        lock (_lock)
        {
            Update();
            _moving = false;
        }
        return Status();
    }

    public void Dispose()
    {
        stop();
        _disposed = true;
        lock (Connected)
        {
            Connected.Remove(this);
        }
    }

    private ReturnCode Status() => _disposed ? ReturnCode.NOT_CONNECTED : ReturnCode.SUCCESS;

    private ReturnCode Go(double target)
    {
        if (_disposed)
        {
            return ReturnCode.NOT_CONNECTED;
        }
        if (target < _min - 1e-9 || target > _max + 1e-9)
        {
            return ReturnCode.OUT_OF_RANGE;
        }
        lock (_lock)
        {
            Update();
            _from = _position;
            _to = target;
            var distance = Math.Abs(_to - _from);
            _peak = _speed;
            var rampDistance = _peak * _peak / (2 * _acceleration) + _peak * _peak / (2 * _deceleration);
            if (rampDistance > distance)
            {
                // Too short to reach the set speed: a triangular profile.
                _peak = Math.Sqrt(2 * distance * _acceleration * _deceleration / (_acceleration + _deceleration));
                rampDistance = distance;
            }
            _tAccelerate = _peak / _acceleration;
            _tDecelerate = _peak / _deceleration;
            _tCruise = _peak > 0 ? (distance - rampDistance) / _peak : 0;
            _moving = distance > 0;
            _clock.Restart();
        }
        return ReturnCode.SUCCESS;
    }

    /// <summary>Brings _position to the elapsed time of the move in progress.</summary>
    private void Update()
    {
        if (!_moving)
        {
            return;
        }
        var t = _clock.Elapsed.TotalSeconds;
        if (t >= _tAccelerate + _tCruise + _tDecelerate)
        {
            _position = _to;
            _moving = false;
            return;
        }
        var accelerated = 0.5 * _acceleration * _tAccelerate * _tAccelerate;
        double travelled;
        if (t < _tAccelerate)
        {
            travelled = 0.5 * _acceleration * t * t;
        }
        else if (t < _tAccelerate + _tCruise)
        {
            travelled = accelerated + _peak * (t - _tAccelerate);
        }
        else
        {
            var u = t - _tAccelerate - _tCruise;
            travelled = accelerated + _peak * _tCruise + _peak * u - 0.5 * _deceleration * u * u;
        }
        _position = _from + Math.Sign(_to - _from) * travelled;
    }
}
