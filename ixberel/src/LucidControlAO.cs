/*
 * Wraps an analog-output device in typed methods that check their arguments, build byte buffers
 * and pass each request to a new Cmd object along with the inherited com connection. Direct I/O
 * methods read or write one channel, or a group of channels at once, through a family of value
 * classes. Parameter methods read or write one numeric setting per channel at a fixed parameter
 * address, converting between host integers and little-endian byte arrays. Device-type methods
 * rely on identity data held in the inherited id field. LucidControlAO4 fixes the channel count at
 * four and forwards every call to this base class.
 */
using System;

namespace ixberel
{
	/// <summary>
	/// Adds no fields of its own: com, nrOfChannels and id are all inherited from LucidControl.
	/// Every method below checks channel numbers and array sizes against nrOfChannels, so a
	/// subclass constructor must set it, as LucidControlAO4 does, before any call.
	/// </summary>
	public class LucidControlAO : LucidControl
	{
		// Public enumeration used to define the current device type
		public enum DeviceType : int
		{
			/// <summary>
			/// GetDeviceTypeName casts each member to UInt16 and compares it with id.deviceType;
			/// GetDeviceType casts the raw id.deviceType back to this enum.
			/// </summary>
			AO_0_5 = 0x1000,
			AO_0_10 = 0x1001,
			AO_0_12 = 0x1002,
			AO_0_15 = 0x1003,
			AO_0_20 = 0x1004,
			AO_0_24 = 0x1005,
			AO_5_5 = 0x1010,
			AO_10_10 = 0x1011,
			AO_12_12 = 0x1012,
			AO_15_15 = 0x1013,
			AO_20_20 = 0x1014,
			AO_24_24 = 0x1015,
			AO_0_20MA = 0x1100,
			AO_4_20MA = 0x1101
		}

		////////////////////////////////////////////////////////////////////////////
		// Constants
		////////////////////////////////////////////////////////////////////////////

		private const string _descAO_0_5		= "0 V ~ 5 V";
		private const string _descAO_0_10		= "0 V ~ 10 V";
		private const string _descAO_0_12		= "0 V ~ 12 V";
		private const string _descAO_0_15		= "0 V ~ 15 V";
		private const string _descAO_0_20		= "0 V ~ 20 V";
		private const string _descAO_0_24		= "0 V ~ 24 V";
		private const string _descAO_5_5		= "-5 V ~ 5 V";
		private const string _descAO_10_10	= "-10 V ~ 10 V";
		private const string _descAO_12_12	= "-12 V ~ 12 V";
		private const string _descAO_15_15	= "-15 V ~ 15 V";
		private const string _descAO_20_20	= "-20 V ~ 20 V";
		private const string _descAO_24_24	= "-24 V ~ 24 V";

		/// <summary>
		/// The two current ranges are written in amperes, while the other descriptions are written
		/// in volts.
		/// </summary>
		private const string _descAO_0_20MA	= "0 A ~ 0.02 A";
		private const string _descAO_4_20MA	= "0.004 A ~ 0.02 A";

		// Internal enumeration used to define parameter addressing
		private enum LCAOParamAddress : int
		{
			/// <summary>
			/// Each member is cast to UInt16 and passed as the address argument of Cmd.GetParam or
			/// Cmd.SetParam. The payload size each address uses is fixed by its accessor pair
			/// below: 1 byte for MODE, 4 bytes for the three timing values, 2 bytes for OFFSET,
			/// CALLOW and CALHIGH, and value.size bytes for VALUE.
			/// </summary>
			VALUE			= 0x1000,
			MODE			= 0x1100,
			FLAGS			= 0x1101,
			REFRESH_INTERVAL	= 0x1111,
			SETUP_TIME		= 0x1112,
			REFRESH_TIME	= 0x1113,
			OFFSET			= 0x1120,
			CALLOW			= 0x1130,
			CALHIGH			= 0x1131
		}

		// Public enumeration defining available modes
		public enum LCAOMode : int
		{
			/// <summary>
			/// GetParamMode and SetParamMode translate between these members and the device byte
			/// with explicit comparisons and a switch, not by casting, so adding a member here
			/// means adding a case to both methods.
			/// </summary>
			INACTIVE = 0,
			STANDARD = 1
		}

