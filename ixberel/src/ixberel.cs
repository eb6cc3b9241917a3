/*
 * Sends requests to a device and reads its replies over an abstract Com transport, using a small
 * framed byte protocol. LucidControl is the public entry point. Each of its operations creates a
 * Cmd, which builds a TxCmd frame (opcode, p1, optional p1a, p2, length byte, payload) and writes
 * it. It then reads the reply with an RxCmd (status byte, length byte, payload) and turns the
 * status byte into an IoReturn. Every exchange is one write followed by one read on the same Com,
 * so each request must finish before the next starts. Identity data from Identify is cached in a
 * LucidControlId, and its getters throw until a successful Identify marks it valid; Close marks it
 * invalid again.
 */
using System;
using System.IO.Ports;
using System.Diagnostics;
using System.Net.Sockets;




namespace ixberel
{
    /// <summary>
    /// One outgoing request frame. It is immutable after construction: every field is set only by a
    /// constructor, so GetTxData returns the same bytes each time it is called.
    /// </summary>
    internal class TxCmd
    {
        /// <summary>
        /// Transport that Transmit writes the frame to.
        /// </summary>
        private Com com;
        private Opc opc;
        /// <summary>
        /// True only when a constructor taking p1a was used; it makes GetTxData insert p1a and use
        /// a 5-byte header instead of a 4-byte one.
        /// </summary>
        private bool useP1a;
        private byte p1;
        private byte p1a;
        private byte p2;
        /// <summary>
        /// Payload, never null after construction; the constructors without data store an empty
        /// array, so the length byte on the wire is 0.
        /// </summary>
        private byte[] data;
        

        /// <summary>
        /// Copies the caller's array into a new one, so later changes to that array do not alter
        /// the frame; a null array throws at data.Length.
        /// </summary>
        internal TxCmd(Com com, Opc opc, byte p1, byte p2, byte[] data)
        {
            this.com  = com;
            this.opc  = opc;
            this.p1   = p1;
            this.p2   = p2;
            this.data = new byte[data.Length];
            Array.Copy(data, this.data, data.Length);
        }

        /// <summary>
        /// Same as the four-argument data constructor, plus p1a, which sets useP1a so the extra
        /// byte is sent after p1.
        /// </summary>
        internal TxCmd(Com com, Opc opc, byte p1, byte p1a, byte p2, byte[] data)
        {
            this.com = com;
            this.opc = opc;
            this.p1  = p1;
            this.p2  = p2;
            this.p1a = p1a;
            this.useP1a = true;
            this.data = new byte[data.Length];
            Array.Copy(data, this.data, data.Length);
        }

        /// <summary>
        /// Header-only frame: the empty payload makes GetTxData emit exactly 4 bytes.
        /// </summary>
        internal TxCmd(Com com, Opc opc, byte p1, byte p2)
        {
            this.com = com;
            this.opc = opc;
            this.p1  = p1;
            this.p2  = p2;
            this.data = new byte[0];  
        }


        /// <summary>
        /// Header-only frame with p1a, which makes GetTxData emit exactly 5 bytes.
        /// </summary>
        internal TxCmd(Com com, Opc opc, byte p1, byte p1a, byte p2)
        {
            this.com = com;
            this.opc = opc;
            this.p1  = p1;
            this.p2  = p2;
            this.p1a = p1a;
            this.useP1a = true;
            this.data = new byte[0];
        }

        /// <summary>
        /// Lays out opc, p1, optional p1a, p2, payload length, then the payload. Example: without
        /// p1a and with a 3-byte payload, the array is 7 bytes long, with opc at 0, p1 at 1, p2 at
        /// 2, the value 3 at index 3, and the data at 4 to 6; with p1a the same payload gives 8
        /// bytes.
        /// </summary>
        internal byte[] GetTxData()
        {
            byte[] txData;
            byte cnt = 0;

            if (this.useP1a == true) {
                txData = new byte[this.data.Length + 5];
                txData[cnt++] = (byte)this.opc;
                txData[cnt++] = this.p1;
                txData[cnt++] = this.p1a;
            }
            else {
                txData = new byte[this.data.Length + 4];
                txData[cnt++] = (byte)this.opc;
                txData[cnt++] = this.p1;              
            }
            txData[cnt++] = this.p2;
            // The payload length goes out as a single byte, so the cast keeps only its low 8 bits.
            txData[cnt++] = (byte)this.data.Length;
            // cnt now points just past the length byte (4 or 5), which is where the payload
            // starts.
            Array.Copy(this.data, 0, txData, cnt, this.data.Length);
            return txData; 
        }
                
        /// <summary>
        /// Builds the frame once to write it and once more to get its length; both builds give
        /// identical bytes. Returns true only if Com.Write reports the full frame length. Callers
        /// in Cmd go on to Receive whatever this returns.
        /// </summary>
        internal bool Transmit()
        {

            if (this.com.Write(GetTxData()) == this.GetTxData().Length)
                return true;
            else
                return false;
        }
    }


