// Stand-in for the Solravio "Oculus" camera server: its HTTP settings API on 127.0.0.1:5000 and its binary frame
// stream on 127.0.0.1:12345. A simulated 40-row x 64-pixel spectrograph keeps band selection, horizontal crop,
// exposure, binning, pixel format and frame rate as state; every route answers from that state and every stream
// frame follows the geometry of the moment the stream was opened, its pixels computed from exposure, row and column.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.SolravioServer;

public sealed class CameraServer : IDisposable
{
    public const int HttpPort = 5000;
    public const int StreamPort = 12345;
    public const int SensorHeight = 40;
    public const int SensorWidth = 64;
    public const string BusyText = "Could not set desired selection : (16) Device or resource busy";
    private const int FirstWavelength = 400;
    private const int LastWavelength = 1000;
    private static readonly int[] AllowedBinning = { 1, 2, 4 };

    private readonly object _lock = new();
    private readonly HttpListener _http = new();
    private readonly TcpListener _streamListener = new(IPAddress.Loopback, StreamPort);
    private readonly List<TcpClient> _streamClients = new();
    private volatile bool _disposed;

    private string _bands = $"[[0,{SensorHeight}]]";
    private int _cropStart;
    private int _cropEnd = SensorWidth;
    private int _exposure = 1000;
    private int _binningHorizontal = 1;
    private int _binningVertical = 1;
    private string _pixelFormat = "GREY";
    private double _frameRate = 30;

    public CameraServer()
    {
        _http.Prefixes.Add($"http://127.0.0.1:{HttpPort}/");
        _http.Start();
        _streamListener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        _streamListener.Start();
        new Thread(ServeHttp) { IsBackground = true, Name = "solravio http" }.Start();
        new Thread(AcceptStreams) { IsBackground = true, Name = "solravio stream" }.Start();
    }

    /// <summary>
    /// When above zero, the stream goes out in writes of this many bytes, a millisecond apart, as over a slow link
    /// that delivers it in small segments.
    /// </summary>
    public int SegmentSize { get; set; }

    /// <summary>Number of frame streams open now; exposure can't be set while it is above zero.</summary>
    public int OpenStreams
    {
        get
        {
            lock (_lock)
            {
                return _streamClients.Count;
            }
        }
    }

    private static double SensorWavelength(int row) =>
        FirstWavelength + (LastWavelength - FirstWavelength) * (double)row / (SensorHeight - 1);

    /// <summary>Sensor rows selected by the band JSON: [a,b] is rows a..b-1, a number is that row.</summary>
    private List<int> SelectedRows()
    {
        var rows = new SortedSet<int>();
        foreach (var entry in JsonNode.Parse(_bands)!.AsArray())
        {
            if (entry is JsonArray pair)
            {
                for (var row = Math.Max(0, pair[0]!.GetValue<int>()); row < Math.Min(SensorHeight, pair[1]!.GetValue<int>()); row++)
                {
                    rows.Add(row);
                }
            }
            else if (entry!.GetValue<int>() is var row and >= 0 and < SensorHeight)
            {
                rows.Add(row);
            }
        }
        return rows.ToList();
    }

    /// <summary>The output bands: consecutive selected rows in groups of the vertical binning.</summary>
    private List<int[]> BandGroups()
    {
        var rows = SelectedRows();
        return Enumerable.Range(0, rows.Count / _binningVertical)
            .Select(i => rows.Skip(i * _binningVertical).Take(_binningVertical).ToArray()).ToList();
    }

    private int OutputWidth => (_cropEnd - _cropStart) / _binningHorizontal;

    private int BytesPerSample => _pixelFormat == "GREY" ? 1 : 2;

