/*
 * Wraps a SerialPort as a Com transport fixed at 9600 baud, 8 data bits, one stop bit, no parity
 * and 5000 ms read and write timeouts. Open clears both buffers after connecting. Write discards
 * pending input before sending, so the following Read sees only what arrives afterwards. Read
 * keeps calling until the requested byte count is filled. A failed read or write closes the port
 * and rethrows as IOException, and bOpen mirrors that state for isOpened and SetPortName.
 */
using System;
using System.IO.Ports; 

namespace ixberel
{
    internal class Serial : Com 
    {
        private SerialPort serialPort;
        /// <summary>
        /// Set by Open, cleared by Close; SetPortName refuses to rename the port while it is true.
        /// </summary>
        private bool bOpen;

        public override int Write(byte[] data)
        {
            try
            {
                // Drops stale bytes so the next Read returns only the reply to this write.
                serialPort.DiscardInBuffer();
                serialPort.Write(data, 0, data.Length);
            }
            catch 
            {
                Close();
                throw new System.IO.IOException("Write Serial Port Error");
            }
            return data.Length;
        }

        public override int Read(byte[] data, int len)
        {
            int rb;
            int remain = len;
            try
            {
                while (remain > 0)
                {
                    // SerialPort.Read may return fewer bytes than asked; with len 6 and a first
                    // read of 4, remain becomes 2 and the next read fills offset 4.
                    rb = serialPort.Read(data, (len-remain), remain);
                    remain -= rb;
                }
            }
            catch (TimeoutException)
            {
                // The port is closed here, so the caller must Open again before the next transfer.
                Close();
                throw new System.IO.IOException("Read Serial Port Timeout");
            }
            catch
            {
                Close();
                throw new System.IO.IOException("Read Serial Port Error");
            }
            return len;
        }

        public override bool Open()
        {
            bool rc = true;
            int nrError = 0;
            while (true)
            {
                try
                {
                    serialPort.Open();
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    rc = true;
                }
                catch
                {
                    nrError++;
                    // Attempts one and two retry at once; the third failure throws, so Open never
                    // returns false.
                    if (nrError < 3)
                    {
                        continue;
                    }
                    rc = false;
                    throw new System.IO.IOException("Unable to open Serial Port");
                }
                break;
            }
            bOpen = rc;
            return rc;
        }

        public override bool Close()
        {
            bool rc = true;
            try
            {
                serialPort.Close();
                bOpen = false;
            }
            catch
            {
                // Marked closed even when SerialPort.Close fails.
                bOpen = false;
                throw new System.IO.IOException("Unable to close Serial Port");
            }
            return rc;
        }

        public override bool isOpened()
        {
            return bOpen;
        }

        public bool SetPortName(string portName)
        {
            if (!bOpen)
            {
                try
                {
                    serialPort.PortName = portName;
                }
                catch
                {
                    bOpen = false;
                    throw new System.IO.IOException("Unable to set comport name: " + portName);
                }
            }
            else
            {
                throw new System.IO.IOException("Unable to set comport name: " + portName + " Port is open");
            }

            return true;
        }

        public override bool SetReadTimeout(int timeout)
        {
            try
            {
                serialPort.ReadTimeout = timeout;
            }
            catch
            {
                throw new System.IO.IOException("Unable to set read timeout: " + timeout.ToString());
            }
            return true;
        }       

        public String GetPortName()
        {
            return serialPort.PortName;
        }

        private void SerialPortInit()
        {
            serialPort.BaudRate = 9600;
            serialPort.DataBits = 8;
            serialPort.StopBits = StopBits.One;
            serialPort.Parity = Parity.None;
            serialPort.ReadTimeout = 5000;
            serialPort.WriteTimeout = 5000;

        }
        public Serial(string app, string portName)
        {
            serialPort = new SerialPort(portName);
            SerialPortInit();
        }

        public Serial()
        {
            serialPort = new SerialPort();
            SerialPortInit();
        }

    }
}
