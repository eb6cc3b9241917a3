/*
 * Reads a camera's binary frame stream over TCP. Connecting reads a stream header with the frame
 * dimensions and derives FrameSize from it. Each ReadFrameToBuffer call then parses one frame
 * record, copies its payload into a caller's buffer and returns the frame number. Reconnect closes
 * and reopens the socket, running a caller action while disconnected, and uses a reset event and a
 * lock so that reads and reconnects never overlap. The constructor connects immediately, and
 * Dispose closes the socket chain and the event.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Util;

namespace Solravio.Jallavia;

public class CameraFrameReader : IDisposable
{
    private readonly string _ipAddress;
    private const string HeaderMarker = "STREAM";
    private const string EndMarker = "END";
    /// <summary>
    /// These lengths equal the character counts of "STREAM" and "END", which the marker checks
    /// compare against.
    /// </summary>
    private const int HeaderMarkerLength = 6;
    private const int EndMarkerLength = 3;
    private const byte FrameMarker = 0x46; // "F"
    private const byte FrameEndMarker = 0x45; // "E"

    private TcpClient _streamTcpClient;
    private NetworkStream _tcpStream;
    private BinaryReader _streamReader;
    private BufferedStream _bufferedStream;
    /// <summary>
    /// Starts signalled; Reconnect resets it so that new reads wait at the gate instead of using a
    /// stream that is being replaced.
    /// </summary>
    private readonly ManualResetEvent _reconnectEvent;
    private readonly Lock _readLock = new Lock();

    public int FrameSize { get; private set; }

    public CameraFrameReader(string ipAddress)
    {
        _ipAddress = ipAddress;
        _reconnectEvent = new ManualResetEvent(true);
        try
        {
            StartStream();
        }
        catch
        {
            // The caller never receives a reader whose construction failed, so what was opened is
            // closed here.
            Dispose();
            throw;
        }
    }

    private void StartStream()
    {
        // Connects synchronously on a fixed port, then reads the stream header straight away, so a
        // failed connection or a bad header fails construction or Reconnect.
        _streamTcpClient = new TcpClient(_ipAddress, 12345);
        _tcpStream = _streamTcpClient.GetStream();
        _bufferedStream = new BufferedStream(_tcpStream);
        _streamReader = new BinaryReader(_bufferedStream);
        var header = ReadStreamHeader();
        // Computed in int from the header fields, e.g. height 100, width 640, depth 1 and 2 bytes
        // per element give 128000 bytes per frame.
        FrameSize = header.Width * header.Height * header.Depth * header.BytesPerElement;
    }

    private void StopStream()
    {
        // Disposes in order from reader to client, with null checks, because the constructor's
        // failure path can call this before every object exists.
        _streamReader?.Dispose();
        _bufferedStream?.Dispose();
        _tcpStream?.Close(TimeSpan.FromMilliseconds(500));
        _tcpStream?.Dispose();
        _streamTcpClient?.Dispose();
        // Every stop, including the one inside Reconnect, waits 150 ms before returning.
        Thread.Sleep(TimeSpan.FromMilliseconds(150));
    }

    private StreamHeader ReadStreamHeader()
    {
        // Read and verify header marker
        var headerMarkerBytes = _streamReader.ReadBytes(HeaderMarkerLength);
        if (Encoding.ASCII.GetString(headerMarkerBytes) != HeaderMarker)
        {
            throw new InvalidDataException("Invalid stream header marker");
        }

        // Read header fields (all big-endian)
        ushort height = ReadUInt16BigEndian(_streamReader);
        ushort width = ReadUInt16BigEndian(_streamReader);
        ushort depth = ReadUInt16BigEndian(_streamReader);
        byte bytesPerElement = _streamReader.ReadByte();

        // Read and verify end marker
        var endMarkerBytes = _streamReader.ReadBytes(EndMarkerLength);
        if (Encoding.ASCII.GetString(endMarkerBytes) != EndMarker)
        {
            throw new InvalidDataException("Invalid stream header end marker");
        }

        // Create and return StreamHeader object
        return new StreamHeader
        {
            Width = width,
            Height = height,
            Depth = depth,
            BytesPerElement = bytesPerElement
        };
    }

    /// <summary>
    /// If StartStream throws, Set is never reached and the event stays reset, so later reads keep
    /// blocking at the gate.
    /// </summary>
    public void Reconnect(Action setWhenNotConnected)
    {
        // Blocks ReadFrameToBuffer while the socket is torn down, and waits for a read that is
        // already running, so no read runs on a disposed reader.
        _reconnectEvent.Reset();
        using var readScope = _readLock.EnterScope();
        StopStream();
        setWhenNotConnected.Invoke();
        StartStream();
        _reconnectEvent.Set();
    }

    public uint ReadFrameToBuffer(in DataBuffer dataBuffer)
    {
        // Waits at most 500 ms for any reconnect in progress before taking the lock.
        _reconnectEvent.WaitOrThrow(TimeSpan.FromMilliseconds(500));
        // Held until the frame is read, so a Reconnect waits for it.
        using var readScope = _readLock.EnterScope();
        // Read and verify frame header marker
        if (_streamReader.ReadByte() != FrameMarker) // "F"
        {
            throw new InvalidDataException("Invalid frame header marker");
        }

        // Read frame number
        _streamReader.BaseStream.ReadExactly(stackalloc byte[2]); // Ignore the 2 most significant bytes

        var frameNumber = ReadUInt32BigEndian(_streamReader);

        // Read and verify frame end marker
        if (_streamReader.ReadByte() != FrameEndMarker) // "E"
        {
            throw new InvalidDataException("Invalid frame header end marker");
        }

        // AsSpan throws if dataBuffer.Data is shorter than FrameSize.
        var frameSpan = dataBuffer.Data.AsSpan(0, FrameSize);
        var bytesRead = 0;

        // Read may return fewer bytes than requested, so the loop keeps going until the span is
        // full, and a zero return means the stream has ended.
        while (bytesRead < FrameSize)
        {
            int bytesReadThisTime = _streamReader.Read(frameSpan.Slice(bytesRead, frameSpan.Length - bytesRead));
            if (bytesReadThisTime == 0)
            {
                // Stream ended or connection issue
                throw new EndOfStreamException($"Unable to read the required {FrameSize} bytes. Only read {bytesRead} bytes.");
            }

            bytesRead += bytesReadThisTime;
        }

        return frameNumber;
    }


    /// <summary>
    /// Reads through BaseStream, the same BufferedStream the reader uses, and ReadExactly throws
    /// EndOfStreamException if the stream ends before both bytes arrive.
    /// </summary>
    private ushort ReadUInt16BigEndian(BinaryReader reader)
    {
        Span<byte> bytes = stackalloc byte[2];
        reader.BaseStream.ReadExactly(bytes);
        return BinaryPrimitives.ReadUInt16BigEndian(bytes);
    }

    private uint ReadUInt32BigEndian(BinaryReader reader)
    {
        Span<byte> bytes = stackalloc byte[4];
        reader.BaseStream.ReadExactly(bytes);
        return BinaryPrimitives.ReadUInt32BigEndian(bytes);
    }

    /// <summary>
    /// Includes the 150 ms pause from StopStream.
    /// </summary>
    public void Dispose()
    {
        StopStream();
        _reconnectEvent.Dispose();
    }

    /// <summary>
    /// Holds the ushort and byte header values widened to int, so the FrameSize product is computed
    /// in int.
    /// </summary>
    private class StreamHeader
    {
        public int Width { get; init; }
        public int Height { get; init; }
        public int Depth { get; init; }
        public int BytesPerElement { get; init; }
    }
}
