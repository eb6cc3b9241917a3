using System;
using System.Linq;
using System.Text;

namespace ixberel
{
    /// <summary>
    /// Shared implementation for the 4 and 8 channel resistance-input devices. nrOfChannels is set
    /// by the RI4 or RI8 constructor, and every channel index below is checked against it before
    /// anything is sent.
    /// </summary>
    public class LucidControlRI : LucidControl
    {               
        /// <summary>
        /// Values are compared with id.deviceType in GetDeviceTypeName, so they must match what the
        /// device reports in its identification data.
        /// </summary>
        public enum DeviceType
        {
            RI_PT1000 = 0x1000,
            RI_PT1000_0C360C = 0x1001,
            RI_PT100 = 0x1010,
            RI_PT100_0C360C = 0x1011
        }

        /// <summary>
        /// Parameter addresses sent to the device in GetParam and SetParam, each cast to UInt16 on
        /// the wire.
        /// </summary>
        private enum LCRIParamAddress
        {
            VALUE = 0x1000,
            MODE = 0x1100,
            FLAGS = 0x1101,
            SCAN_INTERVAL = 0x1111,
            SETUP_TIME = 0x1112,
            NR_SAMPLES = 0x1113,
            OFFSET = 0x1120,
            CAL_LOW = 0x1130,
            CAL_HIGH = 0x1131,
            CAL_REF = 0xF000
        };

        public enum LCRIMode
        {
            INACTIVE = 0,
            STANDARD = 1,
        };

        /// <summary>
        /// Bit masks inside the one-byte FLAGS parameter.
        /// </summary>
        private enum LCRIFlag
        {
            SYS_TEMP_COMP = 0x10,
        };

        /// <summary>
        /// This text has two spaces between "PT" and "1000", unlike the other names; callers that
        /// compare these strings see exactly this text.
        /// </summary>
        private const string _descRI_PT1000 = "PT  1000";
        private const string _descRI_PT1000_0C360C = "PT 1000 0C-360C";
        private const string _descRI_PT100 = "PT 100";
        private const string _descRI_PT100_0C360C = "PT 100 0C-360C";

        /// <summary>
        /// Reads one channel into a caller-supplied value object. Throws on an out-of-range channel
        /// or a null value before any traffic on the port.
        /// </summary>
        public IoReturn GetIo(byte channel, ValueRMU2 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cc = new Cmd();
            return cc.GetIo(this.com, channel, value);
        }

        public IoReturn GetIo(byte channel, ValueTMS2 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cc = new Cmd();
            return cc.GetIo(this.com, channel, value);
        }

        public IoReturn GetIo(byte channel, ValueTMS4 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cc = new Cmd();
            return cc.GetIo(this.com, channel, value);
        }

        /// <summary>
        /// Both arrays must hold exactly nrOfChannels entries. channels marks which channels to
        /// read, and every slot in values is replaced by a new object, so whatever objects the
        /// caller placed there are discarded.
        /// </summary>
        public IoReturn GetIoGroup(bool[] channels, ValueRMU2[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Channel array size must be {0}", this.nrOfChannels));
            }
            if (values.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Value array size must be {0}", this.nrOfChannels));
            }
            // The slots are filled before the request, so on a failed return values still holds
            // freshly made, unread objects rather than nulls.
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = new ValueRMU2();
            }
            Cmd cc = new Cmd();
            return cc.GetIoGroup(this.com, channels, values);
        }

