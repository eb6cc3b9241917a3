using System;
using System.Linq;
using System.Text;

namespace ixberel
{
/// <summary>
	/// LucidControl dual device DI4DO4
	/// Object to control LucidControl DI4 / DO4 compatible devices (USB or TCP)
	/// </summary>
	public class LucidControlDI4DO4 : LucidControl
	{
		/// <summary>
		/// Hides the base DeviceType enum. Code that holds this object through a base-typed
		/// reference sees the base enum, not these values.
		/// </summary>
		public new enum DeviceType: int
		{
			/// <summary>
			/// Each value is compared against id.deviceType cast to ushort in GetDeviceTypeName, so
			/// every value must fit in 16 bits.
			/// </summary>
			DI_5_DO_SSR	= 0x4000,
			DI_10_DO_SSR = 0x4001,
			DI_24_DO_SSR = 0x4005
		};

		/// <summary>
		/// Channels 0 up to nrOfDIChannels - 1 are inputs. Channels nrOfDIChannels up to
		/// nrOfChannels - 1 are outputs. With the constructor values below, inputs are 0-3 and
		/// outputs are 4-7.
		/// </summary>
		private byte nrOfDIChannels;
		/// <summary>
		/// Set in every constructor, but no range check in this class reads it. Output ranges are
		/// derived as nrOfChannels minus the input count instead.
		/// </summary>
		private byte nrOfDOChannels;

		/// <summary>
		/// Parameter register addresses sent to the device as ushort. DI registers sit in the
		/// 0x14xx/0x15xx block and DO registers in the 0x18xx/0x19xx block. The channel number is
		/// passed separately, so one address serves every channel of that kind.
		/// </summary>
		private enum LCDIDOParamAddress
		{
			//DI params
			DI_VALUE = 0x1400,		//0
			/// <summary>
			/// Mode and flag registers are one byte wide. Scan and count times are four bytes,
			/// little-endian.
			/// </summary>
			DI_MODE = 0x1500,		//1
			DI_FLAGS = 0x1501,		//2
			DI_SCAN_TIME = 0x1511,	//3
			DI_COUNT_TIME = 0x1512, //4
			//DO params
			DO_VALUE = 0x1800,		//5
			DO_MODE = 0x1900,		//6
			/// <summary>
			/// Output flag bits: 0x01 can retrigger, 0x02 can cancel, 0x04 inverted. Input flags
			/// use 0x01 add counter, 0x02 reset on read, 0x04 inverted.
			/// </summary>
			DO_FLAGS = 0x1901,		//7
			DO_CYCLE_TIME = 0x1910,	//8
			/// <summary>
			/// The duty cycle register is two bytes wide, unlike the four-byte time registers
			/// around it.
			/// </summary>
			DO_DUTY_CYCLE = 0x1911, //9
			DO_ON_DELAY = 0x1912,	//10
			DO_ON_HOLD = 0x1913	    //11
		};

		/// <summary>
		/// Names returned by GetDeviceTypeName, one per DeviceType value.
		/// </summary>
		private const string _descDI_5_DO_SSR = "DI 5V / DO SSR";
		private const string _descDI_10_DO_SSR = "DI 10V / DO SSR";
		private const string _descDI_24_DO_SSR = "DI 24V / DO SSR";

		///<summary>
		///Reads the Data from a digital input or output channel and returns the value and the command status.
		///</summary>
		///<param name="channel">Channel number 0 - 7</param>
		///<param name="value">DI register value</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception> 
		public IoReturn GetIo(byte channel, ValueDI1 value)
		{
			// Any channel 0-7 is accepted, so both inputs and outputs can be read this way.
			if (channel >= this.nrOfChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			if (value == null)
			{
				throw new ArgumentNullException("Invalid argument");
			}
			Cmd cmd = new Cmd();
			return cmd.GetIo(this.com, channel, value);
		}

		///<summary>
		///Reads the Data from a counter input and returns the value and the command status.
		///</summary>
		///<param name="channel">Counter channel number 0 - 3</param>
		///<param name="value">Counter register value</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		public IoReturn GetIo(byte channel, ValueCNT2 value)
		{
			// Only input channels carry counters, so output channels are rejected here.
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			if (value == null)
			{
				throw new ArgumentNullException("Invalid argument");
			}

			Cmd cmd = new Cmd();
			return cmd.GetIo(this.com, channel, value);
		}

		///<summary>
		///Used to read more than one DI channel in one command.<para />
		///</summary>
		///<param name="channels">Byte array with all the channels which should be read. True = read this channel, false = channel not read.</param>
		///<param name="values">Io Register values for all channels (Value). Array needs to contain all channels of the device, true or false specifies if this channel was requested.</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Array size invalid</exception>
		public IoReturn GetIoGroup(bool[] channels, ValueDI1[] values)
		{
			// Both arrays must cover every channel, inputs and outputs, because the flag array
			// marks which positions the device should fill.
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
			// Every slot is replaced with a fresh object, so anything the caller placed in the
			// array is discarded. Unrequested positions come back as default-constructed values.
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = new ValueDI1();
			}

			Cmd cmd = new Cmd();
			return cmd.GetIoGroup(this.com, channels, values);
		}