    /// <summary>
    /// Reads one reply from the transport. Each Cmd method creates a new one per request, so no
    /// reply state carries over between requests.
    /// </summary>
    internal class RxCmd
    {
        private Com com;        
        /// <summary>
        /// Reply payload. It stays null unless the status byte is 0 and the length byte is
        /// non-zero, so status-only replies leave it null.
        /// </summary>
        public byte[] data;
        /// <summary>
        /// Two-byte reply header (status, length); null before Receive runs and after a failed
        /// read.
        /// </summary>
        private byte[] header;

        internal RxCmd(Com com)
        {
            this.com = com;                       
        }

        /// <summary>
        /// A reply starts with a 2-byte header: a status byte, then the payload length. Returns the
        /// total number of bytes read, or -1 when the header or the payload could not be read in
        /// full; the header is then dropped, so the status is IO_RETURN_ERR_INTERNAL.
        /// </summary>
        internal Int32 Receive()
        {
            // Example: header {0, 4} followed by 4 payload bytes returns 6; header {0, 0} returns
            // 2 and leaves data null; a non-zero status byte returns 2 without reading any
            // payload.
            Int32 bytesRead = 0;
            this.header = new byte[2];
            if (this.com.Read(this.header, this.header.Length) == this.header.Length)
            {
                bytesRead += this.header.Length;
                Debug.WriteLine("Header " + this.header[0].ToString() + " " + this.header[1].ToString());
                // A payload is read only when the status byte is 0.
                if (this.header[0] == 0)
                {
                    if (this.header[1] != 0)
                    {
                        Debug.WriteLine("Allocate RX data " + this.header[1].ToString() + " Bytes");
                        // The buffer is sized from the length byte, so it holds 0 to 255 bytes.
                        this.data = new byte[this.header[1]];                                                                      
                        if (this.com.Read(this.data, this.header[1]) == this.header[1])
                        {
                            bytesRead += this.header[1];
                            Debug.WriteLine("Read Payload Bytes: "+ bytesRead.ToString());
                        }
                        else
                        {
                            Debug.WriteLine("Read Payload Error: " + bytesRead.ToString());
                            bytesRead = -1;
                            this.header = null;
                        }
                    }                    
                }
                
            }
            else
            {
                bytesRead = -1;
                this.header = null;
            }
            Debug.WriteLineIf(this.data == null, "RX receive data is null, Return " + bytesRead.ToString());
            return bytesRead;
        }

        /// <summary>
        /// The status comes from the first header byte. If Receive never set the header or dropped
        /// it, the indexing throws, and the catch maps that to IO_RETURN_ERR_INTERNAL.
        /// </summary>
        internal IoReturn GetStatusCode()
        {
            IoReturn retVal;
            try
            {
                retVal = (IoReturn)this.header[0];
            }
            catch
            {
                retVal = IoReturn.IO_RETURN_ERR_INTERNAL;
            }
            return retVal;
        }
    }

    /// <summary>
    /// Runs each protocol operation as one request/reply exchange: build a TxCmd, Transmit, create
    /// an RxCmd, Receive, then read the status. The return values of Transmit and Receive are not
    /// checked here; a failed read shows up only through GetStatusCode. Reply payloads are decoded
    /// only when the status is IO_RETURN_OK.
    /// </summary>
    internal class Cmd
    {
        /// <summary>
        /// Holds the last request and reply, replaced on every call, so a Cmd instance handles one
        /// exchange at a time.
        /// </summary>
        private TxCmd txCmd;
        private RxCmd rxCmd;

        /// <summary>
        /// Sends the channel as p1 and the value type code as p2, with no payload. On success the
        /// Value decodes itself from offset 0 of the reply payload.
        /// </summary>
        internal IoReturn GetIo(Com com, byte channel, Value value)
        {
            IoReturn retVal;

            byte op2 = (byte)value.valueType;
            this.txCmd = new TxCmd(com, Opc.OPC_GETIO, channel, op2);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                value.SetData(this.rxCmd.data, 0); 
            }
            return retVal;
        }

