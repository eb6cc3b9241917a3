using System;

namespace ixberel {
	/// <summary>
	/// Abstract value class
	/// </summary>
	public abstract class Value {
		/// <summary>
		/// Channel
		/// </summary>
		internal byte channel;

		/// <summary>
		/// Size
		/// </summary>
		internal byte size;

		/// <summary>
		/// Value type
		/// </summary>
		internal ValueType valueType;

		/// <summary>
		/// Sets the data
		/// </summary>
		/// <param name="data">Source data</param>
		/// <param name="offset">Source data start index</param>
		internal abstract void SetData(byte[] data, int offset);
		/// <summary>
		/// Gets the data
		/// </summary>
		/// <param name="data">Target data</param>
		/// <param name="offset">Target data start index</param>
		internal abstract void GetData(byte[] data, int offset);

		/// <summary>
		/// Constructor
		/// </summary>
		protected Value() {
		}
	}
}
