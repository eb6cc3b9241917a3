using System.Runtime.InteropServices;
using CustomMarshalling;

namespace Sony
{
    /// <summary>
    /// Releases the native camera through the same library instance that created it, either on
    /// Dispose or in the finalizer.
    /// </summary>
    public class SonyCameraHandle : IDisposable
    {
        private bool _isDisposed;
        private readonly ISonyLib _lib; // to pass (right) lib to destructor
        private nint _handle; // non-owning pointer to CRSDK::ICrCameraObjectInfo which should try to delete associated CameraRemoteSdk::ICrCameraObjectInfo in constructor

        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                // Runs only once. Because the pointer is zeroed afterwards, Get returns zero once
                // the handle has been disposed.
                _lib.DeleteCamera(_handle); // releasing and deleting of camera is done only internally at the C++ side of Sony lib
                _handle = IntPtr.Zero;
                _isDisposed = true;
            }
        }

        ~SonyCameraHandle()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // DeleteCamera has already run, so the finalizer must not run it again.
            GC.SuppressFinalize(this);
        }

        public SonyCameraHandle(ISonyLib lib, nint handle)
        {
            _lib = lib;
            _handle = handle;
        }

        public nint Get()
        {
            return _handle;
        }
    }

    public interface ISonyLib
    {
        public static string GetSdkVersion()
        {

            // The native call fills a buffer with a fixed capacity of 256.
            CustomMarshalling.CStringOutParameter version = new(256);
            RawSonySdk.GetSdkVersion(ref version);
            return version.ToString();
        }

        public List<SonyCameraDeviceInfo> ListDetectedCameras();

        // CAUTION: Must call DeleteCamera when done with the handle (or use SonyCameraHandle)
        public SonyCameraHandle CreateCamera(CameraEvents.CameraCallbackFunctions cameraCallbackFunctions);

        public void ConnectCamera(SonyCameraHandle camera, string desiredId);

        public void DisconnectCamera(SonyCameraHandle handle);

        public void ReleaseCamera(SonyCameraHandle handle);

        // CAUTION: Internal only -- will call ReleaseCamera.
        // Needed in SonyCameraHandle to call Sony lib destructor logic, similar to Camera use case.
        public void DeleteCamera(nint handle);

        public void SetSaveInfo(nint pCamera, string saveToFolder, string fileNamePrefix, int startNumber);

        // The returned objects have a memory management collision: the .Value may be a string (a managed
        // object with lifetime requiring specifically unmanaged release, and Marshal.FreeHGlobal is not used)
        public DeviceProperty[] GetDeviceProperties(nint pCamera, SCRSDK.CrDevicePropertyCode[] crDevicePropertyCodesToQuery);

        // Calls at the C++ side deal with freeing of memory, eg. type conversions for ulong/uint/ushort/byte from C++ to C#

        // Should use this rather than the "GetSetting{Value, Values}" below, which has memory management (deletion) problems
        public void SetDeviceProperty(nint pCamera, SCRSDK.CrDevicePropertyCode crDevicePropertyCode, SCRSDK.CrDataType type, ulong value); // CrInt64u, CrInt32u, CrInt16u, CrInt8u

        // These two rely on a SettingKey enum, not the CrDevicePropertyCode. They have memory management (deletion) problems.
        public SCRSDK.CrDeviceSetting GetDeviceSetting(nint pCamera, SCRSDK.SettingKey settingKey);

        public void SetDeviceSetting(nint pCamera, SCRSDK.SettingKey settingKey, SCRSDK.CrDeviceSetting value);

        // These call directly ShutterButtonDown/Up, but in practice (SonyCamera.cs) they should be run from the main thread (not CrCallback thread):
        //   There might be some shared state between the main thread and the ShutterButtonDown and CrCallback threads,
        //   but many Sony functions are assumed thread safe (except for the CrCallbacks), so each thread (particularly CrCallback) should be careful.
        public void ShutterButtonDown(nint pCamera);

        public void ShutterButtonUp(nint pCamera);

        // For knowing when these finish, wait for events e.g. CrEvent_CompleteDownload, CrWarning_Exposure_Started, Warning_Shutter_DownLag

        public void DownloadSettingsFile(nint pCamera, string folder, string fileName);

        /// <summary>
        /// No event reports when an upload has finished.
        /// </summary>
        public void UploadSettingsFile(nint pCamera, string fullFilePath);
    }
}
