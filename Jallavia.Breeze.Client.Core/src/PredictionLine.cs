/*
 * Base for decoded prediction lines; each one knows its byte size and can give a pixel value as a
 * float. FromStream splits a frame body into lines, taking each line's type in turn from the
 * workflow setup and advancing by the size each line reports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Jallavia.Breeze.Client.Core
{
    public abstract class PredictionLine
    {
        public enum PredictionLineType
        {
            SampleClassificationVector = 1,
            ClassificationVector = 2,
            QuantificationVector = 3,
            ConfidenceValues = 4
        }
        
        public abstract int ByteCount { get; }
        public abstract float GetFloatValue(int index);

        protected PredictionLine(DateTimeOffset captureTime)
        {
            CaptureTime = captureTime;
        }
        
        public DateTimeOffset CaptureTime { get; }

        public PredictionLineType Type { get; protected set; }
        
        /// <summary>
        /// Types are taken from the front of the list, one per line, so the list's order must match
        /// the order of lines in the body. For example, types [SampleClassificationVector,
        /// ClassificationVector] with line width 640 and a 1280-byte body give two classification
        /// lines at offsets 0 and 640. A body holding more lines than there are types throws from
        /// First().
        /// </summary>
        public static List<PredictionLine> FromStream(byte[] data, DateTimeOffset captureTime, WorkflowSetup workflowSetup)
        {
            var predictionLines = new List<PredictionLine>();
            var predictionLineTypes = workflowSetup.GetPredictionLineTypes();
            // A missing LineWidth becomes 0.
            int lineWidth = workflowSetup.StreamFormat.LineWidth.GetValueOrDefault();
            int position = 0;

            while (position < data.Length)
            {
                var predictionLineType = predictionLineTypes.First();
                predictionLineTypes.RemoveAt(0);

                PredictionLine line = predictionLineType switch
                {
                    PredictionLineType.SampleClassificationVector => new ClassificationPredictionLine(captureTime, data, position, lineWidth, true),
                    PredictionLineType.ClassificationVector => new ClassificationPredictionLine(captureTime, data, position, lineWidth, false),
                    PredictionLineType.QuantificationVector => new QuantificationPredictionLine(captureTime, data, position, lineWidth),
                    PredictionLineType.ConfidenceValues => throw new NotImplementedException("Please handle enum type " + nameof(PredictionLineType.ConfidenceValues)),
                    _ => throw new NotImplementedException("Please handle new enum literal")
                };
        
                predictionLines.Add(line);
                
                position += line.ByteCount;
            }

            // Rejects a body whose last line would end past the data's end.
            if (position != data.Length)
            {
                throw new Exception("position != data.Length");
            }

            return predictionLines;
        }
    }
}
