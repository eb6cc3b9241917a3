using ixberel;

namespace Jallavia.Hardware.Jallavia;

/// <summary>
/// Keeps one opened LucidControl output module per serial port, shared by every mover that switches through it: a DO4
/// for a digital mover, an AO4 otherwise.
/// </summary>
public class LucidControlDeviceHolder
{
    public static LucidControlDeviceHolder Instance { get; } = new();

    private readonly Dictionary<string, LucidControl> _devices = new();

    public LucidControl GetDevice(string? port, bool isDigital)
    {
        lock (_devices)
        {
            if (!_devices.TryGetValue(port!, out var device))
            {
                device = isDigital ? new LucidControlDO4(port) : new LucidControlAO4(port);
                _devices[port!] = device;
            }
            if (!device.IsOpened())
            {
                device.Open();
            }
            return device;
        }
    }

    public void CloseDeviceOnPort(string? port)
    {
        lock (_devices)
        {
            if (port != null && _devices.Remove(port, out var device))
            {
                device.Close();
            }
        }
    }
}
