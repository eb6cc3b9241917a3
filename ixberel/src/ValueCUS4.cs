using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Holds a current as a signed 32-bit count of µA. Every setter updates the double in A along
    /// with it.
    /// </summary>
    public class ValueCUS4 : Value
    {
        //Value internal data
        /* current value in µA */
        private int value;

        //Other class data
        private double current;

        /* Mehtod to get current value */
        public double GetCurrent()
        {
            return current;
        }

        /* method to set current value (without value calculation)*/
        private void SetValue(int value)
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
        private int CalcValue(double current)
        {
            // Truncates toward zero, so 1.5 A gives 1500000 µA. The product is first rounded to 6
            // decimals, so 0.000249 A (248.99999999999997 in double) gives 249 µA. Int32 limits
            // this to about ±2147 A, and larger inputs give an unspecified result from the
            // unchecked cast.
            current *= 1000000.0;   //A->µA
            return (int)Math.Round(current, 6);
        }

        /* method to calculate current */
        private double CalcCurrent(int value)
        {
            double calc = value;
            calc /= 1000000.0;		//µA->A
            return calc;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
            // Writes little-endian on every host, because big-endian hosts reverse the bytes
            // first.
            byte[] bytes = BitConverter.GetBytes(value);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            Array.Copy(bytes, 0, data, offset, size);
        }

        /* method to set value from serialized data */
        internal override void SetData(byte[] data, int offset)
        {
            // Throws if fewer than 4 bytes follow offset. The current is recomputed from the
            // decoded count.
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt32(bytes, 0);
            this.current = this.CalcCurrent(value);
        }

        /* Constructor by value */
        public ValueCUS4(int value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by current */
        public ValueCUS4(double current)
            : this()
        {
            this.SetCurrent(current);
        }

        /* default constructor */
        public ValueCUS4()
        {
            //Class values
            this.value = 0;
            this.current = 0.0;

            //Value precision
            this.size = 4;
            this.valueType = ValueType.VALUE_TYPE_CUS4;
        }
    }
}