		///<summary>
		///Used to read more than one DI channel in one command.<para />
		///</summary>
		///<param name="channels">Byte array with all the channels which should be read. True = read this channel, false = channel not read.</param>
		///<param name="values">Io Register values for all channels (Counter). Array needs to contain all channels of the device, true or false specifies if this channel was requested.</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Array size invalid</exception>
		public IoReturn GetIoGroup(bool[] channels, ValueCNT2[] values)
		{
			// The array sizes here are checked against the full channel count, not only the input
			// count.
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
			// Unrequested positions are left as new, default-constructed counter values.
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = new ValueCNT2();
			}

			Cmd cmd = new Cmd();
			return cmd.GetIoGroup(this.com, channels, values);
		}

		///<summary>
		///Writes a value to a digital channel.
		///</summary>
		///<param name="channel">Channel 4 - 7 to set</param>
		///<param name="value">Value to set</param>
		///<returns> Command status</returns>
		/// <exception cref="ixberel.IxbeRelException">Can't set DI channels</exception> 
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception> 
		public IoReturn SetIo(byte channel, ValueDI1 value)
		{
			// Writes go only to output channels. An input channel index throws even though the
			// value type is the same.
			if ((channel >= this.nrOfChannels) || (channel < this.nrOfDIChannels))
			{
				throw new System.ArgumentException("Channel out of range");
			}
			if (value == null)
			{
				throw new ArgumentNullException("Invalid argument");
			}

			Cmd cmd = new Cmd();
			return cmd.SetIo(this.com, channel, value);
		}

		///<summary>
		/// Writes values to multiple digital channels in one command
		///</summary> 
		///<param name="channels">Array with all the channels which should be written. True = write this channel, false = channel not written.</param>
		///<param name="values">Io Register values for all channels. Array needs to contain all channels of the device, true or false specifies if this channel should be written.</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Array size invalid</exception>
		///<exception cref="ixberel.IxbeRelException">Value has invalid type</exception>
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
			// Every element must be non-null, including positions whose flag is false, because the
			// whole array is handed to the command.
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

