/*
 * Wraps a digital output device behind per-channel calls. Each public method checks the channel
 * index against the inherited nrOfChannels, creates a new Cmd and hands it the inherited com link,
 * the channel and either a value object or a raw byte buffer. Parameters are reached through one
 * numeric address per setting. Mode codes and flag bits are packed into single bytes, and the
 * timing values travel as little-endian integers of two or four bytes. The flag setters read the
 * whole flags byte and write it back with one bit changed, and the device type queries use the
 * inherited id data and throw when it is not marked valid.
 */
using System;
using System.Linq;
using System.Text;

namespace ixberel
{
    /// <summary>
    /// Its constructors are internal and do not set nrOfChannels, so every channel check and
    /// array-length check here depends on a subclass constructor assigning it.
    /// </summary>
    public class LucidControlDO : LucidControl
    {
        //values used for identifying the device type during SID
        private const String _descDO_SSR = "SOLID STATE 24 V";
        private const String _descDO_SPDT = "SPDT RELAY";
        private const String _descDO_OC = "OPEN COLLECTOR";

        // application methods
        public IoReturn GetIo(byte channel, ValueDI1 value)
        {
            // channel is a byte, so only the upper bound needs checking: with 4 channels, 0 to 3
            // pass and 4 throws before anything is sent.
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }

            // A fresh Cmd is created for every call, and no command object is kept between calls.
            Cmd cmd = new Cmd();

            return cmd.GetIo(this.com, channel, value);
        }

        public IoReturn GetIoGroup(bool[] channels, ValueDI1[] values) 
        {
            // Both arrays must be non-null and exactly nrOfChannels long, one slot per channel, so
            // an 8-channel device needs two arrays of length 8.
            if ((channels == null) || (values == null)) 
            {
        	    throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != this.nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", this.nrOfChannels));
            }
            if (values.Length != this.nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", this.nrOfChannels));
            }

            // Every slot is replaced with a new ValueDI1 before the request, so objects the caller
            // put in the array are dropped and never filled; read the results from the array
            // afterwards, not from references held earlier.
            for(int i = 0; i < values.Length; i++)
            {
                values[i] = new ValueDI1();
            }

            Cmd cmd = new Cmd();

            return cmd.GetIoGroup(this.com, channels, values);
        }

