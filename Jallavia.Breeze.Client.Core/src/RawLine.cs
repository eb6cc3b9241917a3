using System;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// One camera line from the stream, passed on as the server sent it.
    /// </summary>
    public class RawLine
    {
        public RawLine(long frameNumber, DateTimeOffset time, byte[] metaData, byte[] data)
        {
            FrameNumber = frameNumber;
            Time = time;
            MetaData = metaData;
            Data = data;
        }

        public long FrameNumber { get; }
        public DateTimeOffset Time { get; }
        public byte[] MetaData { get; }
        public byte[] Data { get; }
    }
}
