/*
 * Shares one process-wide camera SDK wrapper among any number of handles by counting references.
 * The first OpenLibHandle builds the nested SonyLib, which checks the installed SDK version and
 * initializes the SDK; each handle's Dispose lowers the count, and the last one disposes the
 * wrapper, which releases the SDK. SonyLib methods forward to IdiomaticSonySdk, which calls
 * RawSonySdk and turns returned error codes into exceptions through ThrowIfError. Every device
 * enumeration is opened and then closed in a finally block, so the native enumeration context is
 * freed even when a lookup or connect throws. The static state is read and changed only under one
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Threading;
using static Sony.SCRSDK.CrDevicePropertyCode;
using static Sony.SCRSDK.CrError;

namespace Sony
{
    /// <summary>
    /// Each instance stands for one counted reference to the shared library; callers reach the SDK
    /// through Lib and give their share back by disposing the handle.
    /// </summary>
    public class SonyLibHandle : IDisposable
    {
        /// <summary>
        /// Per-handle flag, so a second Dispose on the same handle does not lower the shared count
        /// again.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// Points at the shared SonyLib; once the last handle closes, that object is disposed, so
        /// it should not be used after this handle is disposed.
        /// </summary>
        public readonly ISonyLib Lib;
        /// <summary>
        /// Guards _sonyLib and _referenceCount; because both are static, every handle in the
        /// process takes this same lock.
        /// </summary>
        private static readonly Lock Lock = new();
        /// <summary>
        /// Null before the first open and again after the count returns to zero; creation happens
        /// only under the lock, so at most one instance exists at a time.
        /// </summary>
        private static SonyLib _sonyLib;
        /// <summary>
        /// Open, undisposed handles. Example: two opens give 2; disposing one gives 1 and keeps the
        /// SDK initialized; disposing the other gives 0 and releases it.
        /// </summary>
        private static int _referenceCount;

        #region SDK architectural details

        /**
         *
         * Android note from CRSDK release notes:
         *
         * CrInt32 Init()
         * 	Initializes the SDK. If initialization is successful, CrError_None is returned.
         *
         * 	If multiple Init() calls are issued, CrError_Adapter_ReSequenceInit is returned, and initialization processing is completed normally.
         * 	Be sure to call the Release function within the multi-reference range of the Init() function.
         *
         * 	On Android, a connection with the server is established when Init() is called; however, this connection process may take some time.
         * 	If ConnectCamera() is invoked with a camera set in the Device Information URI immediately after calling Init(), CrError_Connect_NoSuchCamera error is returned.
         * 	Immediately after calling Init(), call EnumerateAvailableDevices to obtain a valid Device Information URI.
         *	A connection with the server can be established within 5 seconds in most cases, after calling Init().
         */
        private class SonyLib : ISonyLib
        {
            /// <summary>
            /// The version check runs before Init, so an unexpected SDK is never initialized; the
            /// exception leaves OpenLibHandle before the count is raised and with _sonyLib still
            /// null, so a later open tries again.
            /// </summary>
            public SonyLib()
            {
                string sdkVersion = ISonyLib.GetSdkVersion();
                if (sdkVersion != "1.13.0")
                {
                    throw new NotSupportedException(
                        $"BreezeRuntime is not tested with the installed version of Sony Camera Remote SDK: ({sdkVersion}).");
                }

                // Runs once per SonyLib instance, because OpenLibHandle only constructs one when
                // _sonyLib is null; a failing Init throws out of the constructor.
                IdiomaticSonySdk.Init();
            }

            private bool _isDisposed;

            /// <summary>
            /// Reached from both Dispose and the finalizer; _isDisposed makes SDK Release happen at
            /// most once per instance.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!_isDisposed)
                {
                    IdiomaticSonySdk.Release();
                    _isDisposed = true;
                }
            }

            /// <summary>
            /// Runs only for an instance that was never disposed, since Dispose suppresses
            /// finalization.
            /// </summary>
            ~SonyLib()
            {
                // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
                Dispose(disposing: false);
            }

            public void Dispose()
            {
                // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
                Dispose(disposing: true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Walks the enumeration context by index from 0 to nDevices minus 1, turning each
            /// entry into a SonyCameraDeviceInfo; with zero devices the list comes back empty.
            /// </summary>
            public List<SonyCameraDeviceInfo> ListDetectedCameras()
            {
                List<SonyCameraDeviceInfo> detectedCameras = new List<SonyCameraDeviceInfo>();

                var context = IdiomaticSonySdk.EnumerateAvailableDevices();
                try
                {
                    for (int index = 0; index < context.nDevices; index++)
                    {
                        var device = IdiomaticSonySdk.EnumerateAvailableDevicesGet(context.pContext, index);
                        detectedCameras.Add(device);
                    }

                    return detectedCameras;
                }
                finally
                {
                    // Runs after the return value is built and also when a Get call throws, so the
                    // context is always ended.
                    IdiomaticSonySdk.EnumerateAvailableDevicesEnd(context.pContext);
                }
            }

            /// <summary>
            /// The returned SonyCameraHandle also holds this SonyLib, tying the native camera
            /// pointer to the library that created it.
            /// </summary>
            public SonyCameraHandle CreateCamera(CameraEvents.CameraCallbackFunctions cameraCallbackFunctions)
            {
                return new SonyCameraHandle(this, IdiomaticSonySdk.CreateCamera(cameraCallbackFunctions));
            }

            /// <summary>
            /// Enumerates afresh because the SDK connects by enumeration context and index, not by
            /// id. The first entry whose Id equals desiredId (ordinal string comparison) is
            /// connected. Example: devices A and B with desiredId B connect index 1. No match,
            /// including an empty device list, throws RuntimeException.
            /// </summary>
            public void ConnectCamera(SonyCameraHandle camera, string desiredId)
            {
                var context = IdiomaticSonySdk.EnumerateAvailableDevices();
                try
                {
                    for (int index = 0; index < context.nDevices; index++)
                    {
                        var device = IdiomaticSonySdk.EnumerateAvailableDevicesGet(context.pContext, index);
                        if (desiredId == device.Id)
                        {
                            // The connect must happen while the context is still open, since it
                            // takes that context pointer; the return inside try still runs the
                            // finally that ends it.
                            IdiomaticSonySdk.ConnectCamera(context.pContext, index, camera.Get());
                            return;
                        }
                    }

                    throw new RuntimeException($"ConnectCamera failed; could not find camera {desiredId}.");
                }
                finally
                {
                    IdiomaticSonySdk.EnumerateAvailableDevicesEnd(context.pContext);
                }
            }

            public void DisconnectCamera(SonyCameraHandle handle)
            {
                IdiomaticSonySdk.DisconnectCamera(handle.Get());
            }

            public void ReleaseCamera(SonyCameraHandle handle)
            {
                IdiomaticSonySdk.ReleaseCamera(handle.Get());
            }

            /// <summary>
            /// Takes a raw camera pointer rather than a SonyCameraHandle, unlike DisconnectCamera
            /// and ReleaseCamera.
            /// </summary>
            public void DeleteCamera(IntPtr handle)
            {
                IdiomaticSonySdk.DeleteCamera(handle);
            }

            public void SetSaveInfo(IntPtr pCamera, string saveToFolder, string fileNamePrefix, int startNumber)
            {
                IdiomaticSonySdk.SetSaveInfo(pCamera, saveToFolder, fileNamePrefix, startNumber);
            }

            /// <summary>
            /// Result holds only the entries the SDK reports filling, which can be fewer than the
            /// codes asked for.
            /// </summary>
            public CustomMarshalling.DeviceProperty[] GetDeviceProperties(IntPtr pCamera,
                SCRSDK.CrDevicePropertyCode[] crDevicePropertyCodesToQuery)
            {
                return IdiomaticSonySdk.GetDeviceProperties(pCamera, crDevicePropertyCodesToQuery);
            }

            public void SetDeviceProperty(IntPtr pCamera, SCRSDK.CrDevicePropertyCode crDevicePropertyCode,
                SCRSDK.CrDataType type,
                ulong value)
            {
                IdiomaticSonySdk.SetDeviceProperty(pCamera, crDevicePropertyCode, type, value);
            }

            public SCRSDK.CrDeviceSetting
                GetDeviceSetting(IntPtr pCamera, SCRSDK.SettingKey settingKey)
            {
                return IdiomaticSonySdk.GetDeviceSetting(pCamera, settingKey);
            }

            public void SetDeviceSetting(IntPtr pCamera, SCRSDK.SettingKey settingKey, SCRSDK.CrDeviceSetting value)
            {
                IdiomaticSonySdk.SetDeviceSetting(pCamera, settingKey, value);
            }

            /**
             * This function executes S1 (Release the shutter one stage halfway, such as focusing the shutter button halfway).
             */
            public void ShutterButtonDown(IntPtr pCamera)
            {
                IdiomaticSonySdk.ShutterButtonDown(pCamera);
            }

            /**
             * This function executes S0 (Release the shutter one stage, such as releasing the shutter button halfway).
             */
            public void ShutterButtonUp(IntPtr pCamera)
            {
                IdiomaticSonySdk.ShutterButtonUp(pCamera);
            }

            /**
             * Download settings file from camera
             */
            public void DownloadSettingsFile(IntPtr pCamera, string folder, string fileName)
            {
                IdiomaticSonySdk.DownloadSettingsFile(pCamera, folder, fileName);
            }

            public void UploadSettingsFile(IntPtr pCamera, string fullFilePath)
            {
                IdiomaticSonySdk.UploadSettingsFile(pCamera, fullFilePath);
            }

            /**
             * Idiomatic versions of the raw SDK function calls, for convenience.
             */
            private static class IdiomaticSonySdk
            {
                /// <summary>
                /// Each wrapper below calls the matching raw function and, where ThrowIfError is
                /// applied, turns an error result into an exception named after the operation.
                /// </summary>
                public static void Init()
                {
                    RawSonySdk.Init().ThrowIfError("Init");
                }

                public static void Release()
                {
                    RawSonySdk.Release();
                }

                /// <summary>
                /// Begin hands back the context pointer and device count through ref parameters; if
                /// it fails, ThrowIfError throws before any context is returned, so there is
                /// nothing to end. Callers must pass pContext to EnumerateAvailableDevicesEnd
                /// afterwards.
                /// </summary>
                internal static CameraDeviceIterationContext EnumerateAvailableDevices()
                {
                    IntPtr pEnumerationContext = IntPtr.Zero;
                    int nDeviceCount = 0;
                    RawSonySdk.EnumerateAvailableDevicesBegin(ref pEnumerationContext, ref nDeviceCount)
                        .ThrowIfError("EnumerateAvailableDevices");
                    return new CameraDeviceIterationContext(pEnumerationContext, nDeviceCount);
                }

                internal static SonyCameraDeviceInfo EnumerateAvailableDevicesGet(IntPtr context, int index)
                {
                    // Each output string gets a buffer of capacity 256 that the native call fills;
                    // ToString reads the text back after the call.
                    var outId = new CustomMarshalling.CStringOutParameter(256);
                    var outModel = new CustomMarshalling.CStringOutParameter(256);
                    var outConnectionType = new CustomMarshalling.CStringOutParameter(256);
                    RawSonySdk.EnumerateAvailableDevicesGet(context, index, ref outId, ref outModel,
                            ref outConnectionType)
                        .ThrowIfError("EnumerateAvailableDevicesGet");
                    return new SonyCameraDeviceInfo(outId.ToString(), outModel.ToString(), outConnectionType.ToString());
                }

                internal static void EnumerateAvailableDevicesEnd(IntPtr context)
                {
                    RawSonySdk.EnumerateAvailableDevicesEnd(context);
                }

                internal static IntPtr CreateCamera(CameraEvents.CameraCallbackFunctions cameraCallbackFunctions)
                {
                    return RawSonySdk.CreateCamera(cameraCallbackFunctions);
                }

                internal static void ConnectCamera(IntPtr pEnumerationContext, int index, IntPtr pCamera)
                {
                    RawSonySdk.ConnectCamera(pEnumerationContext, index, pCamera)
                        .ThrowIfError("ConnectCamera");
                }

                internal static void DisconnectCamera(IntPtr pCamera)
                {
                    RawSonySdk.DisconnectCamera(pCamera)
                        .ThrowIfError("DisconnectCamera");
                }

                internal static void ReleaseCamera(IntPtr pCamera)
                {
                    RawSonySdk.ReleaseCamera(pCamera)
                        .ThrowIfError("ReleaseCamera");
                }

                internal static void DeleteCamera(IntPtr pCamera)
                {
                    RawSonySdk.DeleteCamera(pCamera);
                }

                internal static void SetSaveInfo(IntPtr pCamera, string saveToFolder, string fileNamePrefix,
                    int startNumber)
                {
                    RawSonySdk.SetSaveInfo(pCamera, saveToFolder, fileNamePrefix, startNumber)
                        .ThrowIfError("SetSaveInfo");
                }

                /// <summary>
                /// Allocates one slot per requested code, passes both array lengths, and trims to
                /// the count the SDK writes back. Example: asking for 5 codes when the SDK fills 3
                /// returns the first 3 elements.
                /// </summary>
                internal static CustomMarshalling.DeviceProperty[] GetDeviceProperties(IntPtr pCamera,
                    SCRSDK.CrDevicePropertyCode[] crDevicePropertyCodesToQuery)
                {
                    int propertyCount = 0;
                    CustomMarshalling.DeviceProperty[] devicePropertiesList =
                        Enumerable.Repeat(new CustomMarshalling.DeviceProperty(), crDevicePropertyCodesToQuery.Length).ToArray();

                    RawSonySdk.GetDeviceProperties(pCamera, crDevicePropertyCodesToQuery,
                            crDevicePropertyCodesToQuery.Length, devicePropertiesList, devicePropertiesList.Length,
                            ref propertyCount)
                        .ThrowIfError("GetDeviceProperties");
                    return devicePropertiesList.Take(propertyCount).ToArray();
                }

                internal static void SetDeviceProperty(IntPtr pCamera, SCRSDK.CrDevicePropertyCode crDevicePropertyCode,
                    SCRSDK.CrDataType type,
                    ulong value)
                {
                    // The raw call takes plain numeric codes, so both enums are cast to uint here.
                    RawSonySdk.SetDeviceProperty(pCamera, (uint)crDevicePropertyCode, (uint)type, value)
                        .ThrowIfError("SetDeviceProperty");
                }

                internal static SCRSDK.CrDeviceSetting
                    GetDeviceSetting(IntPtr pCamera, SCRSDK.SettingKey settingKey)
                {
                    // The SDK overwrites this through the ref parameter; if the call fails,
                    // ThrowIfError throws before the value is returned.
                    SCRSDK.CrDeviceSetting crDeviceSetting = SCRSDK.CrDeviceSetting.CrDeviceSetting_Disable;

                    RawSonySdk.GetDeviceSetting(pCamera, settingKey, ref crDeviceSetting)
                        .ThrowIfError("GetDeviceSetting");

                    return crDeviceSetting;
                }

                internal static void SetDeviceSetting(IntPtr pCamera, SCRSDK.SettingKey settingKey,
                    SCRSDK.CrDeviceSetting value)
                {
                    RawSonySdk.SetDeviceSetting(pCamera, settingKey, value)
                        .ThrowIfError("SetDeviceSetting");
                }

                internal static void ShutterButtonDown(IntPtr pCamera)
                {
                    RawSonySdk.ShutterButtonDown(pCamera).ThrowIfError("ShutterButtonDown");
                }

                internal static void ShutterButtonUp(IntPtr pCamera)
                {
                    RawSonySdk.ShutterButtonUp(pCamera).ThrowIfError("ShutterButtonUp");
                }

                internal static void
                    DownloadSettingsFile(IntPtr pCamera, string folder, string fileName)
                {
                    RawSonySdk.DownloadSettingsFile(pCamera, folder, fileName)
                        .ThrowIfError("DownloadSettingsFile");
                }

                internal static void UploadSettingsFile(IntPtr pCamera, string fullFilePath)
                {
                    RawSonySdk.UploadSettingsFile(pCamera, fullFilePath)
                        .ThrowIfError("UploadSettingsFile");
                }
            }
        }

        #endregion

        /// <summary>
        /// Private, so handles only come from OpenLibHandle, which keeps the count in step with the
        /// handles it gives out.
        /// </summary>
        private SonyLibHandle(ISonyLib lib)
        {
            Lib = lib;
        }

        /// <summary>
        /// Returns true when no handle is open, including before the first open; the count is read
        /// under the lock.
        /// </summary>
        public static bool IsCleanedUp()
        {
            using (Lock.EnterScope())
            {
                return _referenceCount == 0;
            }
        }

        /// <summary>
        /// Each call returns a new handle that the caller owns. The shared SonyLib is built lazily
        /// under the lock and the count is raised only after construction succeeds.
        /// </summary>
        public static SonyLibHandle OpenLibHandle()
        {
            using (Lock.EnterScope())
            {
                _sonyLib ??= new SonyLib();
                _referenceCount++;
                return new SonyLibHandle(_sonyLib);
            }
        }

        private static void CloseLibHandle()
        {
            using (Lock.EnterScope())
            {
                // When the count reaches zero, the wrapper is disposed (releasing the SDK) and
                // cleared, so the next OpenLibHandle builds a fresh SonyLib and runs the version
                // check and Init again.
                _referenceCount--;
                if (_referenceCount == 0)
                {
                    _sonyLib.Dispose();
                    _sonyLib = null;
                }
            }
        }

        /// <summary>
        /// The shared count is lowered only when disposing is true; the flag is set either way, so
        /// later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    CloseLibHandle();
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
