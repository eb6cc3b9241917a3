// Stand-in for the camera part of the HySpex .NET SDK (namespace hyspex) with the members HySpexHelper reads: a camera
// described by a settings file of this stand-in's own format (see settings/hyspex_camera.json), its calibration
// buffers computed from that file, and the file header they are copied into.
// Settings: "serialNumber", "id", "spectralSize", "spatialSize", "resampledSpectralSize", "resampledSpatialSize",
// "wavelengthCoefficients" (nm of band i = c0 + c1·i + c2·i² ...), "integrationTime", "framePeriod", "temperature",
// "lens": { "fieldOfView" (rad), "workingDistance" } (absent: no lens), "calibration": { "dw", "SF", "pixelsize_x",
// "pixelsize_y", "aperture_size", "bitshift" }, "parameters": { name: number }, "badPixels": [pixel indices],
// "responsivity" (RE), "quantumEfficiency" (QE), "matrices": { calib_matrix_e name: value } (uniform matrices;
// CM_BAD_PIXELS and CM_DEFECT_PIXELS are the bad-pixel mask instead).
using System.Text.Json;

namespace hyspex;

public enum calib_matrix_e
{
    CM_BAD_PIXELS,
    CM_DEFECT_PIXELS,
    CM_DEFECT_REPAIRING,
    CM_ZFF_DARK_GAIN_36,
    CM_ZFF_DARK_GAIN_55,
    CM_ZFF_DARK_GAIN_70,
    CM_ZFF_LIGHT_GAIN_36,
    CM_ZFF_LIGHT_GAIN_55,
    CM_WAVELENGTH_MASK,
    CM_DEFECT_REPAIRING_MATRIX,
    CM_WAVELENGTH_ADJUSTMENT,
}

/// <summary>Read-only buffer of SDK values.</summary>
public class ConstBuffer<T>
{
    private readonly T[] _values;

    public ConstBuffer(T[] values)
    {
        _values = values;
    }

    public ulong size => (ulong)_values.Length;

    public IList<T> getList() => Array.AsReadOnly(_values);

    public void copyToDestination(T[] destination) => Array.Copy(_values, destination, Math.Min(_values.Length, destination.Length));
}

public class ConstBufferDouble : ConstBuffer<double>
{
    public ConstBufferDouble(double[] values) : base(values)
    {
    }
}

public class CalibrationParameters
{
    public double dw;
    public double SF;
    public double pixelsize_x;
    public double pixelsize_y;
    public double aperture_size;
    public int bitshift;
}

public class Camera
{
    private readonly JsonElement _settings;
    private readonly int _spectralSize;
    private readonly int _spatialSize;

    /// <param name="settingsFile">The camera's settings file.</param>
    public Camera(string settingsFile)
    {
        using var document = JsonDocument.Parse(File.ReadAllText(settingsFile));
        _settings = document.RootElement.Clone();
        _spectralSize = _settings.GetProperty("spectralSize").GetInt32();
        _spatialSize = _settings.GetProperty("spatialSize").GetInt32();
    }

    public string getSerialNumber() => _settings.GetProperty("serialNumber").GetString() ?? "";

    public int getId() => _settings.GetProperty("id").GetInt32();

    public int getSpectralSize() => _spectralSize;

    public int getSpatialSize() => _spatialSize;

    public int getResampledSpectralSize() => (int)Number("resampledSpectralSize", _spectralSize);

    public int getResampledSpatialSize() => (int)Number("resampledSpatialSize", _spatialSize);

    public double getIntegrationTime() => Number("integrationTime", 0);

    public double getFramePeriod() => Number("framePeriod", 0);

    public int getLensFieldOfView(ref double fieldOfView) => Lens("fieldOfView", ref fieldOfView);

    public int getLensWorkingDistance(ref double workingDistance) => Lens("workingDistance", ref workingDistance);

    public int getSensorTemperature(ref double temperature)
    {
        temperature = Number("temperature", 0);
        return 0;
    }

    /// <returns>0, or -1 when the camera has no such parameter.</returns>
    public int getParameter(string name, ref double value)
    {
        if (!_settings.TryGetProperty("parameters", out var parameters) || !parameters.TryGetProperty(name, out var v))
        {
            return -1;
        }
        value = v.GetDouble();
        return 0;
    }

    public CalibrationParameters getCalibrationParameters()
    {
        var c = _settings.GetProperty("calibration");
        return new CalibrationParameters
        {
            dw = c.GetProperty("dw").GetDouble(),
            SF = c.GetProperty("SF").GetDouble(),
            pixelsize_x = c.GetProperty("pixelsize_x").GetDouble(),
            pixelsize_y = c.GetProperty("pixelsize_y").GetDouble(),
            aperture_size = c.GetProperty("aperture_size").GetDouble(),
            bitshift = c.GetProperty("bitshift").GetInt32(),
        };
    }