        /// <summary>
        /// Encodes the selected channels as a bitmask: bits 0 to 6 go into p1, and when any higher
        /// bit is set, bit 7 of p1 is raised and bits 7 to 13 go into p1a. Example: only channel 8
        /// selected gives mask 0x100, so p1 = 0x80 and p1a = (0x100 &gt;&gt; 7) &amp; 0x7F = 2.
        /// Channels 0 and 2 give mask 5, which fits in p1, so a 4-byte header is sent. The value
        /// type of values[0] is used for every channel.
        /// </summary>
        internal IoReturn GetIoGroup(Com com, bool[] channels, Value[] values)
        {
            IoReturn retVal;
            byte i;
            byte j;
            UInt32 channelMask = 0;
            byte channelMaskLower = 0;
            byte channelMaskHigher = 0;
                        
            
            for (i = 0; i < channels.Length; i++)
            {
                if (channels[i] == true)
                {
                    // The shift is done on int and then widened to UInt32, so channel i sets bit
                    // i.
                    channelMask |= (UInt32)(1 << i);
                }
            }
            
            channelMaskLower = (byte)(channelMask & 0x7F);

            // Any set bit above bit 6 makes the mask larger than 0x7F, which switches to the
            // five-byte header that carries p1a.
            if (channelMask > 0x7F)
            {
                channelMaskLower |= 0x80;
                channelMaskHigher = (byte)((channelMask >> 7) & 0x7F);
                this.txCmd = new TxCmd(com, Opc.OPC_GETIO_GROUP, channelMaskLower, channelMaskHigher, (byte)values[0].valueType);                                
            }
            else
            {
                this.txCmd = new TxCmd(com, Opc.OPC_GETIO_GROUP, channelMaskLower, (byte)values[0].valueType);                
            }                       
                                   
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                // j counts only the selected channels, because the reply packs their values back
                // to back in channel order with no gaps. Example: channels 0 and 2 selected with a
                // value size of 2 read at offsets 0 and 2.
                j = 0;
                for (i = 0; i < channels.Length; i++)
                {
                    if (channels[i] == false)
                        continue;

                    Debug.WriteLineIf(this.rxCmd.data == null, "GetIo RX data is null");

                    // values is indexed by channel number, not by selection order, so it must be
                    // at least as long as channels.
                    values[i].channel = i;

                    values[i].SetData(this.rxCmd.data, (values[i].size * j++)); //j acces the rxData bytes
                }                               
            }
            return retVal;
        }

        /// <summary>
        /// Serializes the value into exactly value.size bytes and sends them as the payload, with
        /// the channel as p1 and the value type as p2.
        /// </summary>
        internal IoReturn SetIo(Com com, byte channel, Value value)
        {            
            byte[] txData = new byte[value.size];
            value.GetData(txData, 0);            
            this.txCmd = new TxCmd(com, Opc.OPC_SETIO, channel, (byte)value.valueType, txData);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            return this.rxCmd.GetStatusCode();
        }

        /// <summary>
        /// Uses the same mask encoding as GetIoGroup. The payload concatenates the selected values
        /// in channel order, in the same packed layout GetIoGroup reads back.
        /// </summary>
        internal IoReturn SetIoGroup(Com com, bool[] channels, Value[] values)
        {
            Int32 numberOfChannels = 0;
            Int32 i;
            Int32 j = 0;
            UInt32 channelMask = 0;
            byte channelMaskLower = 0;
            byte channelMaskHigher = 0;
                      
                        
            for (i = 0; i < channels.Length; i++)
            {
                if (channels[i] == true)
                {                    
                    channelMask |= ((UInt32)1 << i);
                    numberOfChannels++;
                }
            }

            channelMaskLower = (byte)(channelMask & 0x7F);
            
            // The buffer is sized from values[0].size times the number of selected channels, so
            // every selected value is expected to have that same size.
            byte[] txData = new byte[numberOfChannels * values[0].size];            
            
            for (i = 0; i < channels.Length; i++)
            {
                if (channels[i] == true)
                {
                    values[i].GetData(txData, j);
                    j += values[i].size;
                }
            }   
         
            
            // Same threshold as GetIoGroup: bits above 6 go into p1a, and bit 7 of p1 announces
            // that p1a is present.
            if (channelMask > 0x7f)
            {
                channelMaskLower |= 0x80;
                channelMaskHigher = (byte)((channelMask >> 7) & 0x7F);
                this.txCmd = new TxCmd(com, Opc.OPC_SETIO_GROUP, channelMaskLower, channelMaskHigher, (byte)values[0].valueType, txData);
            }
            else
            {
                this.txCmd = new TxCmd(com, Opc.OPC_SETIO_GROUP, channelMaskLower, (byte)values[0].valueType, txData);
            }                      
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();

            return this.rxCmd.GetStatusCode();
        }        

        /// <summary>
        /// Sends the 16-bit parameter address as a two-byte little-endian payload, with the channel
        /// as p1 and p2 = 0. On success it copies data.Length bytes of the reply into the caller's
        /// buffer, so the size of that buffer decides how many reply bytes are taken. Example:
        /// address 0xA000 is sent as {0x00, 0xA0}.
        /// </summary>
        internal IoReturn GetParam(Com com, UInt16 pAddress, byte channel, byte[] data)
        {
            IoReturn retVal;
            byte[] pAddressBytes;
            pAddressBytes = BitConverter.GetBytes(pAddress);
            // BitConverter gives bytes in host order; reversing them on big-endian hosts makes the
            // wire order little-endian on every host.
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(pAddressBytes);
            this.txCmd = new TxCmd(com, Opc.OPC_GETPARAM, channel, 0, pAddressBytes);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            if (retVal == IoReturn.IO_RETURN_OK)
            {                
                Array.Copy(this.rxCmd.data, 0, data, 0, data.Length); 
            }
            return retVal;
        }

        /// <summary>
        /// Variant without a value: p2 starts at 1, and bit 7 is added for persistent, giving 0x81.
        /// The payload is only the little-endian address.
        /// </summary>
        internal IoReturn SetParam(Com com, UInt16 pAddress, byte channel, bool persistent)
        {
            IoReturn retVal;
            byte[] pAddressBytes = new byte[2];
            byte  txP2 = 1;

            if (persistent == true)
            {
                txP2 |= 0x80;
            }
            pAddressBytes = BitConverter.GetBytes(pAddress);
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(pAddressBytes);
            this.txCmd = new TxCmd(com, Opc.OPC_SETPARAM, channel, txP2, pAddressBytes);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            return retVal;
        }

        /// <summary>
        /// Variant with a value: p2 is 0, or 0x80 when persistent. The payload is the little-endian
        /// address followed by the data. Example: CTRL_FLAGS with flags {0x11} sends {0x00, 0xA0,
        /// 0x11}.
        /// </summary>
        internal IoReturn SetParam(Com com, UInt16 pAddress, byte channel, bool persistent, byte[] data)
        {
            IoReturn retVal;            
            byte[] txData  = new byte[data.Length + 2];
            byte[] pAddressBytes = new byte[2];
            byte txP2 = 0;
                        
            if (persistent == true)
            {
                txP2 |= 0x80;
            }
            pAddressBytes = BitConverter.GetBytes(pAddress);
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(pAddressBytes);
            Array.Copy(pAddressBytes, 0, txData, 0, 2);
            Array.Copy(data, 0, txData, 2, data.Length);
            this.txCmd = new TxCmd(com, Opc.OPC_SETPARAM, channel, txP2, txData);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            return retVal;
        }

        /// <summary>
        /// Sends p1 = 0 and the options as p2. On success it parses the reply payload as follows:
        /// bytes 0 to 1 firmware revision, byte 2 hardware revision, bytes 3 to 4 device class,
        /// bytes 5 to 6 device type, bytes 7 to 10 serial number. The reply therefore needs at
        /// least 11 payload bytes.
        /// </summary>
        internal IoReturn Identify(Com com, byte options, LucidControlId id)
        {
            this.txCmd = new TxCmd(com, Opc.OPC_GETID, 0, options);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            IoReturn retVal = this.rxCmd.GetStatusCode();
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                byte[] intByteArray = new byte[2];
                Array.Copy(this.rxCmd.data, 0, intByteArray, 0, 2);
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(intByteArray);
                // The 16-bit fields are little-endian on the wire, like the parameter addresses.
                id.revisionFw = BitConverter.ToUInt16(intByteArray, 0); 
                id.revisionHw = this.rxCmd.data[2];                
                intByteArray = new byte[2];
                Array.Copy(this.rxCmd.data, 3, intByteArray, 0, 2);
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(intByteArray);
                id.deviceClass = BitConverter.ToUInt16(intByteArray, 0);
                intByteArray = new byte[2];
                Array.Copy(this.rxCmd.data, 5, intByteArray, 0, 2);
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(intByteArray);
                id.deviceType = BitConverter.ToUInt16(intByteArray, 0);
                intByteArray = new byte[4];
                Array.Copy(this.rxCmd.data, 7, intByteArray, 0, 4);
                // The condition is the opposite of the ones above: the serial number arrives most
                // significant byte first. Example: bytes {0x00, 0x00, 0x01, 0x02} give 258.
                if (BitConverter.IsLittleEndian == true)
                    Array.Reverse(intByteArray);
                id.deviceSnr = BitConverter.ToUInt32(intByteArray, 0);
                // Set only after every field is parsed, so only a complete successful reply
                // unlocks the LucidControl getters.
                id.validData = true;
            }
            return retVal;
        }

        /// <summary>
        /// The frame carries the channel as p1 and a p2 of 0, or 0x80 when persistent.
        /// </summary>
        internal IoReturn CalibrateIo(Com com, byte channel, byte options, bool persistent)
        {
            IoReturn retVal;
            byte opt = 0;
            if (persistent)
            {
                opt |= 0x80;
            }
            this.txCmd = new TxCmd(com, Opc.OPC_CALIBIO, channel, opt);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            retVal = this.rxCmd.GetStatusCode();
            return retVal;
        }

        /// <summary>
        /// Generic internal request: p1 and p2 are sent as given, and the LucidControl Intern*
        /// methods choose the sub-function through them.
        /// </summary>
        internal IoReturn InternalFunction(Com com, byte p1, byte p2) 
        { 
            this.txCmd = new TxCmd(com, Opc.OPC_INTERNAL, p1, p2);
            this.txCmd.Transmit();
            this.rxCmd = new RxCmd(com);
            this.rxCmd.Receive();
            return this.rxCmd.GetStatusCode();
        }
    }


    /// <summary>
    /// Transport abstraction. Cmd compares the results of Write and Read with the byte counts it
    /// expects, so implementations must return the number of bytes actually written or read.
    /// </summary>
    public abstract class Com
    {        
        public abstract int Write(byte[] data);        
        public abstract int Read(byte[] data, int len);               
        public abstract bool Open(); 
        public abstract bool Close(); 
        public abstract bool SetReadTimeout(int timeout);
        public abstract bool isOpened();
    }

    /// <summary>
    /// Device identity cache. Cmd.Identify fills it and sets validData; Init fills the fields but
    /// leaves validData unchanged.
    /// </summary>
    public class LucidControlId
    {
        internal bool validData;
        internal UInt16 revisionFw;
        internal byte revisionHw;
        internal UInt16 deviceClass;
        internal UInt16 deviceType;
        internal UInt32 deviceSnr;

        public void Init(UInt16 revisionFw, byte revisionHw, UInt16 deviceClass, UInt16 deviceType, UInt32 deviceSnr)
        {
            this.revisionFw   = revisionFw;
            this.revisionHw   = revisionHw;
            this.deviceClass  = deviceClass;
            this.deviceType   = deviceType;
            this.deviceSnr    = deviceSnr;
        }

        /// <summary>
        /// Called by LucidControl.Close so that cached identity data is rejected after the
        /// connection closes.
        /// </summary>
        public void Invalid()
        {
            this.validData = false;
        }
    }


    /// <summary>
    /// Public facade over one Com transport, which the constructor chooses. Each operation creates
    /// a fresh Cmd and returns the device's IoReturn status.
    /// </summary>
    public class LucidControl
    {
        // General Flags
        private enum LCGeneralFlag
        {            
            SIGNAL_COMMAND = 1,
            MEAS_SYS_TEMP = 1 << 4,
        }

        /// <summary>
        /// 16-bit parameter addresses; GetParam and SetParam send them little-endian.
        /// </summary>
        public enum LCGeneralParamAddress
        {            
            ADC_CALIB_OFFSET    = 0x8000,
            ADC_CALIB_GAIN      = 0x8001,
            DAC0_CALIB_OFFSET   = 0x8010,
            DAC0_CALIB_GAIN     = 0x8011,
            DAC1_CALIB_OFFSET   = 0x8080,
            DAC1_CALIB_GAIN     = 0x8081,
            TEMP_COEFF_0        = 0x8090,
            TEMP_COEFF_1        = 0x8091, 
            TEMP_CALIB_POINT    = 0x809A,
            SYS_TEMP            = 0x80A0,
            CTRL_FLAGS          = 0xA000,
        }

        
        /// <summary>
        /// GetDeviceClassName tests the class code read by Identify against these values.
        /// </summary>
        public enum DeviceClass
        {            
            DI4 = 0,
            DI8 = 16,
            AI4 = 256,
            AI8 = 272,
            RI4 = 2560,
            RI8 = 2576,
            DO4 = 4096,
            DO8 = 4112,
            AO4 = 4352,
            DI4DO4 = 16384, 
        }
        
        /// <summary>
        /// Text returned by GetDeviceClassName for each DeviceClass value.
        /// </summary>
        private const string _descDI4 = "DIGITAL INPUT 4 CHANNELS";
        private const string _descDI8 = "DIGITAL INPUT 8 CHANNELS";
        private const string _descAI4 = "ANALOG INPUT 4 CHANNELS";
        private const string _descAI8 = "ANALOG INPUT 8 CHANNELS";
        private const string _descRI4 = "RTD INPUT 4 CHANNELS";
        private const string _descRI8 = "RTD INPUT 8 CHANNELS";
        private const string _descDO4 = "DIGITAL OUTPUT 4 CHANNELS";
        private const string _descDO8 = "DIGITAL OUTPUT 8 CHANNELS";
        private const string _descAO4 = "ANALOG OUTPUT 4 CHANNELS";
        private const string _descDI4DO4 = "DIGITAL INPUT 4 CHANNELS, DIGITAL OUTPUT 4 CHANNELS"; 







        /// <summary>
        /// Set by the first two constructors and checked by the port and server setters before they
        /// change any settings.
        /// </summary>
        private ComInterface comInterface;
        private string portName;
        private string serverName;
        private Int32 serverPort;

        /// <summary>
        /// All requests go through this reference. serial or socket holds the same object under its
        /// concrete type so that its settings can be changed.
        /// </summary>
        internal Com com;
        private Serial serial;
        private Socket socket;
        /// <summary>
        /// Replaced by every Identify call and invalidated by Close.
        /// </summary>
        internal LucidControlId id;
        internal byte nrOfChannels; 

        public byte NrOfChannels
        {
            get
            {
                return this.nrOfChannels;
            }
        }        

        /// <summary>
        /// Each identity getter returns its cached field only after a successful Identify since
        /// construction or the last Close, and throws InvalidOperationException otherwise.
        /// </summary>
        public Int32 GetRevisionFw()
        {
            if (this.id.validData == true)
            {
                return this.id.revisionFw;
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        public Int16 GetRevisionHw()
        {
            if (this.id.validData == true)
            {
                return this.id.revisionHw;
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        public DeviceClass GetDeviceClass()
        {
            if (this.id.validData == true)
            {
                return (DeviceClass)this.id.deviceClass;
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        public UInt16 GetDeviceTypeGeneral()
        {
            if (this.id.validData == true)
            {
                return this.id.deviceType;
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// Only invalid identity data throws here; a valid but unrecognized class code returns the
        /// text "Device Class invalid".
        /// </summary>
        public string GetDeviceClassName()
        {
            if (this.id.validData == true)
            {
                if (this.id.deviceClass == (UInt16)DeviceClass.DI4)
                    return _descDI4;
                else if (this.id.deviceClass == (UInt16)DeviceClass.DI8)
                    return _descDI8;
                else if (this.id.deviceClass == (UInt16)DeviceClass.AI4)
                    return _descAI4;
                else if (this.id.deviceClass == (UInt16)DeviceClass.AI8)
                    return _descAI8;
                else if (this.id.deviceClass == (UInt16)DeviceClass.RI4)
                    return _descRI4;
                else if (this.id.deviceClass == (UInt16)DeviceClass.RI8)
                    return _descRI8;
                else if (this.id.deviceClass == (UInt16)DeviceClass.DO4)
                    return _descDO4;
                else if (this.id.deviceClass == (UInt16)DeviceClass.DO8)
                    return _descDO8;
                else if (this.id.deviceClass == (UInt16)DeviceClass.AO4)
                    return _descAO4;
                else if (this.id.deviceClass == (UInt16)DeviceClass.DI4DO4)
                    return _descDI4DO4;
                else return "Device Class invalid";
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        public UInt32 GetDeviceSnr()
        {
            if (this.id.validData == true)
            {
                return this.id.deviceSnr;
            }
            else
            {
                throw new System.InvalidOperationException("ID Data invalid");
            }
        }

        /// <summary>
        /// Replaces id before the request, so a failed Identify leaves validData false and the
        /// getters throw, even if an earlier Identify succeeded.
        /// </summary>
        public IoReturn Identify(byte options)
        {            
            this.id = new LucidControlId();
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.Identify(this.com, options, this.id);
            return retVal;
        }
        
        /// <summary>
        /// The Intern* commands all send p1 = 0, with p2 as 1 here, 0 for ReinitNvRam, 2 for
        /// AllowInitFnc, and 0x80 or 0x81 for Restart.
        /// </summary>
        public IoReturn InternCalIo()
        {            
            IoReturn retVal;            
            
            Cmd c = new Cmd();
            retVal = c.InternalFunction(this.com, 0, 1);
            return retVal;
        }

        public IoReturn InternReinitNvRam()
        {
            IoReturn retVal;

            Cmd c = new Cmd();
            retVal = c.InternalFunction(this.com, 0, 0);
            return retVal;
        }

        /// <summary>
        /// The two restart codes differ only in bit 0, which is set when bootloader is true.
        /// </summary>
        public IoReturn InternRestart(Boolean bootloader)
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            if (bootloader == true)
                retVal = c.InternalFunction(this.com, 0, 0x81);
            else
                retVal = c.InternalFunction(this.com, 0, 0x80);
            return retVal;
        }

        public IoReturn InternAllowInitFnc()
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.InternalFunction(this.com, 0, 2);
            return retVal;
        }

        /// <summary>
        /// Uses the SetParam variant without a value (p2 low bit 1) on CTRL_FLAGS.
        /// </summary>
        public IoReturn SetParamFlags( Boolean persistent)
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, persistent);
            return retVal;
        }

        /// <summary>
        /// Reads the single CTRL_FLAGS byte; signalCommand is false on any failure and true only
        /// when bit 0 is set.
        /// </summary>
        public IoReturn GetParamFlagSignalCommand(out Boolean signalCommand)
        {
            IoReturn retVal;
            byte[] flags = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, flags);
            signalCommand = false;
            if (retVal == IoReturn.IO_RETURN_OK)
            {                
                if ((flags[0] & (byte)LCGeneralFlag.SIGNAL_COMMAND) != 0)
                    signalCommand = true;
            }
            return retVal;
        }

        /// <summary>
        /// Read-modify-write: it reads the flags, clears bit 0, sets it again if requested, and
        /// writes the byte back, so the other flag bits keep their values. Example: 0x11 with false
        /// becomes 0x11 &amp; 0xFE = 0x10. If the read fails, nothing is written and the read
        /// status is returned.
        /// </summary>
        public IoReturn SetParamFlagSignalCommand(Boolean persistent, Boolean signalCommand)
        {
            IoReturn retVal;
            byte[] flags = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, flags);
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                byte clearMask = (byte)LCGeneralFlag.SIGNAL_COMMAND;
                clearMask = (byte)~clearMask;
                flags[0] &= clearMask;
                if (signalCommand == true)
                    flags[0] |= (byte)LCGeneralFlag.SIGNAL_COMMAND;
                retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, persistent, flags);
            }
            return retVal;
        }


        /// <summary>
        /// Same as GetParamFlagSignalCommand but tests bit 4 (0x10).
        /// </summary>
        public IoReturn GetParamFlagMeasSysTemp(out Boolean measSysTemp)
        {
            IoReturn retVal;
            byte[] flags = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, flags);
            measSysTemp = false;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                if ((flags[0] & (byte)LCGeneralFlag.MEAS_SYS_TEMP) != 0)
                    measSysTemp = true;
            }
            return retVal;
        }

        /// <summary>
        /// Same read-modify-write as SetParamFlagSignalCommand on bit 4. Example: 0x01 with true
        /// becomes (0x01 &amp; 0xEF) | 0x10 = 0x11.
        /// </summary>
        public IoReturn SetParamFlagMeasSysTemp(Boolean persistent, Boolean measSysTemp)
        {
            IoReturn retVal;
            byte[] flags = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, flags);
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                byte clearMask = (byte)LCGeneralFlag.MEAS_SYS_TEMP;
                clearMask = (byte)~clearMask;
                flags[0] &= clearMask;
                if (measSysTemp == true)
                    flags[0] |= (byte)LCGeneralFlag.MEAS_SYS_TEMP;
                retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.CTRL_FLAGS, 0, persistent, flags);
            }
            return retVal;
        }

        /// <summary>
        /// The DAC calibration getters each read one byte and leave the out value at 0 when the
        /// status is not OK.
        /// </summary>
        public IoReturn InternGetParamDac0Offset(out byte offset)
        {
            IoReturn retVal;
            byte[] param = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.DAC0_CALIB_OFFSET, 0, param);
            offset = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                offset = param[0];
            }
            return retVal;
        }

        public IoReturn InternGetParamDac0Gain(out byte gain)
        {
            IoReturn retVal;
            byte[] param = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.DAC0_CALIB_GAIN, 0, param);
            gain = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                gain = param[0];
            }
            return retVal;
        }

        public IoReturn InternGetParamDac1Offset(out byte offset)
        {
            IoReturn retVal;
            byte[] param = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.DAC1_CALIB_OFFSET, 0, param);
            offset = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                offset = param[0];
            }
            return retVal;
        }

        public IoReturn InternGetParamDac1Gain(out byte gain)
        {
            IoReturn retVal;
            byte[] param = new byte[1];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.DAC1_CALIB_GAIN, 0, param);
            gain = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                gain = param[0];
            }
            return retVal;
        }
        /// <summary>
        /// Reads two bytes, little-endian on the wire, and reverses them only on big-endian hosts
        /// before decoding as UInt16; the out value is 0 on failure.
        /// </summary>
        public IoReturn InternGetParamTempCalibPoint(out UInt16 calibPoint)
        {
            IoReturn retVal;
            byte[] rxData = new byte[2];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_CALIB_POINT, 0, rxData);

            calibPoint = 0; // initializing calibPoint
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(rxData);
                calibPoint = BitConverter.ToUInt16(rxData, 0);
            }
            return retVal;                       
        }

        /// <summary>
        /// Overload without a value: it uses the SetParam variant that sends only the address.
        /// </summary>
        public IoReturn InternSetParamTempCalibPoint(Boolean persistent)
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_CALIB_POINT, 0, persistent);
            return retVal;
        }

        /// <summary>
        /// Sends the value as two little-endian bytes after the address.
        /// </summary>
        public IoReturn InternSetParamTempCalibPoint(Boolean persistent, UInt16 calibPoint)
        {
            IoReturn retVal;
            byte[] txData = new byte[2];
            txData = BitConverter.GetBytes(calibPoint);
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(txData);
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_CALIB_POINT, 0, persistent, txData);
            return retVal;
        }
        /// <summary>
        /// Same two-byte little-endian decode, but as a signed Int16.
        /// </summary>
        public IoReturn InternGetParamTempCoefficient0(out Int16 coeff)
        {
            IoReturn retVal;
            byte[] rxData = new byte[2];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_0, 0, rxData);
            
            coeff = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(rxData);
                coeff = BitConverter.ToInt16(rxData, 0);
            }
            return retVal;
        }

        public IoReturn InternSetParamTempCoefficient0( Boolean persistent)
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_0, 0, persistent);
            return retVal;
        }

        public IoReturn InternSetParamTempCoefficient0(Boolean persistent, Int16 coeff)
        {
            IoReturn retVal;
            byte[] txData = new byte[2];
            txData = BitConverter.GetBytes(coeff);
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(txData);
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_0, 0, persistent, txData);
            return retVal;
        }

        public IoReturn InternGetParamTempCoefficient1(out Int16 coeff)
        {
            IoReturn retVal;
            byte[] rxData = new byte[2];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_1, 0, rxData);

            coeff = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(rxData);
                coeff = BitConverter.ToInt16(rxData, 0);
            }
            return retVal;
        }

        public IoReturn InternSetParamTempCoefficient1(Boolean persistent)
        {
            IoReturn retVal;
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_1, 0, persistent);
            return retVal;
        }

        public IoReturn InternSetParamTempCoefficient1(Boolean persistent, Int16 coeff)
        {
            IoReturn retVal;
            byte[] txData = new byte[2];
            txData = BitConverter.GetBytes(coeff);
            if (BitConverter.IsLittleEndian == false)
                Array.Reverse(txData);
            Cmd c = new Cmd();
            retVal = c.SetParam(this.com, (UInt16)LCGeneralParamAddress.TEMP_COEFF_1, 0, persistent, txData);
            return retVal;
        }
        /// <summary>
        /// Two-byte little-endian read of SYS_TEMP; the out value is 0 on failure.
        /// </summary>
        public IoReturn InternGetParamSysTemp(out UInt16 sysTemp)
        {
            IoReturn retVal;
            byte[] rxData = new byte[2];
            Cmd c = new Cmd();
            retVal = c.GetParam(this.com, (UInt16)LCGeneralParamAddress.SYS_TEMP, 0, rxData);

            sysTemp = 0;
            if (retVal == IoReturn.IO_RETURN_OK)
            {
                if (BitConverter.IsLittleEndian == false)
                    Array.Reverse(rxData);
                sysTemp = BitConverter.ToUInt16(rxData, 0);
            }
            return retVal;
        }     



        public bool IsOpened()
        {
            return this.com.isOpened();
        }

        /// <summary>
        /// Returns false when the transport is already open instead of opening it again.
        /// </summary>
        public bool Open()
        {
            if (this.com.isOpened() == true)
            {
                return false;
            }
            else
                return this.com.Open();
        }

        /// <summary>
        /// Invalidates identity data before closing, so the getters throw afterwards even if the
        /// transport's Close fails.
        /// </summary>
        public bool Close()
        {
            this.id.Invalid();
            return this.com.Close();
        }

        public bool SetReadTimeout( Int32 timeout)
        {
            return this.com.SetReadTimeout(timeout);
        }

        /// <summary>
        /// Only accepted while closed and for the serial interface; it updates both the stored name
        /// and the Serial object.
        /// </summary>
        public bool SetPortName(string portName)
        {
            if (IsOpened() == true)
            {             
                return false;
            }
            else if (this.comInterface != ComInterface.SERIAL) 
            {
                return false;
            }
            else
            {
                this.portName = portName;
                this.serial.SetPortName(portName);
                return true;
            }
        }

        /// <summary>
        /// Same rules as SetPortName, for the socket interface.
        /// </summary>
        public bool SetServerName(string serverName)
        {
            if (IsOpened() == true)
            {
                return false;
            }
            else if (this.comInterface != ComInterface.SOCKET)
            {
                return false;
            }
            else
            {
                this.serverName = serverName;
                this.socket.SetServerName(serverName);
                return true;
            }
        }

        /// <summary>
        /// Same rules as SetServerName, for the server port.
        /// </summary>
        public bool SetServerPort(Int32 serverPort)
        {
            if (IsOpened() == true)
            {
                return false;
            }
            else if (this.comInterface != ComInterface.SOCKET)
            {
                return false;
            }
            else
            {
                this.serverPort = serverPort;
                this.socket.SetServerPort(serverPort);
                return true;
            }
        }

        // Konstruktor
        internal LucidControl(string portName)
        {
            this.portName     = portName;
            this.comInterface = ComInterface.SERIAL;
            this.serial       = new Serial("IxbeRel", this.portName);
            this.com          = this.serial;
            this.id           = new LucidControlId();
        }

        // Konstruktor
        internal LucidControl(ComInterface comInterface)
        {
            // Creates the transport that matches the interface; any other value leaves com, serial
            // and socket unset.
            this.comInterface = comInterface;
            if (this.comInterface == ComInterface.SERIAL)
            {
                this.serial       = new Serial();
                this.com          = this.serial;
            }
            else if (this.comInterface == ComInterface.SOCKET)
            {
                this.socket       = new Socket();
                this.com          = this.socket;              
            }
            else
            {
            }
            this.id           = new LucidControlId();
        }

        // Konstruktor
        internal LucidControl(Com com)
        {    
            // Uses a caller-supplied transport; serial and socket stay unset and comInterface
            // keeps its default value.
            this.com          = com;
            this.id           = new LucidControlId();
        } 
    }
}
