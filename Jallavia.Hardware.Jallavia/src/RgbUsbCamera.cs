/*
 * Turns a USB camera opened through OpenCV's Media Foundation backend into a three-band line
 * camera. Initialize picks the device by its Windows caption, sets its size and reads one frame to
 * fix the spatial ROI. PreCaptureFrames starts a background CameraReader that keeps a ring of
 * recent frames. Each CaptureNextFrame copies the newest frame when due and sends rows through
 * DataFromMat as band-sequential buffers: one middle row per call in Linescan mode, or every row
 * of a frame in Snapshot mode. The State property chooses between camera frames and synthetic
 * black or white reference frames, and the shutter and reference calls only switch that state.
 */
using System.Diagnostics.CodeAnalysis;
using OpenCvSharp;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Hardware.Jallavia;

public class RgbUsbCamera : Camera
{
    /// <summary>
    /// Byte stride of one pixel value inside each band plane of _result; DataFromMat writes only
    /// the first byte of each slot.
    /// </summary>
    private readonly int _dataSize = (int) DataSize.B16;

    private bool _isDisposed;

    private VideoCapture? _camera;

    /// <summary>
    /// Position of the chosen caption in _availableCameras, which Initialize also uses as the
    /// OpenCV capture index.
    /// </summary>
    private int _cameraIndex = -1;
    private Mat? _darkFrame;
    private Mat? _whiteFrame;
    private Mat? _dataFrame;
    private DataBuffer _result = null!;
    /// <summary>
    /// Column range taken from SpatialROI and clamped to the frame width; _effectiveWidth is end
    /// minus start.
    /// </summary>
    private int _startOffset;
    private int _endOffset;
    private int _effectiveWidth;
    private OnFrameCallback.PushTask? _pushTask;
    private StateType _state;
    /// <summary>
    /// Lines sent from the current frame in Linescan mode; reaching _endIndex triggers a new
    /// picture, and TakePicture resets it to 0.
    /// </summary>
    private int _currentIndex;
    private int _endIndex;
    private string _cameraType = "";
    private int _startRow;
    private RateKeeper? _snapshotRateKeeper;
    private CameraReader? _cameraReader;
    /// <summary>
    /// Static, so every instance shares the list from the most recent GetAvailableDevices call.
    /// </summary>
    private static string[] _availableCameras = null!;
    /// <summary>
    /// Byte length of one band plane in _result, set in PreCaptureFrames from _dataSize and
    /// _effectiveWidth.
    /// </summary>
    private int _dataWidth;
    private CameraCaptureType _modeOfOperation = CameraCaptureType.Linescan;

    /// <summary>
    /// Dark and White read the synthetic reference frames; Light and any other state read the last
    /// copied camera frame.
    /// </summary>
    private Mat? Frame =>
        State switch {
            StateType.Dark => _darkFrame,
            StateType.White => _whiteFrame,
            _ => _dataFrame,
        };

    public override CameraCaptureType Type => _modeOfOperation;

    public bool IsShutterOpen => State is StateType.Light or StateType.White;

    public RateKeeper RateKeeper { get; } = new(100, false);

    public RgbUsbCamera(IRuntime runtime) : base(runtime)
    {
        // Fills _availableCameras before Initialize looks up the camera type in it.
        GetAvailableDevices(null);
    }

