/*
 * Reads the modes table of a configuration TOML. In that table each key, such as "2x1", names
 * spectral and spatial binning, and each entry holds a four-term wavelength calibration, a
 * sixteen-term smile correction and an optional name. The class lists the modes as display
 * strings. For a chosen key it builds the calibration, the smile correction or a full Mode record,
 * with the smile correction sized to the width and height passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jallavia.Breeze.Api.Util;
using Jallavia.Breeze.Api.Util.Type;
using Tomlyn;
using Tomlyn.Model;
using static Jallavia.Breeze.Api.Util.RtDataFormat;

namespace Jallavia.Hardware.PhotonFocus.Cameras
{
    public class Modes
    {
        private readonly TomlTable? _modesTable;
        public readonly string DefaultMode;
        public List<string> ModeKeys { get; }

        public Modes(string modelFilePath) : this(Toml.ToModel<TomlTable>(File.ReadAllText(modelFilePath)))
        {
        }

        /// <summary>
        /// A file without modes yields an empty key list, an empty default and no table; with
        /// modes, image.default_mode is read as well.
        /// </summary>
        public Modes(TomlTable model)
        {
            if (!model.ContainsKey("modes"))
            {
                ModeKeys = new List<string>();
                _modesTable = null;
                DefaultMode = string.Empty;
                return;
            }
            var imageTable = (TomlTable) model["image"];
            // DefaultMode is set before the keys are built because ToModeKey compares each key
            // with it.
            DefaultMode = imageTable["default_mode"].ToString()!;
            _modesTable = (TomlTable) model["modes"];
            ModeKeys = _modesTable.Select(ToModeKey).ToList();
        }

        /// <summary>
        /// Splits on x, so "4x2" gives (4, 2); a key without an x, or with non-numeric parts,
        /// throws.
        /// </summary>
        public static (int SpectralBinning, int SpartialBinning) GetBinningFromMode(string modeKey)
        {
            return (int.Parse(modeKey.Split("x")[0]), int.Parse(modeKey.Split("x")[1]));
        }

        /// <summary>
        /// Produces key#name#flag, for example "2x1#SpectralBinning = 2, SpatialBinning =
        /// 1#default" for an unnamed default mode; the flag is empty for the other modes.
        /// </summary>
        private string ToModeKey(KeyValuePair<string, object> kv)
        {
            string modeName;
            if (((TomlTable) kv.Value).TryGetValue("name", out var name))
            {
                modeName = name.ToString()!;
            }
            else
            {
                var bins = kv.Key.Split("x");
                modeName = $"SpectralBinning = {bins[0]}, SpatialBinning = {bins[1]}";
            }

            var defaultText = kv.Key == DefaultMode ? "default" : "";
            return $"{kv.Key}#{modeName}#{defaultText}";
        }
        
        public WavelengthCalibration GetWavelengthCalibrationFromModeId(string requestedModeId)
        {
            if (!_modesTable.ContainsKey(requestedModeId))
                throw new ArgumentException("Mode not available in configuration file: " + requestedModeId);

            TomlTable requestedMode = (TomlTable) _modesTable[requestedModeId];
            var calibration = new double[4];
            // Only the first four array entries are read, and fewer than four throws; each entry
            // is converted through its text form.
            var wavelengthCalibration = (TomlArray) requestedMode["wavelength_calibration"];
            for (var i = 0; i < 4; i++)
            {
                calibration[i] = wavelengthCalibration[i].ToString()!.ToNumber();
            }

            return new WavelengthCalibration(calibration);
        }

        public Mode GetModeFromId(string requestedModeId, int width, int height)
        {
            if (!_modesTable.ContainsKey(requestedModeId))
                throw new ArgumentException("Mode not available in configuration file: " + requestedModeId);

            TomlTable requestedMode = (TomlTable) _modesTable[requestedModeId];
            // The mode key serves as the name when the entry has none.
            var name = requestedModeId;
            if (requestedMode.TryGetValue("name", out var nameValue))
            {
                name = nameValue.ToString()!;
            }

            var smilesCorrection = GetSmilesCorrection(requestedMode, width, height);
            var wavelengthCalibration = GetWavelengthCalibrationFromModeId(requestedModeId);

            return new Mode(name, requestedModeId, smilesCorrection, wavelengthCalibration);
        }
        
        public SmilesCorrection GetSmilesCorrectionFromModeId(string modeId, int width, int height)
        {
            return GetSmilesCorrection((TomlTable)_modesTable[modeId], width, height);
        }

        private static SmilesCorrection GetSmilesCorrection(TomlTable modeTable, int width, int height)
        {
            // Sixteen coefficients in the term order SmilesCorrection expects: index = 4 × power
            // of y + power of x.
            var coefficientArray = new double[16];
            var calibration = (TomlArray) modeTable["smile_correction"];
            for (var i = 0; i < 16; i++)
                coefficientArray[i] = calibration[i].ToString()!.ToNumber();

            return new SmilesCorrection(coefficientArray, width, height);
        }

        public record Mode(string Name, string Id, SmilesCorrection SmilesCorrection,
            WavelengthCalibration WavelengthCalibration);

        public record WavelengthCalibration(double A, double B, double C, double D)
        {
            /// <summary>
            /// Takes the first four list entries as A, B, C and D.
            /// </summary>
            public WavelengthCalibration(IReadOnlyList<double> wavelengthCalibration) : this(wavelengthCalibration[0],
                wavelengthCalibration[1], wavelengthCalibration[2], wavelengthCalibration[3])
            {
            }
        }
    }
}
