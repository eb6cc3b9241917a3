/*
 * Codes that tag each Value subclass; the shown subclasses with 2 or 4 in their name set their
 * size to that many bytes.
 */
using System;
using ixberel.Properties;
using System.IO.Ports;
using System.Net.Sockets;

namespace ixberel
{
    internal enum ValueType
    {
            VALUE_TYPE_NONE = 0x00,
            /// <summary>
            /// Equals NONE (0x00), so the two cannot be told apart; ValueDI1 assigns NONE.
            /// </summary>
            VALUE_TYPE_DI1 = 0x00,
            VALUE_TYPE_CNT2 = 0x0A,
            /* VoltageCurrent V1 */
            VALUE_TYPE_ANU2 = 0x10,
            VALUE_TYPE_VOU2 = 0x1A,
            VALUE_TYPE_VOU4 = 0x1B,
            VALUE_TYPE_VOS2 = 0x1C,
            VALUE_TYPE_VOS4 = 0x1D,
            /* CurrentSource V1*/
            VALUE_TYPE_CUS2 = 0x22,
            VALUE_TYPE_CUS4 = 0x23,
            /* TemperatureIR V1*/
            VALUE_TYPE_TMS2 = 0x40,
            VALUE_TYPE_TMS4 = 0x41,
            /* VoltageCurrent V2 */
            VALUE_TYPE_RMU2 = 0x50,
    };
}
