// Stands in for the pylon .NET parameter API (namespace Basler.Pylon): parameter names, typed parameters with
// minimum, maximum and increment, and the value corrections the drivers ask for.
namespace Basler.Pylon;

public enum FloatValueCorrection { None, ClipToRange }

public enum IntegerValueCorrection { None, Nearest }

public class FloatName(string name)
{
    public string Name { get; } = name;
}

public class IntegerName(string name)
{
    public string Name { get; } = name;
}

public class BooleanName(string name)
{
    public string Name { get; } = name;
}

public class EnumName(string name)
{
    public string Name { get; } = name;
}

public static class PLCamera
{
    public static readonly FloatName ExposureTime = new("ExposureTime");
    public static readonly FloatName AcquisitionFrameRate = new("AcquisitionFrameRate");
    public static readonly FloatName ResultingFrameRate = new("ResultingFrameRate");
    public static readonly FloatName DeviceTemperature = new("DeviceTemperature");
    public static readonly IntegerName Width = new("Width");
    public static readonly IntegerName Height = new("Height");
    public static readonly IntegerName OffsetX = new("OffsetX");
    public static readonly IntegerName OffsetY = new("OffsetY");
    public static readonly IntegerName BinningHorizontal = new("BinningHorizontal");
    public static readonly IntegerName BinningVertical = new("BinningVertical");
    public static readonly IntegerName UserDefinedValue = new("UserDefinedValue");
    public static readonly BooleanName AcquisitionFrameRateEnable = new("AcquisitionFrameRateEnable");
    public static readonly AcquisitionModeName AcquisitionMode = new();
    public static readonly PixelFormatName PixelFormat = new();
    public static readonly UserDefinedValueSelectorName UserDefinedValueSelector = new();

    public sealed class AcquisitionModeName() : EnumName("AcquisitionMode")
    {
        public readonly string SingleFrame = "SingleFrame", Continuous = "Continuous";
    }

    public sealed class PixelFormatName() : EnumName("PixelFormat")
    {
        public readonly string Mono12 = "Mono12";
    }

    public sealed class UserDefinedValueSelectorName() : EnumName("UserDefinedValueSelector")
    {
        public readonly string Value1 = "Value1", Value2 = "Value2", Value3 = "Value3", Value4 = "Value4", Value5 = "Value5";
    }
}

public class FloatParameter(string name, Func<double> get, Action<double>? set, Func<double> min, Func<double> max)
{
    public double GetValue() => get();

    public void SetValue(double value, FloatValueCorrection correction)
    {
        if (set == null)
            throw new InvalidOperationException(name + " is read-only");
        if (correction == FloatValueCorrection.ClipToRange)
            value = Math.Clamp(value, min(), max());
        else if (value < min() || value > max())
            throw new ArgumentOutOfRangeException(nameof(value), value, $"{name} must be in [{min()}, {max()}]");
        set(value);
    }
}

public class IntegerParameter(string name, Func<long> get, Action<long>? set, Func<long> min, Func<long> max, long increment)
{
    public long GetValue() => get();

    public void SetValue(long value) => SetValue(value, IntegerValueCorrection.None);

    /// <summary>Valid values are min + k * increment up to max; Nearest moves the value to the nearest valid one.</summary>
    public void SetValue(long value, IntegerValueCorrection correction)
    {
        if (set == null)
            throw new InvalidOperationException(name + " is read-only");
        long lo = min(), hi = lo + (max() - lo) / increment * increment;
        if (correction == IntegerValueCorrection.Nearest)
            value = Math.Clamp(lo + (long)Math.Round((value - lo) / (double)increment, MidpointRounding.AwayFromZero) * increment, lo, hi);
        else if (value < lo || value > hi || (value - lo) % increment != 0)
            throw new ArgumentOutOfRangeException(nameof(value), value, $"{name} must be in [{lo}, {hi}] in steps of {increment}");
        set(value);
    }
}

public class EnumParameter(string name, Func<string> get, Action<string> set, params string[] entries)
{
    public string GetValue() => get();

    public void SetValue(string value)
    {
        if (!TrySetValue(value))
            throw new ArgumentException($"{name} has no entry {value}");
    }

    public bool TrySetValue(string value)
    {
        if (Array.IndexOf(entries, value) < 0)
            return false;
        set(value);
        return true;
    }
}

public class BooleanParameter(Action<bool> set)
{
    /// <summary>
    /// TrySetValue always writes the value and returns true in this stub, unlike pylon, where it
    /// returns false and writes nothing when the parameter is not writable.
    /// </summary>
    public bool TrySetValue(bool value)
    {
        set(value);
        return true;
    }
}

public class ParameterCollection
{
    private readonly Dictionary<string, object> _parameters = new();

    internal void Add(string name, object parameter) => _parameters[name] = parameter;

    public FloatParameter this[FloatName name] => (FloatParameter)_parameters[name.Name];
    public IntegerParameter this[IntegerName name] => (IntegerParameter)_parameters[name.Name];
    public BooleanParameter this[BooleanName name] => (BooleanParameter)_parameters[name.Name];
    public EnumParameter this[EnumName name] => (EnumParameter)_parameters[name.Name];
}
