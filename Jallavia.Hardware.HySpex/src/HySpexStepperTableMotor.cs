/*
 * Controls a stepper table through one static stage manager that every instance shares, along with
 * the config path it was loaded from. Initialize loads "hyspex_auxiliary.json" from the arguments'
 * folder, detects the stages and wraps one focus stage and one translation stage. The properties,
 * Move and Stop then pass through to those wrappers, so Initialize must succeed first. Each
 * wrapper scales values by a per-stage factor and blocks in Move until the stage stops or Stop
 * signals. Dispose(true) on any instance tears down the shared manager.
 */
using System;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.HySpex;

public class HySpexStepperTableMotor : MotorDriver
{
    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Static like the manager; Initialize compares it with the newly built path to decide whether
    /// the shared manager must be rebuilt.
    /// </summary>
    protected static string AuxiliaryJsonFilePath;

    // Stage manager is static to avoid re-initializing all stages on cross run
    private static hyspex.StageManager _stageManager;
    private StageWrapper _translationStage;
    private StageWrapper _focusStage;

    /// <summary>
    /// Dispose(false) returns at once, so finalization releases nothing.
    /// </summary>
    ~HySpexStepperTableMotor()
    {
        Dispose(false);
    }

    public override string GetName()
    {
        return "HySpex Stepper Table";
    }

    public override void Initialize(CommandArgs arguments)
    {
        var newStageJson = System.IO.Path.Combine(HySpexHelper.GetFolderOrDefault(arguments), "hyspex_auxiliary.json");
        // A manager loaded from a different config file is torn down here, so the block below
        // reloads it from the new path.
        if ((_stageManager != null) && (newStageJson != AuxiliaryJsonFilePath))
        {
            Dispose(true);
        }

        if (_stageManager is null)
        {
            AuxiliaryJsonFilePath = newStageJson;
            // Checked before the manager is created, so a missing file leaves _stageManager null
            // and the next call retries.
            if (!System.IO.File.Exists(AuxiliaryJsonFilePath))
            {
                throw new System.IO.FileNotFoundException("File not found " + AuxiliaryJsonFilePath);
            }

            Logger.Info("Loading settings from " + AuxiliaryJsonFilePath);
            try
            {
                _stageManager = new hyspex.StageManager();
                _stageManager.readStagesConfigFile(AuxiliaryJsonFilePath);
                _stageManager.detectStages();
            }
            catch (Exception ex)
            {
                // Disposing here nulls the partly built manager, so the next Initialize starts
                // over; the bare throw keeps the original stack trace.
                Logger.Warn(ex, "Error reading stages");
                Dispose(true);
                throw;
            }
        }

        // On a repeat call on the same instance, the old translation stage is stopped before its
        // wrapper is replaced below.
        if (_translationStage != null) // re-entrant
        {
            Stop();
        }

        // Here we should have an initialized stage manager that isn't disposed
        var stageCount = _stageManager.getStageCount();

        if (stageCount > 0)
        {
            for (uint i = 0; i < stageCount; i++)
            {
                var stage = _stageManager.getStageByIndex(i);
                // The return code is ignored; only the type string from the out parameter is used.
                _ = stage.getType(out var type);

                // Any type other than "focus" becomes the translation stage; with several stages
                // of one kind, the last index wins.
                if (type.Equals("focus"))
                {
                    _focusStage = new(stage, type);
                    Logger.Info("Focus stage available");
                }
                else
                {
                    _translationStage = new(stage, type);
                }
            }
        }

        if (_translationStage == null)
        {
            // Clears the manager, which has no translation stage, so the next Initialize detects the
            // stages again.
            Dispose(true);
            throw new StageNotFoundException(@"Unable to detect stage. Ensure that the stage is connected and that it is not in use by another application.");
        }

        // Stops both stages so initialization ends with neither moving.
        SerialPortName = "Auto";
        Stop(true);
    }

    /// <summary>
    /// True only when detection found a stage of type "focus".
    /// </summary>
    public override bool SupportVerticalMovement => _focusStage != null;

    /// <summary>
    /// These pass through to _translationStage, which is null before Initialize and after Dispose,
    /// so reading them then throws NullReferenceException.
    /// </summary>
    public override float MaxSpeedMm => _translationStage.MaxSpeedMm;
    public override float MinLength => _translationStage.MinLengthMm;
    public override float MaxLength => _translationStage.MaxLengthMm;
    public override bool IsSpeedReached => _translationStage.IsSpeedReached;