		////////////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////////////

		// Analog I/O 
		public IoReturn GetIo( byte channel, ValueANU2 value)
		{
			// A new Cmd is created for every call and none is kept between calls. The only shared
			// state is the inherited com connection.
			Cmd cmd = new Cmd();

			// Channels are numbered from zero, so on a four-channel device 0 to 3 pass and 4
			// throws. This check runs before the null check, so an out-of-range channel with a
			// null value raises ArgumentException, not ArgumentNullException.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			// The caller's value object goes straight to Cmd.GetIo, and the device status comes
			// back unchanged. A status other than OK is returned, not thrown.
			return cmd.GetIo( com, channel, value);
		}

		/// <summary>
		/// Same checks and order as the overload above; only the value type passed to Cmd differs.
		/// </summary>
		public IoReturn GetIo( byte channel, ValueVOS2 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.GetIo( com, channel, value);
		}

		/// <summary>
		/// Same pattern as the other GetIo overloads, for the 4-byte-named value type.
		/// </summary>
		public IoReturn GetIo( byte channel, ValueVOS4 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.GetIo( com, channel, value);
		}

		/// <summary>
		/// Same pattern again; only the value class changes, and the result code comes from Cmd as
		/// is.
		/// </summary>
		public IoReturn GetIo( byte channel, ValueCUS2 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.GetIo( com, channel, value);
		}

		public IoReturn GetIo( byte channel, ValueCUS4 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.GetIo( com, channel, value);
		}

		/// <summary>
		/// Writes one channel. It checks in the same order as GetIo and passes the caller's value
		/// object to Cmd.SetIo.
		/// </summary>
		public IoReturn SetIo( byte channel, ValueANU2 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.SetIo( com, channel, value);
		}

		/// <summary>
		/// Identical to the other SetIo overloads apart from the value class.
		/// </summary>
		public IoReturn SetIo( byte channel, ValueVOS2 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.SetIo( com, channel, value);
		}

		public IoReturn SetIo( byte channel, ValueVOS4 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.SetIo( com, channel, value);
		}

		public IoReturn SetIo( byte channel, ValueCUS2 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.SetIo( com, channel, value);
		}

		public IoReturn SetIo( byte channel, ValueCUS4 value)
		{
			Cmd cmd = new Cmd();

			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			return cmd.SetIo( com, channel, value);
		}

		/// <summary>
		/// Both arrays must have exactly nrOfChannels elements. On a four-channel device a
		/// 3-element or 5-element array throws before anything is sent. A null array throws
		/// ArgumentNullException before the length checks run.
		/// </summary>
		public IoReturn GetIoGroup( bool[] channels, ValueANU2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			// Every element is replaced with a fresh object before the request, so objects the
			// caller put in the array are discarded. Read results from the array after the call
			// returns, not from references held beforehand.
			for(int i=0; i<values.Length; i++)
			{
				values[i] = new ValueANU2();
			}

			return new Cmd().GetIoGroup( com, channels, values);
		}

		/// <summary>
		/// Same length checks and element replacement as the other GetIoGroup overloads.
		/// </summary>
		public IoReturn GetIoGroup( bool[] channels, ValueVOS2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
			{
				values[i] = new ValueVOS2();
			}

			return new Cmd().GetIoGroup( com, channels, values);
		}