    public override void Initialize(CommandArgs arguments)
    {
        _cameraType = arguments.GetValue("CameraType", "");
        // Any Type value other than "Linescan" selects Snapshot.
        _modeOfOperation = arguments.GetValue("Type", "Linescan") == "Linescan" ?
                               CameraCaptureType.Linescan :
                               CameraCaptureType.Snapshot;
        _cameraIndex = Array.IndexOf(_availableCameras, _cameraType);
        if (_cameraIndex < 0) {
            throw new ArgumentException(_cameraType + " is unknown");
        }

        // Set before the VideoCapture is created, so it is in effect when the backend opens the
        // device.
        Environment.SetEnvironmentVariable("OPENCV_VIDEOIO_MSMF_ENABLE_HW_TRANSFORMS", "0");

        _camera = new VideoCapture(_cameraIndex, VideoCaptureAPIs.MSMF);

        // Open is tried again only when the constructor left the device closed.
        if (!_camera.IsOpened() && !_camera.Open(_cameraIndex, VideoCaptureAPIs.MSMF)) {
            throw new ArgumentException("Could not open " + _cameraType);
        }

        int width = arguments.GetValue("ImageWidth", 640);
        // The size is written only when it differs from the requested one; Get returns a double,
        // hence the 0.5 tolerance.
        if (Math.Abs(_camera.Get(VideoCaptureProperties.FrameWidth) - width) > 0.5) {
            _camera.Set(VideoCaptureProperties.FrameWidth, width);
        }

        int height = arguments.GetValue("ImageHeight", 480);
        if (Math.Abs(_camera.Get(VideoCaptureProperties.FrameHeight) - height) > 0.5) {
            _camera.Set(VideoCaptureProperties.FrameHeight, height);
        }

        _dataFrame = new Mat();

        // This first frame supplies the row and column counts that SpatialROI, the reference
        // frames and the row logic depend on; the default ROI covers all columns, e.g. "0-640".
        _camera.Read(_dataFrame);

        SpatialROI = arguments.GetValue("SpatialROI", $"0-{_dataFrame.Cols}");
    }

    public override bool Shutter => State == StateType.Dark;

    public override void OpenShutter()
    {
        State = StateType.Light;
    }

    public override void CloseShutter()
    {
        State = StateType.Dark;
    }

    public override void CaptureFrame()
    {
        CaptureNextFrame(OnFrameCallback);
    }

    public override void OnTakeWhiteReference()
    {
        State = StateType.White;
    }

    public override void OnWhiteReferenceTaken()
    {
        State = StateType.Light;
    }

    protected override void Dispose(bool disposing)
    {
        // Repeated Dispose calls release the reader and capture once; base.Dispose still runs on
        // each call.
        if (!_isDisposed) {
            _isDisposed = true;
            if (disposing) {
                // Stopping the reader first waits for its pending Read, so the capture is not
                // disposed under it.
                _cameraReader?.Stop();
                _camera?.Dispose();
                _camera = null;
            }
        }

        base.Dispose(disposing);
    }

    public override void PreCaptureFrames()
    {
        FrameNumber = 0;
        _dataWidth = _dataSize * _effectiveWidth;
        RateKeeper.Reset();
        // A reader left from an earlier capture is stopped and its frames released; the new
        // reader's constructor reads five frames synchronously before Run loops on the thread
        // pool.
        _cameraReader?.Dispose();
        _cameraReader = new CameraReader(_camera!);
        Task.Run(_cameraReader.Run);
        if (_modeOfOperation == CameraCaptureType.Linescan) {
            // _endIndex is how many lines one camera frame serves, e.g. a 100 fps line rate over a
            // 30 fps camera gives ceil(3.33) = 4.
            _startRow = Frame!.Rows / 2;
            _endIndex = (int) Math.Ceiling(RateKeeper.Fps / _camera!.Fps);
        }
        else {
            // One picture per Rows lines: at 100 lines per second and 480 rows a new frame is due
            // about every 4.8 s.
            _snapshotRateKeeper = new RateKeeper(RateKeeper.Fps / Frame!.Rows, true);
            _startRow = 0;
            _endIndex = Frame.Rows;
        }

        if (CameraPushesFrames) {
            _pushTask = OnFrameCallback.CreatePushTask(this, () => CaptureNextFrame(OnFrameCallback));
        }
    }
    
