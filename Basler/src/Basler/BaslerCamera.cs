/*
 * Drives a Basler camera through the Pylon SDK: it lists attached devices, opens one by serial
 * number, maps the base Camera properties onto live device parameters and streams frames to a
 * callback. A caller runs Initialize first, then PreCaptureFrames, repeated CaptureFrame calls and
 * PostCaptureFrames. Properties are not cached; each access reads or writes the device, so they
 * need an open `_camera`. Wavelengths come from a text file if one exists, otherwise from an even
 * spread across a fixed range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Basler.Pylon;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;
using Jallavia.Hardware.Device.Util;
using Camera = Jallavia.Hardware.Device.Devices.Cameras.Camera;

namespace Basler
{
    public class BaslerCamera : Camera
    {
        private bool _isDisposed;
        /// <summary>
        /// Stays null until Initialize runs; every property and capture method reads through it,
        /// and the derived Resonon class uses it too.
        /// </summary>
        protected Pylon.Camera _camera;
        /// <summary>
        /// Path set in Initialize, falling back to "wavelength.csv"; it is checked again on every
        /// Wavelengths read.
        /// </summary>
        private string _wavelengthFile;

        public override float IntegrationTime
        {
            get => (float)_camera.Parameters[PLCamera.ExposureTime].GetValue();
            // ClipToRange clamps an out-of-range value to the parameter's limits instead of
            // rejecting it.
            set => _camera.Parameters[PLCamera.ExposureTime].SetValue(value, FloatValueCorrection.ClipToRange);
        }
        public override float FrameRate
        {
            // Reads the rate the device actually reaches, while the setter writes the requested
            // rate, so a read right after a set can return a different value.
            get => (float)_camera.Parameters[PLCamera.ResultingFrameRate].GetValue();
            set => _camera.Parameters[PLCamera.AcquisitionFrameRate].SetValue(value, FloatValueCorrection.ClipToRange);
        }
        public override int ImageWidth => (int)_camera.Parameters[PLCamera.Width].GetValue();
        public override int ImageHeight => (int)_camera.Parameters[PLCamera.Height].GetValue();
        public override string Wavelengths
        {
            get
            {
                var wave = new StringBuilder();
                var numBands = ImageHeight;

                if (File.Exists(_wavelengthFile))
                {
                    var lines = File.ReadAllLines(_wavelengthFile);
                    // Sampling stride into the file; with 1024 lines and 256 bands, stride is 4 and
                    // lines 0, 4, 8... are used. If the file has fewer lines than bands, stride is 0
                    // and every band repeats the first line.
                    var stride = lines.Length / numBands;

                    for (var i = 0; i < numBands; i++)
                    {
                        if (i > 0) wave.Append(';');
                        var lineIndex = i * stride;
                        // Commas become dots so a decimal-comma file yields invariant numbers; an
                        // index past the end appends an empty entry.
                        wave.Append(lineIndex < lines.Length ? lines[lineIndex].Replace(',', '.') : "");
                    }
                }
                else
                {
                    //assumes 360 as first and 1000 as end
                    double step = 640d / numBands;
                    // With 256 bands the step is 2.5, so band 0 is 360, band 1 is 362.5 and band
                    // 255 is 997.5.
                    for (var i = 0; i < numBands; i++)
                    {
                        if (i > 0) wave.Append(';');
                        wave.Append((Math.Round(360 + (step * i), 1)).ToString(CultureInfo.InvariantCulture));
                    }
                }

                return wave.ToString();
            }
        }
        /// <summary>
        /// 4095 is the 12-bit maximum and matches the Mono12 format requested in Initialize; only
        /// Mono8 gives 255.
        /// </summary>
        public override float MaxSignal => _camera.Parameters[PLCamera.PixelFormat].GetValue().Equals("Mono8") ? 255 : 4095;
        public override float Temperature => (float)_camera.Parameters[PLCamera.DeviceTemperature].GetValue();
        public override DataSize DataSize => DataSize.UHalf;
        public override Interleave Interleave => Interleave.LineInterleaved;
        public override string GetName => "Basler Pylon SDK";
        public override string GetCameraType => GetType().ToString();
        public override int BinningSpatial
        {
            get => (int)_camera.Parameters[PLCamera.BinningHorizontal].GetValue();
            // Nearest rounds the value to the closest one the device accepts.
            set => _camera.Parameters[PLCamera.BinningHorizontal].SetValue(value, IntegerValueCorrection.Nearest);
        }
        public override int BinningSpectral
        {
            get => (int)_camera.Parameters[PLCamera.BinningVertical].GetValue();
            set => _camera.Parameters[PLCamera.BinningVertical].SetValue(value, IntegerValueCorrection.Nearest);
        }

        public BaslerCamera(IRuntime runtime) : base(runtime)
        {
        }

        /// <summary>
        /// Any failure during enumeration is replaced by one generic exception, so the original
        /// cause is not passed on.
        /// </summary>
        public static string[] GetAvailableDevices(CommandArgs _)
        {
            try
            {
                return CameraFinder.Enumerate()
                    .Select(CleanCameraName)
                    .ToArray();
            }
            catch
            {
                throw new Exception("No cameras found, please install Basler Pylon external drivers");
            }
        }

        /// <summary>
        /// Builds "driver model - serial" and uses the vendor name when the USB driver type is
        /// empty; Initialize relies on the serial being the last space-separated token.
        /// </summary>
        private static string CleanCameraName(ICameraInfo cameraInfo)
        {
            var driverType = cameraInfo[CameraInfoKey.UsbDriverTypeName];
            if (string.IsNullOrEmpty(driverType))
                driverType = cameraInfo[CameraInfoKey.VendorName];

            return $"{driverType} {cameraInfo[CameraInfoKey.ModelName]} - {cameraInfo[CameraInfoKey.SerialNumber]}";
        }
        public override bool Shutter => true;
        public override void OpenShutter()
        {
        }
        public override void CloseShutter()
        {
        }
        public override void Initialize(CommandArgs arguments)
        {
            _wavelengthFile = arguments.GetValue("WavelengthFile", "wavelength.csv");
            string cameraType = arguments.GetValueOrThrowException("CameraType");
            string[] cameraTypeParts = cameraType.Split(" ");
            // For "Vendor Model - 12345" this takes "12345", the token that CameraFinder-based
            // naming puts last.
            string cameraSerialNumber = cameraTypeParts[^1];

            // Create a new camera object.
            _camera = new Pylon.Camera(cameraSerialNumber);

            // Register the continuous configuration event handler.
            _camera.CameraOpened += Configuration.AcquireContinuous;

            // Establish a connection to the camera.
            _camera.Open();

            Logger.Info($"Initiating {GetName} - {cameraType}");

            var baslerFile = Assembly.GetAssembly(typeof(PLCamera))?.Location;
            if (baslerFile != null)
                Logger.Debug($"PLCamera version: {FileVersionInfo.GetVersionInfo(baslerFile).ProductVersion}");

            // TrySetValue skips parameters the model lacks instead of throwing.
            _camera.Parameters[PLCamera.AcquisitionFrameRateEnable].TrySetValue(true);
            _camera.Parameters[PLCamera.PixelFormat].TrySetValue(PLCamera.PixelFormat.Mono12);

            // Binning goes through the property setters, so each value is rounded to the nearest
            // one the device accepts.
            BinningSpatial = arguments.GetValueInt("BinningSpatial", 1);
            BinningSpectral = arguments.GetValueInt("BinningSpectral", 1);

            // Only cameras that report a network interface address get Ethernet warnings; an
            // unparsable address is passed on as null, and the warnings are joined with ';'.
            if (_camera.CameraInfo.ContainsKey(CameraInfoKey.NetworkInterfaceIpAddress))
            {
                var devIpAddressParsed = IPAddress.TryParse(_camera.CameraInfo.GetValueOrDefault(CameraInfoKey.NetworkInterfaceIpAddress, ""),
                    out var devIpAddress);
                Warnings =  string.Join(";", EthernetCameraUtils.GetEthernetWarnings(
                    devIpAddressParsed ? devIpAddress : null,
                    EthernetCameraUtils.Driver.BaslerPylonSdk));
            }
        }

        public override void PreCaptureWarmup()
        {
            // no warmup needed
        }

        public override void PreCaptureFrames()
        {
            // Grabbing must be started here before CaptureFrame can retrieve results.
            _camera.StreamGrabber.Start();
        }
        public override void CaptureFrame()
        {
            try
            {
                // Waits at most 4000 ms and throws on timeout; the catch below logs that, so the
                // call returns without a frame.
                var grabResult = _camera.StreamGrabber.RetrieveResult(4000, TimeoutHandling.ThrowException);

                // The timestamp is taken after the result arrives, so it marks retrieval, not
                // exposure.
                var timestamp = PrecisionTime.UtcTicks;
                // Image grabbed successfully?
                using (grabResult)
                {
                    // Failed grabs and non-byte pixel buffers are dropped without a callback.
                    if (grabResult.GrabSucceeded && grabResult.PixelData is byte[] data)
                    {
                        OnFrameCallback.OnFrame(new(ref data), timestamp, grabResult.ImageNumber, 0, 0);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error capture frame");
            }
        }

        public override void PostCaptureFrames()
        {
            _camera.StreamGrabber.Stop();
        }

        /// <summary>
        /// The flag is set before releasing so repeated calls do nothing more, and the empty catch
        /// lets base.Dispose run even when closing the camera throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;
                if (disposing)
                {
                    try
                    {
                        // Nothing to release when no camera was created; base.Dispose still runs.
                        if (_camera != null)
                        {
                            // Grabbing is stopped and the handler removed before Close so no
                            // acquisition is left running on a closed device.
                            _camera.StreamGrabber.Stop();
                            _camera.CameraOpened -= Configuration.AcquireContinuous;
                            _camera.Close();
                            _camera.Dispose();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            base.Dispose(disposing);
        }
    }
}
