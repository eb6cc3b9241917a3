/*
 * Drives a Sony still camera through the Sony SDK wrapper as a line-by-line Camera. One snapshot
 * is taken, downloaded as a JPG, loaded with OpenCV and then handed out one pixel row per frame.
 * Initialize picks and connects the camera, sets where downloads go and fetches a settings file.
 * PreCaptureFrames, repeated CaptureFrame calls and PostCaptureFrames then form one capture run
 * that shares the pinned result buffer, the loaded picture and the frame clock. Camera event
 * handlers only set flags and paths, and the public actions wait on those flags with timeouts.
 */
using Jallavia.Breeze.Client.Core;
using NLog;
using NLog.Time;
using OpenCvSharp;
using OpenCvSharp.Internal;
using Jallavia.Hardware.Device;
using Jallavia.Hardware.Device.Devices.Cameras;
using Jallavia.Hardware.Device.Diagnostic;
using Jallavia.Hardware.Device.Util;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using CustomMarshalling;
using Logger = NLog.Logger;

namespace Sony
{
    /// <summary>
    /// Each frame carries one picture row as three band planes, and a new picture is taken once all
    /// ImageLines rows have been sent.
    /// </summary>
    public class SonyCamera : Camera
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Integration time is in microseconds, because TakePicture divides it by 1000 to get the
        /// milliseconds the shutter is held: 2e6 gives 2000 ms. The setter ignores writes.
        /// </summary>
        public override float IntegrationTime { get { return 2e6f; } set { } }
        /// <summary>
        /// A frame rate of 1e6 per second gives WaitUntilNextFrameDue a frame time of 1
        /// microsecond.
        /// </summary>
        public override float FrameRate { get { return 1e6f; } set { } }
        public override int ImageWidth { get; } = 9504;
        /// <summary>
        /// Height is the band count: three planes, one per wavelength below, each holding
        /// ImageWidth samples.
        /// </summary>
        public override int ImageHeight { get { return 3; } }
        /// <summary>
        /// Row count of the expected picture; CaptureFrame sends this many frames per picture and
        /// rejects smaller images.
        /// </summary>
        public override int ImageLines { get { return 6336; } }
        public override string Wavelengths { get { return "450;530;600"; } }
        public override float MaxSignal { get { return 255f; } }
        public override DataSize DataSize { get { return DataSize.uint16; } }
        public override float Temperature { get; } = 50f;
        /// <summary>
        /// Band-sequential: WriteImageLineToBuffer puts all band-0 samples first, then all of band
        /// 1, then all of band 2.
        /// </summary>
        public override Interleave Interleave { get { return Interleave.bsq; } }
        public override string GetName { get { return "Sony Camera"; } }
        public override string GetCameraType { get { return "Snapshot"; } }
        public override CameraCaptureType Type { get { return CameraCaptureType.ROISnapshot; } }

        public bool IsConnected { get; private set; }
        public bool HasError { get; private set; }
        /// <summary>
        /// The event handlers at the end of the class set these flags, and the Waiting calls poll
        /// them after clearing them where needed.
        /// </summary>
        public bool ArePropertiesReady { get; private set; }
        public bool HasCapturedImage { get; private set; }
        public bool HasDownloadedImage { get; protected set; }
        public bool HasDownloadedSettingsFile{ get; private set; }

        /// <summary>
        /// Holds the codes from the most recent property-change event, replaced rather than merged;
        /// SetDriveMode waits for DriveMode to appear here.
        /// </summary>
        public SCRSDK.CrDevicePropertyCode[] LastChangedCodes { get; private set; } = Array.Empty<SCRSDK.CrDevicePropertyCode>();
        public string LastDownloadedImageFilePath { get; protected set; } = string.Empty;
        public string LastDownloadedSettingsFilePath { get; private set; } = string.Empty;

