/*
 * Runs a conveyor by writing start, stop and optional speed values to a LucidControl analog or
 * digital output device. The device is looked up by COM port and mode in the shared
 * LucidControlDeviceHolder on each use. Initialize reads the configuration, checks that the device
 * opens and identifies, and sets _isCurrent from the device type. RunBelt writes the start value
 * and then the speed, and StopBelt writes the stop value. Belt speed comes only from the
 * configured valuesSpeed.
 */
using ixberel;
using NLog;
using Jallavia.Breeze.Api.Util;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using LogManager = NLog.LogManager;

namespace Jallavia.Hardware.Jallavia;

public class LucidControlSampleMover : BaseConveyor
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    
    /// <summary>
    /// Set only on a successful Identify, for the 0-20 mA and 4-20 mA analog types; it makes SetIo
    /// send ValueCUS2 instead of ValueVOS4.
    /// </summary>
    private bool _isCurrent;

    private string? _comport;
    private byte _channelStartStop;
    private double _valueStart;
    private double _valueStop;
    /// <summary>
    /// Null when "channelSpeed" is absent; then only the start/stop channel is written.
    /// </summary>
    private byte? _channelSpeed;
    private double _valuesSpeed;
    /// <summary>
    /// In digital mode the start/stop channel gets 1 or 0 instead of the configured values, and the
    /// flag also selects the device from the holder.
    /// </summary>
    private bool _isDigital;

    protected override void RunBelt(double velocity)
    {
        Logger.Trace("RunBelt");
        SetIo(_channelStartStop, _isDigital ? 1 : _valueStart);
        // Set after the start write whatever its IoReturn, because SetIo only logs failures.
        IsRunning = true;
        if (_channelSpeed != null)
        {
            // The speed is written after the start value; the cast is reached only after the null
            // check.
            SetIo((byte)_channelSpeed, _valuesSpeed);
        }
    }

    protected override void StopBelt()
    {
        Logger.Trace("StopBelt");
        SetIo(_channelStartStop, _isDigital ? 0 : _valueStop);
        // Cleared whatever the write returned.
        IsRunning = false;
    }
    
    private void SetIo(byte channel, double valueToSet)
    {
        IoReturn ret = IoReturn.IO_RETURN_ERR_INTERNAL;
        // Fetched on every write with the same port and mode as Initialize, so no device reference
        // is kept in this class.
        var dev = LucidControlDeviceHolder.Instance.GetDevice(_comport, _isDigital);
        if (dev is LucidControlAO lucidControlAo)
        {
            if (_isCurrent)
                ret = lucidControlAo.SetIo(channel, new ValueCUS2(valueToSet));
            else
                ret = lucidControlAo.SetIo(channel, new ValueVOS4(valueToSet));
        }
        else if (dev is LucidControlDO lucidControlDo)
        {
            // Any nonzero value switches the output on, e.g. a startValue of 5.0 becomes true.
            ret = lucidControlDo.SetIo(channel, new ValueDI1(valueToSet != 0));
        }

        // A device that is neither AO nor DO leaves ret at IO_RETURN_ERR_INTERNAL, so the warning is logged.
        // Failures never throw.
        if (ret != IoReturn.IO_RETURN_OK)
            Logger.Warn($"Failed to set analog output value: {valueToSet} - state: {ret.ToString()}");
        }

    public override void Initialize(CommandArgs arguments)
    {
        IsRunning = false;
        
        _comport = arguments.GetValueOrThrowException<string>("comPort");
        _isDigital = arguments.GetValueOrThrowException<bool>("isDigital");
        _channelStartStop = arguments.GetValueOrThrowException<byte>("channelStartStop");
        _valueStart = arguments.GetValueOrThrowException<double>("startValue");
        _valueStop = arguments.GetValueOrThrowException<double>("stopValue");
        // The optional keys fall back to defaults instead of throwing.
        _channelSpeed = arguments.GetValueOrDefault<byte?>("channelSpeed");
        _valuesSpeed = arguments.GetValueOrDefault<double>("valuesSpeed");
       
        var dev = LucidControlDeviceHolder.Instance.GetDevice(_comport, _isDigital);
        // A device that does not open fails initialization; the port is not closed on this path.
        if (!dev.IsOpened())
        {
            throw new ArgumentException("Failed to open connection to device: PORT=" + _comport + " MODEL=AO4");
        }

        if (dev.Identify(0) == IoReturn.IO_RETURN_OK)
        {
            // Matches the general type against the two current-output analog types.
            _isCurrent = dev.GetDeviceTypeGeneral() is (ushort) LucidControlAO.DeviceType.AO_0_20MA or (ushort) LucidControlAO.DeviceType.AO_4_20MA;

            Logger.Trace($"DEVICE CLASS:     {dev.GetDeviceClassName()}");
            // These lines only trace device details and change no state.
            if (dev is LucidControlAO lucidControlAo)
                Logger.Trace($"DEVICE TYPE:      {lucidControlAo.GetDeviceType()}");
            else if (dev is LucidControlDO lucidControlDo)
                Logger.Trace($"DEVICE TYPE:      {lucidControlDo.GetDeviceType()}");
            Logger.Trace($"FIRMWARE REV:     {dev.GetRevisionFw()}");
            Logger.Trace($"GENERAL TYPE:     {dev.GetDeviceTypeGeneral()}");
            Logger.Trace($"DEVICE SNR:       {dev.GetDeviceSnr()}");
            Logger.Trace($"IS_CURRENT:       {_isCurrent}");
        }
        else
        {
            Logger.Error("Identify Failed");
            // A failed Identify closes the port and fails Initialize, like a port that does not
            // open.
            LucidControlDeviceHolder.Instance.CloseDeviceOnPort(_comport); //device doesnt work :(
            throw new ArgumentException("Failed to identify device: PORT=" + _comport);
        }
    }

    public override void Dispose()
    {
        // Releases the device for this port in the shared holder.
        LucidControlDeviceHolder.Instance.CloseDeviceOnPort(_comport);
    }
}
