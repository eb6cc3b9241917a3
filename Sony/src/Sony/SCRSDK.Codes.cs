/*
 * Declares the enums the camera wrapper uses: device property codes, error and warning codes, and
 * setting keys. CrDevicePropertyCode is uint-backed and CrError is int-backed because
 * CameraCallbackFunctionsMarshaller reinterprets a native uint buffer as CrDevicePropertyCode and
 * casts native ints to CrError.
 */
namespace Sony
{
    public static partial class SCRSDK
    {
        // The enums the code names beyond the sorted run in the other SCRSDK files. Values are this
        // project's own numbering, shared with stubs/SonyCameraRemoteSdkWrapper/sony_standin.c.

        public enum CrDevicePropertyCode : uint
        {
            CrDeviceProperty_DriveMode = 1,
            CrDeviceProperty_BatteryRemain = 2,
            CrDeviceProperty_BatteryLevel = 3,
            CrDeviceProperty_BatteryRemainDisplayUnit = 4,
            CrDeviceProperty_BatteryRemainingInMinutes = 5,
            CrDeviceProperty_BatteryRemainingInVoltage = 6,
            CrDeviceProperty_SecondBatteryLevel = 7,
            CrDeviceProperty_SecondBatteryRemain = 8,
            CrDeviceProperty_TotalBatteryLevel = 9,
            CrDeviceProperty_TotalBatteryRemain = 10,
        }

        public enum CrError : int
        {
            CrError_None = 0,
            /// <summary>
            /// Members without an initializer count on from the one before. CrError_Connect_Connect
            /// is 0x8001 and CrError_Connect_Release is 0x8002, up to CrError_Reserved2 at 0x8019.
            /// </summary>
            CrError_Connect = 0x8000,
            CrError_Connect_Connect,
            CrError_Connect_Release,
            CrError_Connect_Disconnected,
            CrError_Connect_FailBusy,
            CrError_Connect_Cancel,
            CrError_Connect_SessionAlreadyOpened,
            CrError_Connect_ConnectIP,
            CrError_Connect_GetProperty,
            CrError_Connect_SendCommand,
            CrError_Connect_HandlePlugin,
            CrError_Connect_TimeOut,
            CrError_Connect_FailRejected,
            CrError_Connect_FailUnspecified,
            CrError_Connect_ContentsTransfer_NotSupported,
            CrError_Connect_SSH_NotSupported,
            CrError_Connect_SSH_InvalidParameter,
            CrError_Connect_SSH_ServerConnectFailed,
            CrError_Connect_SSH_ServerAuthenticationFailed,
            CrError_Connect_SSH_UserAuthenticationFailed,
            CrError_Connect_SSH_PortfowardFailed,
            CrError_Connect_SSH_GetFingerprintFailed,
            CrError_Connect_RemoteTransfer_NotSupported,
            CrError_Reconnect_TimeOut,
            CrError_Reserved1,
            CrError_Reserved2,
            /// <summary>
            /// This restarts the count, so CrError_Generic_InvalidParameter is 0x8201 and
            /// CrError_Generic_NotFound is 0x8202.
            /// </summary>
            CrError_Generic = 0x8200,
            CrError_Generic_InvalidParameter,
            CrError_Generic_NotFound,
            /// <summary>
            /// A warning code sits in the error enum because OnWarning passes its value as a
            /// CrError too.
            /// </summary>
            CrWarning_Exposure_Started = 0x20000,
        }

        public enum SettingKey : uint
        {
            /// <summary>
            /// At 0, this is also the enum's default value.
            /// </summary>
            Setting_Key_EnableLiveView = 0,
        }
    }
}
