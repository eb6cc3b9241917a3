namespace Sony;

internal static partial class RawSonySdk
{
    /// <summary>
    /// Base name of the native wrapper library, which the runtime resolves to the platform's file
    /// naming when loading it. Each LibraryImport attribute below spells the same name as its own
    /// string literal instead of reading this constant, so renaming the library means changing
    /// every attribute as well as this value.
    /// </summary>
    private const string LibraryName = "SonyCameraRemoteSdkWrapper";

    /// <summary>
    /// Calls sony_camera_remote_sdk_get_sdk_version
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_get_sdk_version")]
    internal static unsafe partial void GetSdkVersion(
        [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.CStringOutParameterMarshaller))]ref CustomMarshalling.CStringOutParameter version);


    /// <summary>
    /// Calls sony_camera_remote_sdk_init
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_init")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult Init
();



    /// <summary>
    /// Calls sony_camera_remote_sdk_enumerate_available_devices_begin
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_enumerate_available_devices_begin")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult EnumerateAvailableDevicesBegin(
        ref nint iterationContext,
        ref int nDevices);



    /// <summary>
    /// Calls sony_camera_remote_sdk_enumerate_available_devices_get
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_enumerate_available_devices_get")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult EnumerateAvailableDevicesGet(
        nint context,
        int index,
        [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.CStringOutParameterMarshaller))] ref CustomMarshalling.CStringOutParameter id,
        [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.CStringOutParameterMarshaller))] ref CustomMarshalling.CStringOutParameter model,
        [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.CStringOutParameterMarshaller))] ref CustomMarshalling.CStringOutParameter connectionType);

    /// <summary>
    /// Calls sony_camera_remote_sdk_enumerate_available_devices_end
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_enumerate_available_devices_end")]
    internal static partial void EnumerateAvailableDevicesEnd(nint context);


    /// <summary>
    /// Calls sony_camera_remote_sdk_create_camera
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_create_camera")]
    internal static partial nint CreateCamera(
        [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CameraCallbackFunctionsMarshaller))] CameraEvents.CameraCallbackFunctions cameraCallbackFunctions);

    /// <summary>
    /// Calls sony_camera_remote_sdk_connect_camera
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_connect_camera")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult ConnectCamera(
        nint pEnumerationContext,
        int index,
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_disconnect_camera
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_disconnect_camera")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult DisconnectCamera(
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_release_camera
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_release_camera")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult ReleaseCamera(
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_delete_camera
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_delete_camera")]
    internal static partial void DeleteCamera(
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_set_save_info
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_set_save_info")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult SetSaveInfo(
        nint pCamera,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string? saveToFolder,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string? fileNamePrefix,
        int startNumber);

    /// <summary>
    /// Calls sony_camera_remote_sdk_get_device_properties
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_get_device_properties")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult GetDeviceProperties(
        nint pCamera,
        SCRSDK.CrDevicePropertyCode[] queriedProperties,
        int nQueriedProperties,
        [System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] [System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(CountElementName = nameof(propertiesOutSize))] CustomMarshalling.DeviceProperty[] propertiesOut,
        int propertiesOutSize,
        ref int nPropertiesOut);

    /// <summary>
    /// Calls sony_camera_remote_sdk_set_device_property
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_set_device_property")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult SetDeviceProperty(
        nint pCamera,
        uint code,
        uint type,
        ulong value);

    /// <summary>
    /// Calls sony_camera_remote_sdk_get_device_setting
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_get_device_setting")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult GetDeviceSetting(
        nint pCamera,
        SCRSDK.SettingKey settingKey,
        ref SCRSDK.CrDeviceSetting value);

    /// <summary>
    /// Calls sony_camera_remote_sdk_set_device_setting
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_set_device_setting")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult SetDeviceSetting(
        nint pCamera,
        SCRSDK.SettingKey settingKey,
        SCRSDK.CrDeviceSetting value);

    /// <summary>
    /// Calls sony_camera_remote_sdk_shutter_button_down
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_shutter_button_down")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult ShutterButtonDown(
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_shutter_button_up
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_shutter_button_up")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static partial CustomMarshalling.SonySdkResult ShutterButtonUp(
        nint pCamera);

    /// <summary>
    /// Calls sony_camera_remote_sdk_download_settings_file
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_download_settings_file")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult DownloadSettingsFile(
        nint pCamera,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string? folder,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string? fileName);

    /// <summary>
    /// Calls sony_camera_remote_sdk_upload_settings_file
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_upload_settings_file")]
    [return: System.Runtime.InteropServices.Marshalling.MarshalUsingAttribute(typeof(CustomMarshalling.SonySdkResultMarshaller))]
    internal static unsafe partial CustomMarshalling.SonySdkResult UploadSettingsFile(
        nint pCamera,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string? fullFilePath);

    /// <summary>
    /// Calls sony_camera_remote_sdk_release
    /// </summary>
    [System.Runtime.InteropServices.LibraryImportAttribute("SonyCameraRemoteSdkWrapper", EntryPoint = "sony_camera_remote_sdk_release")]
    internal static partial void Release();
}
