using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Temperature as a signed 32-bit count of 0.01 °C. Every setter updates the double in °C along
    /// with it.
    /// </summary>
    public class ValueTMS4 : Value
    {
        //Value internal data
        /* temperature in 1/100°C */
        private int value;

        //Other class data
        private double temperature;

        /* method to get temperature value */
        public double GetTemperature()
        {
            return temperature;
        }

        /* method to set temperature value (without value calculation)*/
        private void SetValue(int value)
        {
            this.value = value;
            this.temperature = this.CalcTemperature(value);
        }

        /* method to set temperature (with value calculation)*/
        private void SetTemperature(double temperature)
        {
            // Private, so a temperature can only be given from outside through the double
            // constructor.
            this.temperature = temperature;
            this.value = this.CalcValue(temperature);
        }

        /* method to calculate value */
        private Int32 CalcValue(double temperature)
        {
            // Truncates toward zero, so 21.567 °C gives 2156. The product is first rounded to 6
            // decimals: 0.29 times 100 is 28.999999999999996 in double, and it becomes 29.
            temperature *= 100.0;   //°C->1/100°C
            return (Int32)Math.Round(temperature, 6);
        }

        /* method to calculate temperature */
        private double CalcTemperature(Int32 value)
        {
            double calc = value;
            calc /= 100.0;		//1/100°C -> °C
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
            // Throws if fewer than 4 bytes follow offset. The temperature is recomputed from the
            // decoded count.
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt32(bytes, 0);
            this.temperature = this.CalcTemperature(value);
        }

        /* Constructor by value */
        public ValueTMS4(int value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by temperature */
        public ValueTMS4(double temperature)
            : this()
        {
            this.SetTemperature(temperature);
        }

        /* default constructor */
        public ValueTMS4()
        {
            //Class values
            this.value = 0;
            this.temperature = 0.0;

            //Value precision
            this.size = 4;
            this.valueType = ValueType.VALUE_TYPE_TMS4;
        }
    }
}
