/*
 * Holds one quantification line as one float per pixel, copied out of a received byte buffer at a
 * given offset. ByteCount reports the bytes that copy used: 4 times the width.
 */
using System;

namespace Jallavia.Breeze.Client.Core
{
    public class QuantificationPredictionLine : PredictionLine
    {
        private readonly float[] _values;

        /// <summary>
        /// Copies lineWidth float32 values (little-endian), 4 bytes per pixel, starting at offset.
        /// </summary>
        public QuantificationPredictionLine(DateTimeOffset captureTime, byte[] data, int offset, int lineWidth) : base(captureTime)
        {
            Type = PredictionLineType.QuantificationVector;

            _values = new float[lineWidth];

            // BlockCopy moves raw bytes, so the floats are read in the machine's byte order. It
            // throws if offset plus lineWidth*4 runs past the end of data; for example, lineWidth
            // 512 copies 2048 bytes.
            Buffer.BlockCopy(data, offset, _values, 0, lineWidth * sizeof(float));
        }

        public override int ByteCount => _values.Length * sizeof(float);

        public override float GetFloatValue(int index)
        {
            return _values[index];
        }

        public override string ToString()
        {
            return string.Join(" ", _values) + " (quantification)";
        }
    }
}
