// Stand-in for the stepper motor controller (SMCI/PD4-I family) of the NT stepper table (002) and the SMCI motors
// (008): one or more motor addresses on a serial line, reached through a pseudo-terminal with a "COMn" link in the
// working directory. Requests are "#<address|*><command>\r"; the reply echoes the request without '#', with '?'
// before the '\r' when the command is not understood or its value is refused; a foreign address gets no reply.
// Commands: settings SM FN FD LS I PT ST DR DI SF MF MG RA RB BR RP RT JK JB NO (read back with Z<name>), actions GO
// (start the travel profile), QS (quick stop), RS (reset settings), EC<keep>,<position> (clear a position error),
// reads ZP (position), ZS (status: 1 ready, 2 at reference, 4 position error, 8 error), ZE (last error text).
using System.Globalization;
using System.Text;
using Stubs.Pty;

namespace Stubs.StepperController;

public sealed class ControllerSimulation : IDisposable
{
    private readonly PseudoTerminal _terminal;
    private readonly StringBuilder _received = new();
    private readonly Dictionary<int, Axis> _axes = new();

    /// <param name="linkPath">"COM21" or any path for the port link.</param>
    /// <param name="addresses">The motor addresses on this line.</param>
    public ControllerSimulation(string linkPath, params int[] addresses)
    {
        foreach (var address in addresses)
        {
            _axes[address] = new Axis(address);
            // Runs the request path once (an empty command changes nothing), so the first probe is answered as
            // fast as a real controller's.
            Handle("#" + address);
        }
        _terminal = new PseudoTerminal(linkPath, OnData);
    }

    public string LinkPath => _terminal.LinkPath;

    public string DevicePath => _terminal.DevicePath;

    public Axis this[int address] => _axes[address];

    private byte[]? OnData(byte[] data)
    {
        var replies = new StringBuilder();
        lock (_received)
        {
            _received.Append(Encoding.ASCII.GetString(data));
            int end;
            while ((end = _received.ToString().IndexOf('\r')) >= 0)
            {
                var line = _received.ToString(0, end);
                _received.Remove(0, end + 1);
                var reply = Handle(line);
                if (reply != null)
                    replies.Append(reply).Append('\r');
            }
        }
        return replies.Length > 0 ? Encoding.ASCII.GetBytes(replies.ToString()) : null;
    }

    /// <summary>
    /// One request line without its '\r'; the reply, or null when no motor on this line has that address.
    /// </summary>
    private string? Handle(string line)
    {
        if (!line.StartsWith('#'))
            return null;
        var body = line.Substring(1);
        var length = body.StartsWith('*') ? 1 : body.TakeWhile(char.IsDigit).Count();
        var address = body.Substring(0, length);
        var command = body.Substring(length);
        List<Axis> targets;
        if (address == "*")
            targets = _axes.Values.ToList();
        else if (length > 0 && _axes.TryGetValue(int.Parse(address, CultureInfo.InvariantCulture), out var axis))
            targets = [axis];
        else
            return null;

        string? answer = null;
        foreach (var target in targets)
            answer = target.Execute(command);
        return address + (answer ?? command + "?");
    }

    public void Dispose() => _terminal.Dispose();
}

/// <summary>
/// One motor: its settings and a position that moves in real time at the commanded speed (MF, units per second).
/// The reference switch is at 0, the negative end of the travel; TravelEnd is the positive end stop.
/// </summary>
public sealed class Axis
{
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
    private static readonly Dictionary<string, int> SettingArity = new()
    {
        ["SM"] = 1, ["FN"] = 1, ["FD"] = 1, ["LS"] = 4, ["PT"] = 1, ["ST"] = 1, ["DR"] = 1, ["DI"] = 1, ["SF"] = 1,
        ["MF"] = 1, ["MG"] = 1, ["RA"] = 1, ["RB"] = 1, ["BR"] = 1, ["RP"] = 1, ["RT"] = 1, ["JK"] = 1, ["JB"] = 1,
        ["NO"] = 1,
    };

    private readonly object _lock = new();
    private readonly Dictionary<string, string> _settings = new();
    private readonly System.Diagnostics.Stopwatch _clock = new();
    private double _position;
    private double _from;
    private double _to;
    private double _speed;
    private bool _moving;
    private bool _homing;
    private bool _clamped;
    private bool _atReference;
    private bool _positionError;
    private bool _error;
    private string _lastError = "None";

    public Axis(int address)
    {
        Address = address;
        ResetSettings();
    }

    public int Address { get; }

    public double TravelEnd { get; } = 1_000_000;