    private void CaptureNextFrame(OnFrameCallback? callback)
    {
        if (callback != null) {
            if (_modeOfOperation == CameraCaptureType.Linescan) {
                RateKeeper.WaitIfNeeded();
                // Pre-increment: with _endIndex 4, three calls send the old frame's row and the
                // fourth takes a new picture and sends from it, so each frame serves four lines.
                if (++_currentIndex >= _endIndex) {
                    TakePicture();
                }

                // In linescan, each line is the middle row _startRow of the current frame.
                callback.OnFrame(DataFromMat(_startRow), PrecisionTime.UtcTicks,
                                                 FrameNumber++);
            }
            else {
                // FrameNumber counts rows; a row the callback rejects ends this frame without
                // being counted.
                _snapshotRateKeeper!.WaitIfNeeded();
                TakePicture();
                int rows = Frame!.Rows;
                for (var i = 0; i < rows && !ShouldStopCapture; i++) {
                    if (!callback.OnFrame(DataFromMat(i),
                                          PrecisionTime.UtcTicks,
                                          FrameNumber)) {
                        break;
                    }

                    FrameNumber++;
                }
            }
        }
    }

    public override void PostCaptureFrames()
    {
        _cameraReader!.Stop();
        if (CameraPushesFrames) {
            _pushTask!.WaitFinished();
        }
    }
    
    public override void StopCapture(CancellationToken? token = null)
    {
        _snapshotRateKeeper?.Abort();
        base.StopCapture(token);
    }

    [SuppressMessage("Interoperability", "CA1416:Validate platform compatibility")]
    private unsafe DataBuffer? DataFromMat(int row)
    {
        // Frame is read once, so every pixel of the row comes from the same matrix.
        Mat? frame = Frame;
        if (frame != null) {
            // Step is the byte length of one Mat row including any padding, so row offsets use it
            // rather than Cols times pixel size.
            long step = frame.Step();
            var ptr = (byte*) frame.Data;
            // Points at the ROI start column of the row, e.g. column 10 of "10-640".
            byte* rowStart = ptr + (row * step) + _startOffset * sizeof(Vec3b);
            fixed (byte* res = _result.Data) {
                // Item0, Item1 and Item2 go to planes 0, 1 and 2, each _dataWidth bytes long, at
                // offset i * _dataSize; e.g. pixel 2's third channel lands at 2 * _dataWidth + 2 *
                // _dataSize.
                for (var i = 0; i < _effectiveWidth; i++) {
                    Vec3b* pixel = (Vec3b*) (rowStart + i * sizeof(Vec3b));
                    int pos = i * _dataSize;
                    res[pos] = pixel->Item0;
                    *(res + _dataWidth + pos) = pixel->Item1;
                    *(res + 2 * _dataWidth + pos) = pixel->Item2;
                }
            }
        }

        // The same _result buffer is returned on every call and overwritten by the next one.
        return _result;
    }

    private bool TakePicture()
    {
        if (_cameraReader != null && State == StateType.Light) {
            // Gets a new frame only while lit; in dark and white states Frame returns the
            // synthetic references, so the frame is left unchanged. The ring slot is copied, as the
            // reader overwrites it while the rows are still being sent.
            _cameraReader.Get().CopyTo(_dataFrame!);
        }

        // The Linescan line count restarts after every picture and every State change.
        _currentIndex = 0;
        return State == StateType.Light;
    }

    /// <summary>
    /// Keeps Read running into a five-slot ring, so TakePicture copies a recent frame without
    /// waiting for the camera.
    /// </summary>
    private class CameraReader
    {
        private readonly Mat[] _dataFrames;
        private readonly VideoCapture _camera;
        private int _current = -1;
        private volatile bool _running = true;
        private readonly ManualResetEventSlim _finished = new(false);

        public CameraReader(VideoCapture camera)
        {
            _camera = camera;
            _dataFrames = new Mat[5];
            for (var i = 0; i < _dataFrames.Length; i++) {
                _dataFrames[i] = new Mat();
                _camera.Read(_dataFrames[i]);
            }
        }

        public void Run()
        {
            try {
                while (_running) {
                    // Advancing before the read keeps _current on the slot being written, so the
                    // slot before it holds the last finished frame.
                    if (++_current >= _dataFrames.Length) {
                        _current = 0;
                    }

                    _camera.Read(_dataFrames[_current]);
                }
            }
            finally {
                _finished.Set();
            }
        }

