using System;
using ixberel;

namespace ixberel
{
    /// <summary>
    /// Interface for LucidControl Boolean Digital Input devices with 4 channels.
    /// <para>Supported devices: Bool type DI4.</para>
    /// </summary>
    public class LucidControlDI4 : LucidControlDI
    {

        //--------------------------------------------------------------------------
        //  Read functions
        //--------------------------------------------------------------------------

        /// <summary>
        /// Read a single channel digital input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueDI1 value)
        {
            // Every member of this class hides the base member with "new" and forwards to it
            // unchanged. Validation against nrOfChannels, here 4, happens in LucidControlDI.
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read a single channel digital input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueCNT2 value)
        {
            return base.GetIo(channel, value);
        }


        /// <summary>
        /// Read group of channels digital input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 4 or 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 4 or 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueDI1[] values)
        {
            // The base method requires both arrays to have exactly 4 entries, and it replaces
            // every entry of values with a new object.
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read group of channels digital input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 4 or 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 4 or 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueCNT2[] values)
        {
            return base.GetIoGroup(channels, values);
        }


        //--------------------------------------------------------------------------
        //  Parameter read and write functions
        //--------------------------------------------------------------------------

        /// <summary>
        /// Read digital input parameter: Value.
        /// <para><b>NOTE:</b> Not supported at the moment. This will return error code IO_RETURN_UNSUPPORTED_COMMAND.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamValue(byte channel, ValueDI1 value)
        {
            // The documented result for this read is IO_RETURN_UNSUPPORTED_COMMAND, so callers
            // must check the return code.
            return base.GetParamValue(channel, value);
        }

        /// <summary>
        /// Read digital input parameter: Mode.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="mode">Digital input Mode. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamMode(byte channel, out LCDIMode mode)
        {
            // Unknown mode bytes come back as INACTIVE together with an OK return code.
            return base.GetParamMode(channel, out mode);
        }

        /// <summary>
        /// Write digital input parameter: Mode.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent)
        {
            // No value is sent, so the device applies its currently selected setting. When
            // persistent is true, that setting is kept across power cycles.
            return base.SetParamMode(channel, persistent);
        }

        /// <summary>
        /// Write digital input parameter: Mode.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="mode">Mode</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent, LCDIMode mode)
        {
            return base.SetParamMode(channel, persistent, mode);
        }


        /// <summary>
        /// Write digital input parameter: Flags.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamFlags(byte channel, bool persistent)
        {
            return base.SetParamFlags(channel, persistent);
        }

        /// <summary>
        /// Read digital input parameter: Add counter flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="addCounter">Add counter flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamFlagAddCounter(byte channel, out bool addCounter)
        {
            return base.GetParamFlagAddCounter(channel, out addCounter);
        }

        /// <summary>
        /// Write digital input parameter: Add counter flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="addCounter">Add counter flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamFlagAddCounter(byte channel, bool persistent, bool addCounter)
        {
            // The base method reads the flags byte before writing, so the other flag bits are
            // kept. A failed read means nothing is written.
            return base.SetParamFlagAddCounter(channel, persistent, addCounter);
        }

        /// <summary>
        /// Read digital input parameter: Reset counter read flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="resetCounterRead">Reset counter read flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamFlagResetCounterRead(byte channel, out bool resetCounterRead)
        {
            return base.GetParamFlagResetCounterRead(channel, out resetCounterRead);
        }

        /// <summary>
        /// Write digital input parameter: Reset counter read flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="resetCounterRead">Reset counter read flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamFlagResetCounterRead(byte channel, bool persistent, bool resetCounterRead)
        {
            // This is the same read-modify-write as the other flag setters, so it changes only the
            // reset-counter-read bit.
            return base.SetParamFlagResetCounterRead(channel, persistent, resetCounterRead);
        }

        /// <summary>
        /// Read digital input parameter: Inverted flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="inverted">Inverted flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamFlagInverted(byte channel, out bool inverted)
        {
            return base.GetParamFlagInverted(channel, out inverted);
        }

        /// <summary>
        /// Write digital input parameter: Inverted flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="inverted">Inverted flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamFlagInverted(byte channel, bool persistent, bool inverted)
        {
            // This is the same read-modify-write as the other flag setters, so it changes only the
            // inverted bit.
            return base.SetParamFlagInverted(channel, persistent, inverted);
        }

        /// <summary>
        /// Read digital input parameter: Scan time.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="scanTime">Scan time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamScanTime(byte channel, out uint scanTime)
        {
            return base.GetParamScanTime(channel, out scanTime);
        }

        /// <summary>
        /// Write digital input parameter: Scan time.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamScanTime(byte channel, bool persistent)
        {
            return base.SetParamScanTime(channel, persistent);
        }

        /// <summary>
        /// Write digital input parameter: Scan time.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="scanTime">Scan time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamScanTime(byte channel, bool persistent, uint scanTime)
        {
            // The base method sends the time as 4 little-endian bytes.
            return base.SetParamScanTime(channel, persistent, scanTime);
        }

        /// <summary>
        /// Read digital input parameter: Count time.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="countTime">Count time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamCountTime(byte channel, out uint countTime)
        {
            return base.GetParamCountTime(channel, out countTime);
        }

        /// <summary>
        /// Write digital input parameter: Count time.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCountTime(byte channel, bool persistent)
        {
            return base.SetParamCountTime(channel, persistent);
        }

        /// <summary>
        /// Write digital input parameter: Count time.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="countTime">Count time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCountTime(byte channel, bool persistent, uint countTime)
        {
            return base.SetParamCountTime(channel, persistent, countTime);
        }



        /// <summary>
        /// Get device type
        /// </summary>
        /// <returns>Device type</returns>
        public new DeviceType GetDeviceType()
        {
            // This throws InvalidOperationException when the device identity data is not valid.
            return base.GetDeviceType();
        }

        /// <summary>
        /// Get device type name.
        /// </summary>
        /// <returns>Device type name</returns>
        public new string GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }



        /// <summary>
        /// Default costruction of a LucidControlDI4 interface object.
        /// </summary>
        /// <param name="portName">ComPort name of a LucidControl device</param>
        public LucidControlDI4(string portName)
            : base(portName)
        {
            // This runs after the base constructor, and from here on it sets the range for every
            // channel check: channels 0 to 3 pass, and 4 or more throw.
            nrOfChannels = 4;
        }

        /// <summary>
        /// Default costruction of a LucidControlDI4 interface object.
        /// </summary>
        /// <param name="comInterface">A ComInterface object</param>
        public LucidControlDI4(ComInterface comInterface)
            : base(comInterface)
        {
            // This sets the same channel count as the port name constructor, so the channel limit
            // does not depend on how the connection was made.
            nrOfChannels = 4;
        }

        /// <summary>
        /// Default costruction of a LucidControlDI4 interface object.
        /// </summary>
        /// <param name="com">A Com object</param>
        public LucidControlDI4(Com com)
            : base(com)
        {
            // This sets the same channel count as the port name constructor, so the channel limit
            // does not depend on how the connection was made.
            nrOfChannels = 4;
        }

    }

}