		///<summary>
		///Read the configured digital input or output value.<para />
		///Values depend on the configured mode and type of this channel.<para />
		///(e.g. DI in Count mode returns counter register value) 
		///</summary>
		///<param name="channel">DI channel to read</param>
		///<param name="value">Value of channel</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Array size invalid</exception>	
		public IoReturn GetParamValue(byte channel, ValueDI1 value)
		{
			IoReturn retVal;

			if (channel >= this.nrOfChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			if (value == null)
			{
				throw new ArgumentNullException("Invalid argument");
			}
			// The buffer is sized from the value object, so the register width follows the value
			// type.
			byte[] data = new byte[value.size];
			Cmd cmd = new Cmd();
			// The channel number selects the register block: inputs read DI_VALUE and outputs read
			// DO_VALUE, with the same channel index in both cases.
			if (channel < this.nrOfDIChannels)
				retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_VALUE, channel, data);
			else
				retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_VALUE, channel, data);
			// The caller's value is only updated on success. On failure it keeps its previous
			// contents.
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				value.SetData(data, 0);
			}
			return retVal;
		}

		///<summary>
		///Updates the Output value of the device
		///</summary>
		///<param name="channel">Digital Output value to update</param>
		///<param name="persistent">If true, the Output Value will be written to the Flash of the device, otherwise it's just RAM Value updated</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>		
		public IoReturn SetParamValue(byte channel, bool persistent)
		{
			// This overload sends no value bytes, only the address, channel and persistent flag.
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			return cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_VALUE, channel, persistent);
		}

		///<summary>
		///Updates the Output value of the device
		///</summary>
		///<param name="channel">Digital Output value to update</param>
		///<param name="persistent">If true, the Output Value will be written to the Flash of the device, otherwise it's just RAM Value updated</param>
		///<param name="value">New value to write</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>		
		public IoReturn SetParamValue(byte channel, bool persistent, ValueDI1 value)
		{
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			if (value == null)
			{
				throw new System.ArgumentNullException("Invalid argument");
			}
			byte[] data = new byte[value.size];
			// Serialises the value into the buffer before sending, so the device receives exactly
			// value.size bytes.
			value.GetData(data, 0);
			Cmd cmd = new Cmd();
			return cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_VALUE, channel, persistent, data);
		}

		///<summary>
		///Reads the mode of the digital input
		///</summary>
		///<param name="channel">DI Channel to read the mode</param>
		///<param name="mode">Current mode</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>
		public IoReturn GetParamMode(byte channel, out LucidControlDI.LCDIMode mode)
		{
			IoReturn retVal;
			// Mode register is a single byte.
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_MODE, channel, data);
			// Preset so the out parameter is assigned on every path. It stays INACTIVE on a failed
			// read, or when the device returns a byte not listed below.
			mode = LucidControlDI.LCDIMode.INACTIVE;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Wire codes: 0x00 inactive, 0x01 reflect, 0x10 rising edge, 0x11 falling edge,
				// 0x20 count. SetParamMode must use the same table.
				if (data[0] == (byte)LucidControlDI.LCDIMode.INACTIVE)
					mode = LucidControlDI.LCDIMode.INACTIVE;

				if (data[0] == (byte)LucidControlDI.LCDIMode.REFLECT_VALUE)
					mode = LucidControlDI.LCDIMode.REFLECT_VALUE;

				if (data[0] == (byte)LucidControlDI.LCDIMode.RISING_EDGE)
					mode = LucidControlDI.LCDIMode.RISING_EDGE;

				if (data[0] == (byte)LucidControlDI.LCDIMode.FALLING_EDGE)
					mode = LucidControlDI.LCDIMode.FALLING_EDGE;

				if (data[0] == (byte)LucidControlDI.LCDIMode.COUNT)
					mode = LucidControlDI.LCDIMode.COUNT;
			}

			return retVal;
		}

		/// <summary>
		/// Sets the mode of the digital input
		/// </summary>
		/// <param name="channel">DI Channel to configure (0 - 3)</param>
		/// <param name="persistent">If true write to flash</param>
		/// <param name="mode">The new mode</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamMode(byte channel, bool persistent, LucidControlDI.LCDIMode mode)
		{
			byte[] data = new byte[1];
			// A mode not listed in the switch is sent as 0x00, the inactive code.
			data[0] = 0x00;
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// Byte codes must match the decode table in the DI GetParamMode overload, or a written
			// mode reads back differently.
			switch (mode)
			{
				case LucidControlDI.LCDIMode.INACTIVE:
					data[0] = (byte)LucidControlDI.LCDIMode.INACTIVE;
					break;
				case LucidControlDI.LCDIMode.REFLECT_VALUE:
					data[0] = (byte)LucidControlDI.LCDIMode.REFLECT_VALUE;
					break;
				case LucidControlDI.LCDIMode.RISING_EDGE:
					data[0] = (byte)LucidControlDI.LCDIMode.RISING_EDGE;
					break;
				case LucidControlDI.LCDIMode.FALLING_EDGE:
					data[0] = (byte)LucidControlDI.LCDIMode.FALLING_EDGE;
					break;
				case LucidControlDI.LCDIMode.COUNT:
					data[0] = (byte)LucidControlDI.LCDIMode.COUNT;
					break;
			}
			Cmd cmd = new Cmd();
			return cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_MODE, channel, persistent, data);
		}

		/// <summary>
		/// Reads the mode of the digital output
		/// </summary>
		/// <param name="channel">DO Channel to read the mode</param>
		/// <param name="mode">Current mode</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamMode(byte channel, out LucidControlDO.LCDOMode mode)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			// Output modes are only valid on channels nrOfDIChannels and above.
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_MODE, channel, data);
			// A failed read, or an unknown code, reports INACTIVE.
			mode = LucidControlDO.LCDOMode.INACTIVE;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Output wire codes: 0x00 inactive, 0x01 reflect, 0x08 on/off, 0x0A cycle.
				if (data[0] == (byte)LucidControlDO.LCDOMode.INACTIVE)
					mode = LucidControlDO.LCDOMode.INACTIVE;

				if (data[0] == (byte)LucidControlDO.LCDOMode.REFLECT_VALUE)
					mode = LucidControlDO.LCDOMode.REFLECT_VALUE;

				if (data[0] == (byte)LucidControlDO.LCDOMode.ON_OFF)
					mode = LucidControlDO.LCDOMode.ON_OFF;

				if (data[0] == (byte)LucidControlDO.LCDOMode.CYCLE)
					mode = LucidControlDO.LCDOMode.CYCLE;
			}

			return retVal;
		}

		/// <summary>
		/// Sets the mode of the digital output
		/// </summary>
		/// <param name="channel">DO Channel to configure (4 - 7)</param>
		/// <param name="persistent">If true write to flash</param>
		/// <param name="mode">The new mode</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamMode(byte channel, bool persistent, LucidControlDO.LCDOMode mode)
		{
			byte[] data = new byte[1];
			data[0] = 0x00;
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// Codes must mirror the DO GetParamMode table. An unlisted mode falls through and
			// sends 0x00.
			switch (mode)
			{
				case LucidControlDO.LCDOMode.INACTIVE:
					data[0] = (byte)LucidControlDO.LCDOMode.INACTIVE;
					break;
				case LucidControlDO.LCDOMode.REFLECT_VALUE:
					data[0] = (byte)LucidControlDO.LCDOMode.REFLECT_VALUE;
					break;
				case LucidControlDO.LCDOMode.ON_OFF:
					data[0] = (byte)LucidControlDO.LCDOMode.ON_OFF;
					break;
				case LucidControlDO.LCDOMode.CYCLE:
					data[0] = (byte)LucidControlDO.LCDOMode.CYCLE;
					break;
			}
			Cmd cmd = new Cmd();
			return cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_MODE, channel, persistent, data);
		}

		/// <summary>
		/// Sets the mode of the digital output or input
		/// </summary>
		/// <param name="channel">Channel to configure (0 - 7)</param>
		/// <param name="persistent">If true write to flash</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamMode(byte channel, bool persistent)
		{
			// Accepts any channel. The index decides whether the DI or DO mode register is
			// addressed.
			if (channel >= this.nrOfChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;
			Cmd cmd = new Cmd();
			// The no-data SetParam overload is used here, so only address, channel and persistent
			// flag are passed.
			if (channel >= this.nrOfDIChannels)
				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_MODE, channel, persistent);
			else
				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_MODE, channel, persistent);
			return retVal;
		}

		///<summary>
		///Sets the current Flags of the selected digital output or input.<para />
		///Since it's not possible to read these Flags, this method just saves the flags to the device.<para />
		///Set Flags first, before setting the Mode of the channel.
		///</summary>
		///<param name="channel">DI/DO Channel to set the Flags</param>
		///<param name="persistent">If True, write value to persistent Memory (Flash)</param>
		///<returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>
		public IoReturn SetParamFlags(byte channel, bool persistent)
		{
			// Accepts both inputs and outputs. The channel index picks the DI or DO flag register.
			if (channel >= this.nrOfChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}

			IoReturn retVal;

			Cmd cmd = new Cmd();
			if (channel >= this.nrOfDIChannels)
				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, persistent);
			else
				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, persistent);

			return retVal;
		}

		/// <summary>
		/// Gets the value counter state
		/// </summary>
		/// <param name="channel">DI Channel to be configured.</param>
		/// <param name="addCounter">True = add counter</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDIFlagAddCounter(byte channel, out bool addCounter)
		{
			IoReturn retVal;	
			// Flags are one byte. Add counter is bit 0x01.
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			// Reported false when the read fails.
			addCounter = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				if ((data[0] & (byte)LucidControlDI.LCDIFlag.ADD_COUNTER) != 0x00)
					addCounter = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the value counter state.
		/// </summary>
		/// <param name="channel">DI Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="addCounter">True = add counter.</param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDIFlagAddCounter(byte channel, bool persistent, bool addCounter)
		{
			IoReturn retVal;
			// Read-modify-write: the flag byte is read first so the other bits survive.
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// If this read fails, nothing is written and the read status is returned.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Clears only bit 0x01, then sets it again if requested. For example, flags 0x06
				// with addCounter true become 0x07, and 0x07 with false becomes 0x06.
				byte clearMask = (byte)LucidControlDI.LCDIFlag.ADD_COUNTER;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (addCounter)
					data[0] |= (byte)LucidControlDI.LCDIFlag.ADD_COUNTER;

				// The whole byte is written back, so any change to the other bits between the read
				// and this write is overwritten.
				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, persistent, data);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the reset counter read state.
		/// </summary>
		/// <param name="channel">DI Channel to be configured.</param>
		/// <param name="resetCounterRead">If True, reset counter when counter reading is done.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDIFlagResetCounterRead(byte channel, out bool resetCounterRead)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			resetCounterRead = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Reset-on-read is bit 0x02 of the DI flag byte.
				if ((data[0] & (byte)LucidControlDI.LCDIFlag.RESET_COUNTER_READ) != 0x00)
					resetCounterRead = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the reset counter read state.
		/// </summary>
		/// <param name="channel">DI Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="resetCounterRead">If True, reset counter when counter reading is done.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDIFlagResetCounterRead(byte channel, bool persistent, bool resetCounterRead)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Read-modify-write. The bits 0x01 and 0x04 are preserved, and a failed read skips the
			// write.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Mask 0x02 becomes ~0x02 = 0xFD, so only that bit is cleared before it is
				// optionally set again.
				byte clearMask = (byte)LucidControlDI.LCDIFlag.RESET_COUNTER_READ;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (resetCounterRead)
					data[0] |= (byte)LucidControlDI.LCDIFlag.RESET_COUNTER_READ;

				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, persistent, data);
			}

			return retVal;
		}

		/// <summary>
		/// Gets the inverted state
		/// </summary>
		/// <param name="channel">DI Channel to be configured. </param>
		/// <param name="inverted">if True, Input value will be inverted.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDIFlagInverted(byte channel, out bool inverted)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			inverted = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Input inversion is bit 0x04.
				if ((data[0] & (byte)LucidControlDI.LCDIFlag.INVERTED) != 0x00)
					inverted = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the inverted state.
		/// </summary>
		/// <param name="channel">DI Channel to be configured.</param>
		/// <param name="persistent">If true, write value to persistent Memory (Flash).</param>
		/// <param name="inverted">If true, Input value will be inverted.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDIFlagInverted(byte channel, bool persistent, bool inverted)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Read-modify-write. A failed read means no write.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Mask becomes 0xFB. For example, 0x03 with inverted true gives 0x07.
				byte clearMask = (byte)LucidControlDI.LCDIFlag.INVERTED;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (inverted)
					data[0] |= (byte)LucidControlDI.LCDIFlag.INVERTED;

				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_FLAGS, channel, persistent, data);
			}

			return retVal;
		}

		/// <summary>
		/// Gets the DI scan timing register
		/// </summary>
		/// <param name="channel">DI Channel to set the Scantime.</param>
		/// <param name="scanTime">Scantime in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDIScanTime(byte channel, out uint scanTime)
		{
			IoReturn retVal;
			// Four-byte register, little-endian on the wire.
			byte[] data = new byte[4];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_SCAN_TIME, channel, data);
			// Stays 0 when the read fails.
			scanTime = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Device bytes are little-endian. They are reversed only on big-endian hosts, so
				// BitConverter decodes them correctly.
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				scanTime = BitConverter.ToUInt32(data, 0);
			}
			return retVal;
		}

		/// <summary>
		/// Sets the DI scan timing register
		/// </summary>
		/// <param name="channel">DI Channel to set the Scantime.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDIScanTime(byte channel, bool persistent)
		{
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			// No value bytes are sent with this overload.
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_SCAN_TIME, channel, persistent);
			return retVal;
		}	
	
		/// <summary>
		/// Sets the DI scan timing register
		/// </summary>
		/// <param name="channel">DI Channel to set the Scantime.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="scanTime">Scantime in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDIScanTime(byte channel, bool persistent, uint scanTime)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// Replaces the preallocated buffer with a fresh 4-byte array. For example, 1000 ms
			// becomes E8 03 00 00 after endian adjustment.
			data = BitConverter.GetBytes(scanTime);
			// Forces little-endian order regardless of host byte order.
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_SCAN_TIME, channel, persistent, data);
			return retVal;
		}

		/// <summary>
		/// Gets the DI count time register
		/// </summary>
		/// <param name="channel">DI Channel to set the CountTime.</param>
		/// <param name="countTime">Counttime in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDICountTime(byte channel, out uint countTime)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Same 4-byte little-endian layout as the scan time register.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DI_COUNT_TIME, channel, data);
			countTime = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				countTime = BitConverter.ToUInt32(data, 0);
			}

			return retVal;
		}

		/// <summary>
		/// Sets the DI count time register
		/// </summary>
		/// <param name="channel">DI Channel to set the CountTime.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDICountTime(byte channel, bool persistent)
		{
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_COUNT_TIME, channel, persistent);

			return retVal;
		}

		/// <summary>
		/// Sets the DI count time register
		/// </summary>
		/// <param name="channel">DI Channel to set the CountTime.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="countTime">Counttime in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDICountTime(byte channel, bool persistent, uint countTime)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// For example, 250 ms is sent as FA 00 00 00.
			data = BitConverter.GetBytes(countTime);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DI_COUNT_TIME, channel, persistent, data);

			return retVal;
		}

		/// <summary>
		/// Gets the can cancel state
		/// </summary>
		/// <param name="channel">DO Channel to be configured. </param>
		/// <param name="canCancel">If True, the DO can be cancelled by writing 0x00 to the IO value</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDOFlagCanCancel(byte channel, out bool canCancel)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			// Output-only flag: channels below nrOfDIChannels throw.
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			canCancel = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Can-cancel is bit 0x02 of the DO flag byte.
				if ((data[0] & (byte)LucidControlDO.LCDOFlag.CAN_CANCEL) != 0x00)
					canCancel = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the can cancel state. 
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="canCancel">If True, the DO can be cancelled by writing 0x00 to the IO value</param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDOFlagCanCancel(byte channel, bool persistent, bool canCancel)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Read-modify-write. The retrigger and inverted bits are kept, and a failed read skips
			// the write.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Mask 0xFD clears only the cancel bit before it is optionally set.
				byte clearMask = (byte)LucidControlDO.LCDOFlag.CAN_CANCEL;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (canCancel)
					data[0] |= (byte)LucidControlDO.LCDOFlag.CAN_CANCEL;

				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, persistent, data);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the can retrigger state. 
		/// </summary>
		/// <param name="channel">DO Channel to be configured. </param>
		/// <param name="canRetrigger">>If True, the DO can be retriggered by writing 0xFF during "On" period</param>
		/// <returns> Command status</returns>
		public IoReturn GetParamDOFlagCanRetrigger(byte channel, out bool canRetrigger)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			canRetrigger = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Can-retrigger is bit 0x01 of the DO flag byte.
				if ((data[0] & (byte)LucidControlDO.LCDOFlag.CAN_RETRIGGER) != 0x00)
					canRetrigger = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the can retrigger state.
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="canRetrigger">>If True, the DO can be retriggered by writing 0xFF during "On" period</param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDOFlagCanRetrigger(byte channel, bool persistent, bool canRetrigger)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Read-modify-write. A failed read returns its status with no write.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Mask 0xFE. For example, 0x06 with canRetrigger true becomes 0x07.
				byte clearMask = (byte)LucidControlDO.LCDOFlag.CAN_RETRIGGER;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (canRetrigger)
					data[0] |= (byte)LucidControlDO.LCDOFlag.CAN_RETRIGGER;

				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, persistent, data);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the inverted state. 
		/// </summary>
		/// <param name="channel">DO Channel to be configured. </param>
		/// <param name="inverted">If True the Output value will be inverted. </param>
		/// <returns> Command status</returns>
		public IoReturn GetParamDOFlagInverted(byte channel, out bool inverted)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			inverted = false;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Output inversion is bit 0x04, the same position as for inputs.
				if ((data[0] & (byte)LucidControlDO.LCDOFlag.INVERTED) != 0x00)
					inverted = true;
			}
			return retVal;
		}

		/// <summary>
		/// Sets the inverted state. 
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="inverted">If True the Output value will be inverted. </param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDOFlagInverted(byte channel, bool persistent, bool inverted)
		{
			IoReturn retVal;
			byte[] data = new byte[1];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			// Read-modify-write on the DO flag byte.
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, data);
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Mask 0xFB keeps the cancel and retrigger bits.
				byte clearMask = (byte)LucidControlDO.LCDOFlag.INVERTED;
				clearMask = (byte)~clearMask;
				data[0] &= clearMask;
				if (inverted)
					data[0] |= (byte)LucidControlDO.LCDOFlag.INVERTED;

				retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_FLAGS, channel, persistent, data);
			}
			return retVal;
		}

		/// <summary>
		/// Gets the DO cycle timing register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="cycleTime">Cycle time in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDOCycleTime(byte channel, out uint cycleTime)
		{
			IoReturn retVal;
			// Four-byte little-endian register.
			byte[] data = new byte[4];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_CYCLE_TIME, channel, data);
			cycleTime = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				// Host-order fix-up. It is a no-op on little-endian machines.
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				cycleTime = BitConverter.ToUInt32(data, 0);
			}
			return retVal;
		}

		/// <summary>
		/// Sets the DO cycle timing register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDOCycleTime(byte channel, bool persistent)
		{
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_CYCLE_TIME, channel, persistent);
			return retVal;
		}

		/// <summary>
		/// Sets the DO cycle timing register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="cycleTime">Cycle time in milliseconds.</param>
		/// <returns> Command status</returns>
		public IoReturn SetParamDOCycleTime(byte channel, bool persistent, uint cycleTime)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// For example, 2000 ms is sent as D0 07 00 00.
			data = BitConverter.GetBytes(cycleTime);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_CYCLE_TIME, channel, persistent, data);
			return retVal;
		}

		/// <summary>
		/// Gets the DO duty cycle register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="dutyCycle">Duty cycle in 0,1% resolution (1000 = 100% on).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDODutyCycle(byte channel, out ushort dutyCycle)
		{
			IoReturn retVal;
			// The duty cycle is only two bytes wide, so it decodes with ToUInt16.
			byte[] data = new byte[2];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_DUTY_CYCLE, channel, data);
			// Stays 0 on a failed read.
			dutyCycle = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				dutyCycle = BitConverter.ToUInt16(data, 0);
			}
			return retVal;
		}

		/// <summary>
		/// Sets the DO duty cycle register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDODutyCycle(byte channel, bool persistent)
		{
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_DUTY_CYCLE, channel, persistent);

			return retVal;
		}

		/// <summary>
		/// Sets the DO duty cycle register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="dutyCycle">Duty cycle in 0,1% resolution (1000 = 100% on).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDODutyCycle(byte channel, bool persistent, ushort dutyCycle)
		{
			IoReturn retVal;
			byte[] data = new byte[2];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// A ushort yields two bytes. For example, 500 (50.0 %) becomes F4 01.
			data = BitConverter.GetBytes(dutyCycle);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_DUTY_CYCLE, channel, persistent, data);
			return retVal;
		}

		/// <summary>
		/// Gets the DO on-hold register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="onHold">On hold time in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDOOnHold(byte channel, out uint onHold)
		{
			IoReturn retVal;
			// Four-byte little-endian register.
			byte[] data = new byte[4];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_HOLD, channel, data);
			onHold = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				onHold = BitConverter.ToUInt32(data, 0);
			}
			return retVal;
		}

		/// <summary>
		/// Sets the DO on-hold register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDOOnHold(byte channel, bool persistent)
		{
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_HOLD, channel, persistent);
			return retVal;
		}

		/// <summary>
		/// Sets the DO on-hold register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="onHold">On hold time in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDOOnHold(byte channel, bool persistent, uint onHold)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// For example, 100 ms is sent as 64 00 00 00.
			data = BitConverter.GetBytes(onHold);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_HOLD, channel, persistent, data);
			return retVal;
		}

		/// <summary>
		/// Gets the DO on-delay register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="onDelay">On delay time in milliseconds</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn GetParamDOOnDelay(byte channel, out uint onDelay)
		{
			IoReturn retVal;
			// Four-byte little-endian register.
			byte[] data = new byte[4];	
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			Cmd cmd = new Cmd();
			retVal = cmd.GetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_DELAY, channel, data);
			onDelay = 0;
			if (retVal == IoReturn.IO_RETURN_OK)
			{
				if (!BitConverter.IsLittleEndian)
					Array.Reverse(data);
				onDelay = BitConverter.ToUInt32(data, 0);
			}
			return retVal;
		}

		/// <summary>
		/// Sets the DO on-delay register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDOOnDelay(byte channel, bool persistent)
		{
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			IoReturn retVal;			
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_DELAY, channel, persistent);
			return retVal;
		}

		/// <summary>
		/// Sets the DO on-delay register
		/// </summary>
		/// <param name="channel">DO Channel to be configured.</param>
		/// <param name="persistent">If True, write value to persistent Memory (Flash).</param>
		/// <param name="onDelay">On delay time in milliseconds.</param>
		/// <returns> Command status</returns>
		///<exception cref="ixberel.IxbeRelException">Connection failure</exception>
		///<exception cref="ixberel.IxbeRelException">Channel number invalid</exception>	
		public IoReturn SetParamDOOnDelay(byte channel, bool persistent, uint onDelay)
		{
			IoReturn retVal;
			byte[] data = new byte[4];
			if (channel >= this.nrOfChannels || channel < this.nrOfDIChannels)
			{
				throw new System.ArgumentException("Channel out of range");
			}
			// For example, 1 ms is sent as 01 00 00 00.
			data = BitConverter.GetBytes(onDelay);
			if (!BitConverter.IsLittleEndian)
				Array.Reverse(data);
			Cmd cmd = new Cmd();
			retVal = cmd.SetParam(this.com, (ushort)LCDIDOParamAddress.DO_ON_DELAY, channel, persistent, data);
			return retVal;
		}

		/// <summary>
		/// Gets the device type
		/// </summary>
		/// <returns> DeviceType enum</returns>
		new public LucidControlDI4DO4.DeviceType GetDeviceType()
		{
			// Only valid once identification data has been read. Otherwise the method throws
			// instead of returning a guessed type.
			if (this.id.validData)
			{
				// Raw cast: an unknown id yields an enum value outside the named members rather
				// than an error.
				return (DeviceType)this.id.deviceType;
			}
			else
			{
				throw new System.InvalidOperationException("ID Data invalid");
			}
		}

		/// <summary>
		/// Returns the device type (name) as a string.
		/// </summary>
		/// <returns> End user name of the device</returns>
		new public string GetDeviceTypeName()
		{
			// Throws when the ID is not valid, but returns a fallback text for valid IDs that
			// match none of the known types.
			if (this.id.validData)
			{
				if (this.id.deviceType == (ushort)DeviceType.DI_5_DO_SSR)
					return _descDI_5_DO_SSR;
				if (this.id.deviceType == (ushort)DeviceType.DI_10_DO_SSR)
					return _descDI_10_DO_SSR;
				if (this.id.deviceType == (ushort)DeviceType.DI_24_DO_SSR)
					return _descDI_24_DO_SSR;	
			
				// Returned for a valid ID whose type is not one of the three known values.
				return "Not Identified";
			}
			throw new System.InvalidOperationException("ID Data invalid");
		}

		/// <summary>
		/// Class constructor, used with serial connection
		/// </summary>
		/// <param name="portName">Comport the device is connected to<para />e.g. COM1</param>
		/// <exception cref="ixberel.IxbeRelException">Failed to connect to device</exception>
		public LucidControlDI4DO4(string portName)
			: base(portName)
		{
			// These counts drive every range check in this class, so they must be set before any
			// channel call. Here they are set right after the base constructor.
			this.nrOfDIChannels = 4;		//provide number of channels	
			this.nrOfDOChannels = 4;		//provide number of channels	
			this.nrOfChannels = 8;			//provide number of channels	
		}

		/// <summary>
		/// Class constructor, used with Network connection
		/// </summary>
		/// <param name="comInterface">TCP ComInterface of the device</param>
		/// <exception cref="ixberel.IxbeRelException">Failed to connect to device</exception>
		internal LucidControlDI4DO4(ComInterface comInterface) : base(comInterface)
		{
			// Same channel layout as the serial constructor: inputs 0-3, outputs 4-7.
			this.nrOfDIChannels = 4;		//provide number of channels	
			this.nrOfDOChannels = 4;		//provide number of channels	
			this.nrOfChannels = 8;			//provide number of channels	
		}

		/// <summary>
		/// Internal constructor for an existing Com. The channel counts must match the other
		/// constructors.
		/// </summary>
		internal LucidControlDI4DO4(Com com) : base(com)
		{
			this.nrOfDIChannels = 4;		//provide number of channels	
			this.nrOfDOChannels = 4;		//provide number of channels	
			this.nrOfChannels = 8;			//provide number of channels	
		}
	}
}
