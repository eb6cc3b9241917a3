// Stand-in for a LucidControl USB/TCP I/O module (classes DI4, DI8, DO4, DO8, AI4, AI8, AO4, RI4, RI8, DI4DO4): it
// answers the module's binary request/reply protocol, as ixberel speaks it, over TCP on 127.0.0.1 and over a
// pseudo-terminal reached through a "COMn" link. Outputs and parameters keep what was written and are read back
// re-encoded in the requested value type; inputs are values set by the start command or a test. A faulty module
// answers every request with an execution error.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using Stubs.Pty;

namespace Stubs.LucidControlModule;

/// <summary>
/// In-process use, e.g. for a driver on a serial port:
/// <c>using var module = new SimulatedModule("AO4", 0x1100).AttachSerial("COM21");</c>; afterwards
/// <c>module.GetValue(1)</c> is what the driver last set on channel 1 (A for a current type, V otherwise, 0/1 on a DO).
/// </summary>
public sealed class SimulatedModule : IDisposable
{
    private enum Kind { DI, DO, AI, AO, RI, DIDO }

    private const byte Ok = 0x00, Nsup = 0xA0, InvLength = 0xB0, InvP2 = 0xB4, InvIoch = 0xB8, InvParam = 0xBA, ErrExec = 0xD0;