        private bool _isDisposed;
        /// <summary>
        /// Library handle owned by this object, opened in the constructor and disposed with it;
        /// every camera call goes through it.
        /// </summary>
        private readonly SonyLibHandle _sonyLibraryHandle;
        /// <summary>
        /// When Initialize sets this, no camera is connected and TakePicture copies a test image
        /// instead.
        /// </summary>
        private bool _useServerCameraForTest;
        /// <summary>
        /// Stays null until Connect, and a non-null value makes Connect refuse a second use.
        /// Members that dereference it with ! assume Connect has run.
        /// </summary>
        private CameraConnection? _cameraConnection;

        /// <summary>
        /// OnCompleteDownload tells downloads apart by these folders, and InitializeSaveInfo points
        /// picture downloads at the picture folder.
        /// </summary>
        private readonly string _settingsStorageFolder = Path.Join(BreezePaths.BreezeSonyFolderPath, "SonyCameraSettings");
        private readonly string _pictureStorageFolder = Path.Join(BreezePaths.BreezeSonyFolderPath, "SonyCameraPictures");
        private readonly string _pictureStorageFilePrefix = "CAPTURED_IMAGE_";

        /// <summary>
        /// The shutter and white-reference calls switch this; CaptureFrame reads picture rows only
        /// in the Open state.
        /// </summary>
        public StateType State { get; set; }
        public override bool Shutter { get { return State == StateType.Closed; } }
        public override void OpenShutter() { State = StateType.Open; }
        public override void CloseShutter() { State = StateType.Closed; }
        public override void OnTakeWhiteReference() { State = StateType.WhiteRef; }
        public override void OnWhiteReferenceTaken() { State = StateType.Open; }
        public override bool DarkReferenceReal { get { return false; } }
        public override bool WhiteReferenceReal { get { return false; } }

        /// <summary>
        /// The loaded picture is reused across frames until all ImageLines rows are sent, then
        /// disposed so the next Open frame takes a new picture.
        /// </summary>
        private Mat? _rgbImage;
        /// <summary>
        /// Allocated and pinned by PreCaptureFrames, dropped by PostCaptureFrames; it holds one
        /// frame and is rewritten in place each time.
        /// </summary>
        private DataBuffer? _resultFrameDataBuffer;
        private GCHandle _pinnedDataBuffer; // GCHandle only to be used for pinning DataBuffer
        /// <summary>
        /// Null outside a capture run; frame due times are offsets from it.
        /// </summary>
        private DateTime? _captureStartTime = null; // DateTime at start of capture
        /// <summary>
        /// Red is band 2 and blue is band 0, because OpenCV loads the JPG in BGR order and band 0
        /// receives the first channel.
        /// </summary>
        public override string RgbBands { get { return "2;1;0"; } }

        public SonyCamera(IRuntime runtime) : base(runtime)
        {
            // Each instance keeps its own library handle until Dispose, and JPGs left in the
            // picture folder are deleted at start.
            _sonyLibraryHandle = SonyLibHandle.OpenLibHandle();
            Directory.CreateDirectory(_pictureStorageFolder);
            Directory.CreateDirectory(_settingsStorageFolder);
            CleanUpOldPictures();
        }

        // Sync with GetDevices in CameraServer/Program.cs
        public static string[] GetAvailableDevices(CommandArgs arguments)
        {
            // The test flag returns a fixed name without touching the SDK.
            if (arguments.GetValueBool("UseServerCameraForTest", false))
            {
                return new[] { "DummySonyCamera" };
            }
            using SonyLibHandle lib = SonyLibHandle.OpenLibHandle();
            // A short-lived handle, disposed by using, lists cameras as "Model (s/n: Serial)".
            // Initialize picks a camera by whether its CameraType text contains the serial, so one
            // of these strings selects its own camera.
            return lib.Lib.ListDetectedCameras().Select(cam => cam.Model + " (s/n: " + cam.SerialNumber + ")").ToArray();
        }

