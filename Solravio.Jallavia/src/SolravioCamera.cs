/*
 * Drives a camera over two channels: settings and metadata go through SolravioClient on an
 * HttpClient aimed at the host on port 5000, while frames arrive through a CameraFrameReader that
 * is opened for each capture session. Initialize must run first, because every property reads or
 * writes through the client it creates. Initialize applies the pixel format, spectral ROI and
 * binning, and records a warning when a binning value read back differs from the one requested.
 * PreCaptureFrames opens the reader, sizes one reusable buffer and discards 20 frames.
 * CaptureFrame fills that buffer for the callback, and PostCaptureFrames closes the reader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using NLog;
using Jallavia.Breeze.Api.Util.Type;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;

namespace Solravio.Jallavia;

/// <summary>
/// Camera driver that sends settings through SolravioClient over HTTP and receives frames through
/// CameraFrameReader.
/// </summary>
public class SolravioCamera : Camera
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    
    private bool _isDisposed;

    private HttpClient _httpClient;
    private SolravioClient _solravioClient;
    private Uri _hostUri;

    private CameraFrameReader _cameraFrameReader;
    private DataBuffer _frameBuffer;
    
    private string[] _allWaveLengthsList;
    
    
        
    public override bool HasIGenSettings
    {
        get => true;
    }

    /// <summary>
    /// Entries are joined as key=value with ";", e.g. "Spatial Binning=Failed to set Spatial
    /// Binning (Horizontal)".
    /// </summary>
    public string Warnings => string.Join(";", _listOfWarning.Select(kv => kv.Key + "=" + kv.Value));
    private readonly Dictionary<string, string> _listOfWarning = new ();

    public SolravioCamera(IRuntime runtime) : base(runtime)
    {
    }

    public override void OpenShutter()
    {
    }

    public override int BinningSpatial
    {
        get => _solravioClient.GetBinningHorizontal();
        set
        {
            _solravioClient.SetBinningHorizontal(value);
            // The warning is removed only after the client call returns; if setting throws, the
            // entry stays.
            _listOfWarning.Remove("Spatial Binning");
        }
    }

    public override int BinningSpectral
    {
        get => _solravioClient.GetBinningVertical();
        set
        {
            _solravioClient.SetBinningVertical(value);
            _listOfWarning.Remove("Spectral Binning");
        }
    }

    public override float IntegrationTime
    {
        get => _solravioClient.GetSettings().Exposure[0];
        set
        {
            // Outside a capture session the exposure is sent directly; during one, the frame
            // stream is closed while the exposure changes and is reopened afterwards. The value is
            // truncated to int, so 12.9 becomes 12.
            if (_cameraFrameReader is null)
            {
                _solravioClient.SetExposure((int) value);
            }
            else
            {
                _cameraFrameReader.Reconnect(() =>
                {
                    _solravioClient.SetExposure((int) value);
                });
            }
        }
    }

    public override float FrameRate
    {
        get => _solravioClient.GetFramerate();
        set => _solravioClient.SetFramerate(value);
    }

    public override string SpectralROI
    {
        set
        {
            // A null value, an empty string or a single "1" selects all bands; otherwise the value
            // is a semicolon list of "1"/"0" flags.
            var allOrEmpty = value is null or "1" or "";
            if (allOrEmpty)
            {
                _solravioClient.SetIncludeAllBands();
            }
            else
            {
                // Keeps the indices of the "1" flags, e.g. "0;1;1;0" becomes "1,2" and is sent as
                // "[1,2]".
                var wavelengthsId = string.Join(",", value.Split(";").Select((v, i) => (v == "1", i))
                    .Where((vi) => vi.Item1).Select((vi) => vi.Item2));
                _solravioClient.SetBands($"[{wavelengthsId}]");

            }

            // RgbBands is recomputed from ImageHeight and Wavelengths, both read fresh from the
            // client after the band change.
            RgbBands = RgbBands.FromDefault(new BandCount(ImageHeight), BandNames.FromSemiColonSeparatedWavelengthList(Wavelengths)).ToCommaSeparatedString();
        }
        // Maps each in-use flag back to "1" or "0" in the same semicolon format the setter
        // accepts.
        get => string.Join(";", _solravioClient.GetSpectralRoiInUse().Select(i => i ? "1" : "0"));
    }

    public override string SpatialROI
    {
        set => _solravioClient.SetHorizontalCrop(value);
        get
        {
            var settings = _solravioClient.GetSettings();
            return $"{settings.HorizontalCrop.Start};{settings.HorizontalCrop.End}";
        }
    }

    public override string AllWavelengths => string.Join(";", _allWaveLengthsList);

    public override int ImageWidth => _solravioClient.GetResolution().Width;

    public override int ImageHeight => _solravioClient.GetResolution().Height;

    /// <summary>
    /// Each value is formatted with at most two decimals in invariant culture, e.g. 550.456 becomes
    /// "550.46" and 550.0 becomes "550".
    /// </summary>
    public override string Wavelengths => string.Join(";", _solravioClient.GetWavelengths().Select(w => w.ToString("#.##", CultureInfo.InvariantCulture)));

    public override float MaxSignal => _solravioClient.GetMaxPixelFormatValue();

    public override float Temperature { get; }

    /// <summary>
    /// A maximum pixel value of 255 means 8 bit; any other maximum is reported as 16 bit.
    /// </summary>
    public override DataSize DataSize => _solravioClient.GetMaxPixelFormatValue() == 255 ? DataSize._8bit : DataSize._16bit;

    public override Interleave Interleave => Interleave.BIL;

    public override Camera.DataTypeSettings GetDataTypeSettings(string propName)
    {
        switch (propName)
        {
            case "BinningHorizontal":
                var horizontalRange = _solravioClient.GetRange("binning/horizontal");
                return new Camera.DataTypeSettings(true,horizontalRange.Min, horizontalRange.Max, horizontalRange.Step);
            case "BinningVertical":
                var verticalRange = _solravioClient.GetRange("binning/vertical");
                return new Camera.DataTypeSettings(true,verticalRange.Min, verticalRange.Max, verticalRange.Step);
            case "HorizontalCrop":
                var config = _solravioClient.GetConfig();
                return new Camera.DataTypeSettings(true, 0, config.Spectrograph.SensorCropWidth, 1);
        }

        // Any other property name has no range settings and gets null.
        return null;
    }

    public override string GetName => "Solravio Camera";

    public override string GetCameraType => "Oculus";

    /// <summary>
    /// Returns one device name when the camera at the formatted host verifies; otherwise, or when
    /// verification throws (logged as a warning), it returns an empty array.
    /// </summary>
    public static string[] GetAvailableDevices(CommandArgs args)
    {
        var host = FormatUrl(args.GetValue("Host"));
        try
        {
            if (SolravioClient.VerifyCamera(host, args.ProgressManager.Token))
            {
                return new string[] { "Oculus" };
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(ex);
        }

        return Array.Empty<string>();
    }

    private static string FormatUrl(string host)
    {
        host = host.Replace("https://", "").Replace("http://", "");
        return "http://" + (host.EndsWith(":5000") ? host : host + ":5000");
    }

    public override void CloseShutter()
    {
    }

    public override bool Shutter
    {
        get => false;
    }

    public override void Initialize(CommandArgs arguments)
    {
        // The host part of this URI is also used by PreCaptureFrames to open the TCP frame stream.
        _hostUri = new Uri(FormatUrl(arguments.GetValue("Host")));
        this._httpClient = new HttpClient { BaseAddress = _hostUri };
        _solravioClient = new SolravioClient(_httpClient);
        
        // The full wavelength list is cached once here and served by AllWavelengths without
        // further requests.
        _allWaveLengthsList = _solravioClient.GetAllWavelengths().Select(f => f.ToString("#.##", CultureInfo.InvariantCulture)).ToArray();

        // Set PixelFormat
        var pixelFormat = _solravioClient.GetPixelFormat().First(p => p.DataSize == arguments.GetValue("PixelFormat", "short").ToLower());
        _solravioClient.SetPixelFormat(pixelFormat);

        // Set spectral ROI
        SpectralROI = arguments.GetValue("SpectralRoi", "1");

        // Set binning spatial
        var binningSpatial = arguments.GetValueInt("BinningSpatial", 1);
        // Setter failures are swallowed here; the readback comparisons below turn them into
        // warnings.
        try
        {
            BinningSpatial = binningSpatial;

        }
        catch {}
        // Set binning spectral
        var binningSpectral = arguments.GetValueInt("BinningSpectral", 1);
        try
        {
            BinningSpectral = binningSpectral;
        }
        catch { }
        
        if (BinningSpatial != binningSpatial)
        {
            _listOfWarning.Add("Spatial Binning","Failed to set Spatial Binning (Horizontal)");
        }

        if (BinningSpectral != binningSpectral)
        {
            _listOfWarning.Add("Spectral Binning", "Failed to set Spectral Binning (Vertical)");
        }
    }

    public override void PreCaptureFrames()
    {
        FrameNumber = 0;
        _cameraFrameReader = new CameraFrameReader(_hostUri.Host);
        // One buffer is reused for every frame, so the callback receives the same DataBuffer
        // instance each time.
        _frameBuffer = new DataBuffer(_cameraFrameReader.FrameSize, 0);
        // Skip some frames (remove intensity spike on connect)
        var skippedFrames = 0;
        // Reads and discards 20 frames; skippedFrames ends at 20 for the log line.
        for (; skippedFrames < 20; skippedFrames++)
        {
            _cameraFrameReader.ReadFrameToBuffer(_frameBuffer);
        }
        
        Logger.Debug($"Skipped {skippedFrames} frames - compensate for intensity spike when connecting new data stream");
    }

    public override void CaptureFrame()
    {
        // Without a callback no frame is read, so the stream is left unconsumed.
        if (OnFrameCallback == null)
        {
            return;
        }
        // The frame number comes from the stream's frame record, replacing the count reset in
        // PreCaptureFrames.
        FrameNumber = _cameraFrameReader.ReadFrameToBuffer(_frameBuffer);
        OnFrameCallback.OnFrame(_frameBuffer, PrecisionTime.UtcTicks, FrameNumber, 0, 0);
    }

    public override void PostCaptureFrames()
    {
        _cameraFrameReader?.Dispose();
        // Clearing the field makes IntegrationTime send the exposure directly again.
        _cameraFrameReader = null;
    }

    protected override void Dispose(bool disposing)
    {
        // The flag makes the resource cleanup run once, while base.Dispose is still called on
        // every call.
        if (!_isDisposed)
        {
            _isDisposed = true;
            
            if (disposing)
            {
                _httpClient?.Dispose();
                _cameraFrameReader?.Dispose();
                _cameraFrameReader = null;
            }
        }
        
        base.Dispose(disposing);
    }
}