    // class name -> class code, channels, kind, default type
    private static readonly Dictionary<string, (ushort Code, int Channels, Kind Kind, ushort Type)> Classes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["DI4"] = (0x0000, 4, Kind.DI, 0x1005), ["DI8"] = (0x0010, 8, Kind.DI, 0x1005),
        ["AI4"] = (0x0100, 4, Kind.AI, 0x1001), ["AI8"] = (0x0110, 8, Kind.AI, 0x1001),
        ["RI4"] = (0x0A00, 4, Kind.RI, 0x1000), ["RI8"] = (0x0A10, 8, Kind.RI, 0x1000),
        ["DO4"] = (0x1000, 4, Kind.DO, 0x1000), ["DO8"] = (0x1010, 8, Kind.DO, 0x1000),
        ["AO4"] = (0x1100, 4, Kind.AO, 0x1001), ["DI4DO4"] = (0x4000, 8, Kind.DIDO, 0x4000),
    };

    // value type -> wire size, signedness, counts per SI unit (V, A, °C, kΩ)
    private static readonly Dictionary<byte, (int Size, bool Signed, double Scale)> ValueTypes = new()
    {
        [0x00] = (1, false, 1), [0x0A] = (2, false, 1), [0x10] = (2, false, 1),
        [0x1C] = (2, true, 1e3), [0x1D] = (4, true, 1e6), [0x22] = (2, true, 1e3), [0x23] = (4, true, 1e6),
        [0x40] = (2, true, 10), [0x41] = (4, true, 100), [0x50] = (2, false, 10),
    };

    // parameter address -> width in bytes; the module knows it, GETPARAM does not carry it
    private static readonly Dictionary<ushort, int> CommonWidths = new()
    {
        [0xA000] = 1, [0x8010] = 1, [0x8011] = 1, [0x8080] = 1, [0x8081] = 1, [0x8090] = 2, [0x8091] = 2, [0x809A] = 2, [0x80A0] = 2,
    };

    private static readonly Dictionary<Kind, Dictionary<ushort, int>> Widths = new()
    {
        [Kind.DI] = new() { [0x1000] = 1, [0x1100] = 1, [0x1101] = 1, [0x1111] = 4, [0x1112] = 4 },
        [Kind.DO] = new() { [0x1000] = 1, [0x1100] = 1, [0x1101] = 1, [0x1110] = 4, [0x1111] = 2, [0x1112] = 4, [0x1113] = 4 },
        [Kind.AI] = new() { [0x1000] = 2, [0x1100] = 1, [0x1101] = 1, [0x1113] = 2, [0x1120] = 2, [0x1130] = 2, [0x1131] = 2 },
        [Kind.AO] = new() { [0x1000] = 2, [0x1100] = 1, [0x1111] = 4, [0x1112] = 4, [0x1113] = 4, [0x1120] = 2, [0x1130] = 2, [0x1131] = 2 },
        [Kind.RI] = new() { [0x1000] = 2, [0x1100] = 1, [0x1101] = 1, [0x1111] = 2, [0x1112] = 2, [0x1113] = 2, [0x1120] = 2, [0x1130] = 2, [0x1131] = 2, [0xF000] = 2 },
        [Kind.DIDO] = new()
        {
            [0x1400] = 1, [0x1500] = 1, [0x1501] = 1, [0x1511] = 4, [0x1512] = 4,
            [0x1800] = 1, [0x1900] = 1, [0x1901] = 1, [0x1910] = 4, [0x1911] = 2, [0x1912] = 4, [0x1913] = 4,
        },
    };

    private readonly Kind _kind;
    private readonly object _lock = new();
    private readonly double[] _values; // per channel, SI units: 0/1, V, A or kΩ
    private readonly int[] _counts;    // rising edges seen on each input
    private readonly Dictionary<(ushort Address, int Channel), byte[]> _params = new();
    private readonly Dictionary<(ushort Address, int Channel), byte[]> _persistent = new();
    private readonly List<IDisposable> _links = new();
    private readonly List<TcpClient> _clients = new();
    private TcpListener? _listener;

    /// <param name="moduleClass">DI4, DI8, DO4, DO8, AI4, AI8, AO4, RI4, RI8 or DI4DO4.</param>
    /// <param name="deviceType">Type code, e.g. 0x1100 for an AO4 0-20 mA; the class's usual type when null.</param>
    public SimulatedModule(string moduleClass, ushort? deviceType = null, uint serialNumber = 12345678)
    {
        if (!Classes.TryGetValue(moduleClass, out var c)) throw new ArgumentException("Unknown module class " + moduleClass);
        ModuleClass = moduleClass.ToUpperInvariant();
        ClassCode = c.Code;
        Channels = c.Channels;
        _kind = c.Kind;
        DeviceType = deviceType ?? c.Type;
        SerialNumber = serialNumber;
        _values = new double[Channels];
        _counts = new int[Channels];
        if (_kind == Kind.RI)
        {
            Array.Fill(_values, R0); // 0 °C until a test sets another resistance
        }
    }

    public string ModuleClass { get; }
    public ushort ClassCode { get; }
    public ushort DeviceType { get; }
    public uint SerialNumber { get; }
    public int Channels { get; }
    public ushort FirmwareRevision { get; init; } = 0x0102;
    public bool Faulty { get; set; }

    /// <summary>Each request and its reply, as sent on the wire.</summary>
    public event Action<byte[], byte[]>? Exchanged;

    private bool IsCurrent => _kind is Kind.AI or Kind.AO && (DeviceType & 0xFF00) == 0x1100;
    private double R0 => DeviceType is 0x1000 or 0x1001 ? 1.0 : 0.1; // kΩ: PT1000 or PT100

    private bool IsOutput(int channel) => _kind is Kind.DO or Kind.AO || (_kind == Kind.DIDO && channel >= 4);

    /// <summary>Answers on TCP 127.0.0.1:port, any number of clients.</summary>
    public SimulatedModule ListenTcp(int port)
    {
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        var listener = _listener;
        new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "lucidcontrol tcp " + port }.Start();
        return this;
    }

    /// <summary>Answers on a pseudo-terminal linked as <paramref name="link"/> ("COM11") in the working directory.</summary>
    public SimulatedModule AttachSerial(string link)
    {
        var pending = new List<byte>();
        lock (_lock)
        {
            _links.Add(new PseudoTerminal(link, chunk => Feed(pending, chunk)));
        }
        return this;
    }

    /// <summary>The channel's value in SI units: 0/1 for digital, V or A for analog, kΩ for RTD inputs.</summary>
    public double GetValue(int channel)
    {
        lock (_lock)
        {
            return _values[channel];
        }
    }

    /// <summary>Sets an input (0/1, V, A or kΩ); a digital 0 to 1 step counts as one edge.</summary>
    public void SetInput(int channel, double value)
    {
        lock (_lock)
        {
            if (IsOutput(channel)) throw new ArgumentException("Channel " + channel + " is an output");
            if (_kind is Kind.DI or Kind.DIDO && _values[channel] == 0 && value != 0)
            {
                _counts[channel]++;
            }
            _values[channel] = value;
        }
    }

    /// <summary>The stored bytes of a parameter (volatile or persistent copy), or null when never written.</summary>
    public byte[]? GetParameter(ushort address, int channel, bool persistent = false)
    {
        lock (_lock)
        {
            return (persistent ? _persistent : _params).GetValueOrDefault((address, channel));
        }
    }

    private void AcceptLoop(TcpListener listener)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (_lock)
            {
                _clients.Add(client);
            }
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private void Serve(TcpClient client)
    {
        var pending = new List<byte>();
        var buffer = new byte[4096];
        try
        {
            using var stream = client.GetStream();
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                var reply = Feed(pending, buffer[..n]);
                if (reply.Length > 0) stream.Write(reply);
            }
        }
        catch (Exception)
        {
            // the client went away
        }
        finally
        {
            client.Close();
        }
    }

    /// <summary>Adds received bytes and answers every complete request frame among them.</summary>
    private byte[] Feed(List<byte> pending, byte[] chunk)
    {
        pending.AddRange(chunk);
        var replies = new List<byte>();
        while (pending.Count >= 4)
        {
            // opc p1 [p1a] p2 len payload: p1a follows only in group ops whose mask has bit 7 set
            bool extended = pending[0] is 0x42 or 0x48 && (pending[1] & 0x80) != 0;
            int header = extended ? 5 : 4;
            if (pending.Count < header || pending.Count < header + pending[header - 1]) break;
            var frame = pending.GetRange(0, header + pending[header - 1]).ToArray();
            pending.RemoveRange(0, frame.Length);
            var reply = Handle(frame);
            Exchanged?.Invoke(frame, reply);
            replies.AddRange(reply);
        }
        return replies.ToArray();
    }

    /// <summary>One request frame in, one reply out: status, length, payload (a device error is 2 bytes).</summary>
    private byte[] Handle(byte[] frame)
    {
        bool extended = frame[0] is 0x42 or 0x48 && (frame[1] & 0x80) != 0;
        int header = extended ? 5 : 4;
        byte opc = frame[0], p1 = frame[1], p2 = frame[header - 2];
        int mask = (p1 & 0x7F) | (extended ? (frame[2] & 0x7F) << 7 : 0);
        var data = frame[header..];
        lock (_lock)
        {
            if (Faulty) return new[] { ErrExec, (byte)0 };
            var (status, payload) = opc switch
            {
                0xC0 => (Ok, Identity()),
                0x46 => GetIo(p1, p2),
                0x40 => SetIo(p1, p2, data),
                0x48 => GetIoGroup(mask, p2),
                0x42 => SetIoGroup(mask, p2, data),
                0xA2 => GetParam(p1, data),
                0xA0 => SetParam(p1, p2, data),
                0xFA => Internal(p2),
                0x52 => (p1 < Channels ? Ok : InvIoch, Array.Empty<byte>()),
                _ => (Nsup, Array.Empty<byte>()),
            };
            if (status != Ok) return new[] { status, (byte)0 };
            return [Ok, (byte)payload.Length, .. payload];
        }
    }

    private byte[] Identity()
    {
        var id = new byte[11];
        BinaryPrimitives.WriteUInt16LittleEndian(id, FirmwareRevision);
        id[2] = 1;
        BinaryPrimitives.WriteUInt16LittleEndian(id.AsSpan(3), ClassCode);
        BinaryPrimitives.WriteUInt16LittleEndian(id.AsSpan(5), DeviceType);
        BinaryPrimitives.WriteUInt32BigEndian(id.AsSpan(7), SerialNumber);
        return id;
    }

    private bool Supports(int channel, byte valueType) => _kind switch
    {
        Kind.DI => valueType is 0x00 or 0x0A,
        Kind.DO => valueType == 0x00,
        Kind.DIDO => valueType == 0x00 || (valueType == 0x0A && channel < 4),
        Kind.RI => valueType is 0x50 or 0x40 or 0x41,
        _ => valueType == 0x10 || (IsCurrent ? valueType is 0x22 or 0x23 : valueType is 0x1C or 0x1D),
    };

    private (byte, byte[]) GetIo(int channel, byte valueType)
    {
        if (channel >= Channels) return (InvIoch, []);
        if (!Supports(channel, valueType)) return (valueType == 0x0A && _kind == Kind.DIDO ? InvIoch : InvP2, []);
        return (Ok, Encode(valueType, channel));
    }

    private (byte, byte[]) SetIo(int channel, byte valueType, byte[] data)
    {
        if (channel >= Channels || !IsOutput(channel)) return (InvIoch, []);
        if (!Supports(channel, valueType) || valueType == 0x0A) return (InvP2, []);
        if (data.Length != ValueTypes[valueType].Size) return (InvLength, []);
        _values[channel] = Decode(valueType, data);
        return (Ok, []);
    }

    private (byte, byte[]) GetIoGroup(int mask, byte valueType)
    {
        var reply = new List<byte>();
        for (int channel = 0; channel < 14; channel++)
        {
            if ((mask >> channel & 1) == 0) continue;
            var (status, value) = GetIo(channel, valueType);
            if (status != Ok) return (status, []);
            reply.AddRange(value);
        }
        return (Ok, reply.ToArray());
    }

    private (byte, byte[]) SetIoGroup(int mask, byte valueType, byte[] data)
    {
        var channels = Enumerable.Range(0, 14).Where(c => (mask >> c & 1) != 0).ToList();
        if (channels.Any(c => c >= Channels || !IsOutput(c))) return (InvIoch, []);
        if (!ValueTypes.TryGetValue(valueType, out var vt) || !Supports(channels.FirstOrDefault(), valueType) || valueType == 0x0A) return (InvP2, []);
        if (data.Length != vt.Size * channels.Count) return (InvLength, []);
        for (int k = 0; k < channels.Count; k++)
        {
            _values[channels[k]] = Decode(valueType, data[(k * vt.Size)..((k + 1) * vt.Size)]);
        }
        return (Ok, []);
    }

    private int? Width(ushort address) => CommonWidths.TryGetValue(address, out var w) || Widths[_kind].TryGetValue(address, out w) ? w : null;

    // the VALUE parameter mirrors the channel: digital level, raw analog count or resistance
    private byte ValueParamType => _kind switch { Kind.AI or Kind.AO => 0x10, Kind.RI => 0x50, _ => 0x00 };

    private static bool IsValueParam(ushort address) => address is 0x1000 or 0x1400 or 0x1800;

    private (byte, byte[]) GetParam(int channel, byte[] data)
    {
        if (data.Length != 2) return (InvLength, []);
        ushort address = BinaryPrimitives.ReadUInt16LittleEndian(data);
        if (Width(address) is not int width) return (InvParam, []);
        if (channel >= Channels) return (InvIoch, []);
        if (IsValueParam(address)) return (Ok, Encode(ValueParamType, channel));
        return (Ok, _params.GetValueOrDefault((address, channel)) ?? new byte[width]);
    }

    private (byte, byte[]) SetParam(int channel, byte p2, byte[] data)
    {
        if (data.Length < 2) return (InvLength, []);
        ushort address = BinaryPrimitives.ReadUInt16LittleEndian(data);
        if (Width(address) is not int width) return (InvParam, []);
        if (channel >= Channels) return (InvIoch, []);
        bool persistent = (p2 & 0x80) != 0;
        bool keepValue = (p2 & 0x01) != 0; // no value sent: the current one is (re)applied
        byte[] value;
        if (IsValueParam(address))
        {
            if (!IsOutput(channel)) return (Nsup, []);
            value = keepValue ? Encode(ValueParamType, channel) : data[2..];
            if (value.Length != width) return (InvLength, []);
            _values[channel] = Decode(ValueParamType, value);
        }
        else
        {
            value = keepValue ? _params.GetValueOrDefault((address, channel)) ?? new byte[width] : data[2..];
            if (value.Length != width) return (InvLength, []);
            _params[(address, channel)] = value;
        }
        if (persistent)
        {
            _persistent[(address, channel)] = value;
        }
        return (Ok, []);
    }

    private (byte, byte[]) Internal(byte function)
    {
        switch (function)
        {
            case 0x00: // reinit NVRAM: back to factory defaults
                _persistent.Clear();
                break;
            case 0x80:
            case 0x81: // restart: volatile state is lost, persistent parameters come back
                _params.Clear();
                for (int channel = 0; channel < Channels; channel++)
                {
                    if (IsOutput(channel)) _values[channel] = 0;
                }
                foreach (var ((address, channel), value) in _persistent)
                {
                    if (IsValueParam(address)) _values[channel] = Decode(ValueParamType, value);
                    else _params[(address, channel)] = value;
                }
                break;
            case 0x01:
            case 0x02:
                break;
            default:
                return (InvP2, []);
        }
        return (Ok, []);
    }

    private (double Min, double Max) Range()
    {
        if (IsCurrent) return (DeviceType == 0x1101 ? 0.004 : 0.0, 0.02);
        double full = new[] { 5.0, 10, 12, 15, 20, 24 }[Math.Min(DeviceType & 0x0F, 5)];
        return ((DeviceType & 0x10) != 0 ? -full : 0.0, full);
    }

    // Callendar–Van Dusen above 0 °C: R = R0 (1 + A t + B t²)
    private double Temperature(double resistance)
    {
        const double a = 3.9083e-3, b = -5.775e-7;
        return (-a + Math.Sqrt(a * a - 4 * b * (1 - resistance / R0))) / (2 * b);
    }

    private byte[] Encode(byte valueType, int channel)
    {
        var (size, signed, scale) = ValueTypes[valueType];
        double si = _values[channel];
        double count = valueType switch
        {
            0x00 => si != 0 ? 1 : 0,
            0x0A => _counts[channel],
            0x10 when _kind != Kind.RI => (si - Range().Min) / (Range().Max - Range().Min) * 65535,
            0x40 or 0x41 => Temperature(si) * scale,
            _ => si * scale,
        };
        long n = (long)Math.Round(count);
        long min = signed ? -(1L << (size * 8 - 1)) : 0, max = signed ? (1L << (size * 8 - 1)) - 1 : (1L << (size * 8)) - 1;
        n = Math.Clamp(n, min, max);
        var bytes = new byte[size];
        for (int i = 0; i < size; i++)
        {
            bytes[i] = (byte)(n >> (8 * i));
        }
        return bytes;
    }

    private double Decode(byte valueType, byte[] data)
    {
        var (size, signed, scale) = ValueTypes[valueType];
        long n = 0;
        for (int i = size - 1; i >= 0; i--)
        {
            n = n << 8 | data[i];
        }
        if (signed && (data[size - 1] & 0x80) != 0) n -= 1L << (size * 8);
        return valueType switch
        {
            0x00 => n != 0 ? 1 : 0,
            0x10 when _kind != Kind.RI => Range().Min + n / 65535.0 * (Range().Max - Range().Min),
            _ => n / scale,
        };
    }

    public void Dispose()
    {
        _listener?.Stop();
        lock (_lock)
        {
            _clients.ForEach(c => c.Close());
            _links.ForEach(l => l.Dispose());
            _links.Clear();
        }
    }
}
