using System;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /// <summary>
    /// One digital channel, serialized as a single byte: 0x01 for true and 0x00 for false.
    /// </summary>
    public class ValueDI1 : Value
    {
        //Value internal data
        /* digital value */
        private bool value;

        /* method to get digital input value */
        public bool GetValue()
        {
            return value;
        }

        /* method to set digital output value */
        public void SetValue(bool value)
        {
            this.value = value;
        }

        /* method to get value serialized */
        internal override void GetData(byte[] data, int offset)
        {
            byte digital;

            if (value)
            {
                digital = 0x01;
            }
            else
            {
                digital = 0x00;
            }

            data[offset] = digital;
        }

        /* method to set value from serialized data */
        internal override void SetData(byte[] data, int offset)
        {
            // Any nonzero byte reads as true, so 0x02 or 0xFF also mean on.
            if (data[offset] == 0x00)
            {
                value = false;
            }
            else
            {
                value = true;
            }
        }


        /* Constructor by value */
        public ValueDI1(bool value)
            : this()
        {
            this.SetValue(value);
        }

        /* default constructor */
        public ValueDI1()
        {
            //Class values
            this.SetValue(false);

            //Value precision
            this.size = 1;
            // VALUE_TYPE_NONE has the same number, 0x00, as VALUE_TYPE_DI1.
            this.valueType = ValueType.VALUE_TYPE_NONE;
        }
    }
}
