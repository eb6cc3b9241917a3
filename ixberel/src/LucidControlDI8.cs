using System;

namespace ixberel
{
    /// <summary>
    /// LucidControl DI8 Device class. <para />
    /// Object to control LucidControl DI8 compatible devices (USB or TCP)
    /// </summary>
    public class LucidControlDI8 : LucidControlDI
    {
        /// <summary>
        /// Gets the digital input value.
        /// </summary>
        /// <param name="channel">Channel to read.</param>
        /// <param name="value">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetIo(byte channel, ValueDI1 value)
        {
            // Hides the base member with new. Callers holding a LucidControlDI reference get the
            // base version directly, which does the same thing.
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Gets the counter input value.
        /// </summary>
        /// <param name="channel">Channel to read.</param>
        /// <param name="value">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetIo(byte channel, ValueCNT2 value)
        {
            // Forwards unchanged. Range checks, if any, are those of LucidControlDI.
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Gets the digital inputs.
        /// </summary>
        /// <param name="channels">Channels' array to read.</param>
        /// <param name="values">Digital inputs' array to get.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetIoGroup(bool[] channels, ValueDI1[] values)
        {
            // Forwards unchanged. The array sizes are checked against nrOfChannels as set by this
            // class's constructor.
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Gets the counter's inputs.
        /// </summary>
        /// <param name="channels">Channels' array to read.</param>
        /// <param name="values">Counter's inputs' array to get.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetIoGroup(bool[] channels, ValueCNT2[] values)
        {
            // Forwards unchanged to the base group read.
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Gets the DI value paramater.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="value">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamValue(byte channel, ValueDI1 value)
        {
            // Forwards unchanged to the base parameter read.
            return base.GetParamValue(channel, value);
        }


        /// <summary>
        /// Gets the DI mode paramater value.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="mode">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamMode(byte channel, out LucidControlDI.LCDIMode mode)
        {
            // Forwards unchanged, passing the out parameter through.
            return base.GetParamMode(channel, out mode);
        }

        /// <summary>
        /// Sets the DI mode paramater value.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamMode(byte channel, bool persistent)
        {
            // Forwards unchanged. This overload carries no mode value.
            return base.SetParamMode(channel, persistent);
        }

        /// <summary>
        /// Sets the DI mode paramater value.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="mode">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamMode(byte channel, bool persistent, LucidControlDI.LCDIMode mode)
        {
            // Forwards unchanged with the given mode.
            return base.SetParamMode(channel, persistent, mode);
        }

        /// <summary>
        /// Sets all DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            // Forwards unchanged to the base flag write.
            return base.SetParamFlags(channel, persistent);
        }

        /// <summary>
        /// Gets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="addCounter">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamFlagAddCounter(byte channel, out bool addCounter)
        {
            // Flag accessors here lack the DI prefix used in LucidControlDI4DO4, matching the base
            // names instead.
            return base.GetParamFlagAddCounter(channel, out addCounter);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="addCounter">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamFlagAddCounter(byte channel, bool persistent, bool addCounter)
        {
            // Forwards unchanged to the base add-counter write.
            return base.SetParamFlagAddCounter(channel, persistent, addCounter);
        }

        /// <summary>
        /// Gets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="resetCounterRead">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamFlagResetCounterRead(byte channel, out bool resetCounterRead)
        {
            // Forwards unchanged, passing the out parameter through.
            return base.GetParamFlagResetCounterRead(channel, out resetCounterRead);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="resetCounterRead">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamFlagResetCounterRead(byte channel, bool persistent, bool resetCounterRead)
        {
            // Forwards unchanged to the base reset-on-read write.
            return base.SetParamFlagResetCounterRead(channel, persistent, resetCounterRead);
        }

        /// <summary>
        /// Gets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="inverted">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamFlagInverted(byte channel, out bool inverted)
        {
            // Forwards unchanged, passing the out parameter through.
            return base.GetParamFlagInverted(channel, out inverted);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="inverted">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamFlagInverted(byte channel, bool persistent, bool inverted)
        {
            // Forwards unchanged to the base inverted write.
            return base.SetParamFlagInverted(channel, persistent, inverted);
        }

        /// <summary>
        /// Gets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="scanTime">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamScanTime(byte channel, out uint scanTime)
        {
            // Forwards unchanged, passing the out parameter through.
            return base.GetParamScanTime(channel, out scanTime);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamScanTime(byte channel, bool persistent)
        {
            // Forwards unchanged. This overload sends no value.
            return base.SetParamScanTime(channel, persistent);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="scanTime">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamScanTime(byte channel, bool persistent, uint scanTime)
        {
            // Forwards unchanged with the given scan time.
            return base.SetParamScanTime(channel, persistent, scanTime);
        }

        /// <summary>
        /// Gets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="countTime">Output parameter.</param>
        /// <returns>Command status.</returns>
        new public IoReturn GetParamCountTime(byte channel, out uint countTime)
        {
            // Forwards unchanged, passing the out parameter through.
            return base.GetParamCountTime(channel, out countTime);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamCountTime(byte channel, bool persistent)
        {
            // Forwards unchanged. This overload sends no value.
            return base.SetParamCountTime(channel, persistent);
        }

        /// <summary>
        /// Sets the DI parameters.
        /// </summary>
        /// <param name="channel">Channel corresponding to the parameter.</param>
        /// <param name="persistent">If true, value is saved in the flash.</param>
        /// <param name="countTime">Value to set.</param>
        /// <returns>Command status.</returns>
        new public IoReturn SetParamCountTime(byte channel, bool persistent, uint countTime)
        {
            // Forwards unchanged with the given count time.
            return base.SetParamCountTime(channel, persistent, countTime);
        }

        /// <summary>
        /// Gets the device type.
        /// </summary>
        /// <returns>Device type.</returns>
        new public LucidControlDI.DeviceType GetDeviceType()
        {
            // Returns LucidControlDI.DeviceType, not a DI8-specific enum.
            return base.GetDeviceType();
        }

        /// <summary>
        /// Returns the device type (name) as a string.
        /// </summary>
        /// <returns>End user name of the device.</returns>
        new public string GetDeviceTypeName()
        {
            // Forwards unchanged to the base name lookup.
            return base.GetDeviceTypeName();
        }

        /// <summary>
        /// Class constructor, used with serial connection.
        /// </summary>
        /// <param name="portName">Comport the device is connected to, e.g. COM1.</param>
        /// <exception cref="ixberel.IxbeRelException">Cannot connect to device.</exception>
        public LucidControlDI8(string portName)
            : base(portName)
        {
            // Runs after the base constructor, so any base logic that reads nrOfChannels during
            // construction sees the earlier value, not 8.
            this.nrOfChannels = 8;			//provide number of channels	
        }

        /// <summary>
        /// Class constructor, used with Network connection
        /// </summary>
        /// <param name="comInterface">TCP ComInterface of the device</param>
        /// <exception cref="ixberel.IxbeRelException">Failed to connect to device</exception>
        public LucidControlDI8(ComInterface comInterface)
            : base(comInterface)
        {
            // Same channel count as the serial constructor.
            this.nrOfChannels = 8;			//provide number of channels	
        }

        /// <summary>
        /// Constructor for an existing Com. It is public here, while the matching
        /// LucidControlDI4DO4 constructor is internal.
        /// </summary>
        public LucidControlDI8(Com com)
            : base(com)
        {
            // Keep in step with the other constructors so every access path has 8 channels.
            this.nrOfChannels = 8;			//provide number of channels	
        }

    }
}
