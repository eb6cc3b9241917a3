// Start command of the LucidControl module stand-in (see SimulatedModule.cs):
//   dotnet run --project stubs/LucidControlModule -- --class AO4 [--type 0x1100] [--snr 12345678]
//       [--tcp 4101] [--serial COM11] [--in CH=VALUE ...] [--faulty true]
// --in sets an input in SI units (0/1, V, A, or kΩ for an RTD); --faulty true answers every request with an execution
// error. Runs until Ctrl+C.
using System.Globalization;
using Stubs.LucidControlModule;

string moduleClass = "DO4";
ushort? type = null;
uint snr = 12345678;
int? tcp = null;
bool faulty = false;
string? serial = null;
var inputs = new List<(int Channel, double Value)>();
for (int i = 0; i + 1 < args.Length; i += 2)
{
    string value = args[i + 1];
    switch (args[i])
    {
        case "--class": moduleClass = value; break;
        case "--type": type = Convert.ToUInt16(value, value.StartsWith("0x") ? 16 : 10); break;
        case "--snr": snr = uint.Parse(value); break;
        case "--tcp": tcp = int.Parse(value); break;
        case "--serial": serial = value; break;
        case "--faulty": faulty = bool.Parse(value); break;
        case "--in":
            var parts = value.Split('=');
            inputs.Add((int.Parse(parts[0]), double.Parse(parts[1], CultureInfo.InvariantCulture)));
            break;
        default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
    }
}

using var module = new SimulatedModule(moduleClass, type, snr) { Faulty = faulty };
foreach (var (channel, value) in inputs)
{
    module.SetInput(channel, value);
}
module.Exchanged += (request, reply) => Console.WriteLine($"{Convert.ToHexString(request)} -> {Convert.ToHexString(reply)}");
if (tcp is int port) module.ListenTcp(port);
if (serial != null) module.AttachSerial(serial);
Console.WriteLine($"LucidControl {module.ModuleClass} type 0x{module.DeviceType:X4} snr {module.SerialNumber}"
    + (tcp != null ? $" on 127.0.0.1:{tcp}" : "") + (serial != null ? $" on ./{serial}" : ""));
var stop = new ManualResetEventSlim();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
stop.Wait();
return 0;
