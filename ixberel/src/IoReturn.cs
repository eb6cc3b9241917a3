/*
 * Byte-sized status codes for I/O requests: zero means success, and values from 0xA0 upward report
 * a failure.
 */
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    public enum IoReturn
    {
            IO_RETURN_OK = 0x00,
            /* 0x0N: general stuff */

            /* 0xAN: io errors */
            IO_RETURN_NSUP = 0xA0,
            /// <summary>
            /// Invalid-input codes run from 0xB0 in steps of two.
            /// </summary>
            IO_RETURN_INV_LENGTH = 0xB0,
            IO_RETURN_INV_P1 = 0xB2,
            IO_RETURN_INV_P2 = 0xB4,
            IO_RETURN_INV_VALUE = 0xB6,
            IO_RETURN_INV_IOCH = 0xB8,
            IO_RETURN_INV_PARAM = 0xBA,
            IO_RETURN_INV_DATA = 0xC0,
            IO_RETURN_ERR_EXEC = 0xD0,
            IO_RETURN_ERR_INTERNAL = 0xFF,
    };
}
