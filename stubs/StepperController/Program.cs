// Start command of the stepper controller stand-in (see ControllerSimulation.cs):
//   dotnet run --project stubs/StepperController -- [COMn] [address ...]
// creates the COMn link (default COM21) in the working directory for motor addresses (default 1) and runs until
// Ctrl+C or SIGTERM.
using System.Globalization;
using System.Runtime.InteropServices;
using Stubs.StepperController;

var link = args.Length > 0 ? args[0] : "COM21";
var addresses = args.Length > 1 ? args.Skip(1).Select(a => int.Parse(a, CultureInfo.InvariantCulture)).ToArray() : [1];
using var controller = new ControllerSimulation(link, addresses);
Console.WriteLine($"stepper controller on {link} -> {controller.DevicePath}, motor addresses {string.Join(", ", addresses)}");
using var stop = new ManualResetEventSlim();
using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
stop.Wait();

void Stop(PosixSignalContext context)
{
    context.Cancel = true;
    stop.Set();
}
