using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// Runtime state as the server reports it, e.g. {"State":"Predicting"}.
    /// </summary>
    public class Status
    {
        public enum RuntimeState
        {
            Idle,
            Capturing,
            Predicting
        }

        [JsonConverter(typeof(StringEnumConverter))]
        public RuntimeState State { get; set; }

        public static Status FromJson(string json)
        {
            return JsonConvert.DeserializeObject<Status>(json);
        }
    }
}
