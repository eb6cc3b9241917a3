// The runtime host's part, and no more: finds a camera or motor driver by class name among the parts, hands it the
// Key=Value settings as CommandArgs, initializes it, then captures Frames=N frames or moves to Position= (Scan=true
// runs a scan of ScanLength=) and prints what comes back.
using System.Globalization;
using System.Reflection;
using Jallavia.Breeze.Api.Util;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Devices.Motors;
using Jallavia.Hardware.Device.Util;

namespace JallaviaHost;

public static class Program
{
    /// <summary>
    /// This has no members of its own; camera types are built with it, so each needs a constructor
    /// accepting an IRuntime.
    /// </summary>
    private sealed class Runtime : IRuntime { }

    public static int Main(string[] args)
    {
        var drivers = FindDrivers();
        if (args.Length == 0)
        {
            Console.WriteLine("usage: host <DriverClass> [Key=Value ...]; drivers:");
            // Anything that is not a Camera is labelled as a motor, because FindDrivers keeps only
            // Camera and MotorDriver types.
            foreach (var t in drivers) Console.WriteLine("  " + t.Name + (typeof(Camera).IsAssignableFrom(t) ? " (camera)" : " (motor)"));
            return 0;
        }
        // The short name is matched case-insensitively and the full name exactly. When several
        // types share a short name, the first in FindDrivers' order wins.
        var type = drivers.FirstOrDefault(t => t.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase) || t.FullName == args[0]);
        if (type == null)
        {
            Console.Error.WriteLine("no driver named " + args[0]);
            return 2;
        }
        // Each argument is split at its first '=' only, so "Path=a=b" gives the value "a=b" and a
        // bare "Push" gives "". A key repeated, even in different case, makes ToDictionary throw.
        var settings = args.Skip(1).Select(a => a.Split('=', 2)).ToDictionary(kv => kv[0], kv => (object)(kv.Length > 1 ? kv[1] : ""), StringComparer.OrdinalIgnoreCase);
        var arguments = new CommandArgs(settings, new BreezeProgressImpl());
        // This finds a static GetAvailableDevices(CommandArgs), inherited ones included. Without
        // one nothing is printed, and a null result prints an empty list.
        var devices = type.GetMethod("GetAvailableDevices", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy, [typeof(CommandArgs)]);
        if (devices != null)
            Console.WriteLine("available: " + string.Join(", ", (string[]?)devices.Invoke(null, [arguments]) ?? []));
        if (typeof(Camera).IsAssignableFrom(type))
            RunCamera((Camera)Activator.CreateInstance(type, new Runtime())!, arguments);
        else
            RunMotor((MotorDriver)Activator.CreateInstance(type)!, arguments);
        return 0;
    }

    private static List<Type> FindDrivers()
    {
        // Every DLL beside the executable is loaded so its types can be searched, and files that
        // are not .NET assemblies are skipped.
        foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
        {
            try { Assembly.LoadFrom(file); }
            catch (BadImageFormatException) { }
        }
        return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                // For an assembly that loads only partly, the types that failed come back null and
                // are dropped by OfType.
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); }
            })
            .Where(t => !t.IsAbstract && (typeof(Camera).IsAssignableFrom(t) || typeof(MotorDriver).IsAssignableFrom(t)))
            .OrderBy(t => t.Name).ToList();
    }

    private static void RunCamera(Camera camera, CommandArgs arguments)
    {
        using (camera)
        {
            var frames = arguments.GetValueInt("Frames", 1);
            var received = 0;
            // The callback counts frames and returns true until the count reaches Frames; with
            // Frames=3 it returns true, true, false. The same counter ends both capture loops
            // below.
            camera.OnFrameCallback = new OnFrameCallback((data, ticks, number, size, temperature) =>
            {
                received++;
                // DataSize, cast to int, is passed as the bytes per sample.
                Console.WriteLine($"frame {number}: {size} bytes, {Summary(data.Data, size, (int)camera.DataSize)}");
                return received < frames;
            });
            camera.CameraPushesFrames = arguments.GetValueBool("Push");
            camera.Initialize(arguments);
            Console.WriteLine($"{camera.GetName} {camera.GetCameraType}: {camera.ImageWidth}x{camera.ImageHeight}, {camera.DataSize}, {camera.Interleave}, " +
                $"exposure {camera.IntegrationTime}, frame rate {camera.FrameRate}, temperature {camera.Temperature}");
            Console.WriteLine("wavelengths: " + camera.Wavelengths);
            camera.PreCaptureWarmup();
            // The stop flag is cleared after warmup and before PreCaptureFrames.
            camera.ShouldStopCapture = false;
            camera.PreCaptureFrames();
            // A single deadline bounds both loops, so too few frames still ends capture after
            // TimeoutSeconds (default 30).
            var deadline = DateTime.UtcNow.AddSeconds(arguments.GetValueInt("TimeoutSeconds", 30));
            if (camera.CameraPushesFrames)
            {
                // In push mode a task drives CaptureFrame while this thread polls the counter
                // every 10 ms. StopCapture comes before WaitFinished so the task can end.
                var push = OnFrameCallback.CreatePushTask(camera, camera.CaptureFrame);
                while (received < frames && DateTime.UtcNow < deadline) Thread.Sleep(10);
                camera.StopCapture();
                push.WaitFinished();
            }
            else
            {
                while (received < frames && DateTime.UtcNow < deadline) camera.CaptureFrame();
                camera.StopCapture();
            }
            camera.PostCaptureFrames();
            Console.WriteLine($"{received} frame(s) received");
        }
    }

    /// <summary>Sum of the bytes, and min/max of the samples (little-endian when 2 bytes a sample).</summary>
    private static string Summary(byte[] data, int size, int bytesPerSample)
    {
        // Clamping to the array length keeps a reported size larger than the buffer from indexing
        // past it.
        size = Math.Min(size, data.Length);
        long sum = 0;
        // These stay int.MaxValue and int.MinValue when not one whole sample fits, for example a
        // size of 1 with 2 bytes a sample.
        int min = int.MaxValue, max = int.MinValue;
        for (var i = 0; i < size; i++) sum += data[i];
        // Only whole samples are read: with 2 bytes a sample and a size of 5, the samples at 0 and
        // 2 are read and byte 4 counts only toward the sum.
        for (var i = 0; i + bytesPerSample <= size; i += bytesPerSample)
        {
            var v = bytesPerSample == 2 ? BitConverter.ToUInt16(data, i) : data[i];
            min = Math.Min(min, v);
            max = Math.Max(max, v);
        }
        return $"checksum {sum}, min {min}, max {max}";
    }

    private static void RunMotor(MotorDriver motor, CommandArgs arguments)
    {
        using (motor)
        {
            motor.Initialize(arguments);
            Console.WriteLine($"{motor.GetName()}: position {motor.Position}");
            // Defaults: a speed of 10, Positive direction and a 60-second timeout.
            var speed = arguments.GetValueFloat("Speed", 10);
            var direction = arguments.GetValue("Direction", MotorDirection.Positive);
            var timeout = new Time.Seconds(arguments.GetValueInt("TimeoutSeconds", 60));
            if (arguments.GetValueBool("Scan"))
            {
                motor.Direction = direction;
                // This source is passed to the scan but never cancelled here.
                using var cancel = new CancellationTokenSource();
                // It is cancelled before Scan starts, and the capture callback returns its token,
                // so every token the scan receives is already cancelled.
                var captured = new CancellationTokenSource();
                captured.Cancel();
                motor.Scan(new MotorDriver.ScanDto("host", arguments.GetValueFloat("ScanLength", 10), arguments.GetValueFloat("Distance", 0), speed, speed, 0,
                    () => Console.WriteLine($"scan started at {motor.Position}"), () => Console.WriteLine($"scan stopped at {motor.Position}"),
                    timeout, (camera, count) => captured.Token, cancel, null!));
            }
            else
            {
                // The target defaults to position 0 in Absolute mode.
                motor.Move(arguments.GetValueFloat("Position", 0), arguments.GetValue("Mode", MotorDriveMode.Absolute), direction, speed, timeout);
            }
            // The invariant culture prints the position with a '.' decimal point whatever the
            // system locale.
            Console.WriteLine($"position {motor.Position.ToString(CultureInfo.InvariantCulture)}, running {motor.IsRunning}");
            // Stop runs after a move or a scan, before the motor is disposed.
            motor.Stop();
        }
    }
}
