using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Net;
using System.Collections.Generic;
using System.Threading;

namespace Jallavia.Hardware.Device.Devices.Serial
{
    /// <summary>Named serial port (e.g. "COM3" or "/dev/ttyUSB0"). Off Windows, SerialPort opens a "COMn" name as a
    /// path, so the COMn links in the working directory are ports too.</summary>
    public class ComPort
    {
        public ComPort(string name) { Name = name; }
        public string Name { get; set; }
        public static IEnumerable<ComPort> GetAvailablePorts()
        {
            var links = OperatingSystem.IsWindows() ? [] : Directory.GetFiles(".", "COM*").Select(Path.GetFileName);
            foreach (var n in links.Concat(SerialPort.GetPortNames())) yield return new ComPort(n);
        }
    }
}

namespace Jallavia.Hardware.Device.Diagnostic
{
    /// <summary>High-resolution UTC clock in DateTime ticks.</summary>
    public static class PrecisionTime
    {
        private static readonly long StartTicks = DateTime.UtcNow.Ticks;
        private static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static long UtcTicks => StartTicks + (long)(Clock.ElapsedTicks * (10_000_000.0 / Stopwatch.Frequency));
    }

    public static class EthernetCameraUtils
    {
        public enum Driver { BaslerPylonSdk, PhotonFocus }
        /// <summary>Human-readable warnings about the network interface that reaches the camera (empty when fine or unknown).</summary>
        public static IEnumerable<string> GetEthernetWarnings(IPAddress cameraNicAddress, Driver driver)
        {
            yield break;
        }
    }
}

namespace Jallavia.Hardware.Device.Util
{
    public class Time
    {
        public Time(TimeSpan timeSpan) { TimeSpan = timeSpan; }
        public TimeSpan TimeSpan { get; }
        public static Time TenSeconds => new Seconds(10);
        public class Seconds : Time { public Seconds(double v) : base(TimeSpan.FromSeconds(v)) { } }
        public class Minutes : Time { public Minutes(double v) : base(TimeSpan.FromMinutes(v)) { } }
        public override string ToString() => TimeSpan.ToString();
    }

    /// <summary>Paces a loop to a fixed rate.</summary>
    public class RateKeeper
    {
        private readonly bool _abortable;
        private readonly ManualResetEventSlim _abort = new(false);
        private readonly Stopwatch _sw = new();
        private long _ticks;
        public RateKeeper(double fps, bool abortable) { Fps = fps; _abortable = abortable; Reset(); }
        public double Fps { get; private set; }
        public void UpdateFrameRate(double fps) { Fps = fps; Reset(); }
        public void Reset() { _ticks = 0; _abort.Reset(); _sw.Restart(); }
        public void Abort() => _abort.Set();
        public void WaitIfNeeded()
        {
            _ticks++;
            if (Fps <= 0) return;
            var due = TimeSpan.FromSeconds(_ticks / Fps) - _sw.Elapsed;
            if (due <= TimeSpan.Zero) return;
            if (_abortable) _abort.Wait(due); else Thread.Sleep(due);
        }
    }

    public static class Waiting
    {
        /// <summary>Polls until condition(target) is true; throws TimeoutException (message names what) after timeout.</summary>
        public static void WaitRoughlyUntil<T>(Func<T, bool> condition, T target, TimeSpan timeout, string what)
        {
            var sw = Stopwatch.StartNew();
            while (!condition(target))
            {
                if (sw.Elapsed > timeout) throw new TimeoutException("Timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }
        /// <summary>Waits the given span accurately (sleep, then spin); negative spans return at once.</summary>
        public static void WaitPrecisely(TimeSpan span)
        {
            if (span <= TimeSpan.Zero) return;
            var sw = Stopwatch.StartNew();
            if (span > TimeSpan.FromMilliseconds(2)) Thread.Sleep(span - TimeSpan.FromMilliseconds(1));
            while (sw.Elapsed < span) Thread.SpinWait(50);
        }
    }

    public static class ThreadUtil
    {
        /// <summary>Blocks until the token is cancelled (the awaited signal); TimeoutException after timeout.</summary>
        public static void AwaitOrThrow(CancellationToken signal, Time timeout)
        {
            if (!signal.WaitHandle.WaitOne(timeout.TimeSpan)) throw new TimeoutException("Timed out after " + timeout);
        }
    }

    public static class WaitHandleExtensions
    {
        public static void WaitOrThrow(this WaitHandle handle, TimeSpan timeout)
        {
            if (!handle.WaitOne(timeout)) throw new TimeoutException("Timed out after " + timeout);
        }
    }
}
