using System.IO;
using Newtonsoft.Json;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// One line from the event port, e.g. {"Event":"Error","Message":"..."}; a failed command
    /// reply becomes an "Error" event too.
    /// </summary>
    public class RuntimeEvent
    {
        public RuntimeEvent()
        {
        }

        public RuntimeEvent(CommandResult commandResult, string command)
        {
            Event = "Error";
            Command = command;
            Message = commandResult.ToString();
            Code = commandResult.Code;
        }

        public string Event { get; set; }
        public string Message { get; set; }
        public string Command { get; set; }
        public int? Code { get; set; }

        /// <summary>
        /// Throws at the end of the stream (a null line).
        /// </summary>
        public static RuntimeEvent FromJson(string json)
        {
            return JsonConvert.DeserializeObject<RuntimeEvent>(json ?? throw new EndOfStreamException());
        }

        public override string ToString()
        {
            return (Command != null ? Command + ": " : "") + Message;
        }
    }
}
