/*
 * Byte-sized operation codes that select a command: set, read or calibrate I/O, identify, get or
 * set parameters, and reset.
 */
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    internal enum Opc
    {
        OPC_SETIO = 0x40,
        OPC_SETIO_GROUP = 0x42,
        OPC_GETIO = 0x46,
        OPC_GETIO_GROUP = 0x48,
        OPC_CALIBIO = 0x52,
        OPC_GETID = 0xC0,
        OPC_SETPARAM = 0xA0,
        OPC_GETPARAM = 0xA2,
        OPC_RESET = 0xF0,
        OPC_INTERNAL = 0xFA,
    }
}
