/*
 * The reply to one command, read from JSON. The client matches Id to the command it sent and
 * throws when Success is false.
 */
using Newtonsoft.Json;

namespace Jallavia.Breeze.Client.Core
{
    public class CommandResult
    {
        public string Id { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
        public string Error { get; set; }
        public int? Code { get; set; }
        public string StackTrace { get; set; }

        public static CommandResult FromJson(string json)
        {
            return JsonConvert.DeserializeObject<CommandResult>(json);
        }

        /// <summary>
        /// Builds text such as "Busy (3): details" from Error, Code and Message, adding the stack
        /// trace on a new line when present; empty parts are left out.
        /// </summary>
        public override string ToString()
        {
            return Error + (Code.HasValue ? $" ({Code})" : "") + (!string.IsNullOrEmpty(Message) ? ": " + Message : "") + (StackTrace != null ? "\r\n" + StackTrace : "");
        }
    }
}
