using System;
using System.Text;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// Resistance as an unsigned 16-bit count of 0.1 kOhm, covering 0 to 6553.5 kOhm. Every setter
    /// updates the double in kOhm along with it.
    /// </summary>
    public class ValueRMU2 : Value
    {
        //Value internal data
        /* resistance 1/10 kOhm */
        private UInt16 value;

        //Other class data
        private double resistance;

        /* method to return resitance value */
        public double GetResistance()
        {
            return resistance;
        }

        /* method to set resistance value */
        private void SetValue(UInt16 value)
        {
            this.value = value;
            this.resistance = this.CalcResistance(value);
        }

        /* method to set resistance */
        private void SetResistance(double resistance)
        {
            // Private, so a resistance can only be given from outside through the double
            // constructor.
            this.resistance = resistance;
            this.value = this.CalcValue(resistance);
        }

        /* method to calculate resistance */
        private UInt16 CalcValue(double resistance)
        {
            // Truncates toward zero, so 12.34 kOhm gives 123. Negative input, or anything above
            // 6553.5 kOhm, gives an unspecified result from the unchecked cast.
            resistance *= 10.0;  	//kOhm->1/10 kOhm
            return (UInt16)resistance;
        }

        /* method to calculate resistance */
        private double CalcResistance(int value)
        {
            // The UInt16 widens to int without loss, so 65535 gives 6553.5 kOhm.
            double calc = value;
            calc /= 10.0;		    //1/10 kOhm->kOhm
            return calc;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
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
            byte[] bytes = new byte[size];
            Array.Copy(data, offset, bytes, 0, size);

            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }

            // Decodes as unsigned, so bytes 0xFF 0xFF give 65535 and never a negative value.
            this.value = BitConverter.ToUInt16(bytes, 0);
            this.resistance = this.CalcResistance(value);
        }

        /* Constructor by value */
        public ValueRMU2(UInt16 value)
            : this()
        {
            this.SetValue(value);
        }

        /* Constructor by resistsance */
        public ValueRMU2(double resistance)
            : this()
        {
            this.SetResistance(resistance);
        }

        /* default constructor */
        public ValueRMU2()
        {
            //Class values
            this.SetValue(0);

            //Value precision
            this.size = 2;
            this.valueType = ValueType.VALUE_TYPE_RMU2;
        }
    }
}
