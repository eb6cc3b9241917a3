/*
 * Corrects smile distortion in a frame whose rows are spectral bands and whose columns are spatial
 * pixels, by shifting each pixel along the band axis. CalculateSmilesMap evaluates a bicubic
 * polynomial for every sensor pixel into a map of row shifts and allocates the raw and corrected
 * frames. It must be run again whenever the size or offsets change. Apply copies a buffer into the
 * raw frame and resamples each column by linear interpolation between neighbouring rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Jallavia.Breeze.Api.Frames;
using Jallavia.Breeze.Api.Util;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device.Devices.Cameras;

namespace Jallavia.Hardware.PhotonFocus.Cameras;

public class SmilesCorrection
{
    private readonly IReadOnlyList<double> _coefficients;
    private int _width;
    private int _height;
    /// <summary>
    /// Indexed [y][x] in absolute sensor coordinates; rows below the y offset stay null and are
    /// never read.
    /// </summary>
    private float[][] _smilesMap = null!;
    private ShortFrame _rawFrame = null!;
    /// <summary>
    /// Reused on every call: Apply returns this same instance, so the next Apply overwrites its
    /// contents.
    /// </summary>
    private ShortFrame _corrFrame = null!;
    private int _xOffset;
    private int _yOffset;
    private int _effectiveHeight;
    private int _effectiveWidth;

    public SmilesCorrection(IReadOnlyList<double> coefficients, int width, int height)
    {
        _coefficients = coefficients;
        CalculateSmilesMap(width, height, 0, 0);
    }

    public void CalculateSmilesMap(int width, int height, int xOffset, int yOffset)
    {
        _width = width;
        _height = height;
        _xOffset = xOffset;
        _yOffset = yOffset;
        _effectiveHeight = _height + _yOffset;
        _effectiveWidth = _width + _xOffset;
        _rawFrame = new ShortFrame(new BandCount(_height), new LineWidth(_width), BandNames.FromIndex(_height));
        _corrFrame = new ShortFrame(new BandCount(_height), new LineWidth(_width), BandNames.FromIndex(_height));

        var coefficients = new double[16];
        for (var i = 0; i < 16; i++)
        {
            coefficients[i] = _coefficients[i]
                .ToString(CultureInfo.InvariantCulture)
                .ToNumber();
        }

        _smilesMap = new float[_effectiveHeight][];
        for (var y = _yOffset; y < _effectiveHeight; y++)
        {
            var yy = Math.Pow(y, 2);
            var yyy = Math.Pow(y, 3);
            _smilesMap[y] = new float[_effectiveWidth];
            for (var x = _xOffset; x < _effectiveWidth; x++)
            {
                var xx = Math.Pow(x, 2);
                var xxx = Math.Pow(x, 3);
                // Term i is coefficients[i] × y^(i / 4) × x^(i % 4), so index 5 is the y·x term
                // and index 15 is the y³x³ term.
                var corr =
                    coefficients[0] +
                    coefficients[1] * x +
                    coefficients[2] * xx +
                    coefficients[3] * xxx +
                    coefficients[4] * y +
                    coefficients[5] * y * x +
                    coefficients[6] * y * xx +
                    coefficients[7] * y * xxx +
                    coefficients[8] * yy +
                    coefficients[9] * yy * x +
                    coefficients[10] * yy * xx +
                    coefficients[11] * yy * xxx +
                    coefficients[12] * yyy +
                    coefficients[13] * yyy * x +
                    coefficients[14] * yyy * xx +
                    coefficients[15] * yyy * xxx;
                _smilesMap[y][x] = (float)corr;
            }
        }
    }

    public ShortFrame Apply(in DataBuffer dataBuffer)
    {
        _rawFrame?.CopyFromBuffer(new PixelLineWithTimestamp(dataBuffer), Interleave.BandSequential, ByteOrder.NetworkByteOrder);
        return Apply(_rawFrame);
    }

    private ShortFrame Apply(in Frame frame)
    {
        for (var x = _xOffset; x < _effectiveWidth; x++)
        {
            // hx and hy are frame coordinates; x and y, which include the offsets, address the
            // map.
            var hx = x - _xOffset;
            for (var y = _yOffset; y < _effectiveHeight; y++)
            {
                var hy = y - _yOffset;

                // The source row is the output row plus the map shift, blended linearly: hy 5 with
                // shift 0.3 gives 0.3 × row 6 + 0.7 × row 5, and a whole-number position takes
                // that row alone.
                var ynew = hy + _smilesMap[y][x];
                var up = MathF.Ceiling(ynew);
                var down = MathF.Floor(ynew);
                var diff = ynew - down;
                // Pixels whose neighbouring rows fall outside the frame are set to 0.
                if (up >= _height || down < 0)
                {
                    _corrFrame[(WavelengthIndex)hy, (PixelIndex)hx] = 0f;
                }
                else
                {
                    _corrFrame[(WavelengthIndex)hy, (PixelIndex)hx] =
                        diff * frame[(WavelengthIndex)(int)up, (PixelIndex)hx] +
                        (1f - diff) * frame[(WavelengthIndex)(int)down, (PixelIndex)hx];
                }
            }
        }

        return _corrFrame;
    }
}
