using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Voltage as a signed 32-bit count of µV, covering about ±2147 V. Every setter updates the
    /// double in V along with it.
    /// </summary>
    public class ValueVOS4 : Value
    {
        //Value internal data
        /* voltage value in µV */
        private int value;

        //Other class data
        private double voltage;

        /* method to get voltage value */
        public double GetVoltage()
        {
            return voltage;
        }

        /* method to set voltage value (without value calculation)*/
        private void SetValue(int value)
        {
            this.value = value;
            this.voltage = this.CalcVoltage(value);
        }

        /* method to set voltage (with value calculation)*/
        public void SetVoltage(double voltage)
        {
            this.voltage = voltage;
            this.value = this.CalcValue(voltage);
        }

        /* method to calculate value */
        private Int32 CalcValue(double voltage)
        {
            // Truncates toward zero, so 1.5 V gives 1500000 µV. The product is first rounded to 6
            // decimals, so 0.000249 V (248.99999999999997 in double) gives 249. Above about
            // 2147.48 V, the unchecked cast gives an unspecified result.
            voltage *= 1000000.0;   //V -> µV
            return (Int32)Math.Round(voltage, 6);
        }

        /* method to calculate voltage */
        private double CalcVoltage(Int32 value)
        {
            double calc = value;
            calc /= 1000000.0;		//µV->V
            return calc;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
            // Four bytes, little-endian on every host, because big-endian hosts reverse first.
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
            // Throws if fewer than 4 bytes follow offset. The voltage is recomputed from the
            // decoded count.
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt32(bytes, 0);
            this.voltage = this.CalcVoltage(value);
        }

        /* Constructor by value */
        public ValueVOS4(int value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by voltage */
        public ValueVOS4(double voltage)
            : this()
        {
            this.SetVoltage(voltage);
        }

        /* default constructor */
        public ValueVOS4()
        {
            //Class values
            this.value = 0;
            this.voltage = 0.0;

            //Value precision
            this.size = 4;
            this.valueType = ValueType.VALUE_TYPE_VOS4;
        }
    }
}
