/*
 * One stream frame's decoded prediction lines, as a list in body order, together with the frame
 * number, the header time and the raw metadata bytes.
 */
using System;
using System.Collections.Generic;

namespace Jallavia.Breeze.Client.Core
{
    public class PredictionLines : List<PredictionLine>
    {
        public PredictionLines(long frameNumber, DateTimeOffset time, byte[] metaData, List<PredictionLine> predictionLines)
        {
            FrameNumber = frameNumber;
            Time = time;
            MetaData = metaData;
            AddRange(predictionLines);
        }

        public long FrameNumber { get; }
        public DateTimeOffset Time { get; }
        public byte[] MetaData { get; }
    }
}
