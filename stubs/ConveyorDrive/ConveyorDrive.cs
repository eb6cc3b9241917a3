// Stand-in for a CDA3000/CDE3000 conveyor drive on its serial link (57600 7E1; the pty ignores line settings).
// It answers the poll with 14 bytes, checks the checksum of each variable write (ACK, or NAK on a mismatch), stores
// the written direction (variable 10) and frequency (variable 11), and returns the stored frequency in the 97-byte
// answer to a read. Start: dotnet run --project stubs/ConveyorDrive -- COM31
using System.Globalization;
using System.Text;
using Stubs.Pty;

namespace Stubs.ConveyorDrive;

public sealed class ConveyorDrive : IDisposable
{
    private const byte Eot = 0x04, Stx = 0x02, Etx = 0x03, Enq = 0x05, Ack = 0x06, Nak = 0x15;
    private readonly PseudoTerminal _pty;
    private readonly List<byte> _received = new();
    private readonly Dictionary<int, uint> _variables = new() { [10] = 0, [11] = 0 };

    public ConveyorDrive(string link)
    {
        _pty = new PseudoTerminal(link, OnData);
    }

    /// <summary>Written direction: 1 forward, 2 reverse.</summary>
    public uint Direction { get { lock (_variables) return _variables[10]; } }
    public uint Frequency { get { lock (_variables) return _variables[11]; } }
    public int Writes { get; private set; }
    public int RejectedWrites { get; private set; }
    /// <summary>Line noise: flips a bit of the next variable write as it arrives.</summary>
    public bool CorruptNextWrite { get; set; }

    private byte[]? OnData(byte[] data)
    {
        var reply = new List<byte>();
        lock (_variables)
        {
            _received.AddRange(data);
            while (TakeFrame() is { } frame) reply.AddRange(Answer(frame));
        }
        return reply.ToArray();
    }

    /// <summary>Cuts one whole frame off the input, skipping the EOT bytes before it: a write ends with ETX and its
    /// checksum byte, a poll or read with ENQ.</summary>
    private byte[]? TakeFrame()
    {
        var start = _received.FindIndex(b => b != Eot);
        if (start < 0) return null;
        var isWrite = _received.Count > start + 1 && _received[start + 1] == Stx;
        var end = _received.FindIndex(start, b => b == (isWrite ? Etx : Enq));
        if (end < 0 || (isWrite && end + 1 >= _received.Count)) return null;
        end += isWrite ? 1 : 0;
        var frame = _received.GetRange(start, end - start + 1).ToArray();
        _received.RemoveRange(0, end + 1);
        return frame;
    }

    private byte[] Answer(byte[] frame)
    {
        var text = Encoding.ASCII.GetString(frame);
        if (frame[1] == Stx)
        {
            Writes++;
            if (CorruptNextWrite)
            {
                CorruptNextWrite = false;
                frame[^3] ^= 0x01;
            }
            byte checksum = 0;
            for (var i = 2; i < frame.Length - 1; i++) checksum ^= frame[i];
            if (checksum != frame[^1])
            {
                RejectedWrites++;
                return [Eot, Nak];
            }
            // 'A' STX "704600001N01=" then 8 hex digits: variable N0/N1 at characters 10..11
            var variable = int.Parse(text.Substring(10, 2), CultureInfo.InvariantCulture);
            _variables[variable] = uint.Parse(text.Substring(15, 8), NumberStyles.HexNumber);
            return [Eot, Ack];
        }
        if (text.StartsWith("A0", StringComparison.Ordinal))
            return Encoding.ASCII.GetBytes($"A0085{_variables[10]:X1}{_variables[11]:X8}");
        // read: 97 bytes, the motor frequency as 8 hex digits at characters 15..22
        var answer = new StringBuilder("A7046000000010=").Append(_variables[11].ToString("X8"));
        return Encoding.ASCII.GetBytes(answer.ToString().PadRight(96, '0') + (char)Etx);
    }

    public void Dispose() => _pty.Dispose();

    public static void Main(string[] args)
    {
        using var drive = new ConveyorDrive(args.Length > 0 ? args[0] : "COM31");
        Console.WriteLine($"conveyor drive on {drive._pty.LinkPath} -> {drive._pty.DevicePath}; Ctrl+C ends");
        var last = "";
        while (true)
        {
            var state = $"direction {drive.Direction}, frequency {drive.Frequency}, writes {drive.Writes}, rejected {drive.RejectedWrites}";
            if (state != last) Console.WriteLine(last = state);
            Thread.Sleep(200);
        }
    }
}
