/*
 * Holds one prediction line of one byte per pixel, copied out of a frame body and marked as either
 * a sample (background/object) or a class vector.
 */
using System;

namespace Jallavia.Breeze.Client.Core
{
    public class ClassificationPredictionLine : PredictionLine
    {
        private readonly byte[] _line;

        public ClassificationPredictionLine(DateTimeOffset captureTime, byte[] data, int offset, int lineWidth, bool isSample) : base(captureTime)
        {
            Type = isSample ? PredictionLineType.SampleClassificationVector : PredictionLineType.ClassificationVector;
            
            _line = new byte[lineWidth];
            
            // Copies lineWidth bytes from offset, so ByteCount equals lineWidth and
            // PredictionLine.FromStream advances by that much. For example, width 640 at offset
            // 1280 takes bytes 1280 to 1919.
            Buffer.BlockCopy(data, offset, _line, 0, lineWidth);
        }

        public int PixelCount => _line.Length;

        public override int ByteCount => _line.Length;
        
        public byte this[int index] => _line[index];

        /// <summary>
        /// Widens the byte, so values stay in 0 to 255.
        /// </summary>
        public override float GetFloatValue(int index)
        {
            return _line[index];
        }

        public override string ToString()
        {
            return string.Join(" ", _line) + " (" + (Type == PredictionLineType.SampleClassificationVector ? "background/object": "object classes") + ")";
        }
    }
}