    public ConstBuffer<int> getBadPixels() => new(BadPixels());

    /// <summary>Centre wavelength of each band (nm) from the polynomial in "wavelengthCoefficients".</summary>
    public ConstBufferDouble getSpectralCalibrationPerBand()
    {
        var coefficients = _settings.GetProperty("wavelengthCoefficients").EnumerateArray().Select(c => c.GetDouble()).ToArray();
        var wavelengths = new double[_spectralSize];
        for (var band = 0; band < _spectralSize; band++)
        {
            wavelengths[band] = coefficients.Select((c, power) => c * Math.Pow(band, power)).Sum();
        }
        return new ConstBufferDouble(wavelengths);
    }

    public ConstBuffer<float> getREMatrix() => Uniform(_spectralSize * _spatialSize, (float)Number("responsivity", 1));

    public ConstBuffer<float> getQEMatrix() => Uniform(_spectralSize, (float)Number("quantumEfficiency", 1));

    public bool getCalibrationMatrixAvailable(calib_matrix_e matrix) =>
        _settings.TryGetProperty("matrices", out var matrices) && matrices.TryGetProperty(matrix.ToString(), out _);

    /// <returns>The spectral × spatial matrix, null when the camera does not have it.</returns>
    public ConstBuffer<float>? getCalibrationMatrix(calib_matrix_e matrix)
    {
        if (!_settings.TryGetProperty("matrices", out var matrices) || !matrices.TryGetProperty(matrix.ToString(), out var value))
        {
            return null;
        }
        if (matrix is calib_matrix_e.CM_BAD_PIXELS or calib_matrix_e.CM_DEFECT_PIXELS)
        {
            var mask = new float[_spectralSize * _spatialSize];
            foreach (var pixel in BadPixels().Where(p => p >= 0 && p < mask.Length))
            {
                mask[pixel] = 1;
            }
            return new ConstBuffer<float>(mask);
        }
        return Uniform(_spectralSize * _spatialSize, (float)value.GetDouble());
    }

    private int[] BadPixels() => _settings.TryGetProperty("badPixels", out var pixels) ? pixels.EnumerateArray().Select(p => p.GetInt32()).ToArray() : [];

    private static ConstBuffer<float> Uniform(int length, float value)
    {
        var values = new float[length];
        Array.Fill(values, value);
        return new ConstBuffer<float>(values);
    }

    private double Number(string name, double defaultValue) => _settings.TryGetProperty(name, out var v) ? v.GetDouble() : defaultValue;

    private int Lens(string name, ref double value)
    {
        if (!_settings.TryGetProperty("lens", out var lens) || !lens.TryGetProperty(name, out var v))
        {
            return -1;
        }
        value = v.GetDouble();
        return 0;
    }
}

/// <summary>Header of a HySpex image file, filled from a camera's calibration.</summary>
public class HySpexHeader
{
    private readonly float[]?[] _matrices = new float[]?[20];

    /// <param name="spectralSize">Bands.</param>
    /// <param name="spatialSize">Pixels a line.</param>
    /// <param name="reserved">Unused here.</param>
    public HySpexHeader(int spectralSize, int spatialSize, int reserved)
    {
        spectralCalib = new double[spectralSize];
        RE = new float[spectralSize * spatialSize];
        QE = new float[spectralSize];
        for (var i = 6; i < _matrices.Length; i++)
        {
            _matrices[i] = new float[spectralSize * spatialSize];
        }
    }

    public string serialNumber = "";
    public int ID;
    public int dw;
    public double SF;
    public double integrationtime;
    public double frameperiod;
    public double pixelSizeX;
    public double pixelSizeY;
    public double scalingFactor;
    public double apertureSize;
    public int bitshift;
    public int imageFormat;
    public int shutter;
    public double temperature_start;
    public double temperature_calibration;
    public double defaultR;
    public double defaultG;
    public double defaultB;
    public int nobp;
    public int[] badPixels = [];
    public double[] spectralCalib;
    public float[] RE;
    public float[] QE;
    public int extensionVersion;
    public byte[] availableMatrices = new byte[20];
    public int resampled_spatial_size;
    public int resampled_spectral_size;

    /// <summary>Storage of calibration matrix slot index (6 to 19), null for other slots.</summary>
    public float[]? GetMatrix(int index) => index >= 0 && index < _matrices.Length ? _matrices[index] : null;
}
