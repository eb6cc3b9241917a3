/*
 * Lists the two communication link kinds: serial port or network socket.
 */
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    /* Com type */
    public enum ComInterface
    {
        SERIAL,
        SOCKET
    }
}
