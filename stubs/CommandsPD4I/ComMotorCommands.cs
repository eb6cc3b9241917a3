// Stand-in for the CommandsPD4I motor controller library (ComMotorCommands, Command.BaseClass, Command.Constants):
// only the members that the NT stepper table (002) and the SMCI motors (008) call. Each call is one request and one
// reply on the serial port, framed like the detection probe: "#<address><command>\r", answered with the request
// echoed without '#', or with '?' before the '\r' when the controller did not take it (stubs/StepperController).
// Reads are "Z<name>" and come back as "Z<name><value>".
using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using Command.BaseClass;
using Command.Constants;

namespace Command.Constants
{
    /// <summary>
    /// What a digital input of the controller does; only the external reference switch is used.
    /// </summary>
    public enum InputSelection
    {
        ExtRef = 7
    }
}

namespace Command.BaseClass
{
    /// <summary>
    /// The serial port the commands go through; null until the first command opens it.
    /// </summary>
    public class SerialPortSetting
    {
        private SerialPort _serialPort;

        public SerialPort GetSerialPort() => _serialPort;

        internal void SetSerialPort(SerialPort serialPort) => _serialPort = serialPort;
    }
}

namespace CommandsPD4I
{
    /// <summary>
    /// Commands of one motor (MotorAddresse) on the controller behind SelectedPort.
    /// </summary>
    public class ComMotorCommands
    {
        private const int ReplyTimeoutMs = 1000;
        private readonly object _lock = new();

        public string SelectedPort { get; set; }

        public int Baudrate { get; set; } = 115200;

        public int MotorAddresse { get; set; } = 1;

        public SerialPortSetting SerialPortSetting { get; } = new();

        public bool ErrorFlag => (ReadStatus() & 8) != 0;

        public string ErrorMessageString => Read("E");

        public bool SetStepMode(int stepMode) => Set("SM", stepMode);

        public bool SetFeedConstNum(int numerator) => Set("FN", numerator);

        public bool SetFeedConstDenum(int denominator) => Set("FD", denominator);

        public bool SetLimitSwitchBehavior(int internalSwitch, int internalTravel, int externalSwitch, int externalTravel) =>
            Set("LS", internalSwitch, internalTravel, externalSwitch, externalTravel);

        public bool SetInput1Selection(InputSelection selection) => Set("I", 1, (int)selection);

        public bool SetInput2Selection(InputSelection selection) => Set("I", 2, (int)selection);

        public bool SetInput3Selection(InputSelection selection) => Set("I", 3, (int)selection);

        public bool SetInput4Selection(InputSelection selection) => Set("I", 4, (int)selection);

        public bool SetInput5Selection(InputSelection selection) => Set("I", 5, (int)selection);

        public bool SetInput6Selection(InputSelection selection) => Set("I", 6, (int)selection);

        public bool SetPositionType(int positionType) => Set("PT", positionType);

        public bool SetSteps(int steps) => Set("ST", steps);

        public bool SetDirectionReverse(bool reverse) => Set("DR", reverse ? 1 : 0);

        public bool SetDirection(int direction) => Set("DI", direction);

        public bool SetStartFrequency(double frequency) => Set("SF", frequency);

        public bool SetMaxFrequency(int frequency) => Set("MF", frequency);

        public bool SetMaxFrequency2(int frequency) => Set("MG", frequency);

        public bool SetRamp(int ramp) => Set("RA", ramp);

        public bool SetBrakeRamp(int ramp) => Set("RB", ramp);

        public bool SetBreak(double current) => Set("BR", current);

        public bool SetRepeat(int repeat) => Set("RP", repeat);

        public bool SetRampType(int rampType) => Set("RT", rampType);

        public bool SetJerk(int jerk) => Set("JK", jerk);

        public bool SetBrakeJerk(int jerk) => Set("JB", jerk);

        public bool SetNextOperation(int operation) => Set("NO", operation);

        public bool StartTravelProfile() => Set("GO");

        public bool QuickStopTravelProfile() => Set("QS");

        public bool ResetAllSettings() => Set("RS");

        /// <summary>
        /// Clears the position error; unless keepPosition is set the controller takes position as its new position.
        /// </summary>
        public bool ResetPositionError(bool keepPosition, int position) => Set("EC", keepPosition ? 1 : 0, position);

        public int GetPosition() => int.Parse(Read("P"), CultureInfo.InvariantCulture);

        public int GetMaxFrequency() => int.Parse(Read("MF"), CultureInfo.InvariantCulture);

        public bool IsMotorReady() => (ReadStatus() & 1) != 0;

        public bool IsAtReferencePosition() => (ReadStatus() & 2) != 0;

        public bool HasPositionError() => (ReadStatus() & 4) != 0;

        private int ReadStatus() => int.Parse(Read("S"), CultureInfo.InvariantCulture);

        /// <summary>
        /// Sends a setting or an action; true when the controller echoed it, false on '?' or no reply.
        /// </summary>
        private bool Set(string command, params object[] values)
        {
            var body = command + string.Join(",", Array.ConvertAll(values, v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            return Transact(body) == body;
        }

        /// <summary>
        /// Reads a value; throws when the controller does not answer it.
        /// </summary>
        private string Read(string name)
        {
            var reply = Transact("Z" + name);
            if (reply == null || !reply.StartsWith("Z" + name, StringComparison.Ordinal))
                throw new IOException($"Motor {MotorAddresse} on {SelectedPort} did not answer the read of {name}.");
            return reply.Substring(name.Length + 1);
        }

        /// <summary>
        /// One request and its reply; returns the reply without the address, or null when it was refused or missing.
        /// </summary>
        private string Transact(string body)
        {
            lock (_lock)
            {
                var port = OpenPort();
                var address = MotorAddresse.ToString(CultureInfo.InvariantCulture);
                port.DiscardInBuffer();
                port.Write("#" + address + body + "\r");
                string reply;
                try
                {
                    // A late reply to an earlier request that timed out is skipped.
                    do
                    {
                        reply = port.ReadTo("\r");
                    }
                    while (!reply.StartsWith(address + body, StringComparison.Ordinal));
                }
                catch (TimeoutException)
                {
                    return null;
                }

                return reply.EndsWith('?') ? null : reply.Substring(address.Length);
            }
        }

        private SerialPort OpenPort()
        {
            var port = SerialPortSetting.GetSerialPort();
            if (port != null && port.IsOpen && port.PortName == SelectedPort && port.BaudRate == Baudrate)
                return port;

            port?.Dispose();
            port = new SerialPort(SelectedPort, Baudrate)
            {
                ReadTimeout = ReplyTimeoutMs,
                WriteTimeout = ReplyTimeoutMs
            };
            SerialPortSetting.SetSerialPort(port);
            port.Open();
            return port;
        }
    }
}