    public float Speed => _translationStage.Speed;
    public override string Type => _translationStage.Type;
    public override float Position => _translationStage.Position;
    public override bool IsRunning => _translationStage.IsRunning;
   
    public hyspex.Stage TranslationStage => _translationStage.Stage;
    /// <summary>
    /// Calculates acceleration distance and deceleration distance
    /// </summary>
    /// <param name="scanningSpeed">The scanning speed to calculate the distances for.</param>
    /// <returns>A tuple containing the calculated deceleration and acceleration distances.</returns>
    public override (float Deceleration, float Acceleration) CalcDistance(float scanningSpeed) => _translationStage.CalcDistance(scanningSpeed);

    /// <summary>
    /// One minute.
    /// </summary>
    public override Time DefaultScanTimeOut => new Time.Minutes(1);

    public override void Move(float location, MotorDriveMode driveMode, MotorDirection direction, float speed, Time timeout)
    {
        // Vertical directions go to the focus stage and every other direction to the translation
        // stage; either Move blocks until that stage's run ends.
        if (IsVertical(direction))
        {
            if (_focusStage == null)
            {
                throw new Exception("No focus stage available");
            }
            _focusStage.Move(location, driveMode, speed, timeout);
        }
        else
        {
            _translationStage.Move(location, driveMode, speed, timeout);
        }
    }

    /// <summary>
    /// The focus stage's result is discarded; only the translation stage's stop decides the return
    /// value.
    /// </summary>
    public override bool Stop(bool stopDemo = true)
    {
        base.Stop(stopDemo);
        _focusStage?.Stop();
        return _translationStage.Stop();
    }

    #region IDisposable Support

    public override void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Because the manager is static, disposing any instance releases it for every instance. The
    /// finalizer path leaves the shared stages and manager alone, as other instances may still use them.
    /// </summary>
    protected void Dispose(bool freeManagedObjectsAlso)
    {
        if (!freeManagedObjectsAlso)
        {
            return;
        }

        // Wrappers are disposed before the manager, which releases any Move still waiting on a
        // wrapper's event.
        _translationStage?.Dispose();
        _focusStage?.Dispose();
        _stageManager?.Dispose();

        _stageManager = null;

        _translationStage = null;
        _focusStage = null;
    }

    #endregion

    /// <summary>
    /// Wraps one stage and converts between its values and the caller's by _factor: reads multiply,
    /// writes divide. Its AutoResetEvent lets Stop or Dispose end a Move that is still waiting.
    /// </summary>
    public class StageWrapper : IDisposable
    {
        private readonly hyspex.Stage _stage;
        private readonly string _type;
        private readonly System.Threading.AutoResetEvent _resetEvent;
        private readonly float _factor;

        public StageWrapper(hyspex.Stage stage, string type)
        {
            _stage = stage;
            _type = type;
            _resetEvent = new(false);
            // For example, a non-rotation stage reporting position 2.5 gives Position 25, and
            // Move(25, ...) sends 2.5 to the stage.
            _factor = _type == "rotation" ? 1 : 10;
            // IsSpeedReached takes its status from getMoveStatusFromPeriodicChecker.
            _stage.setPeriodicMovementCheckRequired(true);
        }

        public string Type => _type;

        public float Speed
        {
            get
            {
                _ = _stage.getSpeed(out var speed);
                return (float)(speed * _factor);
            }
            set
            {
                _ = _stage.getMaxSpeed(out var max);
                // Clamps after scaling: with factor 10 and max 5, setting 80 gives 8, which is
                // capped to 5 (50 in caller units). The return code is ignored.
                _ = _stage.setSpeed(Math.Min(max, value /_factor));
            }
        }

        public float MaxSpeedMm
        {
            get
            {
                _ = _stage.getMaxSpeed(out var max);
                return (float)(max * _factor);
            }
        }

        public float MinLengthMm
        {
            get
            {
                _ = _stage.getAbsoluteMin(out var min);
                return (float)(min * _factor);
            }
        }

        public float MaxLengthMm
        {
            get
            {
                _ = _stage.getAbsoluteMax(out var max);
                return (float)(max * _factor);
            }
        }

        public bool IsSpeedReached
        {
            get
            {
                bool reachedConstSpeed = false;
                bool isMoving = false;
                _ = _stage.getMoveStatusFromPeriodicChecker(out isMoving, out reachedConstSpeed);
                // False whenever the stage is not moving, even if the checker reports constant
                // speed.
                return isMoving && reachedConstSpeed;
            }
        }

        public float Position
        {
            get
            {
                _ = _stage.getPosition(out var pos);
                return (float)(pos * _factor);
            }
        }