        // Get wrapper method for right call flow.
        public List<SonyCameraDeviceInfo> ListDetectedCameras()
        {
            // Calling this for the raw library could lead to seg faults, resource leaks and other issues.
            return _sonyLibraryHandle.Lib.ListDetectedCameras();
        }

        /// <summary>
        /// Deletion failures are logged as warnings instead of thrown, so cleanup does not abort
        /// construction or capture.
        /// </summary>
        private static void TryToDelete(string filePath)
        {
            try
            {
                File.Delete(filePath);
            } 
            catch (Exception e)
            {
                Logger.Warn("Failed to delete old SonyCamera snapshot file at " + filePath + ". Exception: " + e.Message);
            }
        }

        private void CleanUpOldPictures()
        {
            // Only files matching *.JPG are removed; settings files in the other folder are kept.
            foreach (string filePath in Directory.EnumerateFiles(_pictureStorageFolder, "*.JPG"))
            {
                TryToDelete(filePath);
            }
        }

        // CAUTION: Should call Dispose before reusing the same (singleton) object for a new connection.
        public void Connect(string id)
        {
            // A second Connect on the same object throws rather than replacing the connection.
            if (_cameraConnection is not null)
            {
                throw new ApplicationException("Please don't recycle SonyCamera objects");
            }
            // Handlers are bound to this instance so that camera events update its flags.
            CameraEvents.PropertyChangedEventHandler onPropertyChanged = _cameraEvents_OnPropertyChanged;
            CameraEvents.PropertyChangedCodesEventHandler onPropertyChangedCodes = _cameraEvents_OnPropertyChangedCodes;
            CameraEvents.CompleteDownloadEventHandler onCompleteDownload = _cameraEvents_OnCompleteDownload;
            CameraEvents.WarningEventHandler onWarning = _cameraEvents_OnWarning;
            CameraEvents.ErrorEventHandler onError = _cameraEvents_OnError;
            try
            {
                _cameraConnection = new CameraConnection(id, onPropertyChanged, onPropertyChangedCodes, onCompleteDownload, onWarning, onError);
            }
            catch (CameraConnection.ConnectionFailedException e) when (e.MayRetry)
            {
                // On a failure marked as retryable, the connection is tried once more; a second
                // failure, or a non-retryable one, propagates.
                _cameraConnection = new CameraConnection(id, onPropertyChanged, onPropertyChangedCodes, onCompleteDownload, onWarning, onError);
            }
            // Connect returns only after the first property-change event sets ArePropertiesReady,
            // with a timeout of about 5 seconds.
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.ArePropertiesReady, this, TimeSpan.FromSeconds(5), "Camera Properties Ready");
        }

        // We can only get one camera handle sequentially, so Initialize() updates
        // the object that was constructed -- instead of returning a camera instance
        public override void Initialize(CommandArgs arguments)
        {
            // Test mode returns before any SDK call, so in that mode only the capture path through
            // TakePicture's test branch is usable.
            _useServerCameraForTest = arguments.GetValueOrDefault<bool>("UseServerCameraForTest");
            if (_useServerCameraForTest)
            {
                return;
            }
            List<SonyCameraDeviceInfo> detectedCameras = _sonyLibraryHandle.Lib.ListDetectedCameras();
            if (detectedCameras.Count == 0)
            {
                throw new ApplicationException("No Sony Cameras are physically attached.");
            }
            string requestedCameraTypeOrSerial = arguments.GetValueOrDefault<string>("CameraType");
            // The first camera whose serial number appears in the CameraType argument wins; if
            // none matches, First throws InvalidOperationException.
            string nameOfCameraToUse = detectedCameras.First(cam => requestedCameraTypeOrSerial.Contains(cam.SerialNumber)).Id;
            Connect(nameOfCameraToUse);
            // All properties are read and logged once after connecting.
            DeviceProperty[] currentDeviceProperties = GetAllDeviceProperties();
            foreach (DeviceProperty prop in currentDeviceProperties)
            {
                Logger.Info($"{prop.Code}: {prop.Value}");
            }
            // The save info must be set before any picture is taken, so that downloads land in the
            // picture folder that OnCompleteDownload checks.
            CreateMissingFolders();
            DisableLiveView();
            InitializeSaveInfo();
            DownloadSettingsFile();
        }

        public void CreateMissingFolders()
        {
            Directory.CreateDirectory(BreezePaths.BreezeSonyFolderPath);
            Directory.CreateDirectory(_settingsStorageFolder);
            Directory.CreateDirectory(_pictureStorageFolder);
        }

        // Picture and settings file saving are specified at the camera object level. Slightly inconsistent with Sony lib call structure.
        public void InitializeSaveInfo()
        {
            // Downloaded pictures are named with the CAPTURED_IMAGE_ prefix and numbered from 1.
            _sonyLibraryHandle.Lib.SetSaveInfo(_cameraConnection!.Handle.Get(), _pictureStorageFolder, _pictureStorageFilePrefix, 1);
        }

        /// <summary>
        /// Queries every defined property code in one library call.
        /// </summary>
        public DeviceProperty[] GetAllDeviceProperties()
        {
            SCRSDK.CrDevicePropertyCode[] allCodes = Enum.GetValues<SCRSDK.CrDevicePropertyCode>(); // all values starting with zero index
            return _sonyLibraryHandle.Lib.GetDeviceProperties(_cameraConnection!.Handle.Get(), allCodes);
        }
        public int GetBatteryPercentageRemaining()
        {
            // Index 0 is the only element requested, and its value is cast straight to int as a
            // percentage.
            DeviceProperty batteryRemain = _sonyLibraryHandle.Lib.GetDeviceProperties(_cameraConnection!.Handle.Get(), [SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryRemain])[0];
            return (int)batteryRemain.Value;
        }

        public DeviceProperty[] GetWholeBatteryStatus()
        {
            // Battery readings for the main and second battery and their totals, read in one call.
            SCRSDK.CrDevicePropertyCode[] codes = [
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryLevel,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryRemain,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryRemainDisplayUnit,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryRemainingInMinutes,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_BatteryRemainingInVoltage,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_SecondBatteryLevel,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_SecondBatteryRemain,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_TotalBatteryLevel,
                SCRSDK.CrDevicePropertyCode.CrDeviceProperty_TotalBatteryRemain
            ];
            return _sonyLibraryHandle.Lib.GetDeviceProperties(_cameraConnection!.Handle.Get(), codes);
        }

        public DeviceProperty GetDriveMode()
        {
            // First throws if the library returns no property.
            return _sonyLibraryHandle.Lib.GetDeviceProperties(_cameraConnection!.Handle.Get(), [SCRSDK.CrDevicePropertyCode.CrDeviceProperty_DriveMode]).First();
        }

        public void SetDriveMode(SCRSDK.CrDriveMode mode)
        {
            // The flag is cleared before the write so that the first wait ends only on a later
            // property event. The second wait also requires DriveMode among the changed codes.
            // Each wait allows about 10 seconds.
            ArePropertiesReady = false;
            _sonyLibraryHandle.Lib.SetDeviceProperty(_cameraConnection!.Handle.Get(), SCRSDK.CrDevicePropertyCode.CrDeviceProperty_DriveMode, SCRSDK.CrDataType.CrDataType_UInt32, (uint)mode);
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.ArePropertiesReady, this, TimeSpan.FromSeconds(10), "Camera SetDrive Properties Ready");
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.LastChangedCodes.Contains(SCRSDK.CrDevicePropertyCode.CrDeviceProperty_DriveMode), this, TimeSpan.FromSeconds(10), "Camera DriveMode Property Ready");
        }

        public void DisableLiveView()
        {
            // Live view is switched off through the setting-key API, not a property code.
            _sonyLibraryHandle.Lib.SetDeviceSetting(_cameraConnection!.Handle.Get(), SCRSDK.SettingKey.Setting_Key_EnableLiveView, SCRSDK.CrDeviceSetting.CrDeviceSetting_Disable);
        }
        public void PushShutterButtonDown()
        {
            // This call blocks until capture is finished. Calling this in the main thread
            // blocks the detection of CrWarning_Exposure_Started event.
            _sonyLibraryHandle.Lib.ShutterButtonDown(_cameraConnection!.Handle.Get());
        }

        public void LetShutterButtonUp()
        {
            _sonyLibraryHandle.Lib.ShutterButtonUp(_cameraConnection!.Handle.Get());
        }

        public virtual void TakePicture()
        {
            // The test branch copies TestImages/CAPTURED_IMAGE_00001.JPG from the working
            // directory over a fixed file and marks it downloaded, without any camera events.
            if (_useServerCameraForTest)
            {
                string curDir = Directory.GetCurrentDirectory();
                string newPath = Path.Join(_pictureStorageFolder, "dummy_sony_picture.jpg");
                File.Copy(Path.Join(curDir, "TestImages", "CAPTURED_IMAGE_00001.JPG"), newPath, overwrite: true);
                HasDownloadedImage = true;
                LastDownloadedImageFilePath = newPath;
                return;
            }
            // Flags and path are cleared before pressing, so events from an earlier capture cannot
            // end the waits below.
            HasDownloadedImage = false;
            HasCapturedImage = false;
            LastDownloadedImageFilePath = string.Empty;
            PushShutterButtonDown();
            // The shutter is held for IntegrationTime/1000 milliseconds: 2e6 / 1000 = 2000 ms.
            Waiting.WaitPrecisely(TimeSpan.FromMilliseconds((double)this.IntegrationTime / 1000));
            LetShutterButtonUp();
            // The first wait ends on the exposure-started warning and the second on the completed
            // download that sets LastDownloadedImageFilePath. Each allows about 10 seconds.
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.HasCapturedImage, this, TimeSpan.FromSeconds(10), "Camera Image Capture");
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.HasDownloadedImage, this, TimeSpan.FromSeconds(10), "Camera Image File Download");
        }

        public void DownloadSettingsFile()
        {
            HasDownloadedSettingsFile = false;
            // The name is DOWNLOADED_SETTINGS_ plus a UTC timestamp in yyyyMMddTHHmmssZ form and
            // .DAT. OnCompleteDownload recognises the file by that prefix inside the settings
            // folder, so the two must stay in step.
            _sonyLibraryHandle.Lib.DownloadSettingsFile(_cameraConnection!.Handle.Get(), _settingsStorageFolder, "DOWNLOADED_SETTINGS_" + DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ", CultureInfo.InvariantCulture) + ".DAT");
            Waiting.WaitRoughlyUntil<SonyCamera>(cam => cam.HasDownloadedSettingsFile, this, TimeSpan.FromSeconds(10), "Camera Settings File Download");
        }

        public void UploadSettingsFile(string filePath)
        {
            _sonyLibraryHandle.Lib.UploadSettingsFile(_cameraConnection!.Handle.Get(), filePath);
            // No way to know if done, unless we download settings again and compare to file we uploaded.
            // No automatic how-to-know-if-done event provided by Sony sdk. Done events are specific to: CaptureStart, Download, LiveView, Power, SaveInfo, Write setting (of a certain parameter)
            // Might be best to let the caller of this function know when done with something else.
        }

        public override void PreCaptureFrames()
        {
            // One frame holds ImageHeight band planes of ImageWidth samples: with 2-byte uint16
            // samples that is 9504 * 3 * 2 = 57024 bytes.
            _resultFrameDataBuffer = new DataBuffer(ImageWidth * ImageHeight * (int)this.DataSize);
            // The buffer stays pinned for the whole run, and PostCaptureFrames frees the handle,
            // so each call here needs a matching PostCaptureFrames.
            _pinnedDataBuffer = GCHandle.Alloc(_resultFrameDataBuffer.Data, GCHandleType.Pinned);
            if (State == StateType.WhiteRef)
            {
                // Fully white image
                byte[] valBytes = BitConverter.GetBytes((short)this.MaxSignal);
                // Every 2-byte sample gets MaxSignal, which is 255, in machine byte order.
                for (int i = 0; i < _resultFrameDataBuffer.Data.Length; i = i + 2)
                {
                    _resultFrameDataBuffer.Data[i] = valBytes[0];
                    _resultFrameDataBuffer.Data[i + 1] = valBytes[1];
                }
            }
            // The frame count and start time restart, so frame due times are measured from this
            // call.
            FrameNumber = 0L;
            _captureStartTime = TimeSource.Current.Time;
        }

        private void WaitUntilNextFrameDue()
        {
            // With FrameRate 1e6, frameTimeUs is 1, so the frame with FrameNumber 500 is due 500
            // microseconds after the capture start.
            double frameTimeUs = 1e6 / FrameRate;
            // Requires PreCaptureFrames to have set the start time.
            DateTime nextFrameDue = _captureStartTime!.Value + TimeSpan.FromMicroseconds(frameTimeUs * FrameNumber);
            DateTime curTime = TimeSource.Current.Time;
            Waiting.WaitPrecisely(nextFrameDue - curTime);
        }

        public override void CaptureFrame()
        {
            if (State == StateType.Open)
            {
                // A picture is taken only when none is loaded: at the first Open frame of a run
                // and after every ImageLines accepted rows.
                if (_rgbImage is null)
                {
                    TakePicture();
                    _rgbImage = Cv2.ImRead(LastDownloadedImageFilePath);
                    // An unreadable file gives an empty image; the rows below read ImageWidth
                    // pixels of ImageLines rows.
                    if (_rgbImage.Cols < ImageWidth || _rgbImage.Rows < ImageLines)
                    {
                        _rgbImage.Dispose();
                        _rgbImage = null;
                        throw new ApplicationException($"SonyCamera needs a {ImageWidth}x{ImageLines} picture, {LastDownloadedImageFilePath} is not one");
                    }
                    // The pixels are now held in memory, so the file is removed.
                    TryToDelete(LastDownloadedImageFilePath);
                }
                // The row index cycles through the picture, so FrameNumber 6337 reads row 1 of the
                // second picture. Step is the byte length of one Mat row and serves as the row
                // stride.
                WriteImageLineToBuffer(_rgbImage, (int)this.FrameNumber % ImageLines, (int)_rgbImage.Step(), _resultFrameDataBuffer);
            }

            // The frame is offered with number FrameNumber + 1. Only when OnFrame returns true
            // does the code wait for the due time and advance; otherwise the same row is sent on
            // the next call. When the state is not Open, the buffer is sent as it stands.
            if (OnFrameCallback.OnFrame(_resultFrameDataBuffer, PrecisionTime.UtcTicks, FrameNumber + 1L, _resultFrameDataBuffer.DataSize, Temperature))
            {
                WaitUntilNextFrameDue();
                FrameNumber += 1L;
            }
            // After ImageLines accepted frames, for example at FrameNumber 6336, the picture is
            // dropped so that the next Open frame takes a fresh one.
            if (FrameNumber > 0L && FrameNumber % ImageLines == 0L)
            {
                _rgbImage?.Dispose();
                _rgbImage = null;
            }
            
        }

        /// <summary>
        /// Copies one BGR row into the three band planes, writing each 8-bit channel to the first
        /// byte of its sample slot.
        /// </summary>
        protected unsafe void WriteImageLineToBuffer(in Mat cvImage, int row, int rowSize, [DisallowNull] DataBuffer? resultFrameDataBuffer)
        {
            // row * rowSize is the byte offset of the requested row from the start of the Mat
            // data.
            byte* rowPointer = (byte*)cvImage.Data + row * rowSize;
            int numbytes = (int)DataSize * ImageWidth; // for uint16 - last pixel will have index (ImageWidth - 1) * 2 + 1
            fixed (byte* dataBufferPointer = resultFrameDataBuffer.Data)
            {
                for (int col = 0; col < ImageWidth; col++)
                {

                    // Vec3b is three bytes, so column col starts 3 * col bytes into the row.
                    Vec3b* pixel = (Vec3b*)(rowPointer + col * sizeof(Vec3b));
                    // With DataSize 2, numbytes is 19008, so column 10 goes to byte 20 in band 0,
                    // byte 19028 in band 1 and byte 38028 in band 2. The second byte of each
                    // sample is not written here.
                    int bufferIndex = col * (int)DataSize;
                    dataBufferPointer[bufferIndex] = pixel->Item0;
                    dataBufferPointer[numbytes + bufferIndex] = pixel->Item1;
                    dataBufferPointer[2 * numbytes + bufferIndex] = pixel->Item2;
                }
            }
        }
        public override void PostCaptureFrames()
        {
            // Frees the pin taken in PreCaptureFrames, then drops the buffer, start time and
            // picture so that the next run starts without them.
            _pinnedDataBuffer.Free(); // need to ensure that we don't leave a hanging pinned object
            _resultFrameDataBuffer = null;
            _captureStartTime = null;
            _rgbImage?.Dispose();
            _rgbImage = null;
        }


        private void _cameraEvents_OnError(object sender, CameraEvents.ErrorEventArgs e)
        {
            // Logs both the numeric code and its name.
            Logger.Error($"Error from SonyCamera: {(int)e.Error} {e.Error}");
        }
        private void _cameraEvents_OnWarning(object sender, CameraEvents.WarningEventArgs e)
        {
            // The exposure-started warning is the capture signal that TakePicture waits on; every
            // other warning is only logged.
            if (e.Warning == SCRSDK.CrError.CrWarning_Exposure_Started)
            {
                HasCapturedImage = true;
            }
            else
            {
                Logger.Info($"Notification/warning from SonyCamera: {(int)e.Warning} {e.Warning}");
            }
        }
        private void _cameraEvents_OnPropertyChanged(object sender, EventArgs e)
        {
            // Any property-change event sets this flag; Connect and SetDriveMode wait for it.
            ArePropertiesReady = true;
        }

        private void _cameraEvents_OnPropertyChangedCodes(object sender, CameraEvents.PropertyChangedCodesEventArgs e)
        {
            LastChangedCodes = e.Properties;
        }

        private void _cameraEvents_OnCompleteDownload(object sender, CameraEvents.CompleteDownloadEventArgs e)
        {
            // Settings downloads are matched by folder plus the DOWNLOADED_SETTINGS name from
            // DownloadSettingsFile, and any other file under the picture folder counts as a
            // picture.
            if (e.FileName.StartsWith(Path.Join(_settingsStorageFolder, "DOWNLOADED_SETTINGS")))
            {
                HasDownloadedSettingsFile = true;
                LastDownloadedSettingsFilePath = e.FileName;
            }
            else if (e.FileName.StartsWith(_pictureStorageFolder))
            {
                HasDownloadedImage = true;
                LastDownloadedImageFilePath = e.FileName;
            }
            else
            {
                // A file outside both folders throws from inside the event handler.
                throw new ApplicationException("Unexpected file downloaded by SonyCamera: " + e.FileName);
            }
        }


        protected override void Dispose(bool disposing)
        {
            // The flag is set before releasing, so a second Dispose releases nothing. The
            // connection is disposed before the library handle, and base.Dispose runs on every
            // call.
            if (!_isDisposed)
            {
                _isDisposed = true;
                if (disposing)
                {
                    _cameraConnection?.Dispose();
                    _sonyLibraryHandle.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