        public Mat Get()
        {
            // With _current 0 this returns slot 4; before Run's first advance _current is -1, and
            // slot 4, filled by the constructor, is returned.
            int index = _current - 1;
            if (index < 0) {
                index = _dataFrames.Length - 1;
            }
            return _dataFrames[index];
        }

        public void Stop()
        {
            _running = false;
            // Waits for the read in progress, so the capture is not released or read by another
            // reader while this one still reads from it.
            _finished.Wait();
        }

        public void Dispose()
        {
            // A second Stop returns at once because _finished stays set, so Dispose after
            // PostCaptureFrames does not block.
            Stop();
            foreach (var frame in _dataFrames) {
                frame.Dispose();
            }
        }
    }
    
    public sealed override float IntegrationTime {
        get => 0;
        set => _ = value;
    }
    public override bool DarkReferenceReal => false;
    public override bool WhiteReferenceReal => false;
    /// <summary>
    /// This is the line rate; setting it also rebuilds the Snapshot rate keeper at line rate
    /// divided by the rows of the current Frame.
    /// </summary>
    public sealed override float FrameRate {
        get => (float) RateKeeper.Fps;
        set {
            RateKeeper.UpdateFrameRate(value);
            _snapshotRateKeeper = new RateKeeper(RateKeeper.Fps / Frame!.Rows, true);
        }
    }
    public override int ImageWidth => _effectiveWidth;
    public override int ImageLines => Frame?.Height ?? 1;
    public override int ImageHeight => 3;
    public override string Wavelengths => "450;530;600";
    /// <summary>
    /// Plane 0 holds Item0 of OpenCV's BGR-ordered pixel, so red is plane 2 and blue plane 0.
    /// </summary>
    public override string RgbBands => "2;1;0";
    public override string SpatialROI {
        get => $"{_startOffset}-{_endOffset}";
        set {
            // "a-b" selects columns a up to but not including b, clamped to the frame, e.g.
            // "10-700" on 640 columns gives 10 to 640 and width 630.
            if (string.IsNullOrEmpty(value)) {
                _startOffset = 0;
                _endOffset = _dataFrame!.Cols;
            }
            else {
                _startOffset = Math.Max(0, int.Parse(value.Split("-")[0]));
                _endOffset = Math.Min(_dataFrame!.Cols, int.Parse(value.Split("-")[1]));
            }

            _effectiveWidth = _endOffset - _startOffset;
            // Reference frames match the camera frame size and pixel type, so DataFromMat reads
            // them like camera frames.
            _darkFrame?.Dispose();
            _whiteFrame?.Dispose();
            _darkFrame = new Mat(_dataFrame.Rows, _dataFrame.Cols, _dataFrame.Type(), Scalar.Black);
            _whiteFrame = new Mat(_dataFrame.Rows, _dataFrame.Cols, _dataFrame.Type(), Scalar.White);
            // Three band planes of _effectiveWidth slots each, sized with DataSize.
            _result = new DataBuffer(_effectiveWidth * 3 * (int) DataSize);
        }
    }
    public override float MaxSignal => byte.MaxValue;
    public override float Temperature => 0;
    public override DataSize DataSize => DataSize.B16;
    public override Interleave Interleave => Interleave.Bsq;
    public override string GetName => "Rgb USB Camera";
    public override string GetCameraType => _cameraType;
    
    public StateType State {
        get => _state;
        // TakePicture runs under the old state, so leaving Light copies the newest camera frame
        // into _dataFrame.
        set {
            TakePicture();
            _state = value;
        }
    }

    public static string[] GetAvailableDevices(CommandArgs? _)
    {
        var res = new List<string>();
        // Each Plug and Play device of class Image or Camera adds its Caption, in enumeration
        // order; the parameter is ignored.
        using var searcher = new System.Management.ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE (PNPClass = 'Image' OR PNPClass = 'Camera')");

        foreach (System.Management.ManagementBaseObject device in searcher.Get())
        {
            res.Add(device["Caption"].ToString()!);
        }

        _availableCameras = res.ToArray();

        return _availableCameras;
    }
}
