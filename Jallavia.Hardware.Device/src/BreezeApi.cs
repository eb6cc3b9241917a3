/*
 * Shared helpers for camera code: a progress interface with a do-nothing implementation, and
 * invariant-culture number parsing. There are also small wrapper structs for counts and indexes,
 * band naming, and a default RGB band choice. ShortFrame decodes one line of raw 16-bit samples
 * from either interleave and byte order into a band-major array. It writes them back out in the
 * byte order it last read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Jallavia.Hardware.Device.Devices.Cameras;

namespace Jallavia.Breeze.Api.Util
{
    public interface IBreezeProgress
    {
        string InfoText { get; set; }
        void SetIndeterminate(bool indeterminate);
        CancellationToken Token { get; }
    }

    /// <summary>
    /// Ignores all progress: SetIndeterminate does nothing, and Token defaults to None, so work
    /// given this object cannot be cancelled through it.
    /// </summary>
    public class BreezeProgressImpl : IBreezeProgress
    {
        public string InfoText { get; set; } = "";
        public void SetIndeterminate(bool indeterminate) { }
        public CancellationToken Token { get; init; } = CancellationToken.None;
        public static IBreezeProgress CreateEmpty() => new BreezeProgressImpl();
    }

    public static class RtDataFormat
    {
        /// <summary>
        /// Trims, then parses with the invariant culture, so "1.5" works on any locale while "1,5"
        /// throws.
        /// </summary>
        public static float ToNumberFloat(this string s) => float.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        /// <summary>Non-extension overload so `using static RtDataFormat` + Select(ToNumberFloat) binds.</summary>
        public static float ToNumberFloat(object o) => ToNumberFloat(Convert.ToString(o, CultureInfo.InvariantCulture));
        public static double ToNumber(this string s) => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        /// <summary>
        /// The F format pads or rounds to the given decimals, e.g. 1.5f with 2 gives "1.50".
        /// </summary>
        public static string ToString(float value, int decimals) => value.ToString("F" + decimals, CultureInfo.InvariantCulture);
        public static bool EqualsIgnoreCase(this string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// NetworkByteOrder and BigEndian share the value 1, so the two names are the same value.
    /// </summary>
    public enum ByteOrder { LittleEndian = 0, NetworkByteOrder = 1, BigEndian = 1 }
}

namespace Jallavia.Breeze.Api.Util.Type
{
    /// <summary>
    /// BandCount and LineWidth convert to int implicitly, but an int becomes a WavelengthIndex or
    /// PixelIndex only by explicit cast.
    /// </summary>
    public readonly record struct BandCount(int Value) { public static implicit operator int(BandCount b) => b.Value; }
    public readonly record struct LineWidth(int Value) { public static implicit operator int(LineWidth w) => w.Value; }
    public readonly record struct WavelengthIndex(int Value) { public static explicit operator WavelengthIndex(int v) => new(v); }
    public readonly record struct PixelIndex(int Value) { public static explicit operator PixelIndex(int v) => new(v); }

    public class BandNames
    {
        public BandNames(IReadOnlyList<string> names) { Names = names; }
        public IReadOnlyList<string> Names { get; }
        /// <summary>
        /// Names are "0", "1", ... up to count-1; count 0 gives an empty list.
        /// </summary>
        public static BandNames FromIndex(int count) => new(Enumerable.Range(0, count).Select(i => i.ToString(CultureInfo.InvariantCulture)).ToList());
        /// <summary>
        /// Null reads as empty; empty entries and surrounding spaces are dropped, e.g. " 450; ;500"
        /// gives "450" and "500".
        /// </summary>
        public static BandNames FromSemiColonSeparatedWavelengthList(string list) =>
            new((list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList());
    }

    public class RgbBands
    {
        public RgbBands(int red, int green, int blue) { Red = red; Green = green; Blue = blue; }
        public int Red { get; } public int Green { get; } public int Blue { get; }
        /// <summary>Nearest bands to 640/550/460 nm when the names are wavelengths overlapping the visible range (400-700 nm); otherwise bands at 25/50/75 % of the count.</summary>
        public static RgbBands FromDefault(BandCount count, BandNames names)
        {
            int n = count.Value;
            // Names that don't parse as numbers become NaN, which rules out the wavelength branch
            // below.
            var wl = names.Names.Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToList();
            // Needs one name per band, at least three bands, every name numeric, and some overlap
            // with 400–700 nm.
            if (wl.Count == n && n >= 3 && wl.All(d => !double.IsNaN(d)) && wl.Min() < 700 && wl.Max() > 400)
            {
                // Picks the band with the smallest absolute distance; LINQ OrderBy is stable, so
                // on a tie the lower index wins. E.g. wavelengths 450, 550, 650 give red 2, green
                // 1, blue 0.
                int Near(double t) => Enumerable.Range(0, n).OrderBy(i => Math.Abs(wl[i] - t)).First();
                return new RgbBands(Near(640), Near(550), Near(460));
            }
            // Rounds f*(n-1) away from zero and clamps it into 0..n-1. E.g. n=10 gives 2.25→2,
            // 4.5→5 and 6.75→7, so bands 2, 5 and 7; n of 0 or 1 gives 0 for all three.
            int At(double f) => Math.Max(0, Math.Min(n - 1, (int)Math.Round(f * (n - 1), MidpointRounding.AwayFromZero)));
            return new RgbBands(At(0.25), At(0.5), At(0.75));
        }
        public string ToCommaSeparatedString() => $"{Red},{Green},{Blue}";
    }

    /// <summary>Shim: inside a Camera subclass the simple name RgbBands binds to the string property,
    /// so `RgbBands.FromDefault(...)` (SolravioCamera.cs:125, UnispectralCamera.cs:231) becomes an
    /// extension call on that string; forward it to the static factory.</summary>
    public static class RgbBandsStringExtensions
    {
        public static RgbBands FromDefault(this string _, BandCount count, BandNames names) => RgbBands.FromDefault(count, names);
    }
}

namespace Jallavia.Breeze.Api.ErrorHandling
{
    public enum CodedMessage { Unknown = 0, IDSError, SolravioError, PhotonFocusSpatialRoiError }

    public class CodedException : Exception
    {
        public CodedException(CodedMessage code, string message) : base(message) { Code = code; }
        public CodedMessage Code { get; }
    }
}

namespace Jallavia.Breeze.Api.Frames
{
    using Jallavia.Breeze.Api.Util;
    using Jallavia.Breeze.Api.Util.Type;

    public class PixelLineWithTimestamp
    {
        public PixelLineWithTimestamp(DataBuffer buffer) { Buffer = buffer; }
        public DataBuffer Buffer { get; }
    }

    /// <summary>Bands x pixels frame of samples.</summary>
    public abstract class Frame
    {
        protected Frame(BandCount bands, LineWidth width, BandNames names) { Bands = bands.Value; Width = width.Value; BandNames = names; }
        public int Bands { get; }
        public int Width { get; }
        public BandNames BandNames { get; }
        /// <summary>
        /// Samples per frame, e.g. 224 bands × 1024 pixels = 229376.
        /// </summary>
        public int FrameSize => Bands * Width;
        public abstract DataSize DataType { get; }
        public abstract float this[WavelengthIndex band, PixelIndex pixel] { get; set; }
    }

    public class ShortFrame : Frame
    {
        /// <summary>
        /// Band-major: sample (b, p) sits at b*Width + p, whatever interleave it was read from.
        /// </summary>
        private readonly ushort[] _data;
        public ShortFrame(BandCount bands, LineWidth width, BandNames names) : base(bands, width, names) { _data = new ushort[FrameSize]; }
        public override DataSize DataType => DataSize.UInt16;
        public override float this[WavelengthIndex band, PixelIndex pixel]
        {
            get => _data[band.Value * Width + pixel.Value];
            // The setter rounds, then clamps to 0..65535, so -3.7 stores 0 and 70000 stores 65535.
            set => _data[band.Value * Width + pixel.Value] = (ushort)Math.Clamp(MathF.Round(value), 0, ushort.MaxValue);
        }
        /// <summary>
        /// Set by CopyFromBuffer and used by WriteToBufferInRowMajorFormat, so a write before any
        /// copy is little-endian.
        /// </summary>
        private ByteOrder _order = ByteOrder.LittleEndian;
        public void CopyFromBuffer(PixelLineWithTimestamp line, Interleave interleave, ByteOrder byteOrder)
        {
            _order = byteOrder;
            var src = line.Buffer.Data;
            for (int b = 0; b < Bands; b++)
                for (int p = 0; p < Width; p++)
                {
                    // Byte offset of the sample. Bip stores all bands of a pixel together:
                    // (p*Bands+b)*2. Every other interleave, Bil included, is read band-major:
                    // (b*Width+p)*2. E.g. Bands 3, Width 4, b 1, p 2 gives 14 for Bip and 12
                    // otherwise.
                    int s = interleave == Interleave.Bip ? (p * Bands + b) * 2 : (b * Width + p) * 2;
                    // Network order puts the high byte first: bytes 0x12, 0x34 give 0x1234, while
                    // little-endian gives 0x3412.
                    _data[b * Width + p] = byteOrder == ByteOrder.NetworkByteOrder
                        ? (ushort)(src[s] << 8 | src[s + 1]) : (ushort)(src[s] | src[s + 1] << 8);
                }
        }
        /// <summary>Writes band-major samples (same byte order as last CopyFromBuffer).</summary>
        public void WriteToBufferInRowMajorFormat(byte[] destination, int destinationOffset, int sourceOffset, int byteCount)
        {
            // Writes byteCount/2 samples, so an odd count drops its last byte; sourceOffset counts
            // samples, destinationOffset counts bytes.
            for (int i = 0; i < byteCount / 2; i++)
            {
                var v = _data[sourceOffset + i]; int d = destinationOffset + 2 * i;
                if (_order == ByteOrder.NetworkByteOrder) { destination[d] = (byte)(v >> 8); destination[d + 1] = (byte)v; }
                else { destination[d] = (byte)v; destination[d + 1] = (byte)(v >> 8); }
            }
        }
    }
}
