using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Temperature as a signed 16-bit count of 0.1 °C, covering -3276.8 to 3276.7 °C. Every setter
    /// updates the double in °C along with it.
    /// </summary>
    public class ValueTMS2 : Value
    {
        //Value internal data
        /* temperature in 1/10°C */
        private Int16 value;

        //Other class data
        private double temperature;

        /* mehtod to return temperature value */
        public double GetTemperature()
        {
            return temperature;
        }

        /* method to set temperature value (without value calculation)*/
        private void SetValue(Int16 value)
        {
            this.value = value;
            this.temperature = this.CalcTemperature(value);
        }

        /* method to set temperature (with value calculation)*/
        public void SetTemperature(double temperature)
        {
            this.temperature = temperature;
            this.value = this.CalcValue(temperature);
        }

        /* method to calculate value */
        private Int16 CalcValue(double temperature)
        {
            // Truncates toward zero for both signs, so 21.57 °C gives 215 and -21.57 °C gives
            // -215. A product that lands just under a whole number drops one count.
            temperature *= 10.0;   //°C->1/10°C
            return (Int16)temperature;
        }

        /* method to calculate temperature */
        private double CalcTemperature(Int16 value)
        {
            double calc = value;
            calc /= 10.0;		//1/10°C -> °C
            return calc;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
            // Two bytes, little-endian on every host, because big-endian hosts reverse first.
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
            // Throws if fewer than 2 bytes follow offset. The temperature is recomputed from the
            // decoded count.
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            this.value = BitConverter.ToInt16(bytes, 0);
            this.temperature = this.CalcTemperature(value);
        }

        /* Constructor by value */
        public ValueTMS2(Int16 value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by temperature */
        public ValueTMS2(double temperature)
            : this()
        {
            this.SetTemperature(temperature);
        }

        /* default constructor */
        public ValueTMS2()
        {
            //Class values
            this.value = 0;
            this.temperature = 0.0;

            //Value precision
            this.size = 2;
            this.valueType = ValueType.VALUE_TYPE_TMS2;
        }
    }
}
