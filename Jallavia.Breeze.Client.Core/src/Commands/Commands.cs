/*
 * Each class is one command the client sends, serialized through the base class's ToJson. The JSON
 * object starts with Command and Id. Command is the class name without "Command", so
 * StartCaptureCommand sends "StartCapture". The class's public properties follow as fields.
 * Classes with no properties of their own send only Command and Id. Constructors only copy their
 * arguments into properties; classes without one are filled with object initializers.
 */
namespace Jallavia.Breeze.Client.Core.Commands
{
    /// <summary>
    /// Serializes to only Command "GetStatus" and the Id the caller set.
    /// </summary>
    public class GetStatusCommand : BreezeCommand
    {
    }

    /// <summary>
    /// Both values go out exactly as given; no range check is made, so zero or negative tries are
    /// sent unchanged.
    /// </summary>
    public class InitializeCommand : BreezeCommand
    {
        public InitializeCommand(int tries, int timeBetweenTrialSec)
        {
            Tries = tries;
            TimeBetweenTrialSec = timeBetweenTrialSec;
        }

        public int Tries { get; set; }
        public int TimeBetweenTrialSec { get; set; }
    }

    public class InitializeCameraCommand : BreezeCommand
    {
    }

    /// <summary>
    /// The one-argument constructor leaves the four path properties null, and Json.NET by default
    /// still writes them as null fields.
    /// </summary>
    public class InitializeSimulatorCameraCommand : BreezeCommand
    {
        public InitializeSimulatorCameraCommand(string cameraType)
        {
            CameraType = cameraType;
        }

        public InitializeSimulatorCameraCommand(string rawDataFilePath, string darkReferenceFilePath, string whiteReferenceFilePath, string cameraType, string settingsFilePath)
        {
            RawDataFilePath = rawDataFilePath;
            DarkReferenceFilePath = darkReferenceFilePath;
            WhiteReferenceFilePath = whiteReferenceFilePath;
            CameraType = cameraType;
            SettingsFilePath = settingsFilePath;
        }

        public string RawDataFilePath { get; set; }
        public string DarkReferenceFilePath { get; set; }
        public string WhiteReferenceFilePath { get; set; }
        public string CameraType { get; set; }
        public string SettingsFilePath { get; set; }
    }

    public class InitializeMotorCommand : BreezeCommand
    {
        public InitializeMotorCommand(string deviceName)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; set; }
    }

    public class DisconnectCameraCommand : BreezeCommand
    {
    }

    /// <summary>
    /// Same shape as GetPropertyCommand; only the Command name sent differs.
    /// </summary>
    public class GetCameraPropertyCommand : BreezeCommand
    {
        public string Property { get; set; }
    }

    public class SetCameraPropertyCommand : BreezeCommand
    {
        public SetCameraPropertyCommand(string property, object value)
        {
            Property = property;
            Value = value;
        }

        public string Property { get; set; }
        /// <summary>
        /// Declared as object, so Json.NET writes the runtime value: an int goes out as a JSON
        /// number, a string as a string, a bool as true or false.
        /// </summary>
        public object Value { get; set; }
    }

    public class GetPropertyCommand : BreezeCommand
    {
        public string Property { get; set; }
    }

    public class SetPropertyCommand : BreezeCommand
    {
        public SetPropertyCommand(string property, object value)
        {
            Property = property;
            Value = value;
        }

        public string Property { get; set; }
        public object Value { get; set; }
    }

    public class GetWorkflowsCommand : BreezeCommand
    {
        public bool IncludeTestWorkflows { get; set; }
    }

    public class DeleteWorkflowCommand : BreezeCommand
    {
        public string WorkflowId { get; set; }
    }

    public class LoadWorkflowCommand : BreezeCommand
    {
        public string WorkflowId { get; set; }
        public string FilePath { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset sends null rather than 0.
        /// </summary>
        public float? FieldOfView { get; set; }
    }

    public class GetWorkflowSetupCommand : BreezeCommand
    {
    }

    public class GetWorkspacePathCommand : BreezeCommand
    {
    }

    public class TakeDarkReferenceCommand : BreezeCommand
    {
    }

    public class TakeWhiteReferenceCommand : BreezeCommand
    {
    }

    public class OpenShutterCommand : BreezeCommand
    {
    }

    public class CloseShutterCommand : BreezeCommand
    {
    }

    public class StartCaptureCommand : BreezeCommand
    {
        /// <summary>
        /// -1 captures until StopCapture.
        /// </summary>
        public int NumberOfFrames { get; set; }
        public bool CaptureAsRGB { get; set; }
    }

    public class StopCaptureCommand : BreezeCommand
    {
    }

    public class StartPredictCommand : BreezeCommand
    {
        public bool IncludeObjectShape { get; set; }
    }

    public class StopPredictCommand : BreezeCommand
    {
    }

    /// <summary>
    /// Direction and DriveMode are plain strings; nothing here checks their values.
    /// </summary>
    public class MoveCommand : BreezeCommand
    {
        public string MotorId { get; set; }
        public double Speed { get; set; }
        public double Destination { get; set; }
        public string Direction { get; set; }
        public string DriveMode { get; set; }
    }

    public class ScanCommand : BreezeCommand
    {
        public string MotorId { get; set; }
        public double StartLocation { get; set; }
        public double Length { get; set; }
        public double Speed { get; set; }
        /// <summary>
        /// A string rather than a number, so its content is passed through as given.
        /// </summary>
        public string FrameCounts { get; set; }
    }
}