        public IoReturn GetIoGroup(bool[] channels, ValueTMS2[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Channel array size must be {0}", this.nrOfChannels));
            }
            if (values.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Value array size must be {0}", this.nrOfChannels));
            }
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = new ValueTMS2();
            }
            Cmd cc = new Cmd();
            return cc.GetIoGroup(this.com, channels, values);
        }

        public IoReturn GetIoGroup(bool[] channels, ValueTMS4[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Channel array size must be {0}", this.nrOfChannels));
            }
            if (values.Length != this.nrOfChannels)
            {
                throw new ArgumentException(string.Format("Value array size must be {0}", this.nrOfChannels));
            }
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = new ValueTMS4();
            }
            Cmd cc = new Cmd();
            return cc.GetIoGroup(this.com, channels, values);
        }

        /// <summary>
        /// Reads the VALUE parameter as raw bytes. The buffer is sized by value.size, and the value
        /// is only filled in when the device answers OK, so on failure it keeps its earlier
        /// contents.
        /// </summary>
        public IoReturn GetParamValue(byte channel, ValueRMU2 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            IoReturn rc;
            byte[] cmdValue = new byte[value.size];
            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.VALUE, channel, cmdValue);
            if (rc == IoReturn.IO_RETURN_OK)
            {
                value.SetData(cmdValue, 0);
            }
            return rc;
        }

        /// <summary>
        /// On failure the mode comes back as INACTIVE, which looks the same as a real INACTIVE
        /// reply; check the return code before trusting it.
        /// </summary>
        public IoReturn GetParamMode(byte channel, out LCRIMode mode)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[1];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.MODE, channel, cmdValue);
            mode = LCRIMode.INACTIVE;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                // A byte other than 0 or 1 is left mapped to INACTIVE.
                if (cmdValue[0] == 0)
                    mode = LCRIMode.INACTIVE;
                else if (cmdValue[0] == 1)
                    mode = LCRIMode.STANDARD;
            }
            return rc;
        }


        /// <summary>
        /// Sends the MODE address with no value. What the device does with this form is decided by
        /// Cmd.SetParam and the device itself.
        /// </summary>
        public IoReturn SetParamMode(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            return cc.SetParam(this.com, (UInt16)LCRIParamAddress.MODE, channel, persistent);
        }

        public IoReturn SetParamMode(byte channel, bool persistent, LCRIMode mode)
        {
            // Starts at 0, so any mode outside the switch cases is sent as INACTIVE.
            byte[] cmdValue = new byte[1];

            cmdValue[0] = 0;

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            switch (mode)
            {
                case LCRIMode.INACTIVE:
                    cmdValue[0] = 0;
                    break;

                case LCRIMode.STANDARD:
                    cmdValue[0] = 1;
                    break;
            }
            Cmd cc = new Cmd();
            return cc.SetParam(this.com, (UInt16)LCRIParamAddress.MODE, channel, persistent, cmdValue);
        }

        /// <summary>
        /// Like SetParamMode without a value: sends only the FLAGS address and the persistent
        /// choice.
        /// </summary>
        public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            return cc.SetParam(this.com, (UInt16)LCRIParamAddress.FLAGS, channel, persistent);
        }

        /// <summary>
        /// Only the SYS_TEMP_COMP bit of FLAGS is tested; the other bits are ignored. Returns false
        /// on any failed read.
        /// </summary>
        public IoReturn GetParamFlagSysTempComp(byte channel, out bool sysTempComp)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[1];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.FLAGS, channel, cmdValue);
            sysTempComp = false;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if ((cmdValue[0] & (byte)LCRIFlag.SYS_TEMP_COMP) != 0)
                    sysTempComp = true;
            }
            return rc;
        }

        /// <summary>
        /// Read-modify-write: FLAGS is read first so that all other flag bits are written back
        /// unchanged. If the read fails, nothing is written and that error is returned.
        /// </summary>
        public IoReturn SetParamFlagSysTempComp(byte channel, bool persistent, Boolean sysTempComp)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[1];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            // Without this read the write would clear every flag except the one being set.
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.FLAGS, channel, cmdValue);
            if (rc == IoReturn.IO_RETURN_OK)
            {
                byte mask = (byte)LCRIFlag.SYS_TEMP_COMP;
                // Inverted mask keeps every bit except 0x10; for a stored 0x13 and sysTempComp
                // false, 0x13 & 0xEF = 0x03.
                mask = (byte)~mask;
                cmdValue[0] &= mask;
                if (sysTempComp)
                    cmdValue[0] |= (byte)LCRIFlag.SYS_TEMP_COMP;
                rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.FLAGS, channel, persistent, cmdValue);
            }
            return rc;
        }

        /// <summary>
        /// Two-byte parameter sent little-endian on the wire; the bytes are swapped only on
        /// big-endian hosts so ToUInt16 reads them the right way. Reply bytes 0x10 0x27 give 10000.
        /// On failure the result is 0.
        /// </summary>
        public IoReturn GetParamScanInterval(byte channel, out UInt16 scanInterval)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }


            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.SCAN_INTERVAL, channel, cmdValue);
            scanInterval = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                scanInterval = BitConverter.ToUInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamScanInterval(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.SCAN_INTERVAL, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Value goes out little-endian whatever the host byte order; 10000 is sent as 0x10 0x27.
        /// The two-byte array made above is replaced by GetBytes.
        /// </summary>
        public IoReturn SetParamScanInterval(byte channel, bool persistent, UInt16 scanInterval)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(scanInterval);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.SCAN_INTERVAL, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Same two-byte little-endian decoding as the scan interval; the result is 0 when the read
        /// fails.
        /// </summary>
        public IoReturn GetParamSetupTime(byte channel, out UInt16 setupTime)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.SETUP_TIME, channel, cmdValue);
            setupTime = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                setupTime = BitConverter.ToUInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamSetupTime(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.SETUP_TIME, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Two bytes, least significant first, whatever the host byte order.
        /// </summary>
        public IoReturn SetParamSetupTime(byte channel, bool persistent, UInt16 setupTime)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(setupTime);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.SETUP_TIME, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Same two-byte little-endian decoding; a failed read yields 0 samples.
        /// </summary>
        public IoReturn GetParamNrSamples(byte channel, out UInt16 nrSamples)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.NR_SAMPLES, channel, cmdValue);
            nrSamples = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                nrSamples = BitConverter.ToUInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.NR_SAMPLES, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Two bytes, least significant first, whatever the host byte order.
        /// </summary>
        public IoReturn SetParamNrSamples(byte channel, bool persistent, UInt16 nrSamples)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(nrSamples);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.NR_SAMPLES, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Signed two-byte value, little-endian; bytes 0xFF 0xFF decode to -1. Returns 0 on
        /// failure, which cannot be told apart from a stored 0 without the return code.
        /// </summary>
        public IoReturn GetParamCalLow(byte channel, out Int16 calLow)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.CAL_LOW, channel, cmdValue);
            calLow = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                calLow = BitConverter.ToInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_LOW, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Signed value sent as two little-endian bytes; -1 goes out as 0xFF 0xFF.
        /// </summary>
        public IoReturn SetParamCalLow(byte channel, bool persistent, Int16 calLow)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(calLow);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_LOW, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Signed two-byte little-endian decoding; 0 on failure.
        /// </summary>
        public IoReturn GetParamCalHigh(byte channel, out Int16 calHigh)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.CAL_HIGH, channel, cmdValue);
            calHigh = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                calHigh = BitConverter.ToInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_HIGH, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Signed value, two little-endian bytes on the wire.
        /// </summary>
        public IoReturn SetParamCalHigh(byte channel, bool persistent, Int16 calHigh)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(calHigh);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_HIGH, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Signed two-byte little-endian decoding; bytes 0x9C 0xFF give -100. 0 on failure.
        /// </summary>
        public IoReturn GetParamOffset(byte channel, out Int16 offset)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.OFFSET, channel, cmdValue);
            offset = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                offset = BitConverter.ToInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamOffset(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.OFFSET, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Signed value, two little-endian bytes; -100 is sent as 0x9C 0xFF.
        /// </summary>
        public IoReturn SetParamOffset(byte channel, bool persistent, Int16 offset)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(offset);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.OFFSET, channel, persistent, cmdValue);
            return rc;
        }

        /// <summary>
        /// Signed two-byte little-endian decoding of the CAL_REF parameter; 0 on failure.
        /// </summary>
        public IoReturn GetParamCalRef(byte channel, out Int16 calRef)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cc = new Cmd();
            rc = cc.GetParam(this.com, (UInt16)LCRIParamAddress.CAL_REF, channel, cmdValue);
            calRef = 0;
            if (rc == IoReturn.IO_RETURN_OK)
            {
                if (!BitConverter.IsLittleEndian)
                    Array.Reverse(cmdValue);
                calRef = BitConverter.ToInt16(cmdValue, 0);
            }
            return rc;
        }

        public IoReturn SetParamCalRef(byte channel, bool persistent)
        {
            IoReturn rc;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_REF, channel, persistent);
            return rc;
        }

        /// <summary>
        /// Signed value, two little-endian bytes on the wire.
        /// </summary>
        public IoReturn SetParamCalRef(byte channel, bool persistent, Int16 calRef)
        {
            IoReturn rc;
            byte[] cmdValue = new byte[2];
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            cmdValue = BitConverter.GetBytes(calRef);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(cmdValue);
            Cmd cc = new Cmd();
            rc = cc.SetParam(this.com, (UInt16)LCRIParamAddress.CAL_REF, channel, persistent, cmdValue);
            return rc;
        }


        /// <summary>
        /// Needs valid identification data in id and throws otherwise. The raw device code is cast
        /// without a range check, so an unlisted code comes back as an unnamed enum value.
        /// </summary>
        public DeviceType GetDeviceType()
        {
            if (this.id.validData)
            {
                return (DeviceType)this.id.deviceType;
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// Unlike GetDeviceType, an unknown code returns "Not Identified" instead of an
        /// out-of-range enum; it throws only when the identification data is invalid.
        /// </summary>
        public String GetDeviceTypeName()
        {
            if (this.id.validData)
            {
                if (this.id.deviceType == (int)DeviceType.RI_PT1000)
                    return _descRI_PT1000;
                if (this.id.deviceType == (int)DeviceType.RI_PT1000_0C360C)
                    return _descRI_PT1000_0C360C;
                if (this.id.deviceType == (int)DeviceType.RI_PT100)
                    return _descRI_PT100;
                if (this.id.deviceType == (int)DeviceType.RI_PT100_0C360C)
                    return _descRI_PT100_0C360C;

                return "Not Identified";
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// Internal so that only RI4 and RI8 can be built; those constructors set nrOfChannels
        /// after the base constructor has run.
        /// </summary>
        internal LucidControlRI(string portName) : base(portName)
        {

        }
        internal LucidControlRI(ComInterface comInterface) : base(comInterface)
        {

        }
        internal LucidControlRI(Com com) : base(com)
        {

        }
    }



    /// <summary>
    /// Class used for address the 4 channel IxbeRel+ device
    /// </summary>
    public class LucidControlRI4 : LucidControlRI
    {
        /// <summary>
        /// Read an RMU2 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueRMU2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read an TMS2 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueTMS2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read an TMS4 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueTMS4 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Collects a group of RMU2 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueRMU2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Collects a group of TMS2 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueTMS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Collects a group of TMS4 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueTMS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read value from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for Value</param>
        /// <param name="value">RMU2 type of value of Value. Raw format </param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamValue(byte channel, ValueRMU2 value)
        {
            return base.GetParamValue(channel, value);
        }

        /// <summary>
        /// Read mode from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for mode</param>
        /// <param name="mode">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamMode(byte channel, out LCRIMode mode)
        {
            return base.GetParamMode(channel, out mode);
        }

        /// <summary>
        /// Set Mode value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set mode</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent)
        {
            return base.SetParamMode(channel, persistent);
        }

        /// <summary>
        /// Set mode value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set mode</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="mode">Mode set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent, LCRIMode mode)
        {
            return base.SetParamMode(channel, persistent, mode);
        }

        /// <summary>
        /// Set flags value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set flags</param>
        /// <param name="persistent">True means wrtie value persistently into instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamFlags(byte channel, bool persistent)
        {
            return base.SetParamFlags(channel, persistent);
        }

        /// <summary>
        /// Read scan interval from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for scan interval</param>
        /// <param name="scanInterval">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamScanInterval(byte channel, out UInt16 scanInterval)
        {
            return base.GetParamScanInterval(channel, out scanInterval);
        }

        /// <summary>
        /// Set ScanInterval value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set scan interval</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamScanInterval(byte channel, bool persistent)
        {
            return base.SetParamScanInterval(channel, persistent);
        }

        /// <summary>
        /// Set ScanInterval value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set scan interval</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="scanInterval">ScanInterval set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamScanInterval(byte channel, bool persistent, UInt16 scanInterval)
        {
            return base.SetParamScanInterval(channel, persistent, scanInterval);
        }

        /// <summary>
        /// Read setup time from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for setup time</param>
        /// <param name="setupTime">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamSetupTime(byte channel, out UInt16 setupTime)
        {
            return base.GetParamSetupTime(channel, out setupTime);
        }

        /// <summary>
        /// Set SetupTime value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set setup time</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent)
        {
            return base.SetParamSetupTime(channel, persistent);
        }

        /// <summary>
        /// Set SetupTime value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set setup time</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="setupTime">SetupTime set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent, UInt16 setupTime)
        {
            return base.SetParamSetupTime(channel, persistent, setupTime);
        }

        /// <summary>
        /// Read nr samples from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for nr samples</param>
        /// <param name="nrSamples">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamNrSamples(byte channel, out UInt16 nrSamples)
        {
            return base.GetParamNrSamples(channel, out nrSamples);
        }

        /// <summary>
        /// Set nr samples value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set nr samples</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            return base.SetParamNrSamples(channel, persistent);
        }

        /// <summary>
        /// Set NrSamples value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set NrSamples</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="nrSamples">NrSamples set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamNrSamples(byte channel, bool persistent, UInt16 nrSamples)
        {
            return base.SetParamNrSamples(channel, persistent, nrSamples);
        }

        /// <summary>
        /// Read Cal Low from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal low</param>
        /// <param name="calLow">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalLow(byte channel, out Int16 calLow)
        {
            return base.GetParamCalLow(channel, out calLow);
        }

        /// <summary>
        /// Set Cal Low value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Low</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            return base.SetParamCalLow(channel, persistent);
        }

        /// <summary>
        /// Set Cal Low value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Low</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calLow">Cal Low set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent, Int16 calLow)
        {
            return base.SetParamCalLow(channel, persistent, calLow);
        }

        /// <summary>
        /// Read Cal High from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal high</param>
        /// <param name="calHigh">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalHigh(byte channel, out Int16 calHigh)
        {
            return base.GetParamCalHigh(channel, out calHigh);
        }

        /// <summary>
        /// Set Cal High value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal High</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            return base.SetParamCalHigh(channel, persistent);
        }

        /// <summary>
        /// Set Cal High value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal High</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calHigh">Cal High set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent, Int16 calHigh)
        {
            return base.SetParamCalHigh(channel, persistent, calHigh);
        }

        /// <summary>
        /// Read offset from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for offset</param>
        /// <param name="offset">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamOffset(byte channel, out Int16 offset)
        {
            return base.GetParamOffset(channel, out offset);
        }

        /// <summary>
        /// Set offset value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set offset</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent)
        {
            return base.SetParamOffset(channel, persistent);
        }

        /// <summary>
        /// Set Offset value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Offset</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="offset">Offset set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent, Int16 offset)
        {
            return base.SetParamOffset(channel, persistent, offset);
        }

        /// <summary>
        /// Read Cal Ref from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal ref</param>
        /// <param name="calRef">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalRef(byte channel, out Int16 calRef)
        {
            return base.GetParamCalRef(channel, out calRef);
        }

        /// <summary>
        /// Set Cal Ref value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Ref</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalRef(byte channel, bool persistent)
        {
            return base.SetParamCalRef(channel, persistent);
        }

        /// <summary>
        /// Set CalRef value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set CalRef</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calRef">CalRef set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalRef(byte channel, bool persistent, Int16 calRef)
        {
            return base.SetParamCalRef(channel, persistent, calRef);
        }

        /// <summary>
        /// Returns The device type of the RI4
        /// </summary>
        /// <returns>The RI4 device type</returns>
        public new DeviceType GetDeviceType()
        {
            return base.GetDeviceType();
        }

        /// <summary>
        /// Returns The device type name of the RI4
        /// </summary>
        /// <returns>The RI4 device type name</returns>
        public new String GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }

        /// <summary>
        /// Constructor of an LucidControlRI4 object
        /// </summary>
        /// <param name="portName">Serial port used: "COMx"</param>
        public LucidControlRI4(string portName) : base(portName)
        {
            // Sets the limit used by every channel check and array-length check in the base class.
            nrOfChannels = 4;
        }

        /// <summary>
        /// Constructor of an LucidControlRI4 object
        /// </summary>
        /// <param name="comInterface">Communication interface</param>
        public LucidControlRI4(ComInterface comInterface)  : base(comInterface)
        {
            nrOfChannels = 4;
        }

        /// <summary>
        /// Constructor of an LucidControlRI4 object 
        /// </summary>
        public LucidControlRI4(Com com) : base(com)
        {
            nrOfChannels = 4;
        }

    }

    /// <summary>
    /// Class used for address the 8 channel IxbeRel+ device
    /// </summary>
    public class LucidControlRI8 : LucidControlRI
    {
        /// <summary>
        /// Read an RMU2 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueRMU2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read an TMS2 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueTMS2 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Read an TMS4 type value from a given channel
        /// </summary>
        /// <param name="channel">The desired channel</param>
        /// <param name="value">The returned value</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIo(byte channel, ValueTMS4 value)
        {
            return base.GetIo(channel, value);
        }

        /// <summary>
        /// Collects a group of RMU2 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueRMU2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Collects a group of TMS2 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueTMS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Collects a group of TMS4 type values on multiple channels
        /// </summary>
        /// <param name="channels">An array with true for the addressed channels</param>
        /// <param name="values">The returned values array</param>
        /// <returns>IO_RETURN_OK if successful</returns>
        public new IoReturn GetIoGroup(bool[] channels, ValueTMS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /// <summary>
        /// Read value from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for Value</param>
        /// <param name="value">RMU2 type of value of Value. Raw format </param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamValue(byte channel, ValueRMU2 value)
        {
            return base.GetParamValue(channel, value);
        }

        /// <summary>
        /// Read mode from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for mode</param>
        /// <param name="mode">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamMode(byte channel, out LCRIMode mode)
        {
            return base.GetParamMode(channel, out mode);
        }

        /// <summary>
        /// Set Mode value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set mode</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent)
        {
            return base.SetParamMode(channel, persistent);
        }

        /// <summary>
        /// Set mode value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set mode</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="mode">Mode set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamMode(byte channel, bool persistent, LCRIMode mode)
        {
            return base.SetParamMode(channel, persistent, mode);
        }

        /// <summary>
        /// Set flags value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set flags</param>
        /// <param name="persistent">True means wrtie value persistently into instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamFlags(byte channel, bool persistent)
        {
            return base.SetParamFlags(channel, persistent);
        }

        /// <summary>
        /// Read scan interval from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for scan interval</param>
        /// <param name="scanInterval">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamScanInterval(byte channel, out UInt16 scanInterval)
        {
            return base.GetParamScanInterval(channel, out scanInterval);
        }

        /// <summary>
        /// Set ScanInterval value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set scan interval</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamScanInterval(byte channel, bool persistent)
        {
            return base.SetParamScanInterval(channel, persistent);
        }

        /// <summary>
        /// Set ScanInterval value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set scan interval</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="scanInterval">ScanInterval set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamScanInterval(byte channel, bool persistent, UInt16 scanInterval)
        {
            return base.SetParamScanInterval(channel, persistent, scanInterval);
        }

        /// <summary>
        /// Read setup time from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for setup time</param>
        /// <param name="setupTime">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamSetupTime(byte channel, out UInt16 setupTime)
        {
            return base.GetParamSetupTime(channel, out setupTime);
        }

        /// <summary>
        /// Set SetupTime value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set setup time</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent)
        {
            return base.SetParamSetupTime(channel, persistent);
        }

        /// <summary>
        /// Set SetupTime value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set setup time</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="setupTime">SetupTime set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamSetupTime(byte channel, bool persistent, UInt16 setupTime)
        {
            return base.SetParamSetupTime(channel, persistent, setupTime);
        }

        /// <summary>
        /// Read nr samples from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for nr samples</param>
        /// <param name="nrSamples">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamNrSamples(byte channel, out UInt16 nrSamples)
        {
            return base.GetParamNrSamples(channel, out nrSamples);
        }

        /// <summary>
        /// Set nr samples value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set nr samples</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            return base.SetParamNrSamples(channel, persistent);
        }

        /// <summary>
        /// Set NrSamples value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set NrSamples</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="nrSamples">NrSamples set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamNrSamples(byte channel, bool persistent, UInt16 nrSamples)
        {
            return base.SetParamNrSamples(channel, persistent, nrSamples);
        }

        /// <summary>
        /// Read Cal Low from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal low</param>
        /// <param name="calLow">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalLow(byte channel, out Int16 calLow)
        {
            return base.GetParamCalLow(channel, out calLow);
        }

        /// <summary>
        /// Set Cal Low value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Low</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            return base.SetParamCalLow(channel, persistent);
        }

        /// <summary>
        /// Set Cal Low value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Low</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calLow">Cal Low set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalLow(byte channel, bool persistent, Int16 calLow)
        {
            return base.SetParamCalLow(channel, persistent, calLow);
        }

        /// <summary>
        /// Read Cal High from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal high</param>
        /// <param name="calHigh">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalHigh(byte channel, out Int16 calHigh)
        {
            return base.GetParamCalHigh(channel, out calHigh);
        }

        /// <summary>
        /// Set Cal High value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal High</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            return base.SetParamCalHigh(channel, persistent);
        }

        /// <summary>
        /// Set Cal High value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal High</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calHigh">Cal High set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalHigh(byte channel, bool persistent, Int16 calHigh)
        {
            return base.SetParamCalHigh(channel, persistent, calHigh);
        }

        /// <summary>
        /// Read offset from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for offset</param>
        /// <param name="offset">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamOffset(byte channel, out Int16 offset)
        {
            return base.GetParamOffset(channel, out offset);
        }

        /// <summary>
        /// Set offset value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set offset</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent)
        {
            return base.SetParamOffset(channel, persistent);
        }

        /// <summary>
        /// Set Offset value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Offset</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="offset">Offset set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamOffset(byte channel, bool persistent, Int16 offset)
        {
            return base.SetParamOffset(channel, persistent, offset);
        }

        /// <summary>
        /// Read Cal Ref from RI instrument 
        /// </summary>
        /// <param name="channel">Channel to ask for cal ref</param>
        /// <param name="calRef">Place to store value ask for</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn GetParamCalRef(byte channel, out Int16 calRef)
        {
            return base.GetParamCalRef(channel, out calRef);
        }

        /// <summary>
        /// Set Cal Ref value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set Cal Ref</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalRef(byte channel, bool persistent)
        {
            return base.SetParamCalRef(channel, persistent);
        }

        /// <summary>
        /// Set CalRef value to RI instrument
        /// </summary>
        /// <param name="channel">Channel to set CalRef</param>
        /// <param name="persistent">True means write value persistently on instrument</param>
        /// <param name="calRef">CalRef set point</param>
        /// <returns>rc=IO_RETURN_OK if operation success</returns>
        public new IoReturn SetParamCalRef(byte channel, bool persistent, Int16 calRef)
        {
            return base.SetParamCalRef(channel, persistent, calRef);
        }

        /// <summary>
        /// Returns The device type of the RI8
        /// </summary>
        /// <returns>The RI8 device type</returns>
        public new DeviceType GetDeviceType()
        {
            return base.GetDeviceType();
        }

        /// <summary>
        /// Returns The device type name of the RI8
        /// </summary>
        /// <returns>The RI8 device type name</returns>
        public new String GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }

        /// <summary>
        /// Constructor of an LucidControlRI8 object
        /// </summary>
        /// <param name="portName">Serial port used: "COMx"</param>
        public LucidControlRI8(string portName) : base(portName)
        {
            // Sets the limit used by every channel check and array-length check in the base class.
            nrOfChannels = 8;
        }

        /// <summary>
        /// Constructor of an LucidControlRI8 object
        /// </summary>
        /// <param name="comInterface">Communication interface</param>
        public LucidControlRI8(ComInterface comInterface) : base(comInterface)
        {
            nrOfChannels = 8;
        }

        /// <summary>
        /// Constructor of an LucidControlRI8 object
        /// </summary>
        public LucidControlRI8(Com com) : base(com)
        {
            nrOfChannels = 8;
        }
    }
}
