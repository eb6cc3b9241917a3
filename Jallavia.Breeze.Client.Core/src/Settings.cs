/*
 * Workflow settings read from JSON. PredictionMode is written and read as the enum's name, and
 * LineBinning is 1 when not given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Jallavia.Breeze.Client.Core
{
    public class Settings
        {
            [JsonConverter(typeof(StringEnumConverter))]
            public PredictionMode PredictionMode { get; set; }
            
            public int LineBinning { get; set; } = 1;
            
            public int Chunks { get; set; }
            
            public int BufferSize { get; set; }
        }
}
