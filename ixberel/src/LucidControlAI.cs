using System;
using System.Linq;
using System.Text;

namespace ixberel
{
    /*****************************************************************************
	 * class LucidControlAI
	 * 
	 * Subclass of LucidControl, manages specific functionalities
     * for AI4 and AI8 devices.
	 *****************************************************************************/
    public class LucidControlAI : LucidControl
    {
        /// <summary>
        /// The device type codes come from the identification data. Codes 0x10xx are voltage
        /// ranges; 0x1110 is the single current range.
        /// </summary>
        public enum DeviceType
        {
            AI_0_5 = 0x1000,
            AI_0_10 = 0x1001,
            AI_0_12 = 0x1002,
            AI_0_15 = 0x1003,
            AI_0_20 = 0x1004,
            AI_0_24 = 0x1005,
            /// <summary>
            /// The 0x101x codes are the symmetric ranges that match the 0x100x unipolar ones:
            /// 0x1011 is -10 V ~ 10 V, where 0x1001 is 0 V ~ 10 V.
            /// </summary>
            AI_5_5 = 0x1010,
            AI_10_10 = 0x1011,
            AI_12_12 = 0x1012,
            AI_15_15 = 0x1013,
            AI_20_20 = 0x1014,
            AI_24_24 = 0x1015,
            AI_0_20MA_500 = 0x1110,
        };