    private void ServeHttp()
    {
        while (!_disposed)
        {
            HttpListenerContext context;
            try
            {
                context = _http.GetContext();
            }
            catch (Exception) when (_disposed)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string body;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            body = reader.ReadToEnd();
        }
        (int Status, string Body, string Type) answer;
        try
        {
            lock (_lock)
            {
                answer = request.HttpMethod == "POST" ? Post(request.Url!.AbsolutePath, body) : Get(request.Url!.AbsolutePath);
            }
        }
        catch (Exception e) when (e is JsonException or FormatException or InvalidOperationException or NullReferenceException)
        {
            answer = Error(422, "invalid request body: " + body);
        }
        var bytes = Encoding.UTF8.GetBytes(answer.Body);
        context.Response.StatusCode = answer.Status;
        context.Response.ContentType = answer.Type;
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    private static (int, string, string) Json(object value) => (200, JsonSerializer.Serialize(value), "application/json");

    private static (int, string, string) Error(int status, string message) =>
        (status, JsonSerializer.Serialize(new { message = new { error = "error", message } }), "application/json");

    private (int, string, string) Get(string path)
    {
        switch (path)
        {
            case "/":
                return (200, "<html><body><h1>Oculus</h1><p>API for interacting with Solravio A/S cameras.</p></body></html>", "text/html");
            case "/api/oculus/config":
                return Json(new
                {
                    spectrograph = new { spectral_range_nm = new[] { FirstWavelength, LastWavelength }, sensor_crop_height = SensorHeight, sensor_crop_width = SensorWidth },
                    calibration = new { crop_top = 0, crop_left = 0 }
                });
            case "/api/oculus/bands":
                return (200, _bands, "application/json");
            case "/api/oculus/wavelengths":
                return Json(BandGroups().Select(g => g.Average(SensorWavelength)));
            case "/api/oculus/settings":
                return Json(new { bands = JsonNode.Parse(_bands), horizontal_crop = new { start = _cropStart, end = _cropEnd }, exposure = _exposure });
            case "/api/controls/binning/horizontal":
                return Json(_binningHorizontal);
            case "/api/controls/binning/vertical":
                return Json(_binningVertical);
            case "/api/controls/info/binning/horizontal":
            case "/api/controls/info/binning/vertical":
                var direction = path[(path.LastIndexOf('/') + 1)..];
                return Json(new
                {
                    name = direction + " binning", path = "binning/" + direction, description = "pixels summed " + direction + "ly",
                    format = new { type = "int", range = new { min = AllowedBinning.Min(), max = AllowedBinning.Max(), step = 1 } }
                });
            case "/api/v4l2/framerate":
                return Json(new { value = _frameRate });
            case "/api/v4l2/resolution":
                return Json(new { width = OutputWidth, height = BandGroups().Count });
            case "/api/v4l2/pixel_format/list":
                return Json(new[]
                {
                    new { pixelformat = "GREY", description = "8-bit Greyscale", index = 0 },
                    new { pixelformat = "Y16", description = "16-bit Greyscale", index = 1 }
                });
            case "/api/v4l2/pixel_format":
                var height = BandGroups().Count;
                return Json(new
                {
                    width = OutputWidth, height, pixelformat = _pixelFormat, size = OutputWidth * height * BytesPerSample,
                    bytes_per_line = OutputWidth * BytesPerSample, priv = false, flags = new { premul_alpha = false, set_csc = false },
                    field = "none", colorspace = "raw"
                });
        }
        return Error(404, "not found: GET " + path);
    }

    private (int, string, string) Post(string path, string body)
    {
        switch (path)
        {
            case "/api/oculus/bands":
                var bands = JsonNode.Parse(body)!.AsArray();
                if (bands.Any(b => b is JsonArray pair ? pair.Count != 2 : b is not JsonValue))
                {
                    return Error(422, "bands must be [start,end] pairs or band indices");
                }
                _bands = bands.ToJsonString();
                return Json(null!);
            case "/api/oculus/horizontal_crop":
                var crop = JsonNode.Parse(body)!;
                var start = crop["start"]!.GetValue<int>();
                var end = crop["end"]!.GetValue<int>();
                if (start < 0 || end > SensorWidth || start >= end)
                {
                    return Error(422, $"crop {start}..{end} outside 0..{SensorWidth}");
                }
                (_cropStart, _cropEnd) = (start, end);
                return Json(null!);
            case "/api/oculus/exposure":
                if (_streamClients.Count > 0)
                {
                    return Error(500, BusyText);
                }
                var exposure = int.Parse(body);
                if (exposure <= 0)
                {
                    return Error(422, "exposure must be positive");
                }
                _exposure = exposure;
                return Json(null!);
            case "/api/controls/binning/horizontal":
            case "/api/controls/binning/vertical":
                var binning = int.Parse(body);
                if (!AllowedBinning.Contains(binning))
                {
                    return Error(422, $"binning {binning} not supported, use one of {string.Join(", ", AllowedBinning)}");
                }
                if (path.EndsWith("horizontal"))
                {
                    _binningHorizontal = binning;
                }
                else
                {
                    _binningVertical = binning;
                }
                return Json(null!);
            case "/api/v4l2/framerate":
                var frameRate = JsonNode.Parse(body)!["value"]!.GetValue<double>();
                if (frameRate <= 0)
                {
                    return Error(422, "frame rate must be positive");
                }
                _frameRate = frameRate;
                return Json(null!);
            case "/api/v4l2/pixel_format":
                var format = JsonNode.Parse(body)!["pixelformat"]!.GetValue<string>();
                if (format is not ("GREY" or "Y16"))
                {
                    return Error(422, "unsupported pixel format " + format);
                }
                _pixelFormat = format;
                return Json(null!);
        }
        return Error(404, "not found: POST " + path);
    }

    private void AcceptStreams()
    {
        while (!_disposed)
        {
            TcpClient client;
            try
            {
                client = _streamListener.AcceptTcpClient();
            }
            catch (Exception) when (_disposed)
            {
                return;
            }
            lock (_lock)
            {
                _streamClients.Add(client);
            }
            new Thread(() => Stream(client)) { IsBackground = true, Name = "solravio frames" }.Start();
        }
    }

    /// <summary>
    /// Sends the header (height = bands, width, depth 1, bytes per sample; big-endian) and then frames
    /// 'F', 48-bit frame number, 'E', BIL payload with little-endian 16-bit samples, paced by the frame rate,
    /// until the client closes the connection (the client never sends, so a readable socket means closed).
    /// </summary>
    private void Stream(TcpClient client)
    {
        try
        {
            List<int[]> groups;
            int cropStart, binning, width, bytesPerSample;
            lock (_lock)
            {
                (groups, cropStart, binning, width, bytesPerSample) = (BandGroups(), _cropStart, _binningHorizontal, OutputWidth, BytesPerSample);
            }
            var socket = client.Client;
            socket.NoDelay = true;
            var header = new byte[16];
            Encoding.ASCII.GetBytes("STREAM").CopyTo(header, 0);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(6), (ushort)groups.Count);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(8), (ushort)width);
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(10), 1);
            header[12] = (byte)bytesPerSample;
            Encoding.ASCII.GetBytes("END").CopyTo(header, 13);
            Send(socket, header);

