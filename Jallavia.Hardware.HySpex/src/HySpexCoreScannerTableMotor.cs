/*
 * Moves a scanner table that carries several sensors to each active sensor's station in turn
 * during one scan. Initialize reads station positions, flags and the active sensor list from the
 * command arguments, and sets up a line profiler before the base class initializes. Scan visits
 * the RGB, LWIR and MWIR stations in that order. It then runs the push-broom pass for the line
 * scanners while the profiler records in the background. The _togglePushBroom flag is set only
 * during that pass and links Scan to IsPositionReached.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.HySpex;

using static ThreadUtil;

public class HySpexCoreScannerTableMotor : HySpexStepperTableMotor
{
    private float _rgbLocation;
    private float _lwirLocation;
    private float _mwirLocation;
    private float _lineScannersLocation;

    /// <summary>
    /// Step between successive LWIR or MWIR captures. It is added once and then twice to the
    /// station location, and defaults to 30 when the argument is absent.
    /// </summary>
    private int _lwirMoveBetweenCapture;
    private int _mwirMoveBetweenCapture;

    private bool _togglePushBroom;
    private HashSet<Sensor> _activeSensors = [];
    private bool _disableHoming;
    private HySpexLineProfiler _hySpexLineProfiler;
    private bool _disableCoalignment;
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    private HySpexTelopsCamera? _telopsCameraLwir;
    private HySpexTelopsCamera? _telopsCameraMwir;

    public override string GetName()
    {
        return "HySpex Core Scanner Table";
    }

    public override void Initialize(CommandArgs arguments)
    {
        _rgbLocation = arguments.GetValueInt("rgbLocation");
        _lwirLocation = arguments.GetValueInt("lwirLocation");
        _lwirMoveBetweenCapture = arguments.GetValueInt("lwirLength", 30);
   
        _telopsCameraLwir = new HySpexTelopsCamera(null);
        _mwirLocation = arguments.GetValueInt("mwirLocation");
        _mwirMoveBetweenCapture = arguments.GetValueInt("mwirLength", 30);
 
        _telopsCameraMwir = new HySpexTelopsCamera(null);
        _lineScannersLocation = arguments.GetValueInt("lineScannersLocation");
        _disableHoming = arguments.GetValueBool("isHomingDisabled");
        _disableCoalignment = arguments.GetValueBool("isCoalignDisabled");
        _hySpexLineProfiler = new HySpexLineProfiler(HySpexHelper.GetFolderOrDefault(arguments));
        // Each call creates a new, uniquely named folder under the system temp path, and the
        // profiler writes its capture files there.
        var di = Directory.CreateTempSubdirectory("lineprofiler");
        _hySpexLineProfiler.Configure(di.FullName);
   
        // A semicolon-separated list of Sensor names selects the active sensors, and Enum.Parse
        // throws on a name that is not a member. A missing or empty value activates every Sensor.
        var activeDevices = arguments.GetValue("activeDevices");
        _activeSensors.Clear();
        if (!string.IsNullOrEmpty(activeDevices))
            foreach (var s in activeDevices.Split(';'))
                _activeSensors.Add(Enum.Parse<Sensor>(s));
        else
            _activeSensors = Enum.GetValues<Sensor>().ToHashSet();

        base.Initialize(arguments);
    }

    // HACK to ignore stop command resetting position variables
    public override bool IsPositionReached(Camera camera, float startPosition)
    {
        // Camera ids 0 to 2 always count as in position. Ids 3 to 5 count only during the
        // push-broom pass, once Position is at or below _lineScannersLocation. Any other id defers
        // to the base class.
        return camera.CameraId switch
        {
            >= 0 and <= 2 => true,
            >= 3 and <= 5 => _togglePushBroom && Position <= _lineScannersLocation,
            _ => base.IsPositionReached(camera, startPosition)
        };
    }

    public override Time DefaultScanTimeOut => new Time.Minutes(10);

    public override void Scan(MotorDriver.ScanDto scanDto)
    {
        var (scanName, scanLength, distanceRef, busWidth, speed, timeoutRef, start, stop, timeout, getForceCancellation, token, sideIlluminations) = scanDto;

        var (compensationDistanceBW, totalDistance) = CalcDistance(speed);
         
         
        if (_activeSensors.Contains(Sensor.Sony))
        {
            Logger.Debug("Activating RGB");
            Move(_rgbLocation, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(0, 1), new Time.Seconds(10));
        }

        if (_activeSensors.Contains(Sensor.LWIR))
        {
            Logger.Debug("Activating LWIR");
            Move(_lwirLocation, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(2, 1), new Time.Seconds(30));

            // The table stops at the station and then one and two steps past it; for example,
            // location 100 with step 30 gives 100, 130 and 160. Each move is followed by
            // AwaitOrThrow with a 30 second limit.
            Move(_lwirLocation + _lwirMoveBetweenCapture, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(2, 1), new Time.Seconds(30));

            Move(_lwirLocation + _lwirMoveBetweenCapture * 2, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(2, 1), new Time.Seconds(30));

        }

        if (_activeSensors.Contains(Sensor.MWIR))
        {
            // Same three-position sequence as LWIR, awaiting getForceCancellation(1, 1) instead.
            Move(_mwirLocation, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(1, 1), new Time.Seconds(30));

            Move(_mwirLocation + _mwirMoveBetweenCapture, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(1, 1), new Time.Seconds(30));

            Move(_mwirLocation + _mwirMoveBetweenCapture * 2, MotorDriveMode.Absolute, Direction, speed, timeout);
            AwaitOrThrow(getForceCancellation(1, 1), new Time.Seconds(30));
        }

        Task<HySpexLineProfiler.ProfilerData>? profilerTask = null;
        try
        {
            if (_activeSensors.Contains(Sensor.SWIR))
            {
                // Far end of the pass, never less than MinLength; for example, a station of 500
                // and a totalDistance of 200 give 700.
                var endPosition = Math.Max(MinLength, _lineScannersLocation + totalDistance);

                // Move PB from NSV to start position
                start();
                Move(endPosition, MotorDriveMode.Absolute, Direction.Inverse(), speed, timeout);

                // From here on, cameras 3 to 5 report in position once the table comes back to
                // _lineScannersLocation or below.
                _togglePushBroom = true;


                using var sourceToken = new CancellationTokenSource();
                // The profiler records only while the return move runs. The finally block cancels
                // its token, so the capture loop ends when the move ends or throws.
                if (_activeSensors.Contains(Sensor.Profile))
                     profilerTask = _hySpexLineProfiler.CaptureOnTriggerAsync(sourceToken.Token);

                // Move PB to NSV/Offset 
                var releaseEarlyBy = _lineScannersLocation - distanceRef - compensationDistanceBW; // NSV area 
                try
                {
                    // Stops short of the station by distanceRef plus compensationDistanceBW from
                    // CalcDistance; for example, 500 - 20 - 5 = 475.
                    Move(releaseEarlyBy, MotorDriveMode.Absolute, Direction.Inverse(), speed, timeout);
                }
                finally
                {
                    sourceToken.Cancel();
                }
            }

            // profilerTask is set only when both SWIR and Profile are active, so co-alignment
            // needs both sensors and is skipped otherwise.
            if (_disableCoalignment == false && _activeSensors.Contains(Sensor.Profile) && profilerTask != null)
            {
                profilerTask.Wait(token.Token);
                PostProcessing(profilerTask.Result);
            }
            else
            {
                Logger.Debug("Skipping co-alignment");
            }
        }
        finally
        {
            // Reset before stop() so cameras 3 to 5 no longer report as in position after the pass,
            // also when a move or wait throws.
            _togglePushBroom = false;
            stop();
        }
    }

    public override void Move(float location, MotorDriveMode driveMode, MotorDirection direction, float speed,
        Time timeout)
    {
        // With homing disabled, a move requested in StartAfterHome mode is dropped without moving.
        // Every other mode reaches the base class.
        if (_disableHoming && driveMode == MotorDriveMode.StartAfterHome)
        {
            Logger.Debug("Skipping homing");
            return;
        }

        base.Move(location, driveMode, direction, speed, timeout);
    }

    private enum Sensor
    {
        Sony,
        LWIR,
        MWIR,
        SWIR,
        VNIR,
        Profile,
    }

    private void PostProcessing(HySpexLineProfiler.ProfilerData profilerData)
    {
        Logger.Info("Post processing co-alignment");
    }
}
