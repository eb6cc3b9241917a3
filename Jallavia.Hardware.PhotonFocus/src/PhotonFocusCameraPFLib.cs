/*
 * Integer-coded settings for PhotonFocus camera features: frame-rate control, stream byte order,
 * pixel format, correction mode and test pattern.
 */
namespace Jallavia.Hardware.PhotonFocus
{
    public enum AcquisitionFrameRateModes
    {
        ExposureControlled = 0,
        FrameRateControlled = 1
    }

    public enum DeviceStreamChannelEndianness
    {
        Little = 0,
        Big = 1
    }

    /// <summary>
    /// The explicit values keep each member's integer code fixed regardless of member order.
    /// </summary>
    public enum PixelType
    {
        Mono8= 0,
        Mono10= 1,
        Mono10Packed= 2,
        Mono12= 3,
        Mono12Packed= 4,
        Mono16= 5
    }

    public enum CorrectionMode
    {
        Off = 0,
        Offset = 1,
        OffsetHotpixel = 2,
        Hotpixel = 3,
        OffsetGain = 4,
        OffsetGainHotpixel = 5,
        BlackRefOut = 6,
        GreyRefOut = 7
    }

    public enum TestPattern
    {
        Off = 0,
        LFSR = 1,
        Ramp = 2
    }
}