            var frame = new byte[8 + groups.Count * width * bytesPerSample];
            var maxValue = bytesPerSample == 1 ? 255 : 65535;
            for (long number = 0; !_disposed; number++)
            {
                double exposure, frameRate;
                lock (_lock)
                {
                    (exposure, frameRate) = (_exposure, _frameRate);
                }
                frame[0] = (byte)'F';
                BinaryPrimitives.WriteUInt16BigEndian(frame.AsSpan(1), (ushort)(number >> 32));
                BinaryPrimitives.WriteUInt32BigEndian(frame.AsSpan(3), (uint)number);
                frame[7] = (byte)'E';
                var offset = 8;
                foreach (var rows in groups)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var sum = 0.0;
                        foreach (var row in rows)
                        {
                            for (var k = 0; k < binning; k++)
                            {
                                var column = cropStart + x * binning + k;
                                sum += 0.5 + 0.4 * Math.Sin(2 * Math.PI * (column + number) / SensorWidth) * Math.Cos(Math.PI * row / SensorHeight);
                            }
                        }
                        var value = (int)Math.Min(maxValue, sum * exposure / 4000 * maxValue);
                        if (bytesPerSample == 1)
                        {
                            frame[offset++] = (byte)value;
                        }
                        else
                        {
                            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(offset), (ushort)value);
                            offset += 2;
                        }
                    }
                }
                Send(socket, frame);
                if (socket.Poll(TimeSpan.FromSeconds(1 / frameRate), SelectMode.SelectRead))
                {
                    return;
                }
            }
        }
        catch (Exception e) when (e is SocketException or ObjectDisposedException)
        {
        }
        finally
        {
            lock (_lock)
            {
                _streamClients.Remove(client);
            }
            client.Dispose();
        }
    }

    private void Send(Socket socket, byte[] data)
    {
        var size = SegmentSize > 0 ? SegmentSize : data.Length;
        for (var offset = 0; offset < data.Length; offset += size)
        {
            if (offset > 0)
            {
                Thread.Sleep(1);
            }
            socket.Send(data, offset, Math.Min(size, data.Length - offset), SocketFlags.None);
        }
    }

    public void Dispose()
    {
        _disposed = true;
        _http.Close();
        _streamListener.Stop();
        lock (_lock)
        {
            _streamClients.ForEach(c => c.Dispose());
        }
    }
}
