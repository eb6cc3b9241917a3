/*
 * Builds a prediction object from one JSON text. Json.NET maps the fixed fields by name. The
 * unnamed DescriptorValues array is then paired by position with the descriptor names from the
 * workflow's ObjectFormat.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// An object found while predicting: where it lies, its class and its descriptor values,
    /// named by the workflow's object format.
    /// </summary>
    public class PredictionObject
    {
        public long Id { get; set; }
        public long StartLine { get; set; }
        public long EndLine { get; set; }
        public int StartPixel { get; set; }
        public int EndPixel { get; set; }
        public int Class { get; set; }
        public Dictionary<string, float> Descriptors { get; } = new Dictionary<string, float>();

        public static PredictionObject FromJson(string json, ObjectFormat objectFormat)
        {
            var jObject = JObject.Parse(json);
            var predictionObject = jObject.ToObject<PredictionObject>();
            // A missing DescriptorValues field gives an empty array, so Descriptors stays empty.
            var values = jObject["DescriptorValues"]?.ToObject<float[]>() ?? new float[0];

            // Stops at the shorter list. For example, 5 values and 3 names keep the first 3
            // values, and 2 values with 3 names leave the third name out.
            for (int i = 0; i < values.Length && i < objectFormat.Descriptors.Count; i++)
            {
                // Indexer assignment, so a name listed twice keeps the later value instead of
                // throwing.
                predictionObject.Descriptors[objectFormat.Descriptors[i]] = values[i];
            }

            return predictionObject;
        }

        public override string ToString()
        {
            return $"Object {Id}: class {Class}, lines {StartLine}-{EndLine}, pixels {StartPixel}-{EndPixel}"
                + string.Concat(Descriptors.Select(d => $", {d.Key}={d.Value}"));
        }
    }
}