		public IoReturn GetIoGroup( bool[] channels, ValueVOS4[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
			{
				values[i] = new ValueVOS4();
			}

			return new Cmd().GetIoGroup( com, channels, values);
		}

		public IoReturn GetIoGroup( bool[] channels, ValueCUS2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
			{
				values[i] = new ValueCUS2();
			}

			return new Cmd().GetIoGroup( com, channels, values);
		}

		public IoReturn GetIoGroup( bool[] channels, ValueCUS4[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException( string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
			{
				values[i] = new ValueCUS4();
			}

			return new Cmd().GetIoGroup( com, channels, values);
		}

		/// <summary>
		/// Unlike GetIoGroup, this method leaves the caller's objects in place and sends them as
		/// they are.
		/// </summary>
		public IoReturn SetIoGroup( bool[] channels, ValueANU2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			// Every element must be non-null, including elements whose entry in channels is false.
			// A single null element throws ArgumentException and nothing is sent.
			for(int i=0; i<values.Length; i++)
				if(values[i] == null) throw new ArgumentException("Value has invalid Type");

			return new Cmd().SetIoGroup( com, channels, values);
		}

		/// <summary>
		/// Same checks as the other SetIoGroup overloads; only the value class differs.
		/// </summary>
		public IoReturn SetIoGroup( bool[] channels, ValueVOS2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
				if(values[i] == null) throw new ArgumentException("Value has invalid Type");

			return new Cmd().SetIoGroup( com, channels, values);
		}

		public IoReturn SetIoGroup( bool[] channels, ValueVOS4[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
				if(values[i] == null) throw new ArgumentException("Value has invalid Type");

			return new Cmd().SetIoGroup( com, channels, values);
		}

		public IoReturn SetIoGroup( bool[] channels, ValueCUS2[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
				if(values[i] == null) throw new ArgumentException("Value has invalid Type");

			return new Cmd().SetIoGroup( com, channels, values);
		}

		public IoReturn SetIoGroup( bool[] channels, ValueCUS4[] values)
		{
			if(channels == null || values == null) throw new ArgumentNullException("Invalid argument");
			if(channels.Length != nrOfChannels) throw new ArgumentException(string.Format("Channel array size must be {0}", nrOfChannels));
			if(values.Length != nrOfChannels) throw new ArgumentException(string.Format("Value array size must be {0}", nrOfChannels));

			for(int i=0; i<values.Length; i++)
				if(values[i] == null) throw new ArgumentException("Value has invalid Type");

			return new Cmd().SetIoGroup( com, channels, values);
		}

		// Analog value
		public IoReturn GetParamValue( byte channel, ValueANU2 value)
		{
			// Reads the value through the parameter interface, not through GetIo. The only value
			// type accepted here is ValueANU2.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");
			if(value == null) throw new ArgumentNullException("Invalid argument");

			// The buffer length comes from the value object, so the number of bytes requested
			// matches what SetData later reads from offset 0.
			byte[] param = new byte[value.size];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.VALUE, channel, param);
			// The caller's value is updated only on success. On any other status it keeps its
			// previous contents, and the status is returned for the caller to check.
			if(ret == IoReturn.IO_RETURN_OK)
			{
				value.SetData( param, 0);
			}

			return ret;
		}

		// Operation Mode
		public IoReturn GetParamMode( byte channel, out LCAOMode mode)
		{
			// Reads a single byte from the MODE address.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[1];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.MODE, channel, param);
			// Set after the call, so a failed read still leaves mode defined as INACTIVE.
			mode = LCAOMode.INACTIVE;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				// Only bytes 0 and 1 are recognised. Any other byte, for example 2, leaves mode at
				// INACTIVE, while the method still returns OK.
				if(param[0] == 0) mode = LCAOMode.INACTIVE;
				else if(param[0] == 1) mode = LCAOMode.STANDARD;
			}

			return ret;
		}

		/// <summary>
		/// This overload passes no parameter bytes to Cmd.SetParam, unlike the three-argument
		/// overload below. The persistent flag is passed through unchanged.
		/// </summary>
		public IoReturn SetParamMode( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			return new Cmd().SetParam(com, (UInt16)LCAOParamAddress.MODE, channel, persistent);
		}

		/// <summary>
		/// The mode is turned into one byte by the switch below rather than by a cast.
		/// </summary>
		public IoReturn SetParamMode( byte channel, bool persistent, LCAOMode mode)
		{
			byte[] param = new byte[1]; param[0] = 0;
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			// A value cast into LCAOMode that matches no case falls through, so param[0] keeps its
			// initial 0 and the byte sent is the one for INACTIVE.
			switch(mode)
			{
				case LCAOMode.INACTIVE: param[0] = 0; break;
				case LCAOMode.STANDARD: param[0] = 1; break;
			}

			return new Cmd().SetParam(com, (UInt16)LCAOParamAddress.MODE, channel, persistent, param);
		}

		// Refresh Interval
		public IoReturn GetParamRefreshInterval( byte channel, out UInt32 refreshInterval)
		{
			// The interval travels as four bytes, least significant byte first.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[4];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.REFRESH_INTERVAL, channel, param);
			// Zeroed whatever the result, so a failed read yields 0 rather than an unassigned out
			// value.
			refreshInterval = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				// BitConverter follows host byte order, so the bytes are reversed on big-endian
				// hosts to read the little-endian payload correctly. For example, bytes E8 03 00
				// 00 give 1000 on any host.
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				refreshInterval = BitConverter.ToUInt32(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// Passes no value bytes; compare the overload below, which sends four.
		/// </summary>
		public IoReturn SetParamRefreshInterval( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.REFRESH_INTERVAL, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Sends the interval as four little-endian bytes along with the persistent flag.
		/// </summary>
		public IoReturn SetParamRefreshInterval( byte channel, bool persistent, UInt32 refreshInterval)
		{
			IoReturn ret;
			byte[] param = new byte[4];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			// GetBytes produces host order; together with the reverse on the next line the wire
			// order is always little-endian. For example, 1000 becomes E8 03 00 00 on any host.
			param = BitConverter.GetBytes(refreshInterval);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.REFRESH_INTERVAL, channel, persistent, param);

			return ret;
		}

		// Conversion Setup Time
		public IoReturn GetParamSetupTime( byte channel, out UInt32 setupTime)
		{
			// Same 4-byte little-endian decoding as GetParamRefreshInterval, at the SETUP_TIME
			// address. On failure setupTime is 0.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[4];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.SETUP_TIME, channel, param);
			setupTime = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				setupTime = BitConverter.ToUInt32(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// Passes no value bytes to Cmd.SetParam, like the other two-argument setters.
		/// </summary>
		public IoReturn SetParamSetupTime( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.SETUP_TIME, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Encodes setupTime as four little-endian bytes, in the same way as
		/// SetParamRefreshInterval.
		/// </summary>
		public IoReturn SetParamSetupTime( byte channel, bool persistent, UInt32 setupTime)
		{
			IoReturn ret;
			byte[] param = new byte[4];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			param = BitConverter.GetBytes(setupTime);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.SETUP_TIME, channel, persistent, param);

			return ret;
		}

		// Conversion Refresh Time
		public IoReturn GetParamRefreshTime( byte channel, out UInt32 refreshTime)
		{
			// Same 4-byte little-endian decoding as the other timing getters, at the REFRESH_TIME
			// address.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[4];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.REFRESH_TIME, channel, param);
			refreshTime = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				refreshTime = BitConverter.ToUInt32(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// The two-argument form sends only the address, channel and persistent flag.
		/// </summary>
		public IoReturn SetParamRefreshTime( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.REFRESH_TIME, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Encodes refreshTime as four little-endian bytes before sending.
		/// </summary>
		public IoReturn SetParamRefreshTime( byte channel, bool persistent, UInt32 refreshTime)
		{
			IoReturn ret;
			byte[] param = new byte[4];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			param = BitConverter.GetBytes(refreshTime);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.REFRESH_TIME, channel, persistent, param);

			return ret;
		}

		// Calibration Offset
		public IoReturn GetParamOffset( byte channel, out Int16 offset)
		{
			// The offset is signed and two bytes wide, least significant byte first.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[2];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.OFFSET, channel, param);
			offset = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				// Two's-complement decoding: bytes FE FF give -2, and 00 80 gives -32768.
				offset = BitConverter.ToInt16(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// Sends no offset bytes; only the three-argument overload carries a value.
		/// </summary>
		public IoReturn SetParamOffset( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.OFFSET, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Encodes a signed 16-bit offset as two little-endian bytes, for example -2 as FE FF.
		/// </summary>
		public IoReturn SetParamOffset( byte channel, bool persistent, Int16 offset)
		{
			IoReturn ret;
			byte[] param = new byte[2];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			param = BitConverter.GetBytes(offset);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.OFFSET, channel, persistent, param);

			return ret;
		}

		// Calibration Low Point
		public IoReturn GetParamCalLow( byte channel, out UInt16 cal)
		{
			// Same 2-byte little-endian layout as the offset, but unsigned, so FE FF reads as
			// 65534 rather than -2.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[2];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.CALLOW, channel, param);
			cal = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				// Reached only on success; otherwise cal stays at the 0 assigned above.
				cal = BitConverter.ToUInt16(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// Passes no calibration bytes to Cmd.SetParam.
		/// </summary>
		public IoReturn SetParamCalLow( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.CALLOW, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Encodes the low calibration point as two little-endian bytes, for example 1000 as E8 03.
		/// </summary>
		public IoReturn SetParamCalLow( byte channel, bool persistent, UInt16 cal)
		{
			IoReturn ret;
			byte[] param = new byte[2];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			param = BitConverter.GetBytes(cal);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.CALLOW, channel, persistent, param);

			return ret;
		}

		// Calibration High Point
		public IoReturn GetParamCalHigh( byte channel, out UInt16 cal)
		{
			// Identical to GetParamCalLow apart from the CALHIGH address.
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			byte[] param = new byte[2];

			IoReturn ret = new Cmd().GetParam(com, (UInt16)LCAOParamAddress.CALHIGH, channel, param);
			cal = 0;
			if(ret == IoReturn.IO_RETURN_OK)
			{
				if(!BitConverter.IsLittleEndian) Array.Reverse(param);
				cal = BitConverter.ToUInt16(param, 0);
			}

			return ret;
		}

		/// <summary>
		/// Passes no calibration bytes, like SetParamCalLow's two-argument form.
		/// </summary>
		public IoReturn SetParamCalHigh( byte channel, bool persistent)
		{
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			IoReturn ret;
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.CALHIGH, channel, persistent);

			return ret;
		}

		/// <summary>
		/// Encodes the high calibration point as two little-endian bytes, at the CALHIGH address.
		/// </summary>
		public IoReturn SetParamCalHigh( byte channel, bool persistent, UInt16 cal)
		{
			IoReturn ret;
			byte[] param = new byte[2];
			if(channel >= nrOfChannels) throw new ArgumentException("Channel out of range");

			param = BitConverter.GetBytes(cal);
			if(!BitConverter.IsLittleEndian) Array.Reverse(param);
			ret = new Cmd().SetParam(com, (UInt16)LCAOParamAddress.CALHIGH, channel, persistent, param);

			return ret;
		}

		public DeviceType GetDeviceType()
		{
			// Throws unless the inherited identity data is marked valid. The cast does not check
			// membership, so an unknown code comes back as an unnamed DeviceType value instead of
			// throwing.
			if(id.validData) return (DeviceType)id.deviceType;
			throw new InvalidOperationException("ID Data invalid");
		}

		public string GetDeviceTypeName()
		{
			if(id.validData)
			{
				// Each enum member is compared as UInt16 against id.deviceType in turn. A code
				// outside the table returns "Not Identified", which GetDeviceType would instead
				// return as an unnamed value.
				if(id.deviceType == (UInt16)DeviceType.AO_0_5) return _descAO_0_5;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_10) return _descAO_0_10;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_12) return _descAO_0_12;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_15) return _descAO_0_15;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_20) return _descAO_0_20;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_24) return _descAO_0_24;
				else if(id.deviceType == (UInt16)DeviceType.AO_5_5) return _descAO_5_5;
				else if(id.deviceType == (UInt16)DeviceType.AO_10_10) return _descAO_10_10;
				else if(id.deviceType == (UInt16)DeviceType.AO_12_12) return _descAO_12_12;
				else if(id.deviceType == (UInt16)DeviceType.AO_15_15) return _descAO_15_15;
				else if(id.deviceType == (UInt16)DeviceType.AO_20_20) return _descAO_20_20;
				else if(id.deviceType == (UInt16)DeviceType.AO_24_24) return _descAO_24_24;
				else if(id.deviceType == (UInt16)DeviceType.AO_0_20MA) return _descAO_0_20MA;
				else if(id.deviceType == (UInt16)DeviceType.AO_4_20MA) return _descAO_4_20MA;
				else return "Not Identified";
			}
			// Reached only when id.validData is false; a valid but unknown type never gets here.
			throw new InvalidOperationException("ID Data invalid");
		}

		////////////////////////////////////////////////////////////////////////////
		// Constructor(s)
		////////////////////////////////////////////////////////////////////////////

		// Constructors are internal to prevent inheritance across the assembly boundaries
		internal LucidControlAO(string portName) : base(portName) {}
		/// <summary>
		/// None of the constructors sets nrOfChannels, so that value has to be supplied by a
		/// subclass such as LucidControlAO4.
		/// </summary>
		internal LucidControlAO(ComInterface comInterface) : base(comInterface) {}
		/// <summary>
		/// Passes the Com object straight to the LucidControl base, like the other two
		/// constructors.
		/// </summary>
		internal LucidControlAO(Com com) : base(com) {}
	}

	/// <summary>
	/// Fixes the channel count at four in each constructor. Every method here hides the base method
	/// of the same signature with new and forwards to it, so behaviour is the same whether a call
	/// goes through a LucidControlAO4 or a LucidControlAO reference.
	/// </summary>
	public class LucidControlAO4 : LucidControlAO
	{
		////////////////////////////////////////////////////////////////////////////
		// Methods
		////////////////////////////////////////////////////////////////////////////
		public new IoReturn GetIo( byte channel, ValueANU2 value) { return base.GetIo(channel, value); }
		/// <summary>
		/// All GetIo wrappers run the base checks against nrOfChannels, which is 4 here.
		/// </summary>
		public new IoReturn GetIo( byte channel, ValueVOS2 value) { return base.GetIo(channel, value); }
		public new IoReturn GetIo( byte channel, ValueVOS4 value) { return base.GetIo(channel, value); }
		public new IoReturn GetIo( byte channel, ValueCUS2 value) { return base.GetIo(channel, value); }
		public new IoReturn GetIo( byte channel, ValueCUS4 value) { return base.GetIo(channel, value); }

		/// <summary>
		/// The SetIo wrappers keep the base order of checks: channel first, then null value.
		/// </summary>
		public new IoReturn SetIo( byte channel, ValueANU2 value) { return base.SetIo(channel, value); }
		public new IoReturn SetIo( byte channel, ValueVOS2 value) { return base.SetIo(channel, value); }
		public new IoReturn SetIo( byte channel, ValueVOS4 value) { return base.SetIo(channel, value); }
		public new IoReturn SetIo( byte channel, ValueCUS2 value) { return base.SetIo(channel, value); }
		public new IoReturn SetIo( byte channel, ValueCUS4 value) { return base.SetIo(channel, value); }

		/// <summary>
		/// On this class the group arrays must have exactly four elements.
		/// </summary>
		public new IoReturn GetIoGroup( bool[] channels, ValueANU2[] values) { return base.GetIoGroup(channels, values); }
		public new IoReturn GetIoGroup( bool[] channels, ValueVOS2[] values) { return base.GetIoGroup(channels, values); }
		public new IoReturn GetIoGroup( bool[] channels, ValueVOS4[] values) { return base.GetIoGroup(channels, values); }
		public new IoReturn GetIoGroup( bool[] channels, ValueCUS2[] values) { return base.GetIoGroup(channels, values); }
		public new IoReturn GetIoGroup( bool[] channels, ValueCUS4[] values) { return base.GetIoGroup(channels, values); }

		/// <summary>
		/// Every element of the four-element values array must be non-null before the base sends
		/// anything.
		/// </summary>
		public new IoReturn SetIoGroup( bool[] channels, ValueANU2[] values) { return base.SetIoGroup(channels, values); }
		public new IoReturn SetIoGroup( bool[] channels, ValueVOS2[] values) { return base.SetIoGroup(channels, values); }
		public new IoReturn SetIoGroup( bool[] channels, ValueVOS4[] values) { return base.SetIoGroup(channels, values); }
		public new IoReturn SetIoGroup( bool[] channels, ValueCUS2[] values) { return base.SetIoGroup(channels, values); }
		public new IoReturn SetIoGroup( bool[] channels, ValueCUS4[] values) { return base.SetIoGroup(channels, values); }

		// Analog value
		public new IoReturn GetParamValue( byte channel, ValueANU2 value) { return base.GetParamValue(channel, value); }

		// Operation Mode
		public new IoReturn GetParamMode( byte channel, out LCAOMode mode) { return base.GetParamMode(channel, out mode); }
		/// <summary>
		/// Forwards without value bytes, matching the base two-argument overload.
		/// </summary>
		public new IoReturn SetParamMode( byte channel, bool persistent) { return base.SetParamMode(channel, persistent); }
		public new IoReturn SetParamMode( byte channel, bool persistent, LCAOMode mode) { return base.SetParamMode(channel, persistent, mode); }

		// Refresh Interval
		public new IoReturn GetParamRefreshInterval( byte channel, out UInt32 refreshInterval) { return base.GetParamRefreshInterval(channel, out refreshInterval); }
		public new IoReturn SetParamRefreshInterval( byte channel, bool persistent) { return base.SetParamRefreshInterval(channel, persistent); }
		public new IoReturn SetParamRefreshInterval( byte channel, bool persistent, UInt32 refreshInterval) { return base.SetParamRefreshInterval(channel, persistent, refreshInterval); }

		// Conversion Setup Time
		public new IoReturn GetParamSetupTime( byte channel, out UInt32 setupTime) { return base.GetParamSetupTime(channel, out setupTime); }
		public new IoReturn SetParamSetupTime( byte channel, bool persistent) { return base.SetParamSetupTime(channel, persistent); }
		public new IoReturn SetParamSetupTime( byte channel, bool persistent, UInt32 setupTime) { return base.SetParamSetupTime(channel, persistent, setupTime); }

		// Conversion Refresh Time
		public new IoReturn GetParamRefreshTime( byte channel, out UInt32 refreshTime) { return base.GetParamRefreshTime(channel, out refreshTime); }
		public new IoReturn SetParamRefreshTime( byte channel, bool persistent) { return base.SetParamRefreshTime(channel, persistent); }
		public new IoReturn SetParamRefreshTime( byte channel, bool persistent, UInt32 refreshTime) { return base.SetParamRefreshTime(channel, persistent, refreshTime); }

		// Calibration Offset
		public new IoReturn GetParamOffset( byte channel, out Int16 offset) { return base.GetParamOffset(channel, out offset); }
		public new IoReturn SetParamOffset( byte channel, bool persistent) { return base.SetParamOffset(channel, persistent); }
		public new IoReturn SetParamOffset( byte channel, bool persistent, Int16 offset) { return base.SetParamOffset(channel, persistent, offset); }

		// Calibration Low Point
		public new IoReturn GetParamCalLow( byte channel, out UInt16 cal) { return base.GetParamCalLow(channel, out cal); }
		public new IoReturn SetParamCalLow( byte channel, bool persistent) { return base.SetParamCalLow(channel, persistent); }
		public new IoReturn SetParamCalLow( byte channel, bool persistent, UInt16 cal) { return base.SetParamCalLow(channel, persistent, cal); }

		// Calibration High Point
		public new IoReturn GetParamCalHigh( byte channel, out UInt16 cal) { return base.GetParamCalHigh(channel, out cal); }
		public new IoReturn SetParamCalHigh( byte channel, bool persistent) { return base.SetParamCalHigh(channel, persistent); }
		public new IoReturn SetParamCalHigh( byte channel, bool persistent, UInt16 cal) { return base.SetParamCalHigh(channel, persistent, cal); }

		/// <summary>
		/// Throws InvalidOperationException from the base when the identity data is not valid.
		/// </summary>
		public new DeviceType GetDeviceType() { return base.GetDeviceType(); }
		public new string GetDeviceTypeName() { return base.GetDeviceTypeName(); }

		////////////////////////////////////////////////////////////////////////////
		// Constructor(s)
		////////////////////////////////////////////////////////////////////////////

		public LucidControlAO4(string portName) : base(portName) { this.nrOfChannels = 4; }
		/// <summary>
		/// nrOfChannels is assigned after the base constructor has run, so no channel-checking
		/// method can be reached before it is set.
		/// </summary>
		public LucidControlAO4(ComInterface comInterface) : base(comInterface) { this.nrOfChannels = 4; }
		public LucidControlAO4(Com com) : base(com) { this.nrOfChannels = 4; }
	}
}