        public IoReturn SetIo(byte channel, ValueDI1 value)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }

            Cmd cmd = new Cmd();

            return cmd.SetIo(this.com, channel, value);
        }

        public IoReturn SetIoGroup(bool[] channels, ValueDI1[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != this.nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", this.nrOfChannels));
            }
            if (values.Length != this.nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", this.nrOfChannels));
            }
            // Unlike GetIoGroup, this keeps the caller's objects, because each slot supplies a
            // value to send; a null in any slot fails the whole call before anything is sent.
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == null)
                {
                    throw new ArgumentException("Value has invalid Type");
                }
            }

            Cmd cmd = new Cmd();

            return cmd.SetIoGroup(this.com, channels, values);
        }
        
        //helper values and methods
        private enum LCDOParamAddress
        {
            /// <summary>
            /// Parameter addresses passed to Cmd.GetParam and Cmd.SetParam. The methods below use
            /// buffers of value.size bytes for VALUE, one byte for MODE and FLAGS, two for
            /// DUTY_CYCLE, and four for CYCLE_TIME, ON_DELAY and ON_HOLD.
            /// </summary>
            VALUE = 0x1000,
            MODE = 0x1100,
            FLAGS = 0x1101,
            CYCLE_TIME = 0x1110,
            DUTY_CYCLE = 0x1111,
            ON_DELAY = 0x1112,
            ON_HOLD = 0x1113
        }

        public IoReturn GetParamValue(byte channel, ValueDI1 value)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            IoReturn ret;
            // The buffer length follows the value object's size, and SetData runs only when the
            // read succeeds, so a failed read leaves value unchanged.
            byte[] data = new byte[value.size];

            Cmd cmd = new Cmd();

            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.VALUE), channel, data);

            if(ret == IoReturn.IO_RETURN_OK)
            {
                value.SetData(data, 0);
            }

            return ret;
        }

        /// <summary>
        /// This overload passes only the address, the channel and persistent, with no data bytes;
        /// every setting has one like it next to the overload that carries a value.
        /// </summary>
        public IoReturn SetParamValue(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.VALUE), channel, persistent);
        }

        public IoReturn SetParamValue(byte channel, Boolean persistent, ValueDI1 value)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }

            // The value is serialized into a buffer of its own size before it is sent.
            byte[] data = new byte[value.size];
            value.GetData(data, 0);

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.VALUE), channel, persistent, data);
        }

        public enum LCDOMode
        {
            /// <summary>
            /// Raw mode bytes exchanged at the MODE address. The codes are not contiguous, so the
            /// conversions below compare each one explicitly instead of checking a range.
            /// </summary>
            INACTIVE = 0x00,
            REFLECT_VALUE = 0x01,
            ON_OFF = 0x08,
            CYCLE = 0x0A
        }

        public IoReturn GetParamMode(byte channel, out LCDOMode mode)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cmd = new Cmd();
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.MODE), channel, data);

            // The out value is set to INACTIVE before the result check. Callers therefore get
            // INACTIVE when the read fails, and also on success when the device returns a byte
            // matching none of the four codes, so check ret rather than reading INACTIVE alone as
            // a result.
            mode = LCDOMode.INACTIVE;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if (data[0] == (byte)(LCDOMode.INACTIVE))
                    mode = LCDOMode.INACTIVE;
                else if (data[0] == (byte)(LCDOMode.REFLECT_VALUE))
                    mode = LCDOMode.REFLECT_VALUE;
                else if (data[0] == (byte)(LCDOMode.ON_OFF))
                    mode = LCDOMode.ON_OFF;
                else if (data[0] == (byte)(LCDOMode.CYCLE))
                    mode = LCDOMode.CYCLE;
            }

            return ret;
        }

        public IoReturn SetParamMode(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.MODE), channel, persistent);
        }

        public IoReturn SetParamMode(byte channel, Boolean persistent, LCDOMode mode)
        {
            byte[] data = new byte[1];
            // Starts at 0x00, the INACTIVE code, so a mode value outside the four named members
            // falls through the switch and is sent as INACTIVE.
            data[0] = 0x00;

            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            switch(mode)
            {
                case LCDOMode.INACTIVE:
                    data[0] = (byte)(LCDOMode.INACTIVE);
                    break;
                case LCDOMode.REFLECT_VALUE:
                    data[0] = (byte)(LCDOMode.REFLECT_VALUE);
                    break;
                case LCDOMode.ON_OFF:
                    data[0] = (byte)(LCDOMode.ON_OFF);
                    break;
                case LCDOMode.CYCLE:
                    data[0] = (byte)(LCDOMode.CYCLE);
                    break;
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.MODE), channel, persistent, data);
        }

        internal enum LCDOFlag
        {
            /// <summary>
            /// Bit masks inside the single FLAGS byte. Several may be set at once; for example,
            /// 0x05 is CAN_RETRIGGER plus INVERTED.
            /// </summary>
            CAN_RETRIGGER = 0x01,
            CAN_CANCEL = 0x02,
            INVERTED = 0x04
        }

        /// <summary>
        /// The whole flags byte has only this overload without a value; single bits are changed
        /// through the SetParamFlag methods below.
        /// </summary>
        public IoReturn SetParamFlags(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, persistent);
        }

        public IoReturn GetParamFlagCanCancel(byte channel, out Boolean canCancel)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            // Set to false before the result check, so a failed read also reports false; only the
            // CAN_CANCEL bit is tested and the other bits are ignored.
            canCancel = false;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if((data[0] & ((byte)(LCDOFlag.CAN_CANCEL))) != 0)
                    canCancel = true;
            }

            return ret;
        }

        public IoReturn SetParamFlagCanCancel(byte channel, Boolean persistent, Boolean canCancel)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            // Reads the current flags first so the other bits survive. If this read fails, nothing
            // is written and the read's status is returned.
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            if (ret == IoReturn.IO_RETURN_OK)
            {
                // Clears only this bit, then sets it again if requested. With flags 0x05 and
                // canCancel true: 0x05 & 0xFD = 0x05, then | 0x02 = 0x07. With canCancel false,
                // 0x07 & 0xFD gives 0x05.
                byte bitMask = (byte)(LCDOFlag.CAN_CANCEL);
                bitMask = (byte)(~bitMask);
                data[0] &= bitMask;
                if(canCancel)
                   data[0] |= (byte)(LCDOFlag.CAN_CANCEL);

                // The write reuses the same Cmd and buffer and returns the write's own status. The
                // read and the write are separate calls, so a flag change made on the device
                // between them is overwritten.
                ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, persistent, data);
            }

            return ret;
        }

        public IoReturn GetParamFlagCanRetrigger(byte channel, out Boolean canRetrigger)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            // As with the other flag getters, false is the result both for a cleared bit and for a
            // failed read.
            canRetrigger = false;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if ((data[0] & ((byte)(LCDOFlag.CAN_RETRIGGER))) != 0)
                    canRetrigger = true;
            }

            return ret;
        }

        public IoReturn SetParamFlagCanRetrigger(byte channel, Boolean persistent, Boolean canRetrigger)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            // Same read-modify-write as SetParamFlagCanCancel, here on the CAN_RETRIGGER bit with
            // the clear mask 0xFE.
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            if (ret == IoReturn.IO_RETURN_OK)
            {
                byte bitMask = (byte)(LCDOFlag.CAN_RETRIGGER);
                bitMask = (byte)(~bitMask);
                data[0] &= bitMask;
                if(canRetrigger)
                    data[0] |= (byte)(LCDOFlag.CAN_RETRIGGER);

                ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, persistent, data);
            }

            return ret;
        }

        public IoReturn GetParamFlagInverted(byte channel, out Boolean inverted)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            // Defaults to false, so a failed read and a cleared bit look alike; check ret to tell
            // them apart.
            inverted = false;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if ((data[0] & ((byte)(LCDOFlag.INVERTED))) != 0)
                    inverted = true;
            }

            return ret;
        }

        public IoReturn SetParamFlagInverted(byte channel, Boolean persistent, Boolean inverted)
        {
            IoReturn ret;
            byte[] data = new byte[1];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            // Same read-modify-write on the INVERTED bit: flags 0x03 with inverted true gives 0x03
            // & 0xFB = 0x03, then | 0x04 = 0x07.
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, data);

            if (ret == IoReturn.IO_RETURN_OK)
            {
                byte bitMask = (byte)(LCDOFlag.INVERTED);
                bitMask = (byte)(~bitMask);
                data[0] &= bitMask;
                if (inverted == true)
                    data[0] |= (byte)(LCDOFlag.INVERTED);

                ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.FLAGS), channel, persistent, data);
            }

            return ret;
        }

        public IoReturn GetParamCycleTime(byte channel, out UInt32 cycleTime)
        {
            IoReturn ret;
            byte[] data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.CYCLE_TIME), channel, data);

            // Zero is also the result on failure, so only ret separates a stored zero from an
            // error.
            cycleTime = 0;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                // The device bytes are taken as little-endian and are reversed on big-endian hosts
                // before BitConverter reads them; for example, bytes 10 27 00 00 give 0x00002710,
                // which is 10000.
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(data);

                cycleTime = BitConverter.ToUInt32(data, 0);
            }

            return ret;
        }

        public IoReturn SetParamCycleTime(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.CYCLE_TIME), channel, persistent);
        }

        public IoReturn SetParamCycleTime(byte channel, Boolean persistent, UInt32 cycleTime)
        {
            IoReturn ret;
            byte[]data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // GetBytes returns host byte order, which is reversed on big-endian hosts so the
            // device always receives the low byte first; 10000 is sent as 10 27 00 00.
            data = BitConverter.GetBytes(cycleTime);

            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(data);

            Cmd cmd = new Cmd();

            ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.CYCLE_TIME), channel, persistent, data);

            return ret;
        }

        public IoReturn GetParamDutyCycle(byte channel, out ushort dutyCycle)
        {
            IoReturn ret;
            byte[] data = new byte[2];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.DUTY_CYCLE), channel, data);

            dutyCycle = 0;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(data);
                
                // Two bytes, little-endian: E8 03 decodes to 0x03E8, which is 1000.
                dutyCycle = BitConverter.ToUInt16(data, 0);
            }

            return ret;
        }

        public IoReturn SetParamDutyCycle(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.DUTY_CYCLE), channel, persistent);
        }

        public IoReturn SetParamDutyCycle(byte channel, Boolean persistent, ushort dutyCycle)
        {
            IoReturn ret;
            byte[] data = new byte[2];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // A ushort argument selects the two-byte GetBytes overload, which matches the two-byte
            // buffer that GetParamDutyCycle reads.
            data = BitConverter.GetBytes(dutyCycle);

            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(data);

            Cmd cmd = new Cmd();

            ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.DUTY_CYCLE), channel, persistent, data);

            return ret;
        }

        public IoReturn GetParamOnHold(byte channel, out UInt32 onHold)
        {
            IoReturn ret;
            byte[] data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            // Same four-byte little-endian decoding as GetParamCycleTime, with 0 as the result on
            // failure.
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.ON_HOLD), channel, data);

            onHold = 0;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(data);

                onHold = BitConverter.ToUInt32(data, 0);
            }

            return ret;
        }

        public IoReturn SetParamOnHold(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.ON_HOLD), channel, persistent);
        }

        public IoReturn SetParamOnHold(byte channel, Boolean persistent, UInt32 onHold)
        {
            IoReturn ret;
            byte[] data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // Encoded the same way as the cycle time: four bytes, low byte first.
            data = BitConverter.GetBytes(onHold);

            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(data);

            Cmd cmd = new Cmd();

            ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.ON_HOLD), channel, persistent, data);

            return ret;
        }

        public IoReturn GetParamOnDelay(byte channel, out UInt32 onDelay)
        {
            IoReturn ret;
            byte[] data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            // Same four-byte little-endian read as GetParamOnHold, at the ON_DELAY address.
            ret = cmd.GetParam(this.com, (ushort)(LCDOParamAddress.ON_DELAY), channel, data);

            onDelay = 0;

            if (ret == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(data);

                onDelay = BitConverter.ToUInt32(data, 0);
            }

            return ret;
        }

        public IoReturn SetParamOnDelay(byte channel, Boolean persistent)
        {
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();

            return cmd.SetParam(this.com, (ushort)(LCDOParamAddress.ON_DELAY), channel, persistent);
        }

        public IoReturn SetParamOnDelay(byte channel, Boolean persistent, UInt32 onDelay)
        {
            IoReturn ret;
            byte[] data = new byte[4];
            if (channel >= this.nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // Four bytes, low byte first, on every host.
            data = BitConverter.GetBytes(onDelay);

            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(data);

            Cmd cmd = new Cmd();

            ret = cmd.SetParam(this.com, (ushort)(LCDOParamAddress.ON_DELAY), channel, persistent, data);

            return ret;
        }

        public enum DeviceType
        {
            /// <summary>
            /// Codes compared with id.deviceType; GetDeviceTypeName maps each one to one of the
            /// description constants above.
            /// </summary>
            DO_SSR = 0x1000,
            DO_SPDT = 0x1100,
            DO_OC = 0x1200
        }

        public DeviceType GetDeviceType()
        {
            //Check if ID Data available
            if (this.id.validData == true)
            {
                // A plain cast with no membership check, so a code not listed here is still
                // returned as an unnamed DeviceType value, while GetDeviceTypeName reports the
                // same code as Not Identified.
                return (DeviceType)this.id.deviceType;
            }
            else
            {
                // Both info methods throw rather than return a default when the id data is not
                // flagged valid.
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        public String GetDeviceTypeName()
        {
            //Check if ID Data available
            if (this.id.validData == true)
            {
                if (this.id.deviceType == (ushort)DeviceType.DO_SSR)
                    return _descDO_SSR;
                else if (this.id.deviceType == (ushort)DeviceType.DO_OC)
                    return _descDO_OC;
                else if (this.id.deviceType == (ushort)DeviceType.DO_SPDT)
                    return _descDO_SPDT;
                else
                    return "Not Identified";
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// The connection, given as a port name, a ComInterface or a Com, goes to the base
        /// constructor; nrOfChannels is left for the subclass to set.
        /// </summary>
        internal LucidControlDO(String portName) : base(portName) 
        {

        }
        internal LucidControlDO(ComInterface comInterface) : base(comInterface)
        {

        }
        internal LucidControlDO(Com com) : base(com)
        {

        }
    }
}
