/*
 * Wraps the native camera wrapper library through P/Invoke around a single native handle, created
 * in the constructor and released by Dispose. Callers share one object via Instance(), call
 * Connect once to initialize the hardware and wait for usable frames, then set the band LUT,
 * exposure and gain or read status. Nonzero results from the LUT and gain-setting calls are turned
 * into exceptions by CheckHResult; the other wrappers return the raw native result. Main and
 * TestWrapper run the same sequence from the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Jallavia.Breeze.Api.Util;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Unispectral;

// ReSharper disable once InconsistentNaming
public partial class UnispectralLib : IDisposable
{
    [DllImport("UnispectralWrapper.dll", CallingConvention = CallingConvention.Cdecl)]
    private static extern uint CaptureLUT(nint handle, int iNumFramesForBands, nint frames);

    [DllImport("UnispectralWrapper.dll")]
    private static extern nint CreateInstance();

    [DllImport("UnispectralWrapper.dll")]
    private static extern float GetTemperature(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern uint GetSerialNumber(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetFwVersion(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetApiVersion(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetExposureTime(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern void InitCam(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern void InitController(nint handle);

    [DllImport("UnispectralWrapper.dll", EntryPoint = "ReleaseInstance")]
    private static extern void Dispose(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern void PowerLed(nint handle, int iState);

    [DllImport("UnispectralWrapper.dll")]
    private static extern void Reset(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int SetExposureFps(nint handle, uint fps);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int SetGain(nint handle, float gainValue);
    
    [DllImport("UnispectralWrapper.dll")]
    private static extern float GetGain(nint handle);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int SetLineVoltages(nint handle, int index);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int BuildCustomLUT(nint handle, [In] int[] iRelevantIndexes, int iL);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetLUTLine(
        nint handle,
        int index,
        [Out] ushort[] convertedVoltages,
        out ushort fps,
        out ushort gainValue,
        out ushort cwl);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int EnableLowPower(nint handle, int isPowerLow);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int RestoreLUT(nint handle, bool isUpdateVars = true);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetFrame10(nint handle, nint frame, bool isTake = true);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetFrame8(nint handle, nint frame, bool isTake = true);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int GetPreview(nint handle, nint frame, bool isTake = true);

    [DllImport("UnispectralWrapper.dll")]
    private static extern int AutoExposure(nint handle, ref int maxBrightBand);

    /// <summary>
    /// Created on the first Instance() call and returned from then on, until Dispose on that same
    /// object clears it.
    /// </summary>
    private static UnispectralLib _instance;

    public static UnispectralLib Instance()
    {
        return _instance ??= new UnispectralLib();
    }

    /// <summary>
    /// These are the dimensions of the scratch cube Connect captures into; NumberOfBands matches
    /// the ten entries of UnispectralCamera.AllWaveLengthsList.
    /// </summary>
    private const int Width = 1280;
    private const int Height = 1024;
    private const int NumberOfBands = 10;

    private readonly nint _handle;

    public UnispectralLib()
    {
        _handle = CreateInstance();
    }
    
    /// <summary>
    /// Blocks until the device delivers a frame or the token is cancelled. The first sample is
    /// preset to ushort.MaxValue as a sentinel. The array stays pinned through both loops so its
    /// address stays fixed for the native writes, and it is freed only afterwards.
    /// </summary>
    public void Connect(IBreezeProgress progress)
    {
        var frames = new ushort[Height, Width, NumberOfBands];
        frames[0, 0, 0] = ushort.MaxValue;
        var handle = GCHandle.Alloc(frames, GCHandleType.Pinned);
        var ptr = handle.AddrOfPinnedObject();

        progress.SetIndeterminate(true);
        progress.InfoText = "Initializing camera controller";
        InitController(_handle);
        progress.InfoText = "Initializing camera";
        InitCam(_handle);

        PowerLed(_handle, 1);
        Thread.Sleep(TimeSpan.FromSeconds(1));
        SetExposureFps(_handle, 10);

        var waitString = "Warming up ";

        var n = 0;
        // Retries while CaptureLUT returns nonzero, one second apart. The dots reset every fourth
        // pass, so the text cycles from "Warming up " to three dots.
        while (CaptureLUT(_handle, 1, ptr) != 0 && !progress.Token.IsCancellationRequested)
        {
            if (n++ % 4 == 0)
                waitString = "Warming up ";

            progress.InfoText = waitString;
            waitString += ".";
            Thread.Sleep(TimeSpan.FromSeconds(1));
        }

        waitString = "Waiting for valid frame ";
        
        // A zero result is not taken as enough: capturing continues until the sentinel sample
        // changes.
        while (frames[0,0,0] == ushort.MaxValue && !progress.Token.IsCancellationRequested)
        {
            progress.InfoText = waitString;
            waitString += ".";
            Thread.Sleep(TimeSpan.FromSeconds(1));
            CaptureLUT(_handle, 1, ptr);
        }

        handle.Free();
        // Cancellation surfaces only here, after the pin is released, as
        // OperationCanceledException.
        progress.Token.ThrowIfCancellationRequested();
    }

    /// <summary>
    /// Converts the flags to band indices, e.g. {true, false, true, false…} gives {0, 2}. It
    /// restores the default LUT before building the custom one from those indices, and either call
    /// failing throws ArgumentException.
    /// </summary>
    public void SetSpectralRoi(bool[] indicators /* assumes indicators.Length == NumberOfBands*/)
    {
        var LutIdentifiers = new List<int>();
        
        for (var i = 0; i < indicators.Length; i++)
        {
            if (indicators[i])
                LutIdentifiers.Add(i);
        }
        
        CheckHResult(RestoreLUT(_handle),"RestoreLUT");
        CheckHResult(BuildCustomLUT(_handle, LutIdentifiers.ToArray(), LutIdentifiers.Count),"BuildCustomLUT");
    }

    /// <summary>
    /// Starts from an all-"0" mask and, for each of the ten LUT lines, marks the band whose centre
    /// wavelength the device reports; a cwl of 0 counts as an unused line. The reported cwl must
    /// equal one of the listed wavelength strings for the lookup to find its index.
    /// </summary>
    public string[] GetLutInUse()
    {
        var lut = Enumerable.Range(0, NumberOfBands).Select(_ => "0").ToArray();
        
        ushort[] voltages = new ushort[4];
        ushort fps;
        ushort gainValue;
        ushort cwl;
        
        for (int i = 0; i < NumberOfBands; i++)
        {
            GetLUTLine(_handle, i, voltages, out fps, out gainValue, out cwl);

            if (cwl != 0)
            {
                lut[Array.IndexOf(UnispectralCamera.AllWaveLengthsList, cwl.ToString())] = "1";
            }
        }

        return lut;
    }

    public int GetExposureTime()
    {
        return GetExposureTime(_handle);
    }

    public int SetExposureFps(uint fps)
    {
        return SetExposureFps(_handle, fps);
    }

    public float GetTemperature()
    {
        return GetTemperature(_handle);
    }

    /// <summary>
    /// Only the setter checks the native result.
    /// </summary>
    public float Gain
    {
        get => GetGain(_handle);
        set => CheckHResult(SetGain(_handle, value), "SetGain");
    }

    /// <summary>
    /// Any nonzero code, not only negative failure codes, is treated as an error.
    /// </summary>
    private static void CheckHResult(int hresult, string callName)
    {
        if (hresult != 0)
        {
            throw new ArgumentException($"HRESULT != S_OK ({callName})");
        }
    }

    /// <summary>
    /// Console self-test: connects with an empty progress object, prints device info and selects
    /// bands 5, 3 and 9. It then prints the expected mask followed by the one read back, so the two
    /// can be compared before a test capture.
    /// </summary>
    public void TestWrapper()
    {
        Connect(BreezeProgressImpl.CreateEmpty());
        
        Console.WriteLine($"Temperature: " + GetTemperature(_handle));
        Console.WriteLine($"ExposureTime: " + GetExposureTime(_handle));
        Console.WriteLine($"SerialNumber: " + GetSerialNumber(_handle));
        Console.WriteLine($"FwVersion: " + GetFwVersion(_handle));
        Console.WriteLine($"ApiVersion: " + GetApiVersion(_handle));
        Console.WriteLine($"Gain: " + GetGain(_handle));

        var bandToUse = new []{5, 3, 9};
        BuildCustomLUT(_handle, bandToUse, 3);

        Console.WriteLine(string.Join(",", Enumerable.Range(0, NumberOfBands)
                                                     .Select(b => bandToUse.Contains(b) ? "1" : "0")
                                                     .ToArray()));
        Console.WriteLine("LUT IN USE");
        Console.WriteLine(string.Join(",", this.GetLutInUse()));
        
        var frames = new ushort[Height, Width, NumberOfBands];
        Capture(frames);
    }

    /// <summary>
    /// Uses its own object rather than Instance(), so disposal releases only this handle.
    /// </summary>
    public static void Main()
    {
        using var lib = new UnispectralLib();
        lib.TestWrapper();
    }

    /// <summary>
    /// Releases the native handle. If this is the shared object it is cleared, so the next
    /// Instance() call creates a new one.
    /// </summary>
    public void Dispose()
    {
        Dispose(_handle);
        if (_instance == this)
            _instance = null;
    }
}
