/*
 * Drives a conveyor motor through a serial port, sending framed ASCII commands and reading
 * fixed-length replies. Every transaction first sends _siof_x and consumes its 14-byte reply. Read
 * then requests the data block and parses one hex value out of a 97-byte reply. Send appends an
 * 8-digit hex value, ETX and an XOR checksum to a command, reads a 2-byte reply and closes with
 * EOT. RunBelt first sets direction with the _writeXH010 frame and then sets frequency with the
 * _writeXH011 frame. StopBelt writes that same frequency frame with MotorStopSpeed.
 */
using System.IO.Ports;
using System.Text;
using NLog;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

public class CDA3000 : BaseConveyor
{
    /// <summary>
    /// Null until Initialize runs, so Dispose uses ?. on it.
    /// </summary>
    private SerialPort? serialPort;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private static readonly int MotorFrequencyIndex = 0;
    /// <summary>
    /// Compared with the second byte of the 2-byte reply that Send returns.
    /// </summary>
    private static readonly int ACK = 0x06;
    /// <summary>
    /// ConvertToFrequency clamps its result to the range 0 to MaxFrequency.
    /// </summary>
    private static readonly int MaxFrequency = 1000;
    
    private static readonly byte[] _siof_x = new byte[] { 0x04, 0x04, (byte)'A', (byte)'0', (byte)'0', (byte)'0', (byte)'8', (byte)'5', 0x05 };
    private static readonly byte[] _requestXH = new byte[] { 0x04, 0x04, (byte)'A', (byte)'7', (byte)'0', (byte)'4', (byte)'6', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'1', (byte)'0', 0x05 };
    private static readonly byte[] _writeXH010 = new byte[] { 0x04, 0x04, (byte)'A', 0x02, (byte)'7', (byte)'0', (byte)'4', (byte)'6', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'1', (byte)'0', (byte)'0', (byte)'1', 0x3d};
    private static readonly byte[] _writeXH011 = new byte[] { 0x04, 0x04, (byte)'A', 0x02, (byte)'7', (byte)'0', (byte)'4', (byte)'6', (byte)'0', (byte)'0', (byte)'0', (byte)'0', (byte)'1', (byte)'1', (byte)'0', (byte)'1', 0x3d};
    private static readonly int MotorStopSpeed = 0x04;
    private static readonly byte[] _eot = new byte[] { 0x04 };

    public override void Dispose()
    {
        serialPort?.Close();
    }

    public override void Initialize(CommandArgs args)
    {
        // With no "SerialPort" argument the default -1 yields the port name "COM-1".
        var serialPortNumber = args.GetValueInt("SerialPort", -1);
        // The port uses 57600 baud, even parity, 7 data bits and 1 stop bit, and any read or write
        // that waits more than 500 ms throws a TimeoutException.
        serialPort = new SerialPort("COM" + serialPortNumber, 57600, Parity.Even, 7, StopBits.One){ ReadTimeout = 500, WriteTimeout = 500, Encoding = Encoding.ASCII};
        Direction = ParseDirection(args);
        if (!serialPort.IsOpen)
            serialPort.Open();
        
        Stop(true);
    }

    protected virtual int ConvertToFrequency(double speed)
    {
        // The speed is divided by the gear factor and truncated, e.g. 100 / 0.23211555 ≈ 430.8
        // becomes 430, and 300 gives 1292, which is clamped to 1000.
        var value = (int)(speed / GetGearFactor());
        if (value < 0)
            value = 0;
        if (value > MaxFrequency)
            value = MaxFrequency;
        return value;
    }

    protected virtual float GetGearFactor()
    {
        return 0.23211555f;
    }

    protected override void RunBelt(double velocity)
    {
        // Because the sign is inverted, a positive input velocity calls SetDirection(false), which
        // sends value 2, and a negative input sends value 1.
        velocity *= -1;
        SetDirection(velocity > 0);
        var xh011 = Send(_writeXH011, 11, ConvertToFrequency(Math.Abs(velocity)));
        // The value read here is discarded.
        Read(MotorFrequencyIndex); //clearing
        Logger.Debug("Send: " + xh011);
    }

