// Stand-in plumbing for the serial devices in stubs/: a Linux pseudo-terminal whose device end is reached through a
// "COMn" link in the working directory (.NET's SerialPort on Linux opens the port name as a path). The simulated
// device reads what the driver sends from the controlling end and writes its replies there.
using System.Runtime.InteropServices;

namespace Stubs.Pty;

public sealed class PseudoTerminal : IDisposable
{
    [DllImport("libc", SetLastError = true)] private static extern int openpty(out int master, out int slave, IntPtr name, IntPtr termp, IntPtr winp);
    [DllImport("libc")] private static extern IntPtr ttyname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc")] private static extern int close(int fd);
    [DllImport("libc")] private static extern int poll([In, Out] PollFd[] fds, uint count, int timeoutMs);
    [DllImport("libc")] private static extern int ioctl(int fd, nuint request, out int value);
    [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc")] private static extern int tcsetattr(int fd, int when, byte[] termios);
    [DllImport("libc")] private static extern uint cfgetospeed(byte[] termios);
    [DllImport("libc")] private static extern int cfsetspeed(byte[] termios, uint speed);

    private const nuint TiocGetExclusive = 0x80045440;
    private const uint B50 = 1;

    [StructLayout(LayoutKind.Sequential)]
    private struct PollFd { public int Fd; public short Events; public short Revents; }

    private readonly int _master;
    private readonly int _slave; // kept open so the controlling end survives the driver closing its port
    private readonly Thread _thread;
    private volatile bool _stop;

    /// <param name="linkPath">"COM7" or any path; replaced when it exists.</param>
    /// <param name="onData">Called on a background thread with each chunk the driver sent; returns the bytes to answer (or null).</param>
    public PseudoTerminal(string linkPath, Func<byte[], byte[]?> onData)
    {
        if (openpty(out _master, out _slave, 0, 0, 0) != 0) throw new IOException("openpty failed: " + Marshal.GetLastWin32Error());
        DevicePath = Marshal.PtrToStringAnsi(ttyname(_slave))!;
        ReleaseSettings(new byte[64]);
        LinkPath = Path.GetFullPath(linkPath);
        if (File.Exists(LinkPath) || new FileInfo(LinkPath).LinkTarget != null) File.Delete(LinkPath);
        File.CreateSymbolicLink(LinkPath, DevicePath);
        _thread = new Thread(() => Loop(onData)) { IsBackground = true, Name = "pty " + linkPath };
        _thread.Start();
    }

    public string DevicePath { get; }
    public string LinkPath { get; }

    private void Loop(Func<byte[], byte[]?> onData)
    {
        var buffer = new byte[4096];
        var fds = new[] { new PollFd { Fd = _master, Events = 1 } };
        var termios = new byte[64];
        while (!_stop)
        {
            ReleaseSettings(termios);
            fds[0].Revents = 0;
            if (poll(fds, 1, 100) <= 0 || (fds[0].Revents & 1) == 0)
            {
                if (fds[0].Revents != 0) Thread.Sleep(20);
                continue;
            }
            var n = (int)read(_master, buffer, buffer.Length);
            if (n <= 0) continue;
            var reply = onData(buffer[..n]);
            if (reply is { Length: > 0 }) Write(reply);
        }
    }

    /// <summary>
    /// A pty keeps the line settings of the last driver that opened it, and takes no data bits or parity: a driver
    /// reopening it with 7E1 then changes nothing, which .NET's SerialPort reports as an invalid setting. Once no
    /// driver holds the port (SerialPort holds it exclusively while open), the speed is set back to 50 baud; a new
    /// pty starts there, before any driver can open it.
    /// </summary>
    private void ReleaseSettings(byte[] termios)
    {
        if (ioctl(_slave, TiocGetExclusive, out var exclusive) != 0 || exclusive != 0 || tcgetattr(_slave, termios) != 0 || cfgetospeed(termios) == B50)
            return;
        cfsetspeed(termios, B50);
        tcsetattr(_slave, 0, termios);
    }

    public void Write(byte[] data) => write(_master, data, data.Length);

    public void Dispose()
    {
        _stop = true;
        _thread.Join(1000);
        close(_master);
        close(_slave);
        File.Delete(LinkPath);
    }
}