        /// <summary>
        /// These texts are returned by GetDeviceTypeName and map one-to-one to the DeviceType
        /// codes.
        /// </summary>
        private const string _descAI_0_5 = "0 V ~ 5 V";
        private const string _descAI_0_10 = "0 V ~ 10 V";
        private const string _descAI_0_12 = "0 V ~ 12 V";
        private const string _descAI_0_15 = "0 V ~ 15 V";
        private const string _descAI_0_20 = "0 V ~ 20 V";
        private const string _descAI_0_24 = "0 V ~ 24 V";
        private const string _descAI_5_5 = "-5 V ~ 5 V";
        private const string _descAI_10_10 = "-10 V ~ 10 V";
        private const string _descAI_12_12 = "-12 V ~ 12 V";
        private const string _descAI_15_15 = "-15 V ~ 15 V";
        private const string _descAI_20_20 = "-20 V ~ 20 V";
        private const string _descAI_24_24 = "-24 V ~ 24 V";
        /// <summary>
        /// Written in amperes: 0.02 A is 20 mA.
        /// </summary>
        private const string _descAI_0_20MA_500 = "0 A ~ 0.02 A";

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueANU2 
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetIo(byte channel, ValueANU2 value)
        {
            // channel is a byte, so it cannot be negative; this one bound check covers
            // 0..nrOfChannels-1. With 4 channels, channel 4 throws.
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            // The check runs after the channel test, so a bad channel is reported before a null
            // value.
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            // A new Cmd is created per call, so no command state carries over between calls. The
            // shared link is the com object.
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS2.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetIo(byte channel, ValueVOS2 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetIo(byte channel, ValueVOS4 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueCUS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetIo(byte channel, ValueCUS4 value)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }
            Cmd cmd = new Cmd();
            return cmd.GetIo(com, channel, value);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueANU2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn GetIoGroup(bool[] channels, ValueANU2[] values)
        {
            // Null is checked before the lengths, because reading Length on null would throw
            // NullReferenceException instead.
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            // The mask must have exactly one entry per channel: 4 for AI4, 8 for AI8. A shorter or
            // longer array throws before anything is sent.
            if (channels.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", nrOfChannels));
            }
            // The values array is sized like the mask even when only some channels are selected.
            // Each slot lines up with the channel of the same index.
            if (values.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", nrOfChannels));
            }

            // Every slot is overwritten with a fresh instance of the overload's value type. Any
            // objects the caller placed in the array are discarded, so results must be read from
            // the array after the call.
            for (int i = 0; i < values.Length; i++)
            {
                /**
                 * Prepare values type. We only know now the type for the AI board: ValueANU2
                 */
                values[i] = new ValueANU2();
            }

            // The whole group is fetched in one command for the channels marked true in the mask.
            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn GetIoGroup(bool[] channels, ValueVOS2[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", nrOfChannels));
            }
            if (values.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", nrOfChannels));
            }

            for (int i = 0; i < values.Length; i++)
            {
                /**
                 * Prepare values type. We only know now the type for the AI board: ValueVOS2
                 */
                values[i] = new ValueVOS2();
            }

            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn GetIoGroup(bool[] channels, ValueVOS4[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", nrOfChannels));
            }
            if (values.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", nrOfChannels));
            }

            for (int i = 0; i < values.Length; i++)
            {
                /**
                 * Prepare values type. We only know now the type for the AI board: ValueVOS4
                 */
                values[i] = new ValueVOS4();
            }

            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueCUS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn GetIoGroup(bool[] channels, ValueCUS4[] values)
        {
            if ((channels == null) || (values == null))
            {
                throw new ArgumentNullException("Invalid argument");
            }
            if (channels.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Channel array size must be {0}", nrOfChannels));
            }
            if (values.Length != nrOfChannels)
            {
                throw new ArgumentException(String.Format("Value array size must be {0}", nrOfChannels));
            }

            for (int i = 0; i < values.Length; i++)
            {
                /**
                 * Prepare values type. We only know now the type for the AI board: ValueCUS4
                 */
                values[i] = new ValueCUS4();
            }

            Cmd cmd = new Cmd();
            return cmd.GetIoGroup(com, channels, values);
        }

        /*****************************************************************************
        * GetParamValue
        * 
        * Retrieves the last Value read by the board for a specific channel.
        * Overload for Value Type ValueANU2.
        * 
        * @param channel Channel from where to read the Value (0..N-1).
        * @param value   Value to retrieve.
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn GetParamValue(byte channel, ValueANU2 value)
        {
            IoReturn ret;

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            if (value == null)
            {
                throw new ArgumentNullException("Invalid argument");
            }

            // The receive buffer takes its length from the value object. The device answer must
            // match that size for SetData to decode it.
            byte[] answer = new byte[value.size];

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.VALUE, channel, answer);

            // The caller's value is updated only on success. After a failure it keeps whatever it
            // held before.
            if (ret == IoReturn.IO_RETURN_OK)
            {
                value.SetData(answer, 0);
            }

            return ret;
        }

        /*****************************************************************************
	    * GetParamMode
	    * 
	    * Retrieves the Mode of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param mode    Channel mode.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetParamMode(byte channel, out LCAIMode mode)
        {
            IoReturn ret;
            byte[] answer = new byte[1];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.MODE, channel, answer);

            // The out parameter must be assigned on every path, so it starts as INACTIVE. A failed
            // read, or any byte other than 0 or 1, therefore reports INACTIVE.
            mode = LCAIMode.INACTIVE;
            if (ret == IoReturn.IO_RETURN_OK)
            {
                // Only the wire values 0 and 1 are mapped; they match INACTIVE and STANDARD in
                // LCAIMode.
                if (answer[0] == 0) mode = LCAIMode.INACTIVE;
                else if (answer[0] == 1) mode = LCAIMode.STANDARD;
            }

            return ret;
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamMode(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            // This overload passes only the persistent flag and no data bytes, unlike the
            // three-argument overload.
            return cmd.SetParam(com, (ushort)LCAIParamAddress.MODE, channel, persistent);
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param mode       Channel mode.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamMode(byte channel, bool persistent, LCAIMode mode)
        {
            byte[] data = new byte[1];

            // Any mode not named in the switch leaves this byte at 0, so it is sent as INACTIVE.
            data[0] = 0;
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }
            // The wire byte is set explicitly per case rather than cast from the enum. The
            // protocol values stay fixed even if LCAIMode is reordered.
            switch (mode)
            {
                case LCAIMode.INACTIVE:
                    data[0] = 0;
                    break;

                case LCAIMode.STANDARD:
                    data[0] = 1;
                    break;
            }

            Cmd cmd = new Cmd();
            return cmd.SetParam(com, (ushort)LCAIParamAddress.MODE, channel, persistent, data);
        }

        /*****************************************************************************
        * SetParamFlags
        * 
        * Publish Flags of a specific channel.
        * 
        * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * 
        * @returns IoReturn
        *****************************************************************************/
        public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            // Like SetParamMode(channel, persistent), this sends no data bytes, only the flags
            // address and the persistent flag.
            return cmd.SetParam(com, (ushort)LCAIParamAddress.FLAGS, channel, persistent);
        }

        /*****************************************************************************
	    * GetParamNrSamples
	    * 
	    * Retrieves the Number of Samples of the channel.
	    * 
	    * @param channel   Channel to check (0..N-1).
	    * @param nrSamples Channel number of samples.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetParamNrSamples(byte channel, out ushort nrSamples)
        {
            IoReturn ret;
            byte[] answer = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.NR_SAMPLES, channel, answer);

            // A failed read yields 0, which is outside the documented 1.. range, so a caller can
            // tell it apart from a real sample count.
            nrSamples = 0;
            if (ret == IoReturn.IO_RETURN_OK)
            {
                // The device sends this value low byte first. On a big-endian host the two bytes
                // are swapped so BitConverter reads them the right way round: bytes 0x10, 0x00
                // give 16 on any host.
                if (!BitConverter.IsLittleEndian) Array.Reverse(answer);
                nrSamples = BitConverter.ToUInt16(answer, 0);
            }

            return ret;
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            IoReturn ret;
            Cmd cmd = new Cmd();
            // No sample count is sent; only the address, the channel and the persistent flag go
            // out.
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.NR_SAMPLES, channel, persistent);

            return ret;
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param nrSamples  Number of samples (AI4: 1..32767, AI8: 1..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamNrSamples(byte channel, bool persistent, ushort nrSamples)
        {
            IoReturn ret;
            byte[] value = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // GetBytes follows host byte order, so the array is reversed on big-endian hosts to
            // keep the low byte first on the wire. This assignment replaces the two-byte array
            // allocated above.
            value = BitConverter.GetBytes(nrSamples);
            if (!BitConverter.IsLittleEndian) Array.Reverse(value);
            Cmd cmd = new Cmd();
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.NR_SAMPLES, channel, persistent, value);

            return ret;
        }

        /*****************************************************************************
	    * GetParamOffset
	    * 
	    * Retrieves the Offset of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param offset  Channel offset.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetParamOffset(byte channel, out short offset)
        {
            IoReturn ret;
            byte[] answer = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.OFFSET, channel, answer);

            // On failure the offset reads as 0. That is also a legal offset, so the return code
            // must be checked.
            offset = 0;
            if (ret == IoReturn.IO_RETURN_OK)
            {
                // The byte order is handled as in GetParamNrSamples, but the value is read as
                // signed. Bytes 0xFF, 0xFF give -1 here, where ToUInt16 would give 65535.
                if (!BitConverter.IsLittleEndian) Array.Reverse(answer);
                offset = BitConverter.ToInt16(answer, 0);
            }

            return ret;
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamOffset(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            IoReturn ret;
            Cmd cmd = new Cmd();
            // No offset value is sent; only the address, the channel and the persistent flag go
            // out.
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.OFFSET, channel, persistent);

            return ret;
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param offset     Channel offset (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamOffset(byte channel, bool persistent, short offset)
        {
            IoReturn ret;
            byte[] value = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // The offset is written as two bytes, low byte first, so -1 goes out as 0xFF, 0xFF.
            // The range that applies (AI4 or AI8) is not checked here.
            value = BitConverter.GetBytes(offset);
            if (!BitConverter.IsLittleEndian) Array.Reverse(value);
            Cmd cmd = new Cmd();
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.OFFSET, channel, persistent, value);

            return ret;
        }

        /*****************************************************************************
	    * GetParamCalLow
	    * 
	    * Retrieves the Calibration Low of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetParamCalLow(byte channel, out short cal)
        {
            IoReturn ret;
            byte[] answer = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.CALLOW, channel, answer);

            // On failure the calibration reads as 0. Check the return code before using it.
            cal = 0;
            if (ret == IoReturn.IO_RETURN_OK)
            {
                // Read as a signed 16-bit value low byte first, so bytes 0x00, 0x80 give -32768.
                if (!BitConverter.IsLittleEndian) Array.Reverse(answer);
                cal = BitConverter.ToInt16(answer, 0);
            }

            return ret;
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set Calibration Low of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            IoReturn ret;
            Cmd cmd = new Cmd();
            // No calibration value is sent; only the address, the channel and the persistent flag
            // go out.
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.CALLOW, channel, persistent);

            return ret;
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set CalLow of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamCalLow(byte channel, bool persistent, short cal)
        {
            IoReturn ret;
            byte[] value = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // The calibration value is sent low byte first in the same way as the offset. Nothing
            // is range-checked on the host side.
            value = BitConverter.GetBytes(cal);
            if (!BitConverter.IsLittleEndian) Array.Reverse(value);
            Cmd cmd = new Cmd();
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.CALLOW, channel, persistent, value);

            return ret;
        }

        /*****************************************************************************
	    * GetParamCalHigh
	    * 
	    * Retrieves the Calibration High of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn GetParamCalHigh(byte channel, out short cal)
        {
            IoReturn ret;
            byte[] answer = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            Cmd cmd = new Cmd();
            ret = cmd.GetParam(com, (ushort)LCAIParamAddress.CALHIGH, channel, answer);

            // On failure the calibration reads as 0. Check the return code before using it.
            cal = 0;
            if (ret == IoReturn.IO_RETURN_OK)
            {
                // Read as a signed 16-bit value low byte first, so bytes 0xFF, 0x7F give 32767.
                if (!BitConverter.IsLittleEndian) Array.Reverse(answer);
                cal = BitConverter.ToInt16(answer, 0);
            }

            return ret;
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set Calibration High of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            IoReturn ret;
            Cmd cmd = new Cmd();
            // No calibration value is sent; only the address, the channel and the persistent flag
            // go out.
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.CALHIGH, channel, persistent);

            return ret;
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set CalHigh of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        public IoReturn SetParamCalHigh(byte channel, bool persistent, short cal)
        {
            IoReturn ret;
            byte[] value = new byte[2];

            if (channel >= nrOfChannels)
            {
                throw new ArgumentException("Channel out of range");
            }

            // The calibration value is sent low byte first, as in SetParamCalLow.
            value = BitConverter.GetBytes(cal);
            if (!BitConverter.IsLittleEndian) Array.Reverse(value);
            Cmd cmd = new Cmd();
            ret = cmd.SetParam(com, (ushort)LCAIParamAddress.CALHIGH, channel, persistent, value);

            return ret;
        }

        /*****************************************************************************
        * GetDeviceType()
        *
        * Get device type.
        *
        * @returns DeviceType                 
        *****************************************************************************/
        public DeviceType GetDeviceType()
        {
            // validData is checked first so that a device type is never reported from
            // identification data that has not been read successfully.
            if (id.validData)
            {
                // The cast does not reject codes missing from DeviceType. An unknown code comes
                // back as an unnamed enum value, not an exception.
                return (DeviceType)id.deviceType;
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /*****************************************************************************
        * GetDeviceTypeName()
        *
        * Get device type name.
        *
        * @returns string                 
        *****************************************************************************/
        public string GetDeviceTypeName()
        {
            if (id.validData)
            {
                // A code that matches no DeviceType member gives "Not Identified" instead of
                // throwing.
                if (id.deviceType == (ushort)DeviceType.AI_0_5) return _descAI_0_5;
                else if (id.deviceType == (ushort)DeviceType.AI_0_10) return _descAI_0_10;
                else if (id.deviceType == (ushort)DeviceType.AI_0_12) return _descAI_0_12;
                else if (id.deviceType == (ushort)DeviceType.AI_0_15) return _descAI_0_15;
                else if (id.deviceType == (ushort)DeviceType.AI_0_20) return _descAI_0_20;
                else if (id.deviceType == (ushort)DeviceType.AI_0_24) return _descAI_0_24;
                else if (id.deviceType == (ushort)DeviceType.AI_5_5) return _descAI_5_5;
                else if (id.deviceType == (ushort)DeviceType.AI_10_10) return _descAI_10_10;
                else if (id.deviceType == (ushort)DeviceType.AI_12_12) return _descAI_12_12;
                else if (id.deviceType == (ushort)DeviceType.AI_15_15) return _descAI_15_15;
                else if (id.deviceType == (ushort)DeviceType.AI_20_20) return _descAI_20_20;
                else if (id.deviceType == (ushort)DeviceType.AI_24_24) return _descAI_24_24;
                else if (id.deviceType == (ushort)DeviceType.AI_0_20MA_500) return _descAI_0_20MA_500;
                else return "Not Identified";
            }
            else
            {
                throw new InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// The numeric values of these members are not sent as they are. SetParamMode and
        /// GetParamMode map them to wire bytes explicitly.
        /// </summary>
        public enum LCAIMode
        {
            INACTIVE = 0,
            STANDARD,
        };

        /// <summary>
        /// These are device parameter addresses sent with GetParam and SetParam. Changing a value
        /// addresses a different parameter on the device.
        /// </summary>
        private enum LCAIParamAddress
        {
            VALUE = 0x1000,
            MODE = 0x1100,
            FLAGS = 0x1101,
            NR_SAMPLES = 0x1113,
            OFFSET = 0x1120,
            CALLOW = 0x1130,
            CALHIGH = 0x1131,
        }

        /*
         * 
         * Constructors.
         * 
         */
        internal LucidControlAI(string portName)
			: base (portName)
		{
        }

        internal LucidControlAI(ComInterface comInterface)
			: base (comInterface)
		{
        }

        internal LucidControlAI(Com com)
            : base(com)
        {
        }
    }

    /*****************************************************************************
	 * class LucidControlAI4
	 * 
	 * Subclass of LucidControlAI, manages specific functionalities
     * for AI4 group of devices.
	 *****************************************************************************/
    public class LucidControlAI4 : LucidControlAI
    {
        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueANU2 
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueANU2 value)
        {
            // The new modifier hides the LucidControlAI method. The call is forwarded unchanged,
            // so the channel limit comes from nrOfChannels = 4.
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS2.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueVOS2 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueVOS4 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueCUS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueCUS4 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueANU2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueANU2[] values)
        {
            // The array length checks in the base method use 4 for this class.
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueVOS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueVOS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueCUS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueCUS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetParamValue
        * 
        * Retrieves the last Value read by the board for a specific channel.
        * Overload for Value Type ValueANU2.
        * 
        * @param channel Channel from where to read the Value (0..N-1).
        * @param value   Value to retrieve.
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetParamValue(byte channel, ValueANU2 value)
        {
            return base.GetParamValue(channel, value);
        }

        /*****************************************************************************
	    * GetParamMode
	    * 
	    * Retrieves the Mode of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param mode    Channel mode.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamMode(byte channel, out LCAIMode mode)
        {
            return base.GetParamMode(channel, out mode);
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamMode(byte channel, bool persistent)
        {
            return base.SetParamMode(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param mode       Channel mode.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamMode(byte channel, bool persistent, LCAIMode mode)
        {
            return base.SetParamMode(channel, persistent, mode);
        }

        /*****************************************************************************
        * SetParamFlags
        * 
        * Publish Flags of a specific channel.
        * 
        * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            return base.SetParamFlags(channel, persistent);
        }

        /*****************************************************************************
	    * GetParamNrSamples
	    * 
	    * Retrieves the Number of Samples of the channel.
	    * 
	    * @param channel   Channel to check (0..N-1).
	    * @param nrSamples Channel number of samples.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamNrSamples(byte channel, out ushort nrSamples)
        {
            return base.GetParamNrSamples(channel, out nrSamples);
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            return base.SetParamNrSamples(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param nrSamples  Number of samples (AI4: 1..32767, AI8: 1..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamNrSamples(byte channel, bool persistent, ushort nrSamples)
        {
            return base.SetParamNrSamples(channel, persistent, nrSamples);
        }

        /*****************************************************************************
	    * GetParamOffset
	    * 
	    * Retrieves the Offset of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param offset  Channel offset.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamOffset(byte channel, out short offset)
        {
            return base.GetParamOffset(channel, out offset);
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamOffset(byte channel, bool persistent)
        {
            return base.SetParamOffset(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param offset     Channel offset (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamOffset(byte channel, bool persistent, short offset)
        {
            return base.SetParamOffset(channel, persistent, offset);
        }

        /*****************************************************************************
	    * GetParamCalLow
	    * 
	    * Retrieves the Calibration Low of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamCalLow(byte channel, out short cal)
        {
            return base.GetParamCalLow(channel, out cal);
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set Calibration Low of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            return base.SetParamCalLow(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set CalLow of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalLow(byte channel, bool persistent, short cal)
        {
            return base.SetParamCalLow(channel, persistent, cal);
        }

        /*****************************************************************************
	    * GetParamCalHigh
	    * 
	    * Retrieves the Calibration High of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamCalHigh(byte channel, out short cal)
        {
            return base.GetParamCalHigh(channel, out cal);
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set Calibration High of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            return base.SetParamCalHigh(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set CalHigh of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalHigh(byte channel, bool persistent, short cal)
        {
            return base.SetParamCalHigh(channel, persistent, cal);
        }

        /*****************************************************************************
        * GetDeviceType()
        *
        * Get device type.
        *
        * @returns DeviceType                 
        *****************************************************************************/
        new public DeviceType GetDeviceType()
        {
            return base.GetDeviceType();
        }

        /*****************************************************************************
        * GetDeviceTypeName()
        *
        * Get device type name.
        *
        * @returns string                 
        *****************************************************************************/
        new public string GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }

        /*
         * 
         * Constructors.
         * 
         */
        public LucidControlAI4(string portName)
			: base (portName)
		{
            // nrOfChannels is set only after the base constructor returns. Code run from the base
            // constructors cannot rely on this count.
            nrOfChannels = 4;
        }

        public LucidControlAI4(ComInterface comInterface)
			: base (comInterface)
		{
            // AI4 takes the channel count 4 on every constructor path.
            nrOfChannels = 4;
        }

        public LucidControlAI4(Com com)
            : base(com)
        {
            nrOfChannels = 4;
        }
    }

    /*****************************************************************************
	 * class LucidControlAI8
	 * 
	 * Subclass of LucidControlAI, manages specific functionalities
     * for AI8 group of devices.
	 *****************************************************************************/
    public class LucidControlAI8 : LucidControlAI
    {
        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueANU2 
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueANU2 value)
        {
            // The call is forwarded unchanged; the channel limit here is nrOfChannels = 8.
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS2.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueVOS2 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueVOS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueVOS4 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
	    * GetIo
	    * 
	    * Retrieves the value read by the board for a specific channel.
	    * Overload for Value Type ValueCUS4.
	    * 
	    * @param channel Channel from where to read the Value (0..N-1).
	    * @param value   Value to retrieve.
        *
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetIo(byte channel, ValueCUS4 value)
        {
            return base.GetIo(channel, value);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueANU2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueANU2[] values)
        {
            // The array length checks in the base method use 8 for this class.
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS2.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueVOS2[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueVOS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueVOS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetIoGroup
        * 
        * Retrieves the value read by the board for a group of channels.
        * Overload for Value Type ValueCUS4.
        * 
        * @param channels Channels from where to read the Values (0..N-1).
        *                 On input indicates from which channels read.
        * @param values   Values to retrieve (0..N-1).
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetIoGroup(bool[] channels, ValueCUS4[] values)
        {
            return base.GetIoGroup(channels, values);
        }

        /*****************************************************************************
        * GetParamValue
        * 
        * Retrieves the last Value read by the board for a specific channel.
        * Overload for Value Type ValueANU2.
        * 
        * @param channel Channel from where to read the Value (0..N-1).
        * @param value   Value to retrieve.
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn GetParamValue(byte channel, ValueANU2 value)
        {
            return base.GetParamValue(channel, value);
        }

        /*****************************************************************************
	    * GetParamMode
	    * 
	    * Retrieves the Mode of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param mode    Channel mode.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamMode(byte channel, out LCAIMode mode)
        {
            return base.GetParamMode(channel, out mode);
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamMode(byte channel, bool persistent)
        {
            return base.SetParamMode(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamMode
	    * 
	    * Publish Mode of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param mode       Channel mode.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamMode(byte channel, bool persistent, LCAIMode mode)
        {
            return base.SetParamMode(channel, persistent, mode);
        }

        /*****************************************************************************
        * SetParamFlags
        * 
        * Publish Flags of a specific channel.
        * 
        * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * 
        * @returns IoReturn
        *****************************************************************************/
        new public IoReturn SetParamFlags(byte channel, bool persistent)
        {
            return base.SetParamFlags(channel, persistent);
        }
        
        /*****************************************************************************
	    * GetParamNrSamples
	    * 
	    * Retrieves the Number of Samples of the channel.
	    * 
	    * @param channel   Channel to check (0..N-1).
	    * @param nrSamples Channel number of samples.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamNrSamples(byte channel, out ushort nrSamples)
        {
            return base.GetParamNrSamples(channel, out nrSamples);
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamNrSamples(byte channel, bool persistent)
        {
            return base.SetParamNrSamples(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamNrSamples
	    * 
	    * Set Number of Samples of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param nrSamples  Number of samples (AI4: 1..32767, AI8: 1..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamNrSamples(byte channel, bool persistent, ushort nrSamples)
        {
            return base.SetParamNrSamples(channel, persistent, nrSamples);
        }

        /*****************************************************************************
	    * GetParamOffset
	    * 
	    * Retrieves the Offset of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param offset  Channel offset.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamOffset(byte channel, out short offset)
        {
            return base.GetParamOffset(channel, out offset);
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamOffset(byte channel, bool persistent)
        {
            return base.SetParamOffset(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamOffset
	    * 
	    * Set Offset of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param offset     Channel offset (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamOffset(byte channel, bool persistent, short offset)
        {
            return base.SetParamOffset(channel, persistent, offset);
        }

        /*****************************************************************************
	    * GetParamCalLow
	    * 
	    * Retrieves the Calibration Low of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamCalLow(byte channel, out short cal)
        {
            return base.GetParamCalLow(channel, out cal);
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set Calibration Low of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalLow(byte channel, bool persistent)
        {
            return base.SetParamCalLow(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamCalLow
	    * 
	    * Set CalLow of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalLow(byte channel, bool persistent, short cal)
        {
            return base.SetParamCalLow(channel, persistent, cal);
        }

        /*****************************************************************************
	    * GetParamCalHigh
	    * 
	    * Retrieves the Calibration High of the channel.
	    * 
	    * @param channel Channel to check (0..N-1).
	    * @param cal     Channel calibration.
        * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn GetParamCalHigh(byte channel, out short cal)
        {
            return base.GetParamCalHigh(channel, out cal);
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set Calibration High of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalHigh(byte channel, bool persistent)
        {
            return base.SetParamCalHigh(channel, persistent);
        }

        /*****************************************************************************
	    * SetParamCalHigh
	    * 
	    * Set CalHigh of the channel.
	    * 
	    * @param channel    Channel to set config (0..N-1).
        * @param persistent Indicates if setting must be stored in memory.
        *                   false: Setting will be available until reset.
        *                    true: Setting will be stored and restored after reset.
        * @param cal        Channel calibration (AI4: -32768..32767, AI8: -16384..16383).
	    * 
        * @returns IoReturn
	    *****************************************************************************/
        new public IoReturn SetParamCalHigh(byte channel, bool persistent, short cal)
        {
            return base.SetParamCalHigh(channel, persistent, cal);
        }

        /*****************************************************************************
        * GetDeviceType()
        *
        * Get device type.
        *
        * @returns DeviceType                 
        *****************************************************************************/
        new public DeviceType GetDeviceType()
        {
            return base.GetDeviceType();
        }

        /*****************************************************************************
        * GetDeviceTypeName()
        *
        * Get device type name.
        *
        * @returns string                 
        *****************************************************************************/
        new public string GetDeviceTypeName()
        {
            return base.GetDeviceTypeName();
        }

        /*
         * 
         * Constructors.
         * 
         */
        public LucidControlAI8(string portName)
			: base (portName)
		{
            // The AI8 channel count sets the array sizes that GetIoGroup requires: 8 entries each.
            nrOfChannels = 8;
        }

        public LucidControlAI8(ComInterface comInterface)
			: base (comInterface)
		{
            // AI8 takes the channel count 8 on every constructor path.
            nrOfChannels = 8;
        }

        public LucidControlAI8(Com com)
            : base(com)
        {
            nrOfChannels = 8;
        }
    }
}
