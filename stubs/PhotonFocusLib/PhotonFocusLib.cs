// Stands in for PhotonFocusLib, the detector layer over a PhotonFocus GigE camera that PhotonFocusCamera calls.
// It simulates one detector reached at 127.0.0.1: its registers (geometry with increments and maxima, binning,
// multi-ROI chunks, exposure, frame rate, trigger, correction), its temperature and its wavelength calibration
// (a cubic per row, falling as the row rises), and grabs 2-byte frames (network byte order, as the smile
// correction reads them) computed from the current geometry and exposure. Only the members the camera calls.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace Jallavia.Hardware.PhotonFocus
{
    public class PhotonFocusLib : IDisposable
    {
        private const int SensorWidth = 640;
        private const int SensorHeight = 256;
        private const int OffsetXInc = 16;
        private const int OffsetYInc = 4;
        private const int MRoiInc = 4;
        private const int MRoiChunks = 8;
        private const int DarkLevel = 64;
        private static readonly string[] SimulatedIps = { "127.0.0.1" };
        private static readonly Dictionary<string, PhotonFocusLib> Instances = new();
        // calibration stored in the camera: a + b*row + c*row^2 + d*row^3 nm
        private static readonly double[] StoredCoefficients = { 1710.0, -2.8, -0.0005, 0.0 };

        private readonly Stopwatch _sinceOpen = Stopwatch.StartNew();
        private readonly (int Start, int Height)[] _chunks = new (int, int)[MRoiChunks];
        private double[] _coefficients = StoredCoefficients.ToArray();
        private int _binningHorizontal = 1;
        private int _binningVertical = 1;
        // geometry in sensor pixels, so binning rescales it like the camera does
        private int _width = SensorWidth;
        private int _height = SensorHeight;
        private int _offsetX;
        private int _offsetY;
        private bool _disposed;
        private bool _grabbing;
        private int[] _grabRows = Array.Empty<int>();
        private int _grabWidth;
        private long _frameCount;
        private DateTime _nextFrame;

        public static IReadOnlyList<string> GetAvailableIps() => SimulatedIps;

        /// <summary>One open instance per camera address; a disposed one is opened afresh.</summary>
        public static PhotonFocusLib Instance(string ip)
        {
            if (!SimulatedIps.Contains(ip))
            {
                throw new ArgumentException($"No PhotonFocus camera at '{ip}'");
            }
            lock (Instances)
            {
                if (!Instances.TryGetValue(ip, out var lib) || lib._disposed)
                {
                    Instances[ip] = lib = new PhotonFocusLib();
                }
                return lib;
            }
        }

        public float ExposureTime { get; set; } = 1000; // µs
        public float AcquisitionFrameRate { get; set; } = 25;
        public int GevSCPSPacketSize { get; set; } = 1500;
        public string TriggerSource { get; set; } = "Line0";
        public string TriggerActivation { get; set; } = "RisingEdge";
        public double TriggerDelay { get; set; }
        public bool TriggerMode { get; set; }
        public bool MRoiEnabled { get; set; }
        public PixelType PixelType { get; set; } = PixelType.Mono12;
        public TestPattern TestPattern { get; set; }
        public AcquisitionFrameRateModes AcquisitionFrameRateMode { get; set; }
        public bool EnAcquisitionFrameRate { get; set; }
        public CorrectionMode CorrectionMode { get; set; }
        public string AcquisitionMode => "Continuous";
        public IPAddress NicId => IPAddress.Loopback;

        /// <summary>The sensor warms from 25 to 35 °C after it is opened.</summary>
        public float Temperature => 25f + 10f * (1f - MathF.Exp(-(float)_sinceOpen.Elapsed.TotalSeconds / 300f));

        public int BinningHorizontal
        {
            get => _binningHorizontal;
            set => _binningHorizontal = CheckRange("BinningHorizontal", value, 1, 4);
        }

        public int BinningVertical
        {
            get => _binningVertical;
            set => _binningVertical = CheckRange("BinningVertical", value, 1, 4);
        }

        public int WidthMax => SensorWidth / _binningHorizontal;
        public int HeightMax => SensorHeight / _binningVertical;

        public int Width
        {
            get => _width / _binningHorizontal;
            set => _width = CheckRange("Width", value, 1, WidthMax - OffsetX) * _binningHorizontal;
        }

        public int OffsetX
        {
            get => _offsetX / _binningHorizontal;
            set => _offsetX = CheckRange("OffsetX", CheckIncrement("OffsetX", value, OffsetXInc), 0, WidthMax - Width) * _binningHorizontal;
        }

        /// <summary>While multi ROI is on, the height is the total of the chunks.</summary>
        public int Height
        {
            get => MRoiEnabled ? MRoiHTot : _height / _binningVertical;
            set => _height = CheckRange("Height", value, 1, HeightMax - OffsetY) * _binningVertical;
        }

        public int OffsetY
        {
            get => _offsetY / _binningVertical;
            set => _offsetY = CheckRange("OffsetY", CheckIncrement("OffsetY", value, OffsetYInc), 0, HeightMax - _height / _binningVertical) * _binningVertical;
        }

        public int MRoiHTot => _chunks.Sum(c => c.Height);
        public int MRoiIndexMax => MRoiChunks - 1;
        public int PayloadSize => Width * Height * 2;

        public int GetOffsetXInc() => OffsetXInc;
        public int GetOffsetYInc() => OffsetYInc;
        public int GetSpectralRoiIncrement() => MRoiInc;
        public int GetMaxNumberOfMRoiChunks() => MRoiChunks;

        public void SetSpectralRoiAtIndex(int index, int startRow, int height)
        {
            CheckRange("MultiROIIndex", index, 0, MRoiIndexMax);
            CheckIncrement("MultiROIOffsetY", startRow, MRoiInc);
            CheckIncrement("MultiROIHeight", height, MRoiInc);
            CheckRange("MultiROIHeight", height, 0, HeightMax - startRow);
            _chunks[index] = (startRow, height);
        }

        public (int startIndex, int totalSegmentHeight) GetSpectralRoiFromIndex(int index)
        {
            var chunk = _chunks[CheckRange("MultiROIIndex", index, 0, MRoiIndexMax)];
            return (chunk.Start, chunk.Height);
        }

        public void LoadWavelengthCoefficients() => _coefficients = StoredCoefficients.ToArray();

        public void SetWavelengthCoefficients(double a, double b, double c, double d) => _coefficients = new[] { a, b, c, d };

        public string GetWavelengthName(int row) => Wavelength(row).ToString("F2", CultureInfo.InvariantCulture);

        /// <summary>Largest packet the loopback link to the simulated camera carries, at most a 9000-byte jumbo frame.</summary>
        public bool SetGevScpsPacketSizeMaximum()
        {
            var mtu = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                .Select(n => n.GetIPProperties().GetIPv4Properties()?.Mtu ?? 1500)
                .DefaultIfEmpty(1500)
                .First();
            GevSCPSPacketSize = Math.Min(9000, mtu - 28);
            return GevSCPSPacketSize >= 8000;
        }

        /// <summary>Latches the geometry of the frames to come and returns their byte size.</summary>
        public int StartGrab()
        {
            _grabRows = MRoiEnabled
                ? _chunks.Where(c => c.Height > 0).OrderBy(c => c.Start).SelectMany(c => Enumerable.Range(c.Start, c.Height)).ToArray()
                : Enumerable.Range(OffsetY, Height).ToArray();
            _grabWidth = Width;
            _frameCount = 0;
            _nextFrame = DateTime.UtcNow;
            _grabbing = true;
            return _grabWidth * _grabRows.Length * 2;
        }

        /// <summary>
        /// Waits for the next frame period and fills the buffer: per row and column the sum over the binned sensor
        /// pixels of a lamp spectrum at the row's wavelength times a column pattern, times the exposure, plus the dark
        /// level unless offset correction is on; Mono12, two bytes per sample, most significant byte first.
        /// </summary>
        public bool GrabFrame(byte[] buffer, ref long frameNumber, ref ulong timestamp, ref uint missingPackets)
        {
            if (!_grabbing || buffer.Length < _grabWidth * _grabRows.Length * 2)
            {
                return false;
            }
            var wait = _nextFrame - DateTime.UtcNow;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
            _nextFrame = DateTime.UtcNow.AddSeconds(1.0 / AcquisitionFrameRate);

            var dark = CorrectionMode.ToString().StartsWith("Offset") ? 0 : DarkLevel;
            var i = 0;
            foreach (var row in _grabRows)
            {
                var lamp = 0.3 + 0.7 * Math.Exp(-Math.Pow((Wavelength(row) - 1300) / 250, 2));
                for (var x = 0; x < _grabWidth; x++)
                {
                    var signal = 0.0;
                    for (var bx = 0; bx < _binningHorizontal; bx++)
                    {
                        var column = _offsetX + x * _binningHorizontal + bx;
                        signal += lamp * (0.75 + 0.25 * Math.Cos(2 * Math.PI * column / 160));
                    }
                    var value = (int)Math.Clamp(Math.Round(dark + signal * _binningVertical * ExposureTime), 0, 4095);
                    buffer[i++] = (byte)(value >> 8);
                    buffer[i++] = (byte)value;
                }
            }
            frameNumber = ++_frameCount;
            timestamp = (ulong)_sinceOpen.Elapsed.Ticks * 100; // ns
            missingPackets = 0;
            return true;
        }

        public void StopGrab() => _grabbing = false;

        public void Dispose()
        {
            _grabbing = false;
            _disposed = true;
        }

        private double Wavelength(int row) =>
            _coefficients[0] + _coefficients[1] * row + _coefficients[2] * row * row + _coefficients[3] * row * row * row;

        private static int CheckRange(string name, int value, int min, int max)
        {
            if (value < min || value > max)
            {
                throw new ArgumentOutOfRangeException(name, value, $"{name} must be in {min}..{max}");
            }
            return value;
        }

        private static int CheckIncrement(string name, int value, int increment)
        {
            if (value % increment != 0)
            {
                throw new ArgumentException($"{name} {value} is not a multiple of {increment}", name);
            }
            return value;
        }
    }
}
