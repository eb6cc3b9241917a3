using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// A workflow as the server describes it: its settings, the prediction lines it streams and
    /// the descriptors of the objects it reports.
    /// </summary>
    public class WorkflowSetup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Settings Settings { get; set; }
        public StreamFormat StreamFormat { get; set; }
        public ObjectFormat ObjectFormat { get; set; }
        public List<GraphNode> Nodes { get; set; } = new List<GraphNode>();

        /// <summary>
        /// A new list on every call, since the caller consumes it.
        /// </summary>
        public List<PredictionLine.PredictionLineType> GetPredictionLineTypes()
        {
            return new List<PredictionLine.PredictionLineType>(StreamFormat?.PredictionLineTypes ?? new List<PredictionLine.PredictionLineType>());
        }

        public static WorkflowSetup FromJson(string json)
        {
            return JsonConvert.DeserializeObject<WorkflowSetup>(json);
        }

        public static List<WorkflowSetup> FromJsonArray(string json)
        {
            return JsonConvert.DeserializeObject<List<WorkflowSetup>>(json);
        }
    }

    public class StreamFormat
    {
        /// <summary>
        /// Pixels per prediction line.
        /// </summary>
        public int? LineWidth { get; set; }

        /// <summary>
        /// The lines of one stream frame, in the order they are sent.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<PredictionLine.PredictionLineType> PredictionLineTypes { get; set; } = new List<PredictionLine.PredictionLineType>();
    }

    public class ObjectFormat
    {
        /// <summary>
        /// Names of the values in each prediction object's DescriptorValues, in order.
        /// </summary>
        public List<string> Descriptors { get; set; } = new List<string>();
    }
}
