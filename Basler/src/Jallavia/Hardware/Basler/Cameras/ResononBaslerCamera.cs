/*
 * Adapts the Basler driver to Resonon imagers whose calibration is held in the camera's
 * user-defined registers. After the base opens the camera, Initialize reads an imager-type byte,
 * three float coefficients and a packed ROI offset, then applies the matching ROI size, offsets
 * and spectral binning. Wavelengths are computed per band from a quadratic in the sensor row,
 * which depends on the stored row offset and the current spectral binning. RgbBands is derived
 * last from those wavelengths.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Basler;
using Basler.Pylon;

namespace Jallavia.Hardware.Basler.Cameras
{
    public class ResononBaslerCamera : BaslerCamera
    {
        /// <summary>
        /// Set in Initialize and used by every wavelength calculation, so Wavelengths is valid only
        /// after Initialize.
        /// </summary>
        private int _yOffset;
        private float _a;
        private float _b;
        private float _c;
        private ImagerInfo _imagerData;
        /// <summary>
        /// Maps the imager-type byte to ROI width, ROI height and spectral binning applied in
        /// Initialize.
        /// </summary>
        private static readonly Dictionary<byte, ImagerInfo> ImagerInfos = new()
        {
            [0x00] = new ImagerInfo("Pika L", 900, 600, 2, false),
            [0x0A] = new ImagerInfo("Pika L", 900, 600, 2, false),
            [0x0B] = new ImagerInfo("Pika XC2", 1600, 924, 2, true), 
            [0x10] = new ImagerInfo("Pika UV", 1500, 1080, 4, false),
        };

        public override string GetName => "Resonon Basler-based";

        /// <summary>
        /// _imagerData is null until Initialize, so reading this earlier throws
        /// NullReferenceException.
        /// </summary>
        public override string GetCameraType => _imagerData.Name;

        public override string Wavelengths
        {
            get
            {
                var imageHeight = ImageHeight;
                var binningSpectral = BinningSpectral;
                var list = new List<string>();
                // One value per image row, formatted with two decimals and joined by ';'.
                for (int i = 0; i < imageHeight; i++)
                    list.Add(GetWavelengthForChannel(i, binningSpectral).ToString("0.00", CultureInfo.InvariantCulture));
                return string.Join(';', list);
            }
        }

        /// <summary>
        /// Evaluates the quadratic at the centre of the binned sensor rows; with yOffset 10, band 3
        /// and binning 2 the row is 10 + 6 + 1 - 0.5 = 16.5, midway between rows 16 and 17.
        /// </summary>
        private float GetWavelengthForChannel(int bandNumber, int yBinning)
        {
            var sensorRow = _yOffset + bandNumber * yBinning + yBinning / 2.0f - 0.5f;
            return _a * MathF.Pow(sensorRow, 2) + _b * sensorRow + _c;
        }

        public ResononBaslerCamera(IRuntime runtime) : base(runtime)
        {
        }

        /// <summary>
        /// Hides the base static member so this type exposes the same device enumeration.
        /// </summary>
        public static new string[] GetAvailableDevices(CommandArgs args)
        {
            return BaslerCamera.GetAvailableDevices(args);
        }

        public override void Initialize(CommandArgs arguments)
        {
            // The base call creates and opens _camera, which every register read below needs.
            base.Initialize(arguments);

            _camera.Parameters[PLCamera.UserDefinedValueSelector].SetValue(PLCamera.UserDefinedValueSelector.Value1);
            var version = BitConverter.GetBytes((int)_camera.Parameters[PLCamera.UserDefinedValue].GetValue());
            // On a little-endian host BitConverter puts the highest-order byte last, so this takes
            // the top byte of the register.
            var imagerType = version[^1];

            Logger.Debug("");
            
            // A type byte missing from the table makes the indexer throw KeyNotFoundException and
            // stops Initialize here.
            _imagerData = ImagerInfos[imagerType];

            _camera.Parameters[PLCamera.UserDefinedValueSelector].SetValue(PLCamera.UserDefinedValueSelector.Value2);
            var aBits = (int)_camera.Parameters[PLCamera.UserDefinedValue].GetValue();
            // The register holds the raw bit pattern of a float, so the bits are reinterpreted,
            // not converted numerically.
            _a = BitConverter.Int32BitsToSingle(aBits);

            _camera.Parameters[PLCamera.UserDefinedValueSelector].SetValue(PLCamera.UserDefinedValueSelector.Value3);
            var bBits = (int)_camera.Parameters[PLCamera.UserDefinedValue].GetValue();
            _b = BitConverter.Int32BitsToSingle(bBits);

            _camera.Parameters[PLCamera.UserDefinedValueSelector].SetValue(PLCamera.UserDefinedValueSelector.Value4);
            var cBits = (int)_camera.Parameters[PLCamera.UserDefinedValue].GetValue();
            _c = BitConverter.Int32BitsToSingle(cBits);

            _camera.Parameters[PLCamera.UserDefinedValueSelector].SetValue(PLCamera.UserDefinedValueSelector.Value5);
            var roi = BitConverter.GetBytes((int)_camera.Parameters[PLCamera.UserDefinedValue].GetValue());
            var xOffset = BitConverter.ToUInt16(roi.AsSpan()[2..]);
            // On a little-endian host the low 16 bits give the Y offset and the high 16 bits the X
            // offset; for 0x00100020 that is Y 32 and X 16.
            _yOffset = BitConverter.ToUInt16(roi.AsSpan()[..2]);

            Logger.Info($"Setting Resonon Camera Configuration: " +
                 $"Width={_imagerData.RoiWidth} " +
                 $"Height={_imagerData.RoiHeight} " +
                 $"OffsetX={xOffset} " +
                 $"OffsetY={_yOffset} " +
                 $"BinningSpectral={_imagerData.SpectralBinning}");

            _camera.Parameters[PLCamera.Width].SetValue(_imagerData.RoiWidth);
            _camera.Parameters[PLCamera.Height].SetValue(_imagerData.RoiHeight);
            _camera.Parameters[PLCamera.OffsetX].SetValue(xOffset);
            _camera.Parameters[PLCamera.OffsetY].SetValue(_yOffset);
            // Binning is set after the offsets and through the base setter, which rounds it to the
            // nearest accepted value.
            BinningSpectral = _imagerData.SpectralBinning;

            // Computed last because Wavelengths depends on ImageHeight, BinningSpectral and the
            // coefficients, all of which are set above.
            RgbBands = Jallavia.Breeze.Api.Util.Type.RgbBands.FromDefault(
                new BandCount(ImageHeight),
                BandNames.FromSemiColonSeparatedWavelengthList(Wavelengths)).ToCommaSeparatedString();
        }

        private record ImagerInfo(
            string Name,
            int RoiWidth,
            int RoiHeight,
            int SpectralBinning,
            bool ReverseBands
        );

    }
}
