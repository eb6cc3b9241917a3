/*
 * Describes a camera with fixed geometry: 320 by 381 images with 256 lines and 16-bit
 * band-sequential data. The capture hooks add nothing beyond the base class. Wavelengths,
 * Temperature, camera type and shutter are get-only, never assigned, and so keep their default
 * values.
 */
using System;
using Jallavia.Hardware.Device.Devices.Cameras;

namespace Jallavia.Hardware.HySpex;

public class HySpexTelopsCamera : Camera
{
    public HySpexTelopsCamera(IRuntime runtime) : base(runtime)
    {
    }

    public override int ImageWidth => 320;

    public override int ImageHeight => 381;

    public override int ImageLines => 256;

    public override string Wavelengths { get; }


    public override void OnTakeWhiteReference()
    {
        base.OnTakeWhiteReference();
    }

    public override void PreCaptureFrames()
    {
    }

    /// <summary>
    /// The largest UInt16 value, matching DataSize.
    /// </summary>
    public override float MaxSignal => 65535;

    public override float Temperature { get; }


    public override DataSize DataSize => DataSize.UInt16;

    public override Interleave Interleave => Interleave.BSQ;

    public override string GetName => "HySpex Telops";
    public override string GetCameraType { get; }

    public override bool Shutter { get; }

    public override float IntegrationTime { get; set; }

    public override float FrameRate { get; set; }
}