    public double Position
    {
        get { lock (_lock) { Update(); return _position; } }
    }

    public bool IsMoving
    {
        get { lock (_lock) { Update(); return _moving; } }
    }

    /// <summary>
    /// The motor loses steps: it stops where it is and reports a position error until EC clears it.
    /// </summary>
    public void InjectPositionError()
    {
        lock (_lock)
        {
            Update();
            _moving = false;
            _homing = false;
            _positionError = true;
        }
    }

    /// <summary>
    /// Runs one command (without address); the reply without address, or null when it is refused.
    /// </summary>
    public string? Execute(string command)
    {
        lock (_lock)
        {
            Update();
            if (command.StartsWith('Z'))
            {
                var value = Read(command.Substring(1));
                return value == null ? null : command + value;
            }

            var name = new string(command.TakeWhile(char.IsUpper).ToArray());
            var values = new List<double>();
            foreach (var part in command.Substring(name.Length).Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!double.TryParse(part, NumberStyles.Float, Invariant, out var number))
                    return null;
                values.Add(number);
            }
            return Run(name, values) ? command : null;
        }
    }

    private string? Read(string name) => name switch
    {
        "P" => Math.Round(_position).ToString(Invariant),
        "S" => ((_moving ? 0 : 1) | (_atReference ? 2 : 0) | (_positionError ? 4 : 0) | (_error ? 8 : 0)).ToString(Invariant),
        "E" => _lastError,
        _ => _settings.GetValueOrDefault(name),
    };

    private bool Run(string name, List<double> values)
    {
        switch (name)
        {
            case "GO" when values.Count == 0:
                return Start();
            case "QS" when values.Count == 0:
                _moving = false;
                _homing = false;
                return true;
            case "RS" when values.Count == 0:
                ResetSettings();
                return true;
            case "EC" when values.Count == 2:
                _positionError = false;
                if (values[0] == 0)
                    _position = values[1];
                return true;
            case "I" when values.Count == 2 && values[0] is >= 1 and <= 6:
                _settings["I" + values[0].ToString(Invariant)] = values[1].ToString(Invariant);
                return true;
        }

        if (!SettingArity.TryGetValue(name, out var arity) || values.Count != arity || !IsValid(name, values[0]))
            return false;
        _settings[name] = string.Join(",", values.Select(v => v.ToString(Invariant)));
        return true;
    }

    private static bool IsValid(string name, double value) => name switch
    {
        "PT" => value is 1 or 2 or 4,
        "DI" or "DR" => value is 0 or 1,
        "ST" => value >= 0,
        "MF" => value > 0,
        "BR" => value is >= 0 and <= 100,
        _ => true,
    };

    private int Setting(string name) => (int)double.Parse(_settings[name], Invariant);

    private void ResetSettings()
    {
        _settings.Clear();
        _settings["PT"] = "1";
        _settings["ST"] = "0";
        _settings["DI"] = "0";
        _settings["DR"] = "0";
        _settings["MF"] = "1000";
    }

    /// <summary>
    /// Starts the travel profile from the settings: relative (1) by ST steps in direction DI (DR reverses it),
    /// absolute (2) to ST, homing (4) towards the reference switch in direction DI.
    /// </summary>
    private bool Start()
    {
        if (_moving)
        {
            _lastError = "Travel profile already running";
            return false;
        }

        var sign = (Setting("DI") == 1) ^ (Setting("DR") == 1) ? 1 : -1;
        var steps = Setting("ST");
        var positionType = Setting("PT");
        _homing = positionType == 4;
        var target = positionType switch
        {
            1 => _position + sign * steps,
            2 => steps,
            _ => sign < 0 ? 0 : TravelEnd,
        };
        _from = _position;
        _to = Math.Clamp(target, 0, TravelEnd);
        _clamped = _to != target;
        _speed = Setting("MF");
        _atReference = false;
        _error = false;
        _lastError = "None";
        _moving = true;
        _clock.Restart();
        return true;
    }

    private void Update()
    {
        if (!_moving)
            return;
        var distance = Math.Abs(_to - _from);
        var travelled = _speed * _clock.Elapsed.TotalSeconds;
        if (travelled < distance)
        {
            _position = _from + Math.Sign(_to - _from) * travelled;
            return;
        }

        _position = _to;
        _moving = false;
        if (_homing && _to == 0)
        {
            _atReference = true;
        }
        else if (_homing || _clamped)
        {
            _error = true;
            _lastError = _homing ? "Reference switch not found" : "Limit switch reached";
        }
        _homing = false;
    }
}
