using System;
using ixberel;

namespace ixberel
{
    /// <summary>
    /// Interface for LucidControl DC-Watt Analog Output devices with 8 channels.
    /// <para>Supported devices: DC-Watt type IO8. </para>
    /// </summary>
    public class LucidControlAO8 : LucidControlAO
    {
        /// <summary>
        /// Read a single channel analog input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueANU2 value)
        {
            // This and every other member below hides the base member with "new" rather than
            // overriding it, so a call made through a LucidControlAO reference runs the base
            // version directly.
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read a single channel analog input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueVOS2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read a single channel analog input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueVOS4 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read a single channel analog input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueCUS2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read a single channel analog input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIo(byte channel, ValueCUS4 value)
        {
            return base.GetIo(channel, value);
        }


        /// <summary>
        /// Write a single channel analog output value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIo(byte channel, ValueANU2 value)
        {
            return base.SetIo(channel, value);
        }

        /// <summary>
        /// Write a single channel analog output value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIo(byte channel, ValueVOS2 value)
        {
            return base.SetIo(channel, value);
        }

        /// <summary>
        /// Write a single channel analog output value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIo(byte channel, ValueVOS4 value)
        {
            return base.SetIo(channel, value);
        }

        /// <summary>
        /// Write a single channel analog output value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIo(byte channel, ValueCUS2 value)
        {
            return base.SetIo(channel, value);
        }

        /// <summary>
        /// Write a single channel analog output value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIo(byte channel, ValueCUS4 value)
        {
            return base.SetIo(channel, value);
        }

        /// <summary>
        /// Read group of channels analog input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueANU2[] values)
        {
            // The channels and values arrays are passed through unchanged, so their required
            // length and their handling of unselected entries are decided by the base class.
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read group of channels analog input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueVOS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read group of channels analog input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueVOS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read group of channels analog input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueCUS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read group of channels analog input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueCUS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }


        /// <summary>
        /// Write group of channels analog output values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to write. Use <b>true</b> value to write a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be written.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIoGroup(bool[] channels, ValueANU2[] values)
        {
            // The values are passed through unchanged, so the required array length comes from the
            // base class.
            return base.SetIoGroup(channels, values);
        }

        /// <summary>
        /// Write group of channels analog output values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to write. Use <b>true</b> value to write a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be written.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIoGroup(bool[] channels, ValueVOS2[] values)
        {
            return base.SetIoGroup(channels, values);
        }

        /// <summary>
        /// Write group of channels analog output values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to write. Use <b>true</b> value to write a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be written.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIoGroup(bool[] channels, ValueVOS4[] values)
        {
            return base.SetIoGroup(channels, values);
        }

        /// <summary>
        /// Write group of channels analog output values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to write. Use <b>true</b> value to write a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be written.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIoGroup(bool[] channels, ValueCUS2[] values)
        {
            return base.SetIoGroup(channels, values);
        }

        /// <summary>
        /// Write group of channels analog output values.
        /// </summary>
        /// <param name="channels">Channels: Array of 8 bool type channels to write. Use <b>true</b> value to write a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be written.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetIoGroup(bool[] channels, ValueCUS4[] values)
        {
            return base.SetIoGroup(channels, values);
        }


        /// <summary>
        /// Read analog output parameter: Actual value.
        /// <para><b>NOTE:</b> Not supported at the moment. This will return error code IO_RETURN_UNSUPPORTED_COMMAND.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="value">Value object. Can be either ANU2 or VOS2 type for DC-Watt DACs</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamValue(byte channel, ValueANU2 value)
        {
            // The documented result for this read is IO_RETURN_UNSUPPORTED_COMMAND, so callers
            // must check the return code before using the value object.
            return base.GetParamValue(channel, value);
        }

        /// <summary>
        /// Read analog output parameter: Mode.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="mode">Analog output Mode. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamMode(byte channel, out LCAOMode mode)
        {
            return base.GetParamMode(channel, out mode);
        }

        /// <summary>
        /// Write analog output parameter: Mode.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent)
        {
            // The overloads without a value argument send no data, so the written value is
            // whatever the device already has selected for this parameter.
            return base.SetParamMode(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Mode.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="mode">Mode</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent, LCAOMode mode)
        {
            // When persistent is true, the setting is stored and reloaded at the next power up,
            // not just applied for the current session.
            return base.SetParamMode(channel, persistent, mode);
        }

        /// <summary>
        /// Read analog output parameter: Refresh interval.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="refreshInterval">Refresh interval. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamRefreshInterval(byte channel, out uint refreshInterval)
        {
            return base.GetParamRefreshInterval(channel, out refreshInterval);
        }

        /// <summary>
        /// Write analog output parameter: Refresh interval.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamRefreshInterval(byte channel, bool persistent)
        {
            return base.SetParamRefreshInterval(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Refresh interval.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="refreshInterval">Refresh interval</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamRefreshInterval(byte channel, bool persistent, uint refreshInterval)
        {
            // The uint is passed on as is; any conversion of its byte order happens in the base
            // class.
            return base.SetParamRefreshInterval(channel, persistent, refreshInterval);
        }

        /// <summary>
        /// Read analog output parameter: Setup time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="setupTime">Setup time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamSetupTime(byte channel, out uint setupTime)
        {
            return base.GetParamSetupTime(channel, out setupTime);
        }

        /// <summary>
        /// Write analog output parameter: Setup time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent)
        {
            return base.SetParamSetupTime(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Setup time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="setupTime">Setup time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent, uint setupTime)
        {
            return base.SetParamSetupTime(channel, persistent, setupTime);
        }

        /// <summary>
        /// Read analog output parameter: Refresh time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="refreshTime">Refresh time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamRefreshTime(byte channel, out uint refreshTime)
        {
            return base.GetParamRefreshTime(channel, out refreshTime);
        }

        /// <summary>
        /// Write analog output parameter: Refresh time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamRefreshTime(byte channel, bool persistent)
        {
            return base.SetParamRefreshTime(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Refresh time.
        /// <para>Supported on DC-Watt analog output devices.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="refreshTime">Refresh time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamRefreshTime(byte channel, bool persistent, uint refreshTime)
        {
            return base.SetParamRefreshTime(channel, persistent, refreshTime);
        }

        /// <summary>
        /// Read analog output parameter: Offset.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="offset">Offset. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamOffset(byte channel, out short offset)
        {
            return base.GetParamOffset(channel, out offset);
        }

        /// <summary>
        /// Write analog output parameter: Offset.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent)
        {
            return base.SetParamOffset(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Offset.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="offset">Offset</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent, short offset)
        {
            // The offset is signed, unlike the calibration and timing values, which are unsigned.
            return base.SetParamOffset(channel, persistent, offset);
        }

        /// <summary>
        /// Read analog output parameter: Calibration low.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="cal">Calibration low. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamCalLow(byte channel, out ushort cal)
        {
            return base.GetParamCalLow(channel, out cal);
        }

        /// <summary>
        /// Write analog output parameter: Calibration low.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            return base.SetParamCalLow(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Calibration low.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="cal">Calibration low</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent, ushort cal)
        {
            return base.SetParamCalLow(channel, persistent, cal);
        }

        /// <summary>
        /// Read analog output parameter: Calibration high.
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="cal">Calibration high. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn GetParamCalHigh(byte channel, out ushort cal)
        {
            return base.GetParamCalHigh(channel, out cal);
        }

        /// <summary>
        /// Write analog output parameter: Calibration high.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            return base.SetParamCalHigh(channel, persistent);
        }

        /// <summary>
        /// Write analog output parameter: Calibration high.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="cal">Calibration high</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent, ushort cal)
        {
            return base.SetParamCalHigh(channel, persistent, cal);
        }



        /// <summary>
        /// Get device type
        /// </summary>
        /// <returns>A device type is returned</returns>
        public new DeviceType GetDeviceType()
        {
            // Any failure when the device identity is not valid is raised by the base class, not
            // here.
            return base.GetDeviceType();
        }

        /// <summary>
        /// Get device type name as a string value.
        /// </summary>
        /// <returns>A device type name is returned</returns>
        public new string GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }


        /// <summary>
        /// Default costruction of a LucidControlAO8 interface object.
        /// </summary>
        /// <param name="portName">ComPort name of a LucidControl device</param>
        public LucidControlAO8(string portName)
            : base(portName)
        {
            // This runs after the base constructor has finished, so nothing in the base
            // constructor can see a channel count of 8.
            nrOfChannels = 8;
        }

        /// <summary>
        /// Default costruction of a LucidControlAO8 interface object.
        /// </summary>
        /// <param name="comInterface">A ComInterface object</param>
        public LucidControlAO8(ComInterface comInterface)
            : base(comInterface)
        {
            // This sets the same channel count as the port name constructor, so the channel limit
            // does not depend on how the connection was made.
            nrOfChannels = 8;
        }

        /// <summary>
        /// Default costruction of a LucidControlAO8 interface object.
        /// </summary>
        /// <param name="com">A Com object</param>
        public LucidControlAO8(Com com)
            : base(com)
        {
            // This sets the same channel count as the port name constructor, so the channel limit
            // does not depend on how the connection was made.
            nrOfChannels = 8;
        }
    }

}