        public bool IsRunning
        {
            get
            {
                bool isMoving;
                var returnCode =  _stage.isMoving(out isMoving);
                if (returnCode == hyspex.ReturnCode.SUCCESS)
                    return isMoving;

                // A failed query is treated as not moving, which ends the wait in
                // DetectRunFinished.
                Logger.Warn($"Stage isMoving command failed with: {returnCode}");
                return false;
            }
        }

        public void Move(float location, MotorDriveMode driveMode, float speed, Time timeout)
        {
            // Stops any current motion so the new speed and target apply from rest.
            _stage.stop();

            _ = _stage.getMaxSpeed(out var max);
            // Capped at 95% of max, unlike the Speed setter: with max 10 and factor 10, a
            // requested 200 becomes min(9.5, 20) = 9.5.
            var newSpeed = Math.Min(max * 0.95, speed / _factor);
            var ret = _stage.setSpeed(newSpeed);
            if (ret != hyspex.ReturnCode.SUCCESS)
            {
                throw new Exception($"Unable to set speed {newSpeed}. Error code: {ret}");
            }
            switch (driveMode)
            {
                case MotorDriveMode.ToLocation:
                    ret = _stage.moveAbsolute(location / _factor);
                    break;
                case MotorDriveMode.Home:
                    // A rotation stage is not driven home; its current position is simply made
                    // zero and counted as success.
                    if (_type == "rotation")
                    {
                        _stage.setCurrentAsZero();
                        ret = hyspex.ReturnCode.SUCCESS;
                    }
                    else
                    {
                        ret = _stage.moveHome();
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            if (ret == hyspex.ReturnCode.SUCCESS)
            {
                // Clears any signal left by an earlier Stop, so the wait below covers only this
                // move.
                _resetEvent.Reset();
                DetectRunFinished();
                return;
            }
            throw new Exception($"Movement failed. Error code: {ret}");
        }

        public bool Stop()
        {
            var ret = _stage.stop();
            if (ret != hyspex.ReturnCode.SUCCESS)
            {
                Logger.Warn($"Stop command failed with: {ret}");
            }
            // Starts true so the loop polls at least once; it repeats every 100 ms until the stage
            // reports stopped or a query fails.
            var running = true;
            while (running && ret == hyspex.ReturnCode.SUCCESS)
            {
                ret = _stage.isMoving(out running);
                System.Threading.Thread.Sleep(100);
            }
            if (ret == hyspex.ReturnCode.SUCCESS)
            {
                // Wakes a Move waiting in DetectRunFinished; with no waiter the event stays
                // signaled until the next Move resets it.
                _resetEvent.Set();
                return true;
            }
            // False when the stop command or a movement query failed; the event is then left
            // unsignaled.
            return false;
        }

        /// <summary>
        /// Detect when run has finished by waiting for the _resetEvent. Timeout when the stage stops moving. 
        /// </summary>
        private void DetectRunFinished()
        {
            // Wakes every 100 ms; the wait ends when Stop or Dispose sets the event or when
            // IsRunning turns false.
            while (!_resetEvent.WaitOne(100))
            {
                if (!IsRunning)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Calculates acceleration distance and deceleration distance
        /// </summary>
        /// <param name="scanningSpeed">The scanning speed to calculate the distances for.</param>
        /// <returns>A tuple containing the calculated deceleration and acceleration distances.</returns>
        public (float Deceleration, float Acceleration) CalcDistance(float scanningSpeed)
        {
            _ = _stage.getAcceleration(out double acceleration);
            _ = _stage.getDeceleration(out double deceleration);

            // The same factor of 10 as _factor, applied so the results match the caller's units.
            if (_type != "rotation")
            {
                acceleration *= 10;
                deceleration *= 10;
            }

            // From rest to v at rate a gives d = v²/(2a): speed 20 with a stage acceleration of 2
            // (20 after scaling) gives t = 1 and d = 10. A zero rate yields NaN.
            var deltaV = scanningSpeed - 0;
            var tAcc = deltaV / acceleration;
            var tDcc = deltaV / deceleration;
            var decelerationDistance = 0.5 * deceleration * (tDcc * tDcc);
            var accelerationDistance = 0.5 * acceleration * (tAcc * tAcc);

            return ((float)decelerationDistance, (float)accelerationDistance);

        }
        public hyspex.Stage Stage => _stage;
        public void Dispose()
        {
            // Releases any Move blocked in DetectRunFinished before the stage goes away.
            _resetEvent.Set();
            _stage.Dispose();
        }
    }
}
