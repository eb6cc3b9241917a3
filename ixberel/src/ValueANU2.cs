using System;
using System.Linq;
using System.Text;

namespace ixberel {
	/// <summary>
	/// Analog unsigned integer 16bit
	/// </summary>
	public class ValueANU2 : Value {
		/// <summary>
		/// Value
		/// </summary>
		private ushort value;

		/// <summary>
		/// Gets the current value
		/// </summary>
		/// <returns>Current value</returns>
		public int GetValue() {
			return this.value;
		}

		/// <summary>
		/// Sets the value
		/// </summary>
		/// <param name="value">Value</param>
		public void SetValue(ushort value) {
			this.value = value;
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		internal override void GetData(byte[] data, int offset) {
			byte[] bytes = System.BitConverter.GetBytes(value);

			// Frames are little-endian, so on a big-endian host the bytes are swapped; for example
			// 0x1234 is sent as 0x34 then 0x12.
			if (!System.BitConverter.IsLittleEndian)
				Array.Reverse(bytes);

			// Copies exactly size bytes, so data needs at least offset plus two bytes.
			Array.Copy(bytes, 0, data, offset, size);
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		internal override void SetData(byte[] data, int offset) {
			// Reads size bytes starting at offset; size is 2 here, which matches what ToUInt16
			// needs.
			byte[] bytes = new byte[size];
			Array.Copy(data, offset, bytes, 0, size);

			if (!System.BitConverter.IsLittleEndian)
				Array.Reverse(bytes);

			value = System.BitConverter.ToUInt16(bytes, 0);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="value">Value</param>
		public ValueANU2(ushort value)
			: this() {
			SetValue(value);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ValueANU2() {
			SetValue(0);
			// Set after SetValue; GetData and SetData both depend on this width.
			size = 2;
			valueType = ValueType.VALUE_TYPE_ANU2;
		}
	}
}
