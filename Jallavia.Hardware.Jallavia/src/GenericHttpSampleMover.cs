using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

using NLog;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

/// <summary>
/// Each command is a JSON POST to the single Host URI, and the response body carries a status
/// field.
/// </summary>
public class GenericHttpSampleMover : MotorDriver
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private HttpClient _client;
    private Uri _uri;
    /// <summary>
    /// Null fields are omitted, so stop sends only {"command":"stop"} and start at half speed sends
    /// {"command":"start","speed":0.5}.
    /// </summary>
    private readonly JsonSerializerOptions _options= new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    /**
     * Data model for commands (part of http requests body).
     */
    private record CommandData(
        string Command, // start, stop, move
        float? Speed = null, // for Start and Move: 0.0 - 1.0
        float? DestinationPosition = null // for Move: value of home = 0, Left value = -1, Right value = 1
        );

    /**
     * Data model for command results (part of http response body).
     */
    private record CommandResult(
        string Status, // ok or error
        string Message, // answers from http server (only an error or acknowledgement)  or null
        string Id // random string to tag a command among its logging statements or null
        )
    {
        /**
         * This is derived from Status.
         */
        public bool IsError => Status == "error";
    }
    
    public override void Move(float location, MotorDriveMode driveMode, MotorDirection direction, float speed, Time timeout)
    {
        switch(driveMode)
        {
            case MotorDriveMode.SpecificPosition:
            // Home and Relative send the same move command as SpecificPosition, with location as
            // destinationPosition.
            case MotorDriveMode.Home:
            case MotorDriveMode.Relative:
                SendCommand("move", timeout, speed, location);
                break;
            case MotorDriveMode.Continuous:
                SendCommand("start", timeout, speed);
                IsRunning = true;
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(driveMode), driveMode, null);
        }
    }

    public override bool Stop(bool stopDemo = true)
    {
        base.Stop(stopDemo);
        return SendCommand("stop", Time.TenSeconds);
    }

    private bool SendCommand(string command, Time timeout, float? speed = null, float? destinationPosition = null)
    {
        var task = _client.PostAsync(_uri, SerializeContent(new CommandData(command, speed, destinationPosition)));
        if (!task.Wait(timeout.TimeSpan)) throw new TimeoutException($"No answer to {command} within {timeout}");
        // A non-success HTTP status throws HttpRequestException instead of returning false.
        task.Result.EnsureSuccessStatusCode();
        var json = task.Result.Content.ReadAsStringAsync().Result;
        // The same camel-case options map the reply's "status", "message" and "id" fields.
        var resultData = JsonSerializer.Deserialize<CommandResult>(json, _options);

        // Any status other than "error" counts as success.
        if (!resultData.IsError) return true;
        
        Logger.Error("Error on {}: {}", command, resultData.Message);
        return false;
    }

    private StringContent SerializeContent(CommandData data)
    {
        var json = JsonSerializer.Serialize(data, _options);
        return new StringContent(json, Encoding.UTF8, "application/json");
    }

    public override void Initialize(CommandArgs arguments)
    {
        IsRunning = false;
        _client = new HttpClient();
        // Host must be an absolute URI; the Uri constructor throws otherwise.
        _uri = new Uri(arguments.GetValueOrThrowException("Host"));
    }

    public override void Dispose()
    {
        _client?.Dispose();
    }
}
