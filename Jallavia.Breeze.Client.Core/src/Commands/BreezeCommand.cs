using Newtonsoft.Json;

namespace Jallavia.Breeze.Client.Core.Commands
{
    /// <summary>
    /// One request on the command socket: {"Command":"&lt;name&gt;","Id":"&lt;n&gt;", ...the command's properties}.
    /// The name is the class name without "Command".
    /// </summary>
    public abstract class BreezeCommand
    {
        [JsonProperty(Order = -3)]
        public string Command => GetType().Name.EndsWith("Command") ? GetType().Name.Substring(0, GetType().Name.Length - "Command".Length) : GetType().Name;

        [JsonProperty(Order = -2)]
        public string Id { get; set; }

        public string ToJson(bool indented)
        {
            return JsonConvert.SerializeObject(this, indented ? Formatting.Indented : Formatting.None);
        }
    }
}
