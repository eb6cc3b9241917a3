using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Holds a current as a signed 16-bit count of mA. Every setter updates both value and current,
    /// so the two always stay in step.
    /// </summary>
    public class ValueCUS2 : Value
    {
        //Value internal data
        /* current value in mA */
        private Int16 value;

        //Other class data
        private double current;

        /* method to return current value */
        public double GetCurrent()
        {
            return current;
        }

        /* method to set current value */
        private void SetValue(Int16 value)
        {
            this.value = value;
            this.current = this.CalcCurrent(value);
        }

        /* method to set current */
        public void SetCurrent(double current)
        {
            this.current = current;
            this.value = this.CalcValue(current);
        }

        /* method to calculate current in A */
        private Int16 CalcValue(double current)
        {
            // Truncates toward zero, so 1.2345 A gives 1234 mA. The product is first rounded to 6
            // decimals, so 1.001 A (1000.9999999999999 in double) gives 1001 mA. Only about
            // ±32.767 A fits in Int16, and beyond that the unchecked cast gives an unspecified result.
            current *= 1000.0;  	//A->mA
            return (Int16)Math.Round(current, 6);
        }

        /* method to calculate current */
        private double CalcCurrent(Int16 value)
        {
            double calc = value;
            calc /= 1000.0;		//mA->A
            return calc;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
            // Big-endian hosts reverse the bytes first, so the output is little-endian on every
            // host.
            byte[] bytes = BitConverter.GetBytes(value);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Copies `size` bytes, which the default constructor set to 2. This throws if data has
            // fewer than 2 bytes after offset.
            Array.Copy(bytes, 0, data, offset, size);
        }

        /* method to set value from serialized data */
        internal override void SetData(byte[] data, int offset)
        {
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt16(bytes, 0);
            this.current = this.CalcCurrent(value);
        }

        /* Constructor by value */
        public ValueCUS2(Int16 value)
            : this()
        {
            // this() has already set size and valueType before the value is stored.
            this.SetValue(value);
        }

        /* Constructor by current */
        public ValueCUS2(double current)
            : this()
        {
            this.SetCurrent(current);
        }

        /* default constructor */
        public ValueCUS2()
        {
            //Class values
            this.value = 0;
            this.current = 0.0;

            //Value precision
            this.size = 2;
            this.valueType = ValueType.VALUE_TYPE_CUS2;
        }
    }
}
