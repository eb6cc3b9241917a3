using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Voltage as a signed 16-bit count of mV, so at most about ±32.767 V. Every setter updates the
    /// double in V along with it.
    /// </summary>
    public class ValueVOS2 : Value
    {
        //Value internal data
        /* voltage value in mV */
        private Int16 value;

        //Other class data
        private double voltage;

        /* method to return voltage value */
        public double GetVoltage()
        {
            return voltage;
        }

        /* method to set voltage value */
        private void SetValue(Int16 value)
        {
            this.value = value;
            this.voltage = this.CalcVoltage(value);
        }

        /* method to set voltage */
        public void SetVoltage(double voltage)
        {
            this.voltage = voltage;
            this.value = this.CalcValue(voltage);
        }

        /* method to calculate voltage */
        private Int16 CalcValue(double voltage)
        {
            // Truncates toward zero, so 1.25 V gives 1250 and -0.0015 V gives -1. The product is
            // first rounded to 6 decimals, so 1.001 V (1000.9999999999999 in double) gives 1001.
            // Beyond the Int16 range, the unchecked cast gives an unspecified result.
            voltage *= 1000.0;  	//V->mV
            return (Int16)Math.Round(voltage, 6);
        }

        /* method to calculate voltage */
        private double CalcVoltage(Int16 value)
        {
            double calc = value;
            calc /= 1000.0;		//mV->V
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
            // Throws if fewer than 2 bytes follow offset. The voltage is recomputed from the
            // decoded count.
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt16(bytes, 0);
            this.voltage = this.CalcVoltage(value);
        }

        /* Constructor by value */
        public ValueVOS2(Int16 value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by voltage */
        public ValueVOS2(double voltage)
            : this()
        {
            this.SetVoltage(voltage);
        }

        /* default constructor */
        public ValueVOS2()
        {
            //Class values
            this.value = 0;
            this.voltage = 0.0;

            //Value precision
            this.size = 2;
            this.valueType = ValueType.VALUE_TYPE_VOS2;
        }
    }
}