    protected override void StopBelt()
    {
        // Only logs on a missing ACK; the belt state is not rolled back.
        if (Send(_writeXH011, 11, MotorStopSpeed) != ACK)
            Logger.Error("Didn't get ACK on stopping the motor - this is probably bad");
    }

    protected override double Acceleration => 5000;

    /// <summary>
    /// Returns 5 whatever the speed.
    /// </summary>
    protected override int StopDelayForSpeed(float speed)
    {
        return 5;
    }

    private bool IsPowered()
    {
        try
        {
            // A zero frequency, a timeout or a parse failure all count as not powered.
            return Read(MotorFrequencyIndex) != 0;
        }
        catch (Exception e)
        {
            Logger.Error(e);
            return false;
        }
    }
    
    

    private uint Read(int variableIndex)
    {
        ReadSIOFX();
        serialPort.Write(_requestXH, 0, _requestXH.Length);
        
        // Blocks until exactly 97 bytes arrive, or throws a TimeoutException from ReadExactly.
        var response = ReadExactly(97);
        var responseText = Encoding.ASCII.GetString(response);
        const int start = 15;
        const int byteSize = 8;

        // Only characters 15 to 22 are taken, so dataPoints has one entry and only variableIndex 0
        // is in range.
        string subStringToParse = responseText.Substring(start, byteSize); //Gets the data from the short response
        
        if (subStringToParse.Length % byteSize != 0)
            throw new Exception("The returned response was of an invalid length: " + subStringToParse.Length + " vs " + byteSize);
        
        uint[] dataPoints = new uint[subStringToParse.Length / byteSize];
        for (int i = 0; i < dataPoints.Length; i++)
        {
            var toParse = subStringToParse.Substring(i * byteSize, ((i + 1) * byteSize));
            Logger.Debug("Read " + i + ": " + toParse);
            // Parsed as hex, so "000001A0" gives 416.
            dataPoints[i] = uint.Parse(toParse, System.Globalization.NumberStyles.HexNumber);
        }
        
        return dataPoints[variableIndex];
    }

    private byte[] ReadExactly(int bytes)
    {
        var buff = new byte[bytes];
        for (int i = 0; i < bytes; i++)
        {
            // ReadByte waits up to ReadTimeout for each byte, so a short reply throws rather than
            // returning a partial buffer.
            var read = serialPort.ReadByte();
            buff[i] = (byte)read;
        }

        return buff;
    }

    private byte[] ReadSIOFX()
    {
        serialPort.Write(_siof_x, 0, _siof_x.Length);
        return ReadExactly(14);
    }

    private byte Send(byte[] command, int index, int value)
    {
        try
        {
            // A failed pre-read is ignored and the command is written anyway.
            ReadSIOFX();
        }
        catch
        {
            // Just try it
        }
        
        var valueAsAscii = value.ToString("X").PadLeft(8, '0');
        // For the 17-byte _writeXH011 frame this is 27 bytes; value 4 becomes the ASCII digits
        // "00000004".
        var data = new byte[command.Length + 8 + 1 + 1]; //The command, the 8 byte 0 padded value, the ETX, and the checksum
        var j = 0;
        for (int i = 0; i < command.Length; i++, j++)
            data[j] = command[i];
        for (int i = 0; i < 8; i++, j++)
            data[j] = (byte)valueAsAscii[i];
        data[j++] = 0x03; // ETX
        byte checksum = 0;
        // The checksum XORs every byte from index 4 up to and including ETX, skipping the first
        // four bytes of the command.
        for (int i = 4; i < j; i++)
            checksum ^= data[i];
        data[j] = checksum;
        serialPort.Write(data, 0, data.Length);
        var ackSync = ReadExactly(2);
        serialPort.Write(_eot, 0, _eot.Length);
        // The caller compares this second reply byte with ACK; the first byte is not checked.
        return ackSync[1];
    }

    private bool SetDirection(bool forward)
    {
        try
        {
            // Any exception from Send is logged and reported as false.
            var reply = Send(_writeXH010, 10, forward ? 1 : 2);
            if (reply == ACK)
                return true;
            return false;
        }
        catch (Exception e)
        {
            Logger.Error(e);
        }
        return false;
    }
}
