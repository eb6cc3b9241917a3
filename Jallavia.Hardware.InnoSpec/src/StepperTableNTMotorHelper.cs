using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CommandsPD4I;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Serial;

namespace Jallavia.Hardware.InnoSpec
{
    /// <summary>
    /// Class for StepperTable helper functions.
    /// </summary>
    public class StepperTableNTMotorHelper
    {
        /// <summary>
        /// Throws when the element is missing or not an integer; callers get no default.
        /// </summary>
        private static int Parse(XElement element, string name) => int.Parse(element.Element(name).Value);

        /// <summary>
        /// Factory setting for all possible motor combinations.
        /// </summary>
        public record FactorySetting(int Id, int SpeedMax, int DistancePerTurn)
        {
            public FactorySetting(XElement element) : this(Parse(element, "ID"), Parse(element, "SpeedMax"), Parse(element, "DistancePerTurn")) { }
        }


        /// <summary>
        /// Get all possible motor setting combinations so they can be detected.
        /// </summary>
        /// <returns>List of factory settings.</returns>
        public static List<FactorySetting> GetPossibleMotorSettings()
        {
            if (!File.Exists("NTStepperFactorySettings.xml"))
                throw new Exception("SMCI error: Factory settings file does not exist.");
            var document = XElement.Load("NTStepperFactorySettings.xml");
            // Entries with DistancePerTurn or SpeedMax equal to "0" are dropped, so every setting
            // returned has non-zero values for both. The file is read on each call.
            return document.Element("PurposeList")
                .Elements("Purpose")
                .Where(x => x.Element("DistancePerTurn").Value != "0" && x.Element("SpeedMax").Value != "0")
                .Select(x => new FactorySetting(x)).ToList();
        }

        /// <summary>
        /// Fetch the corresponding factory setting, from a detected addresse.
        /// </summary>
        /// <param name="motorAddress">Device addresse</param>
        /// <returns>Factory settings</returns>
        public static FactorySetting GetFactorySettings(int motorAddress)
        {
            foreach (var factorySetting in GetPossibleMotorSettings())
            {
                if (factorySetting.Id == motorAddress)
                    return factorySetting;
            }

            throw new Exception("SMCI error: Motor address missing");
        }

        /// <summary>
        /// Detect serialport by portnumber and baudrate.
        /// </summary>
        /// <param name="portNumber">Comport.</param>
        /// <param name="baudRate">Baudrate.</param>
        /// <returns>Comport and factory setting.</returns>
        /// <exception cref="ArgumentException">No serial port found.</exception>
        /// <exception cref="Exception">Did not find any serial port with motor.</exception>
        public static (ComPort Port, FactorySetting FactorySetting) DetectSerialPort(int portNumber, int baudRate)
        {
            // A positive port number tries only that port and lets its error surface; otherwise
            // every available port is tried in order.
            if (portNumber > 0)
            {
                var serialPort = new ComPort(null) { Name = "COM" + portNumber};
                return (serialPort, ConnectToPort(serialPort, baudRate));
            }

            // Only the last port's error is rethrown; the ArgumentException remains only when no
            // ports are listed.
            Exception error = new ArgumentException("No serial port found.");
            foreach (var comPort in ComPort.GetAvailablePorts())
            {
                try
                {
                    // The first port that answers wins, and a new ComPort is returned with just
                    // its name.
                    return (new ComPort(null) { Name = comPort.Name }, ConnectToPort(comPort, baudRate));
                }
                catch (Exception e)
                {
                    error = e;
                }
            }

            throw error;
        }

        private static FactorySetting ConnectToPort(ComPort port, int baudRate)
        {
            using var serialPort = new SerialPort(port.Name, baudRate);
            // Open failures are swallowed here and reported through the IsOpen check below with
            // one message.
            try { serialPort.Open(); } catch (Exception) { } // Resources unavailable OR already in use etc.

            if (!serialPort.IsOpen)
                throw new Exception("SMCI error: Impossible to open serial port.");
            
            var endOfLine = '\r'.ToString();
            serialPort.Write("#*" + endOfLine);
            Thread.Sleep(25); // Just a bit of a delay, to make sure we get a response.
            // The controller answers a valid query with a reply ending in "?" and a carriage
            // return; anything else, including no reply in 25 ms, rejects the port.
            if (!serialPort.ReadExisting().EndsWith("?" + endOfLine))
                throw new Exception("SMCI error: No or wrong response.");

            try
            {
                foreach (var factorySetting in GetPossibleMotorSettings())
                {
                    // Each factory Id is tried as an address, and the reply must end in that Id
                    // followed by "?" and a carriage return; the first match is returned.
                    serialPort.Write("#" + factorySetting.Id + endOfLine);
                    Thread.Sleep(25); // Just a bit of a delay, to make sure we get a response.
                    if (serialPort.ReadExisting().EndsWith(factorySetting.Id + "?" + endOfLine))
                        return factorySetting;
                }
                throw new Exception("SMCI error: Cannot detect motor address.");
            }
            finally
            {
                serialPort.Close();
            }
        }

        /// <summary>
        /// Create exception with the correct error message.
        /// </summary>
        /// <param name="motor">Comptroller.</param>
        /// <param name="message">Exception message.</param>
        /// <returns>Created exception.</returns>
        public static Exception CreateMotorException(ComMotorCommands motor, string message)
        {
            string err;
            // Reading the error text can itself fail, so "None" stands in to keep the original
            // message.
            try { err = motor.ErrorMessageString; }
            catch { err = "None"; }
            return new Exception($"SMCI: {message}\nMotor driver error: {err}");
        }
    }
}
