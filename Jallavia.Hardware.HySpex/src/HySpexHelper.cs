/*
 * Static helpers that turn data read from a HySpex SDK camera into values used elsewhere: a field
 * of view scaled for the motor type, a settings folder with fallbacks, a semicolon-joined
 * wavelength list, and a HySpexHeader filled from the camera's settings and calibration data.
 * CreateHeader relies on GetMatrixIndex to place each optional calibration matrix in a header
 * matrix slot.
 */
using hyspex;
using Jallavia.Breeze.Api.Util;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Camera = hyspex.Camera;

namespace Jallavia.Hardware.HySpex;

public abstract class HySpexHelper
{
    public static double GetFieldOfView(Camera camera, string motorType = "translation")
    {
        var fieldOfView = 0d;
        var result = camera.getLensFieldOfView(ref fieldOfView);
        // A negative SDK result means the value could not be read. The method then returns 0
        // instead of throwing, and the same holds for the working distance.
        if (result < 0) return 0;

        if (motorType.EqualsIgnoreCase("translation"))
        {
            var lensWorkingDistance = 0d;
            result = camera.getLensWorkingDistance(ref lensWorkingDistance);
            if (result < 0) return 0;

            return 20 * lensWorkingDistance * Math.Tan(fieldOfView / 2);
        }

        if (motorType.EqualsIgnoreCase("rotation"))
        {
            // Converts radians to degrees; for example, 0.5 gives about 28.65. Motor types other
            // than these two get the raw value.
            return fieldOfView * (180 / Math.PI);
        }

        return fieldOfView;
    }
    
    public static string GetFolderOrDefault(CommandArgs arguments)
    {
        var hySpexHome = GetHySpexDefaultHome();

        var folder = arguments.GetValue("SetFilePath", hySpexHome);
        // Falls back to the default home when SetFilePath is absent or empty. The result is itself
        // empty when neither default folder exists.
        return folder.Length > 0 ? folder : hySpexHome;
    }

    public static string GetHySpexDefaultHome()
    {
        // The first folder in this list that exists is used.
        return new[] { @"C:\Users\Public\HySpex", @"C:\Users\Public\Documents\HySpex" }.FirstOrDefault(Directory.Exists) ?? "";
    }

    public static string GetWavelengthsFromVector(ConstBufferDouble spectralCalib)
    {
        var swirWavelengthCalib = spectralCalib.getList();
        var builder = new System.Text.StringBuilder();

        for (var i = 0; i < swirWavelengthCalib.Count; i++)
        {
            if (i > 0)
                builder.Append(';');

            // Invariant culture keeps '.' as the decimal separator, so ';' stays the only
            // delimiter; for example, 950.5 and 951.2 give "950.5;951.2".
            builder.Append(swirWavelengthCalib[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        return builder.ToString();
    }
    
    public static HySpexHeader CreateHeader(Camera camera, string settingsFolderPath)
    {
        var calibrationParameters = camera.getCalibrationParameters();

        var header = new HySpexHeader(camera.getSpectralSize(), camera.getSpatialSize(), 0)
        {
            serialNumber = camera.getSerialNumber(),
            ID = camera.getId(),
            dw = (int)calibrationParameters.dw,
            SF = calibrationParameters.SF,

            integrationtime = camera.getIntegrationTime(),
            frameperiod = camera.getFramePeriod(),

            pixelSizeX = calibrationParameters.pixelsize_x,
            pixelSizeY = calibrationParameters.pixelsize_y,
            scalingFactor = calibrationParameters.SF,
            apertureSize = calibrationParameters.aperture_size,
            bitshift = calibrationParameters.bitshift,

            imageFormat = 0,
            shutter = 1
        };

        // These calls write straight into header fields through ref, and their return codes are
        // not checked.
        camera.getSensorTemperature(ref header.temperature_start);
        camera.getParameter("Temperature_Calibration", ref header.temperature_calibration);
        camera.getParameter("default_R", ref header.defaultR);
        camera.getParameter("default_G", ref header.defaultG);
        camera.getParameter("default_B", ref header.defaultB);

        var badPixels = camera.getBadPixels();
        header.nobp = (int)badPixels.size;
        // The array is sized from the first bad-pixel list and then filled from a second call.
        header.badPixels = new int[header.nobp];
        camera.getBadPixels().copyToDestination(header.badPixels);

        camera.getSpectralCalibrationPerBand().copyToDestination(header.spectralCalib);
        camera.getREMatrix().copyToDestination(header.RE);
        camera.getQEMatrix().copyToDestination(header.QE);

        header.extensionVersion = 2; // Required for calib matrices
        // Slots 0 to 5 are flagged available unconditionally; the loop below handles only slots 6
        // and above.
        Array.Fill(header.availableMatrices, (byte)1, 0, 6);

        header.resampled_spatial_size = camera.getResampledSpatialSize();
        header.resampled_spectral_size = camera.getResampledSpectralSize();

        foreach (calib_matrix_e calibMatrix in Enum.GetValues(typeof(calib_matrix_e)))
        {
            var index = GetMatrixIndex(calibMatrix);
            // Matrices with no mapping in GetMatrixIndex get index 0 and are skipped here.
            if (index < 6) continue;

            var isAvailable = camera.getCalibrationMatrixAvailable(calibMatrix);
            if (!isAvailable) continue;

            var matrix = camera.getCalibrationMatrix(calibMatrix);
            var target = header.GetMatrix(index);

            if (matrix is null || target == null) continue;

            // A slot is flagged only when the camera reports the matrix and the header has a
            // target for that index.
            header.availableMatrices[index] = 1; // Flag as available in header

            matrix.copyToDestination(header.GetMatrix(index));
        }

        return header;
    }
    
    private static int GetMatrixIndex(calib_matrix_e matrix) => matrix switch
    {
        calib_matrix_e.CM_BAD_PIXELS => 6, // HACK Already used by header.badPixels 
        calib_matrix_e.CM_DEFECT_PIXELS => 8,
        calib_matrix_e.CM_DEFECT_REPAIRING => 9,
        calib_matrix_e.CM_ZFF_DARK_GAIN_36 => 10,
        calib_matrix_e.CM_ZFF_DARK_GAIN_55 => 11,
        calib_matrix_e.CM_ZFF_DARK_GAIN_70 => 12,
        calib_matrix_e.CM_ZFF_LIGHT_GAIN_36 => 13,
        calib_matrix_e.CM_ZFF_LIGHT_GAIN_55 => 14,
        calib_matrix_e.CM_WAVELENGTH_MASK => 17,
        calib_matrix_e.CM_DEFECT_REPAIRING_MATRIX => 18,
        calib_matrix_e.CM_WAVELENGTH_ADJUSTMENT => 19,
        _ => 0
    };
}
