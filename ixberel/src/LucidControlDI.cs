using System;
using ixberel;


namespace ixberel
{
    /// <summary>
    /// Interface for LucidControl Boolean Digital Input devices. Supported IDs: DI_5, DI_10, DI_12, DI_15, DI_20, DI_24.
    /// <para>Do not use this class. Use the device specific subclasses specialized for 4 or 8 channels. </para>
    /// </summary>
    public class LucidControlDI : LucidControl
    {
        /// <summary>
        /// These texts are returned by GetDeviceTypeName and pair one to one with the DeviceType
        /// members below.
        /// </summary>
        private const string _descDI_5 = "5 V";
        private const string _descDI_10 = "10 V";
        private const string _descDI_12 = "12 V";
        private const string _descDI_15 = "15 V";
        private const string _descDI_20 = "20 V";
        private const string _descDI_24 = "24 V";


        //--------------------------------------------------------------------------
        //  Read functions
        //--------------------------------------------------------------------------

        /// <summary>
        /// Read a single channel digital input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetIo(byte channel, ValueDI1 value)
        {
            // The check uses ">=" because channels are numbered from zero. With 4 channels the
            // valid numbers are 0 to 3, so 4 is rejected.
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            if (value == null)
                throw new ArgumentNullException("Invalid argument");
            // A new Cmd is created for each call. The only state shared between calls is the com
            // connection.
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }

        /// <summary>
        /// Read a single channel digital input value.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="value">Value object</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetIo(byte channel, ValueCNT2 value)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            if (value == null)
                throw new ArgumentNullException("Invalid argument");
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }


