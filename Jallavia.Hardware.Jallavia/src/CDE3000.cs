/*
 * A CDA3000 variant with a multiplied gear factor, a higher frequency ceiling and lower
 * acceleration.
 */
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Motors;

namespace Jallavia.Hardware.Jallavia;

public class CDE3000 : CDA3000
{
    private readonly float gearFactor;
    private static readonly int MaxFrequency = 30000;
    
    public CDE3000()
    {
        double baseSpeed = 600;
        double overdrive = 80;
        double diameter = 81.5;
        gearFactor = (float)(1 / (diameter * Math.PI) * overdrive * baseSpeed);
    }

    /// <summary>
    /// Multiplies instead of dividing: the factor is 600 × 80 / (81.5π) ≈ 187.47, so speed 100
    /// gives 18747, and speeds above about 160 clamp to 30000.
    /// </summary>
    protected override int ConvertToFrequency(double speed)
    {
        var value = (int)(speed * GetGearFactor());
        if (value < 0)
            value = 0;
        if (value > MaxFrequency)
            value = MaxFrequency;
        return value;
    }
    
    protected override float GetGearFactor()
    {
        return gearFactor;
    }

    protected override double Acceleration => 60;
}