        /// <summary>
        /// Read group of channels digital input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 4 or 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 4 or 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetIoGroup(bool[] channels, ValueDI1[] values)
        {
            // Null arguments are rejected before the length checks so they raise
            // ArgumentNullException instead of a NullReferenceException.
            if ((channels == null) || (values == null))
                throw new ArgumentNullException("Invalid argument");
            // Both arrays must have exactly nrOfChannels entries, even when only some channels are
            // selected.
            if (channels.Length != nrOfChannels)
                throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
            if (values.Length != nrOfChannels)
                throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));
            // Every slot is replaced with a fresh object, including unselected channels. Any
            // objects the caller placed in the array are discarded, and unselected channels end up
            // holding default values.
            for (int ch = 0; ch < values.Length; ch++)
            {
                values[ch] = new ValueDI1();
            }
            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
        }

        /// <summary>
        /// Read group of channels digital input values.
        /// </summary>
        /// <param name="channels">Channels: Array of 4 or 8 bool type channels to read. Use <b>true</b> value to read a channel, else use <b>false</b></param>
        /// <param name="values">Value objects. An array of 4 or 8 value objects corresponding to each channel. Only channels where <i>channels[channel] == true</i> will be read.</param>
        /// <returns>IoReturn. Return IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetIoGroup(bool[] channels, ValueCNT2[] values)
        {
            if ((channels == null) || (values == null))
                throw new ArgumentNullException("Invalid argument");
            if (channels.Length != nrOfChannels)
                throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
            if (values.Length != nrOfChannels)
                throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));
            // Every slot is replaced with a fresh object, including unselected channels. Any
            // objects the caller placed in the array are discarded, and unselected channels end up
            // holding default values.
            for (int ch = 0; ch < values.Length; ch++)
            {
                values[ch] = new ValueCNT2();
            }
            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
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
        public IoReturn GetParamValue(byte channel, ValueDI1 value)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            if (value == null)
                throw new ArgumentNullException("Invalid argument");
            IoReturn r;
            // The buffer is sized from the value object, so the request length matches that value
            // type.
            byte[] data = new byte[value.size];
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.VALUE, channel, data);            
            // The value object is updated only on success, so after a failure it keeps its
            // previous contents.
            if (r == IoReturn.IO_RETURN_OK)
            {
                value.SetData(data, 0);
            }
            return r;
        }

        /// <summary>
        /// Mode types
        /// <para>Available in the LC_DI_MODE_x parameter. Write with SetParamMode function.</para>
        /// </summary>
        public enum LCDIMode
        {
            /// <summary>
            /// These numbers are the raw bytes sent to and read from the device. The two edge modes
            /// differ only in the lowest bit, 0x10 against 0x11.
            /// </summary>
            INACTIVE        = 0x00,                                 /* Input is not active */
            REFLECT_VALUE   = 0x01,                                 /* Output reflects input state */
            RISING_EDGE     = 0x10,                                 /* Only rising edges are counted: state changes from zero to one */
            FALLING_EDGE    = 0x11,                                 /* Only falling edges are counted: state changes from one to zero */
            COUNT           = 0x20                                  /* Counter counts without egde sensitivity */
        }

        /// <summary>
        /// Read digital input parameter: Mode.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="mode">Digital input Mode. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamMode(byte channel, out LCDIMode mode)
        {
            // The channel check happens before the device is queried, so an out of range channel
            // throws and never reaches the device.
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.MODE, channel, data);
            // The mode defaults to INACTIVE before the result is checked. A failed read, or a byte
            // that matches no listed mode, yields INACTIVE. For an unlisted byte the return code
            // is still OK, so INACTIVE is not proof that the input is inactive.
            mode = LCDIMode.INACTIVE;			
            if (r == IoReturn.IO_RETURN_OK)
            {
                /* Convert the reading to enumerated setting */
                if      (data[0] == (byte)LCDIMode.INACTIVE)      mode = LCDIMode.INACTIVE;
                else if (data[0] == (byte)LCDIMode.REFLECT_VALUE) mode = LCDIMode.REFLECT_VALUE;
                else if (data[0] == (byte)LCDIMode.RISING_EDGE)   mode = LCDIMode.RISING_EDGE;
                else if (data[0] == (byte)LCDIMode.FALLING_EDGE)  mode = LCDIMode.FALLING_EDGE;
                else if (data[0] == (byte)LCDIMode.COUNT)         mode = LCDIMode.COUNT;
            }
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Mode.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamMode(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            return cmd.SetParam(com, (ushort)LCDIParamAddress.MODE, channel, persistent);
        }

        /// <summary>
        /// Write digital input parameter: Mode.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="mode">Mode</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamMode(byte channel, bool persistent, LCDIMode mode)
        {
            // The byte starts at 0, so an enum value outside the listed cases is sent as INACTIVE
            // (0x00).
            byte[] data = { 0 };
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            if      (mode == LCDIMode.INACTIVE)        data[0] = (byte)LCDIMode.INACTIVE;
            else if (mode == LCDIMode.REFLECT_VALUE)   data[0] = (byte)LCDIMode.REFLECT_VALUE;
            else if (mode == LCDIMode.RISING_EDGE)     data[0] = (byte)LCDIMode.RISING_EDGE;
            else if (mode == LCDIMode.FALLING_EDGE)    data[0] = (byte)LCDIMode.FALLING_EDGE;
            else if (mode == LCDIMode.COUNT)           data[0] = (byte)LCDIMode.COUNT;
            Cmd cmd = new Cmd();
            return cmd.SetParam(com, (ushort)LCDIParamAddress.MODE, channel, persistent, data);
        }


        /// <summary>
        /// Write digital input parameter: Flags.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            return cmd.SetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, persistent);
        }

        /// <summary>
        /// These are single-bit masks combined in one flags byte: 0x01, 0x02 and 0x04.
        /// </summary>
        internal enum LCDIFlag
        {
            ADD_COUNTER = 0x01,
            RESET_COUNTER_READ = 0x02,
            INVERTED = 0x04
        }

        /// <summary>
        /// Read digital input parameter: Add counter flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="addCounter">Add counter flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamFlagAddCounter(byte channel, out bool addCounter)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            // All three flags share one device parameter, and each getter tests only its own bit.
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            // The flag reads false whenever the read fails, so false alone does not show that the
            // bit is clear.
            addCounter = false;
            if (r == IoReturn.IO_RETURN_OK)
            {
                if( (data[0] & (byte)LCDIFlag.ADD_COUNTER) != 0 )
                    addCounter = true;
            }
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Add counter flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="addCounter">Add counter flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamFlagAddCounter(byte channel, bool persistent, bool addCounter)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            // This is a read-modify-write. The current flags are read first so the other two bits
            // keep their values. If the read fails, nothing is written and the read error is
            // returned. The read and the write are separate device calls.
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            if (r == IoReturn.IO_RETURN_OK)
            {
                // ~ widens to int, so ~0x01 is -2. The unchecked cast keeps the low byte, 0xFE,
                // which clears only bit 0.
                byte mask = unchecked((byte)~((byte)LCDIFlag.ADD_COUNTER));
                data[0] &= mask;
                if (addCounter) data[0] |= (byte)LCDIFlag.ADD_COUNTER;
                r = cmd.SetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, persistent, data);
            }
            return r;
        }

        /// <summary>
        /// Read digital input parameter: Reset counter read flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="resetCounterRead">Reset counter read flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamFlagResetCounterRead(byte channel, out bool resetCounterRead)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            resetCounterRead = false;
            if (r == IoReturn.IO_RETURN_OK)
            {
                if ((data[0] & (byte)LCDIFlag.RESET_COUNTER_READ) != 0)
                    resetCounterRead = true;
            }
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Reset counter read flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="resetCounterRead">Reset counter read flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamFlagResetCounterRead(byte channel, bool persistent, bool resetCounterRead)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            if (r == IoReturn.IO_RETURN_OK)
            {
                // ~0x02 as a byte is 0xFD, which clears only the reset-counter-read bit before it
                // is set again if requested.
                byte mask = unchecked((byte)~((byte)LCDIFlag.RESET_COUNTER_READ));
                data[0] &= mask;
                if (resetCounterRead) data[0] |= (byte)LCDIFlag.RESET_COUNTER_READ;
                r = cmd.SetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, persistent, data);
            }
            return r;
        }

        /// <summary>
        /// Read digital input parameter: Inverted flag.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="inverted">Inverted flag. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamFlagInverted(byte channel, out bool inverted)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            inverted = false;
            if (r == IoReturn.IO_RETURN_OK)
            {
                if ((data[0] & (byte)LCDIFlag.INVERTED) != 0)
                    inverted = true;
            }
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Inverted flag.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="inverted">Inverted flag</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamFlagInverted(byte channel, bool persistent, bool inverted)
        {
            IoReturn r;
            byte[] data = new byte[1];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, data);
            if (r == IoReturn.IO_RETURN_OK)
            {
                // ~0x04 as a byte is 0xFB, which clears only the inverted bit.
                byte mask = unchecked((byte)~((byte)LCDIFlag.INVERTED));
                data[0] &= mask;
                if (inverted) data[0] |= (byte)LCDIFlag.INVERTED;
                r = cmd.SetParam(com, (ushort)LCDIParamAddress.FLAGS, channel, persistent, data);
            }
            return r;
        }

        /// <summary>
        /// Read digital input parameter: Scan time.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="scanTime">Scan time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamScanTime(byte channel, out uint scanTime)
        {
            IoReturn r;
            // The device sends a 4-byte little-endian value, so the bytes are reversed on
            // big-endian hosts before conversion. For example, E8 03 00 00 decodes to 1000.
            byte[] data = new byte[4];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.SCAN_TIME, channel, data);
            // The value stays 0 when the read fails.
            scanTime = 0;
            if (r == IoReturn.IO_RETURN_OK)
            {
                /* Correct byte order */
                if(!BitConverter.IsLittleEndian)
                    Array.Reverse(data);
                scanTime = BitConverter.ToUInt32(data, 0);
            }
            return r;
        }
        
        /// <summary>
        /// Write digital input parameter: Scan time.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamScanTime(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            IoReturn r;
            Cmd cmd = new Cmd();
            r = cmd.SetParam(com, (ushort)LCDIParamAddress.SCAN_TIME, channel, persistent);
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Scan time.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="scanTime">Scan time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamScanTime(byte channel, bool persistent, uint scanTime)
        {
            IoReturn r;
            byte[] data = new byte[4];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            // The 4-byte buffer allocated above is replaced by GetBytes. The wire order is
            // little-endian, so 1000 is sent as E8 03 00 00.
            data = BitConverter.GetBytes(scanTime);
            /* Correct byte order */
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(data);
            Cmd cmd = new Cmd();
            r = cmd.SetParam(com, (ushort)LCDIParamAddress.SCAN_TIME, channel, persistent, data);
            return r;
        }

        /// <summary>
        /// Read digital input parameter: Count time.
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="countTime">Count time. <b>output</b> argument</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn GetParamCountTime(byte channel, out uint countTime)
        {
            IoReturn r;
            // This uses the same 4-byte little-endian layout as the scan time.
            byte[] data = new byte[4];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            Cmd cmd = new Cmd();
            r = cmd.GetParam(com, (ushort)LCDIParamAddress.COUNT_TIME, channel, data);
            countTime = 0;
            if (r == IoReturn.IO_RETURN_OK)
            {
                /* Correct byte order */
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(data);
                countTime = BitConverter.ToUInt32(data, 0);
            }
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Count time.
        /// <para>Write selected parameter using preselected value.</para>
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamCountTime(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            IoReturn r;
            Cmd cmd = new Cmd();
            r = cmd.SetParam(com, (ushort)LCDIParamAddress.COUNT_TIME, channel, persistent);
            return r;
        }

        /// <summary>
        /// Write digital input parameter: Count time.
        /// <para>Persistent writes to non-volatile memory. I.e. the parameter is set from the device settings at power up, next time the device is used.</para>
        /// </summary>
        /// <param name="channel">Channel: 0 to 3 or 0 to 7</param>
        /// <param name="persistent">Persistent write</param>
        /// <param name="countTime">Count time</param>
        /// <returns>IoReturn. Return 0 == IO_RETURN_OK if no error occurred, else an error code.</returns>
        public IoReturn SetParamCountTime(byte channel, bool persistent, uint countTime)
        {
            IoReturn r;
            byte[] data = new byte[4];
            if (channel >= nrOfChannels)
                throw new ArgumentException("Channel out of range");
            // The count time is encoded exactly like the scan time, as a 4-byte little-endian
            // value.
            data = BitConverter.GetBytes(countTime);
            /* Correct byte order */
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(data);
            Cmd cmd = new Cmd();
            r = cmd.SetParam(com, (ushort)LCDIParamAddress.COUNT_TIME, channel, persistent, data);
            return r;
        }



        /// <summary>
        /// Get device type
        /// </summary>
        /// <returns>Device type</returns>
        public DeviceType GetDeviceType()
        {
            // The device identity must be valid, otherwise an exception is thrown rather than a
            // default type being returned.
            if (id.validData)
            {
                return (DeviceType)id.deviceType;
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// Get device type name.
        /// </summary>
        /// <returns>Device type name</returns>
        public string GetDeviceTypeName()
        {
            if (id.validData)
            {
                switch ((DeviceType)id.deviceType)
                {
                    case DeviceType.DI_5:
                        return _descDI_5;
                    case DeviceType.DI_10:
                        return _descDI_10;
                    case DeviceType.DI_12:
                        return _descDI_12;
                    case DeviceType.DI_15:
                        return _descDI_15;
                    case DeviceType.DI_20:
                        return _descDI_20;
                    case DeviceType.DI_24:
                        return _descDI_24;
                }
                // A valid identity whose type matches none of the DI codes returns this text
                // rather than throwing.
                return "Not Identified";
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }


        /// <summary>
        /// Default costruction of a LucidControlDI interface object.
        /// </summary>
        /// <param name="portName">ComPort name of a LucidControl device</param>
        internal LucidControlDI(string portName)
            : base(portName)
        {
        }

        /// <summary>
        /// Default costruction of a LucidControlDI interface object.
        /// </summary>
        /// <param name="comInterface">A ComInterface object</param>
        internal LucidControlDI(ComInterface comInterface)
            : base(comInterface)
        {
        }

        /// <summary>
        /// Default costruction of a LucidControlDI interface object.
        /// </summary>
        /// <param name="com">A Com object</param>
        internal LucidControlDI(Com com)
            : base(com)
        {
        }


        /// <summary>
        /// Device types. Retrieved with GetDeviceType call.
        /// </summary>
        public enum DeviceType
        {
            /// <summary>
            /// These numbers are compared with the raw deviceType read from the device identity.
            /// </summary>
            DI_5 = 0x1000,
            DI_10 = 0x1001,
            DI_12 = 0x1002,
            DI_15 = 0x1003,
            DI_20 = 0x1004,
            DI_24 = 0x1005
        }


        /// <summary>
        /// These are the device parameter addresses. All three flags share FLAGS (0x1101).
        /// </summary>
        private enum LCDIParamAddress
        {
            VALUE = 0x1000,      /* Digital input value */
            MODE = 0x1100,       /* Digital input Mode */
            FLAGS = 0x1101,      /* Digital input Flags */
            SCAN_TIME = 0x1111,  /* Digital input Scan time */
            COUNT_TIME = 0x1112, /* Digital input Count time */
        }


    }

}
