/*
 * Gathers the SDK's named values in one static partial class: private constants for lengths,
 * limits and "not available" markers, and public nested enums for camera settings, statuses,
 * commands, device models and content-file metadata. Nothing here runs; every member is a
 * compile-time constant, so there is no shared state and no call order. Each enum fixes its
 * underlying integer type, so a cast between a raw byte, ushort, uint or int and the enum keeps
 * the bits unchanged. The value schemes differ from enum to enum, so one enum's numbers must not
 * be read with another's rules.
 */
using System.Collections.Concurrent;

namespace Sony
{
	public static partial class SCRSDK
	{
		/// <summary>
		/// No access modifier is given, so this and every const below is private: other partial
		/// declarations of SCRSDK can use it, but code outside the class cannot.
		/// </summary>
		const int CrChanged = 1;
		const uint USB_SERIAL_LENGTH = 12;
		const uint CrFTPTRANSFERSETTING_SAVEREAD_PASSWORD_MAX = 33;
		/// <summary>
		/// The maximum equals int.MaxValue even though the type is uint, so any size inside this
		/// range also converts to int without overflow.
		/// </summary>
		const uint CrREMOTETRANSFER_PARTIAL_FILE_SIZE_MIN = 1;
		const uint CrREMOTETRANSFER_PARTIAL_FILE_SIZE_MAX = 2147483647;
		/// <summary>
		/// Zero is the value reserved for "disabled", so a reading of 0 should be matched against
		/// this name rather than used as a frame count.
		/// </summary>
		const byte CrShutterSlowFrames_Disable = 0;
		const uint CrShutterAngle_Disable = 0;
		/// <summary>
		/// This is uint.MaxValue, used as a marker. Test for it before doing arithmetic, or a
		/// distance sum or difference will be built on 4294967295.
		/// </summary>
		const uint CrFocalDistance_Infinity = 0xFFFFFFFF;
		/// <summary>
		/// This marker and the next two share the same value, uint.MaxValue, so the number alone
		/// cannot tell which quantity was unavailable; only the field it came from can.
		/// </summary>
		const uint CrBatteryRemainingInMinutes_Untaken = 0xFFFFFFFF;
		const uint CrBatteryRemainingInVoltage_Untaken = 0xFFFFFFFF;
		const uint CrDCVoltage_Untaken = 0xFFFFFFFF;
		/// <summary>
		/// The only string marker here, so it is matched by string equality and never by number.
		/// </summary>
		const string CrLensVersionNumber_Untaken = "--";
		/// <summary>
		/// This is the 16-bit marker, ushort.MaxValue. A value widened to uint reads 0x0000FFFF and
		/// will not equal the 0xFFFFFFFF markers above.
		/// </summary>
		const ushort CrBatteryRemain_Untaken = 0xFFFF;

		/// <summary>
		/// Like many enums here it starts at 0x01, so default(CrAFAssist), and any field not yet
		/// assigned, holds 0, which has no name and fails Enum.IsDefined.
		/// </summary>
		public enum CrAFAssist : byte
		{
			CrAFAssist_Off = 0x01,
			CrAFAssist_On = 0x02,
		}

		public enum CrAFIlluminator : byte
		{
			CrAFIlluminator_Off = 0x01,
			CrAFIlluminator_Auto = 0x02,
		}

		public enum CrAFInFocusMagnifier : byte
		{			
			CrAFInFocusMagnifier_Off = 0x01,
			CrAFInFocusMagnifier_On = 0x02,
		}

		public enum CrAFTrackForSpeedChange : byte
		{
			CrAFTrackForSpeedChange_Stable = 0x01,
			CrAFTrackForSpeedChange_Standard = 0x02,
			CrAFTrackForSpeedChange_Responsive = 0x03,
		}
		public enum CrAFTrackingSensitivity : byte
		{
			CrAFTrackingSensitivity_1 = 0x01,
			CrAFTrackingSensitivity_2 = 0x02,
			CrAFTrackingSensitivity_3 = 0x03,
			CrAFTrackingSensitivity_4 = 0x04,
			CrAFTrackingSensitivity_5 = 0x05,
		}

		public enum CrAFWithShutter : byte
		{
			CrAFWithShutter_Off = 0x01,
			CrAFWithShutter_On = 0x02,
		}

		public enum CrAPS_C_S35 : byte
		{
			CrAPS_C_S35_Off = 0x01,
			CrAPS_C_S35_On = 0x02,
			CrAPS_C_S35_Auto = 0x03,
		}

		/// <summary>
		/// This switch is 0 and 1, unlike the 1 and 2 of the Off/On enums above, so the two kinds
		/// of enum cannot be converted into each other by a plain cast.
		/// </summary>
		public enum CrAPS_C_or_Full_SwitchingEnableStatus : byte
		{
			CrAPS_C_or_Full_Switching_Disable = 0x00,
			CrAPS_C_or_Full_Switching_Enable = 0x01,
		}

		public enum CrAPS_C_or_Full_SwitchingSetting : byte
		{
			CrAPS_C_or_Full_SwitchingSetting_Full = 0x01,
			CrAPS_C_or_Full_SwitchingSetting_APS_C = 0x02,
		}

		/// <summary>
		/// Up is 1 and Down is 2 here, but CrCommandParam uses 0 and 1, so passing a value from one
		/// of these enums as the other shifts it by one.
		/// </summary>
		public enum CrAWB : ushort
		{
			CrAWB_Up = 0x0001,
			CrAWB_Down = 0x0002,
		}

		/// <summary>
		/// USB is 0 in both this enum and CrCameraObjectIdType, but IP is 1 here and 2 there.
		/// Converting between them with a cast turns IP into an unnamed value.
		/// </summary>
		public enum CrAdapterType : int
		{
			ADAPTER_PTP_USB = 0x00000000,
			ADAPTER_PTP_IP = 0x00000001,
		}

		public enum CrAntidustShutterWhenPowerOff : byte
		{
			CrAntidustShutterWhenPowerOff_Off = 0x01,
			CrAntidustShutterWhenPowerOff_On = 0x02,
		}

		public enum CrApertureDriveInAF : byte
		{
			CrApertureDriveInAF_Standard = 0x01,
			CrApertureDriveInAF_FocusPriority = 0x02,
			CrApertureDriveInAF_SilentPriority = 0x03,
		}

		public enum CrAspectRatioIndex : ushort
		{
			CrAspectRatio_3_2 = 0x0001,
			CrAspectRatio_16_9 = 0x0002,
			CrAspectRatio_4_3 = 0x0003,
			CrAspectRatio_1_1 = 0x0004,
		}

		public enum CrAssignableButton : ushort
		{
			CrAssignableButton_Up = 0x0001,
			CrAssignableButton_Down = 0x0002,
		}

		public enum CrAssignableButtonIndicator : byte
		{
			CrAssignableButtonIndicator_Off = 0x01,
			CrAssignableButtonIndicator_On = 0x02,
		}

		public enum CrAudioLevelDisplay : byte
		{
			CrAudioLevelDisplay_Off = 0x01,
			CrAudioLevelDisplay_On = 0x02,
		}

		/// <summary>
		/// Off is 0 here but 0x01 in CrAudioSignals, just below, although both enums describe
		/// sound.
		/// </summary>
		public enum CrAudioRecording : byte
		{
			CrAudioRecording_Off = 0x00,
			CrAudioRecording_On = 0x01,
		}

		public enum CrAudioSignals : byte
		{
			CrAudioSignals_Off = 0x01,
			CrAudioSignals_On = 0x02,
			CrAudioSignals_OnShutterOnly = 0x03,
			CrAudioSignals_OnWithoutShutter = 0x04,
		}

		public enum CrAudioSignalsStartEnd : byte
		{
			CrAudioSignalsStartEnd_Off = 0x01,
			CrAudioSignalsStartEnd_On = 0x02,
		}

		public enum CrAutoFocusHold : byte
		{
			CrAutoFocusHold_Off = 0x01,
			CrAutoFocusHold_On = 0x02,
		}

		public enum CrAutoPowerOffTemperature : byte
		{
			CrAutoPowerOffTemperature_Standard = 0x01,
			CrAutoPowerOffTemperature_High = 0x02,
		}

		/// <summary>
		/// Only one member is named. Any other byte cast to this type is still a valid CrAutoReview
		/// value but has no name.
		/// </summary>
		public enum CrAutoReview : byte
		{
			CrAutoReview_Off = 0x00,
		}

		public enum CrAutoSlowShutter : byte
		{
			CrAutoSlowShutter_Off = 0x01,
			CrAutoSlowShutter_On = 0x02,
		}

		public enum CrAutoSwitchMedia : byte
		{
			CrAutoSwitchMedia_Off = 0x01,
			CrAutoSwitchMedia_On = 0x02,
		}

		public enum CrBaseLookImportOperationEnableStatus : byte
		{
			CrBaseLookImportOperation_Disable = 0x00,
			CrBaseLookImportOperation_Enable = 0x01,
		}

		/// <summary>
		/// The member number matches the value: for example CrBaseLookNumber_10 is 0x000A and
		/// CrBaseLookNumber_16 is 0x0010.
		/// </summary>
		public enum CrBaseLookNumber : ushort
		{
			CrBaseLookNumber_1 = 0x0001,
			CrBaseLookNumber_2 = 0x0002,
			CrBaseLookNumber_3 = 0x0003,
			CrBaseLookNumber_4 = 0x0004,
			CrBaseLookNumber_5 = 0x0005,
			CrBaseLookNumber_6 = 0x0006,
			CrBaseLookNumber_7 = 0x0007,
			CrBaseLookNumber_8 = 0x0008,
			CrBaseLookNumber_9 = 0x0009,
			CrBaseLookNumber_10 = 0x000A,
			CrBaseLookNumber_11 = 0x000B,
			CrBaseLookNumber_12 = 0x000C,
			CrBaseLookNumber_13 = 0x000D,
			CrBaseLookNumber_14 = 0x000E,
			CrBaseLookNumber_15 = 0x000F,
			CrBaseLookNumber_16 = 0x0010,
		}

		public enum CrBaseLookValueSetter : ushort
		{
			CrBaseLookValue_Preset = 0x0000,
			CrBaseLookValue_User = 0x0001,
		}

		/// <summary>
		/// The PowerSupply members add 0x00010000 to the battery-only member of the same level. For
		/// example, 2_4 is 0x3 and 2_4_PowerSupply is 0x00010003. The 1_3 to 3_3 levels have no
		/// such partner. Testing bit 0x00010000 alone also matches Fake and BatteryNotInstalled,
		/// because both lie near the top of the uint range and have that bit set, so compare
		/// against those two first.
		/// </summary>
		public enum CrBatteryLevel : uint
		{
			CrBatteryLevel_PreEndBattery = 0x00000001,
			CrBatteryLevel_1_4 = 0x00000002,
			CrBatteryLevel_2_4 = 0x00000003,
			CrBatteryLevel_3_4 = 0x00000004,
			CrBatteryLevel_4_4 = 0x00000005,
			CrBatteryLevel_1_3 = 0x00000006,
			CrBatteryLevel_2_3 = 0x00000007,
			CrBatteryLevel_3_3 = 0x00000008,
			CrBatteryLevel_USBPowerSupply = 0x00010000,
			CrBatteryLevel_PreEnd_PowerSupply = 0x00010001,
			CrBatteryLevel_1_4_PowerSupply = 0x00010002,
			CrBatteryLevel_2_4_PowerSupply = 0x00010003,
			CrBatteryLevel_3_4_PowerSupply = 0x00010004,
			CrBatteryLevel_4_4_PowerSupply = 0x00010005,
			CrBatteryLevel_Fake = 0xFFFFFFFD,
			CrBatteryLevel_BatteryNotInstalled = 0xFFFFFFFE,
		}

		/// <summary>
		/// Unlike CrBatteryRemain_Untaken, this enum carries only the unit. The number itself is
		/// read from elsewhere.
		/// </summary>
		public enum CrBatteryRemainDisplayUnit : byte
		{
			CrBatteryRemainDisplayUnit_minute = 0x01,
			CrBatteryRemainDisplayUnit_percent = 0x02,
			CrBatteryRemainDisplayUnit_voltage = 0x03,
		}

		/// <summary>
		/// Unlock comes first at 0x01 and Lock is 0x02, so a nonzero value does not on its own mean
		/// locked.
		/// </summary>
		public enum CrBodyKeyLock : byte
		{
			CrBodyKey_Unlock = 0x01,
			CrBodyKey_Lock = 0x02,
		}

		/// <summary>
		/// The member name lists the bracket order, so the value alone gives the sequence: 1 means
		/// zero, then minus, then plus.
		/// </summary>
		public enum CrBracketOrder : byte
		{
			CrBracketOrder_0ToMinusToPlus = 0x01,
			CrBracketOrder_MinusTo0ToPlus = 0x02,
		}

		public enum CrBulbTimerSetting : byte
		{
			CrBulbTimerSetting_Off = 0x00,
			CrBulbTimerSetting_On = 0x01,
		}

		/// <summary>
		/// Each button is an index in the upper 16 bits, with the lower 16 bits zero. For example,
		/// EnterButton 0x00050000 shifted right by 16 gives 5. Index 0x13 is ModeButton, so the C1
		/// to C6 buttons run from 0x14 to 0x19.
		/// </summary>
		public enum CrCameraButtonFunction : uint
		{
			CrCameraButtonFunction_UpButton                		= 0x00010000,
			CrCameraButtonFunction_DownButton                	= 0x00020000,
			CrCameraButtonFunction_LeftButton                	= 0x00030000,
			CrCameraButtonFunction_RightButton               	= 0x00040000,
			CrCameraButtonFunction_EnterButton               	= 0x00050000,
			CrCameraButtonFunction_MenuButton                	= 0x00060000,
			CrCameraButtonFunction_MultiSelectorUp           	= 0x00070000,
			CrCameraButtonFunction_MultiSelectorDown         	= 0x00080000,
			CrCameraButtonFunction_MultiSelectorLeft         	= 0x00090000,
			CrCameraButtonFunction_MultiSelectorRight 			= 0x000A0000,
			CrCameraButtonFunction_MultiSelectorEnter 			= 0x000B0000,
			CrCameraButtonFunction_MultiSelectorRightUp      	= 0x000C0000,
			CrCameraButtonFunction_MultiSelectorRightDown    	= 0x000D0000,
			CrCameraButtonFunction_MultiSelectorLeftUp       	= 0x000E0000,
			CrCameraButtonFunction_MultiSelectorLeftDown     	= 0x000F0000,
			CrCameraButtonFunction_FnButton                  	= 0x00100000,
			CrCameraButtonFunction_PlaybackButton            	= 0x00110000,
			CrCameraButtonFunction_DeleteButton              	= 0x00120000,
			CrCameraButtonFunction_ModeButton					= 0x00130000,
			CrCameraButtonFunction_C1Button                  	= 0x00140000,
			CrCameraButtonFunction_C2Button                  	= 0x00150000,
			CrCameraButtonFunction_C3Button                  	= 0x00160000,
			CrCameraButtonFunction_C4Button                  	= 0x00170000,
			CrCameraButtonFunction_C5Button                  	= 0x00180000,
			CrCameraButtonFunction_C6Button                  	= 0x00190000,
			CrCameraButtonFunction_MovieButton               	= 0x001A0000,
			CrCameraButtonFunction_AELButton                 	= 0x001B0000,
			CrCameraButtonFunction_AFOnButton                	= 0x001C0000,
		}

		/// <summary>
		/// This is a status read back from the camera, not a command value, and it starts at 1, so
		/// 0 has no meaning here.
		/// </summary>
		public enum CrCameraButtonFunctionStatus : ushort
		{
			CrCameraButtonFunctionStatus_Idle 					= 0x0001,
			CrCameraButtonFunctionStatus_AnyKeyOn				= 0x0002,
		}

		/// <summary>
		/// This uses the same 1 and 2 for Up and Down as CrAWB and CrAssignableButton, not the 0
		/// and 1 of CrCommandParam.
		/// </summary>
		public enum CrCameraButtonFunctionValue : ushort
		{
			CrCameraButtonFunctionValue_Up 						= 0x0001,
			CrCameraButtonFunctionValue_Down	 				= 0x0002,
		}

		/// <summary>
		/// These are plain decimal indexes 0 to 21, not hex codes. A new model has to take 22 or
		/// higher so that stored values for the existing models keep their meaning.
		/// </summary>
		public enum CrCameraDeviceModelList : uint
		{
			CrCameraDeviceModel_ILCE_7RM4   = 0,
			CrCameraDeviceModel_ILCE_9M2    = 1,
			CrCameraDeviceModel_ILCE_7C     = 2,
			CrCameraDeviceModel_ILCE_7SM3   = 3,
			CrCameraDeviceModel_ILCE_1      = 4,
			CrCameraDeviceModel_ILCE_7RM4A  = 5,
			CrCameraDeviceModel_DSC_RX0M2   = 6,
			CrCameraDeviceModel_ILCE_7M4    = 7,
			CrCameraDeviceModel_ILME_FX3    = 8,
			CrCameraDeviceModel_ILME_FX30   = 9,
			CrCameraDeviceModel_ILME_FX6    = 10,
			CrCameraDeviceModel_ILCE_7RM5   = 11,
			CrCameraDeviceModel_ZV_E1       = 12,
			CrCameraDeviceModel_ILCE_6700   = 13,
			CrCameraDeviceModel_ILCE_7CM2   = 14,
			CrCameraDeviceModel_ILCE_7CR    = 15,
			CrCameraDeviceModel_ILX_LR1     = 16,
			CrCameraDeviceModel_MPC_2610    = 17,
			CrCameraDeviceModel_ILCE_9M3    = 18,
			CrCameraDeviceModel_ZV_E10M2     = 19,
			CrCameraDeviceModel_PXW_Z200     = 20,
			CrCameraDeviceModel_HXR_NX800    = 21,
		}

		/// <summary>
		/// The dials share one scheme: the top byte is 0x40 and the next byte counts from 1. Button
		/// values have a top byte of 0x00 and the lever's is 0x50, so the top byte tells these
		/// three uint enums apart.
		/// </summary>
		public enum CrCameraDialFunction : uint
		{
			CrCameraDialFunction_ControlWheel					= 0x40010000,
			CrCameraDialFunction_FrontDial						= 0x40020000,
			CrCameraDialFunction_RearDialL						= 0x40030000,
			CrCameraDialFunction_RearDialR						= 0x40040000,
		}

		public enum CrCameraEframing : byte
		{
			CrCameraEframing_Off = 0x01,
			CrCameraEframing_On = 0x02,
		}

		public enum CrCameraErrorCautionStatus : byte
		{
			CrCameraErrorCautionStatus_NoError = 0x01,
			CrCameraErrorCautionStatus_Error = 0x02,
		}

		/// <summary>
		/// This is the only lever member. It follows the dial pattern with 0x50 in place of 0x40.
		/// </summary>
		public enum CrCameraLeverFunction : uint
		{
			CrCameraLeverFunction_TeleWideLever					= 0x50010000,
		}

		public enum CrCameraObjectIdType : int
		{
			CAMERAOBJECTID_TYPE_USB = 0x00000000,
			CAMERAOBJECTID_TYPE_IP = 0x00000002,
		}

		/// <summary>
		/// Record is 1 and Playback is 2. An unassigned field holds 0, which matches neither mode.
		/// </summary>
		public enum CrCameraOperatingMode : byte
		{
			CrCameraOperatingMode_Record = 0x01,
			CrCameraOperatingMode_Playback = 0x02,
		}

		public enum CrCameraSettingReadOperation : byte
		{
			CrCameraSettingReadOperation_Disable = 0x00,
			CrCameraSettingReadOperation_Enable = 0x01,
		}

		public enum CrCameraSettingSaveOperation : byte
		{
			CrCameraSettingSaveOperation_Disable = 0x00,
			CrCameraSettingSaveOperation_Enable = 0x01,
		}

		/// <summary>
		/// Here 0 is a named state, Idle, unlike the enums whose members start at 0x01.
		/// </summary>
		public enum CrCameraSettingSaveReadState : byte
		{
			CrCameraSettingSaveReadState_Idle = 0x00,
			CrCameraSettingSaveReadState_Reading = 0x01,
		}

		public enum CrCameraSettingsResetEnableStatus : byte
		{
			CrCameraSettingsReset_Disable = 0x00,
			CrCameraSettingsReset_Enable = 0x01,
		}

		public enum CrCameraShakeStatus : byte
		{
			CrCameraShakeStatus_NoError = 0x01,
			CrCameraShakeStatus_Error = 0x02,
		}

		/// <summary>
		/// This is a ushort, while the other Disable/Enable statuses nearby are bytes. A raw value
		/// must be read at two bytes for this enum.
		/// </summary>
		public enum CrCancelContentsTransferEnableStatus : ushort
		{
			CrCancelContentsTransfer_Disable = 0x0000,
			CrCancelContentsTransfer_Enable = 0x0001,
		}

		/// <summary>
		/// The literals are written with four hex digits, but the type is byte, so the values are
		/// simply 0 and 1.
		/// </summary>
		public enum CrCancelMediaFormat : byte
		{
			CrCancelMediaFormat_Disable = 0x0000,
			CrCancelMediaFormat_Enable = 0x0001,
		}

		public enum CrCancelRemoteTouchOperationEnableStatus : byte
		{
			CrCancelRemoteTouchOperation_Disable = 0x00,
			CrCancelRemoteTouchOperation_Enable = 0x01,
		}

		public enum CrCinematicVlogAFTransitionSpeed : byte
		{
			CrCinematicVlogAFTransitionSpeed_High = 0x01,
			CrCinematicVlogAFTransitionSpeed_Middle = 0x02,
			CrCinematicVlogAFTransitionSpeed_Low = 0x03,
		}

		/// <summary>
		/// The six built-in looks are 1 to 6. User looks are 0x0100 plus their number, so User10 is
		/// 0x010A, and value minus 0x0100 gives back the user number.
		/// </summary>
		public enum CrCinematicVlogLook : ushort
		{
			CrCinematicVlogLook_Classic = 0x0001,
			CrCinematicVlogLook_S_Cinetone = 0x0002,
			CrCinematicVlogLook_Clean = 0x0003,
			CrCinematicVlogLook_Chic = 0x0004,
			CrCinematicVlogLook_Fresh = 0x0005,
			CrCinematicVlogLook_Mono = 0x0006,
			CrCinematicVlogLook_User1 = 0x0101,
			CrCinematicVlogLook_User2 = 0x0102,
			CrCinematicVlogLook_User3 = 0x0103,
			CrCinematicVlogLook_User4 = 0x0104,
			CrCinematicVlogLook_User5 = 0x0105,
			CrCinematicVlogLook_User6 = 0x0106,
			CrCinematicVlogLook_User7 = 0x0107,
			CrCinematicVlogLook_User8 = 0x0108,
			CrCinematicVlogLook_User9 = 0x0109,
			CrCinematicVlogLook_User10 = 0x010A,
			CrCinematicVlogLook_User11 = 0x010B,
			CrCinematicVlogLook_User12 = 0x010C,
			CrCinematicVlogLook_User13 = 0x010D,
			CrCinematicVlogLook_User14 = 0x010E,
			CrCinematicVlogLook_User15 = 0x010F,
			CrCinematicVlogLook_User16 = 0x0110,
		}
		/// <summary>
		/// Auto is the first member at 0x01. No mood is numbered 0.
		/// </summary>
		public enum CrCinematicVlogMood : byte
		{
			CrCinematicVlogMood_Auto = 0x01,
			CrCinematicVlogMood_Gold = 0x02,
			CrCinematicVlogMood_Ocean = 0x03,
			CrCinematicVlogMood_Forest = 0x04,
		}

		public enum CrCinematicVlogSetting : byte
		{
			CrCinematicVlogSetting_Off = 0x01,
			CrCinematicVlogSetting_On = 0x02,
		}

		public enum CrColorSpace : byte
		{
			CrColorSpace_SRGB = 0x01,
			CrColorSpace_AdobeRGB = 0x02,
		}

		/// <summary>
		/// Only the two ends of the byte range are named. Every value in between is a legal cast,
		/// but ToString prints it as a number and Enum.IsDefined returns false.
		/// </summary>
		public enum CrColorTuning : byte
		{
			CrColorTuning_Min = 0x00,
			CrColorTuning_Max = 0xFF,
		}

		/// <summary>
		/// This works like CrColorTuning over the whole ushort range, 0 to 65535. A concrete
		/// temperature is a cast number, not a named member.
		/// </summary>
		public enum CrColortemp : ushort
		{
			CrColortemp_Min = 0x0000,
			CrColortemp_Max = 0xFFFF,
		}

		/// <summary>
		/// The values run from 0x00 to 0x1A, except that no member is numbered 0x03. Because the
		/// type is int, 0 is a real command, Release, so an unset CrCommandId variable already
		/// means Release.
		/// </summary>
		public enum CrCommandId : int
		{
			CrCommandId_Release					= 0x00000000,
			CrCommandId_MovieRecord				= 0x00000001,
			CrCommandId_CancelShooting			= 0x00000002,
			CrCommandId_MediaFormat				= 0x00000004,
			CrCommandId_MediaQuickFormat		= 0x00000005,
			CrCommandId_CancelMediaFormat		= 0x00000006,
			CrCommandId_S1andRelease			= 0x00000007,
			CrCommandId_CancelContentsTransfer	= 0x00000008,
			CrCommandId_CameraSettingsReset		= 0x00000009,
			CrCommandId_APS_C_or_Full_Switching	= 0x0000000A,
			CrCommandId_MovieRecButtonToggle	= 0x0000000B,
			CrCommandId_CancelRemoteTouchOperation = 0x0000000C,
			CrCommandId_PixelMapping			= 0x0000000D,
			CrCommandId_TimeCodePresetReset		= 0x0000000E,
			CrCommandId_UserBitPresetReset		= 0x0000000F,
			CrCommandId_SensorCleaning			= 0x00000010,
			CrCommandId_PictureProfileReset		= 0x00000011,
			CrCommandId_CreativeLookReset		= 0x00000012,
			CrCommandId_PowerOff				= 0x00000013,
			CrCommandId_CancelFocusPosition		= 0x00000014,
			CrCommandId_FlickerScan				= 0x00000015,
			CrCommandId_ContinuousShootingSpotBoost = 0x00000016,
			CrCommandId_ForcedFileNumberReset	= 0x00000017,
			CrCommandId_TrackingOnAndAFOn		= 0x00000018,
			CrCommandId_CancelZoomPosition		= 0x00000019,
			CrCommandId_MovieRecButtonToggle2	= 0x0000001A,
		}

		/// <summary>
		/// Up is 0, so a default or unassigned parameter is Up.
		/// </summary>
		public enum CrCommandParam : ushort
		{
			CrCommandParam_Up	= 0x0000,
			CrCommandParam_Down	= 0x0001,
		}

		public enum CrCompressionFileFormat : byte
		{
			CrCompressionFileFormat_JPEG = 0x01,
			CrCompressionFileFormat_HEIF_422 = 0x02,
			CrCompressionFileFormat_HEIF_420 = 0x03,
		}

		/// <summary>
		/// The numbering differs from CrAspectRatioIndex: 3:2 is 0x0001 there but 0x00000003 here,
		/// and 4:3 is 3 there but 1 here. Convert by name, not by cast.
		/// </summary>
		public enum CrContentsFile_AspectRatio : uint
		{
			CrContentsFile_AspectRatio_Unspecified = 0x00000000,
			CrContentsFile_AspectRatio_4_3 = 0x00000001,
			CrContentsFile_AspectRatio_16_9 = 0x00000002,
			CrContentsFile_AspectRatio_3_2 = 0x00000003,
			CrContentsFile_AspectRatio_1_1 = 0x00000004,
			CrContentsFile_AspectRatio_17_9 = 0x00000005,
			CrContentsFile_AspectRatio_256_135 = 0x00000006,
		}

		/// <summary>
		/// The members are not consecutive. AacLc is 0x180, so a range check from 0 to 2 would
		/// reject it.
		/// </summary>
		public enum CrContentsFile_AudioCodec : uint
		{
			CrContentsFile_AudioCodec_Unspecified = 0x00000000,
			CrContentsFile_AudioCodec_LinearPcm = 0x00000001,
			CrContentsFile_AudioCodec_AacLc = 0x00000180,
		}

		public enum CrContentsFile_ColorFormat : uint
		{
			CrContentsFile_ColorFormat_Unspecified = 0x00000000,
			CrContentsFile_ColorFormat_YCbCr420 = 0x00000001,
			CrContentsFile_ColorFormat_YCbCr411 = 0x00000002,
			CrContentsFile_ColorFormat_YCbCr422 = 0x00000003,
			CrContentsFile_ColorFormat_RGB444 = 0x00000011,
			CrContentsFile_ColorFormat_RGBA4444 = 0x00000012,
		}

		/// <summary>
		/// The values are scattered codes with no order. Checks must compare each named member and
		/// must not assume a range.
		/// </summary>
		public enum CrContentsFile_FileFormat : uint
		{
			CrContentsFile_FileFormat_Unspecified = 0x00000000,
			CrContentsFile_FileFormat_Jpeg = 0x00003801,
			CrContentsFile_FileFormat_Raw = 0x0000B101,
			CrContentsFile_FileFormat_Heif = 0x0000B110,
			CrContentsFile_FileFormat_Wav = 0x00003008,
			CrContentsFile_FileFormat_Mp4 = 0x0000B982,
			CrContentsFile_FileFormat_Xml = 0x0000BA82,
		}

		public enum CrContentsFile_GopStructure : uint
		{
			CrContentsFile_GopStructure_Unspecified = 0x00000000,
			CrContentsFile_GopStructure_LongGop = 0x00000001,
			CrContentsFile_GopStructure_IntraFrame = 0x00000002,
		}

		/// <summary>
		/// Each value puts the first number of its name in bits 4 to 7 and the second in bits 0 to
		/// 3. For example, 5_1_Channels is 0x51: 0x51 &gt;&gt; 4 gives 5 and 0x51 &amp; 0xF gives
		/// 1. Mono and Stereo follow this too, as 0x10 and 0x20.
		/// </summary>
		public enum CrContentsFile_NumberOfChannels : uint
		{
			CrContentsFile_NumberOfChannels_Unspecified = 0x00000000,
			CrContentsFile_NumberOfChannels_Mono = 0x00000010,
			CrContentsFile_NumberOfChannels_Stereo = 0x00000020,
			CrContentsFile_NumberOfChannels_2_1_Channels = 0x00000021,
			CrContentsFile_NumberOfChannels_3_Channels = 0x00000030,
			CrContentsFile_NumberOfChannels_3_1_Channels = 0x00000031,
			CrContentsFile_NumberOfChannels_4_Channels = 0x00000040,
			CrContentsFile_NumberOfChannels_4_1_Channels = 0x00000041,
			CrContentsFile_NumberOfChannels_5_Channels = 0x00000050,
			CrContentsFile_NumberOfChannels_5_1_Channels = 0x00000051,
			CrContentsFile_NumberOfChannels_5_2_Channels = 0x00000052,
			CrContentsFile_NumberOfChannels_6_Channels = 0x00000060,
			CrContentsFile_NumberOfChannels_6_1_Channels = 0x00000061,
			CrContentsFile_NumberOfChannels_6_2_Channels = 0x00000062,
			CrContentsFile_NumberOfChannels_7_Channels = 0x00000070,
			CrContentsFile_NumberOfChannels_7_1_Channels = 0x00000071,
			CrContentsFile_NumberOfChannels_7_2_Channels = 0x00000072,
			CrContentsFile_NumberOfChannels_8_Channels = 0x00000080,
			CrContentsFile_NumberOfChannels_8_1_Channels = 0x00000081,
			CrContentsFile_NumberOfChannels_8_2_Channels = 0x00000082,
			CrContentsFile_NumberOfChannels_9_Channels = 0x00000090,
			CrContentsFile_NumberOfChannels_9_1_Channels = 0x00000091,
			CrContentsFile_NumberOfChannels_9_2_Channels = 0x00000092,
		}

		/// <summary>
		/// This enum has no Unspecified member and nothing is numbered 0, unlike the other
		/// content-file enums, which name 0 as Unspecified.
		/// </summary>
		public enum CrContentsFile_ProfileIndication : uint
		{
			CrContentsFile_ProfileIndication_High = 0x00000001,
			CrContentsFile_ProfileIndication_Main = 0x00000002,
			CrContentsFile_ProfileIndication_StereoHigh = 0x00000003,
			CrContentsFile_ProfileIndication_High422 = 0x00000004,
			CrContentsFile_ProfileIndication_Main10 = 0x00000005,
			CrContentsFile_ProfileIndication_Main422_10 = 0x00000006,
		}

		/// <summary>
		/// Like the other two Rdd18 enums below, it uses 0x0000F000 for StillsRgb and 0x0000FFFF
		/// for InvalidValue. Those two values mean the same thing across all three enums.
		/// </summary>
		public enum CrContentsFile_Rdd18metaCaptureGammaEquation : uint
		{
			CrContentsFile_CaptureGammaEquation_Unspecified = 0x00000000,
			CrContentsFile_CaptureGammaEquation_Cine1 = 0x00000001,
			CrContentsFile_CaptureGammaEquation_Cine2 = 0x00000002,
			CrContentsFile_CaptureGammaEquation_Cine3 = 0x00000003,
			CrContentsFile_CaptureGammaEquation_Cine4 = 0x00000004,
			CrContentsFile_CaptureGammaEquation_SLog = 0x00000021,
			CrContentsFile_CaptureGammaEquation_R709_800per = 0x00000024,
			CrContentsFile_CaptureGammaEquation_SLog2 = 0x00000028,
			CrContentsFile_CaptureGammaEquation_ReproducedUnknownLabel = 0x00000030,
			CrContentsFile_CaptureGammaEquation_ItuRRecBt709 = 0x00000035,
			CrContentsFile_CaptureGammaEquation_UserDefinedCurve9 = 0x00000049,
			CrContentsFile_CaptureGammaEquation_NxcamStandard = 0x00000051,
			CrContentsFile_CaptureGammaEquation_NxcamStillCameraLike = 0x00000052,
			CrContentsFile_CaptureGammaEquation_Xvycc = 0x00000053,
			CrContentsFile_CaptureGammaEquation_SLog3_SGamut3 = 0x00000054,
			CrContentsFile_CaptureGammaEquation_SLog3_SGamut3Cine = 0x00000055,
			CrContentsFile_CaptureGammaEquation_ItuRRecBt2020 = 0x00000056,
			CrContentsFile_CaptureGammaEquation_ItuRRecBt2100HybridLogGamma = 0x00000058,
			CrContentsFile_CaptureGammaEquation_NxcamCinematone1 = 0x00000061,
			CrContentsFile_CaptureGammaEquation_NxcamCinematone2 = 0x00000062,
			CrContentsFile_CaptureGammaEquation_StillsRgb = 0x0000F000,
			CrContentsFile_CaptureGammaEquation_InvalidValue = 0x0000FFFF,
		}

		/// <summary>
		/// Here 0 is a real choice, "determined by color primaries", not Unspecified, so a zero
		/// value is a meaningful reading.
		/// </summary>
		public enum CrContentsFile_Rdd18metaCodingEquations : uint
		{
			CrContentsFile_CodingEquations_DeterminedByColorPrimariesProperties = 0x00000000,
			CrContentsFile_CodingEquations_ItuRRecBt601CodingEquations = 0x00000001,
			CrContentsFile_CodingEquations_ItuRRecBt709CodingEquations = 0x00000002,
			CrContentsFile_CodingEquations_ItuRRecBt2020NonConstantLuminunce = 0x00000005,
			CrContentsFile_CodingEquations_UnknownStandard = 0x0000000F,
			CrContentsFile_CodingEquations_StillsRgb = 0x0000F000,
			CrContentsFile_CodingEquations_InvalidValue = 0x0000FFFF,
		}

		/// <summary>
		/// As in CrContentsFile_Rdd18metaCodingEquations, 0 means "determined by the other
		/// properties". The real standards run from 0x31 to 0x35, with 0x3F for an unknown
		/// standard.
		/// </summary>
		public enum CrContentsFile_Rdd18metaColorPrimaries : uint
		{
			CrContentsFile_ColorPrimaries_DeterminedByTheOtherProperties = 0x00000000,
			CrContentsFile_ColorPrimaries_ItuRBtRec709ColorPrimaries = 0x00000031,
			CrContentsFile_ColorPrimaries_ItuRBtRec2020ColorPrimaries = 0x00000032,
			CrContentsFile_ColorPrimaries_SonyGamutForSLog = 0x00000033,
			CrContentsFile_ColorPrimaries_SonyGamut3ForSLog3 = 0x00000034,
			CrContentsFile_ColorPrimaries_SonyGamut3forR709_DciP3 = 0x00000035,
			CrContentsFile_ColorPrimaries_UnknownStandard = 0x0000003F,
			CrContentsFile_ColorPrimaries_StillsRgb = 0x0000F000,
			CrContentsFile_ColorPrimaries_InvalidValue = 0x0000FFFF,
		}

		public enum CrContentsFile_ScanType : uint
		{
			CrContentsFile_ScanType_Unspecified = 0x00000000,
			CrContentsFile_ScanType_Interlace = 0x00000001,
			CrContentsFile_ScanType_Progressive = 0x00000002,
			CrContentsFile_ScanType_PseudoProgressive = 0x00000003,
			CrContentsFile_ScanType_RealProgressive = 0x00000004,
		}

		/// <summary>
		/// These two codec values are large 32-bit constants, not small indexes. Compare against
		/// the named members and do not derive them by counting.
		/// </summary>
		public enum CrContentsFile_VideoCodec : uint
		{
			CrContentsFile_VideoCodec_Unspecified = 0x00000000,
			CrContentsFile_VideoCodec_Avc = 0x48323634,
			CrContentsFile_VideoCodec_Hevc = 0x48323635,
		}

		public enum CrContentsInfoListEnableStatus : byte
		{
			CrContentsInfoListEnableStatus_Disable = 0x00,
			CrContentsInfoListEnableStatus_Enable = 0x01,
		}

		/// <summary>
		/// The values are distinct powers of two, but the enum has no [Flags] attribute, so
		/// ToString on values combined with OR prints a number instead of the names.
		/// </summary>
		public enum CrContentsInfo_ContentType : uint
		{
			CrContentsInfo_ContentType_Unspecified = 0x00000000,
			CrContentsInfo_ContentType_Dcf = 0x00000001,
			CrContentsInfo_ContentType_M4style = 0x00000004,
			CrContentsInfo_ContentType_Xdstyle = 0x00000008,
			CrContentsInfo_ContentType_Pxstyle = 0x00000010,
		}

		public enum CrContentsInfo_GroupType : uint
		{
			CrContentsInfo_GroupType_Unspecified = 0x00000000,
			CrContentsInfo_GroupType_Continuation = 0x00000001,
			CrContentsInfo_GroupType_Timelapse = 0x00000002,
			CrContentsInfo_GroupType_Bracket = 0x00000003,
		}

		/// <summary>
		/// This is the one enum here with a negative member, NotRequired = -1, which is why its
		/// type is int. Casting to an unsigned type would turn -1 into its maximum value.
		/// </summary>
		public enum CrContentsInfo_Rating : int
		{
			CrContentsInfo_Rating_NotRequired = -1,
			CrContentsInfo_Rating_Nothing = 0,
			CrContentsInfo_Rating_1 = 1,
			CrContentsInfo_Rating_2 = 2,
			CrContentsInfo_Rating_3 = 3,
			CrContentsInfo_Rating_4 = 4,
			CrContentsInfo_Rating_5 = 5,
		}

		public enum CrContentsTransferStatus : ushort
		{
			CrContentsTransfer_OFF = 0x0000,
			CrContentsTransfer_ON = 0x0001,
		}

		/// <summary>
		/// Only the invalid value, 0, is named. Any other speed is a cast ushort with no name.
		/// </summary>
		public enum CrContinuousShootingSpeedInElectricShutter : ushort
		{
			CrContinuousShootingSpeedInElectricShutter_Invalid = 0x0000,
		}

		/// <summary>
		/// Disable is 0x01 and Enable is 0x02, unlike most of the EnableStatus enums here, which
		/// use 0 and 1. Testing "value != 0" for enabled would wrongly accept Disable.
		/// </summary>
		public enum CrContinuousShootingSpotBoostEnableStatus : byte
		{
			CrContinuousShootingSpotBoost_Disable = 0x01,
			CrContinuousShootingSpotBoost_Enable = 0x02,
		}

		public enum CrContinuousShootingSpotBoostStatus : byte
		{
			CrContinuousShootingSpotBoostStatus_NotSpotBoosting = 0x01,
			CrContinuousShootingSpotBoostStatus_SpotBoosting = 0x02,
		}

		public enum CrControlForHDMI : byte
		{
			CrControlForHDMI_Off = 0x01,
			CrControlForHDMI_On = 0x02,
		}

		public enum CrCreateNewFolderEnableStatus : byte
		{
			CrCreateNewFolderEnableStatus_Disable = 0x00,
			CrCreateNewFolderEnableStatus_Enable = 0x01,
		}

		/// <summary>
		/// Each look has two names with the same value, a short code and a full name. For example,
		/// ST and Standard are both 0x0001. ToString can print either name for such a value, and a
		/// switch cannot have both names as case labels, because they are the same constant.
		/// </summary>
		public enum CrCreativeLook : ushort
		{
			CrCreativeLook_ST = 0x0001,
			CrCreativeLook_Standard = 0x0001,
			CrCreativeLook_PT = 0x0002,
			CrCreativeLook_Portrait = 0x0002,
			CrCreativeLook_NT = 0x0003,
			CrCreativeLook_Neutral = 0x0003,
			CrCreativeLook_VV = 0x0004,
			CrCreativeLook_Vivid = 0x0004,
			CrCreativeLook_VV2 = 0x0005,
			CrCreativeLook_Vivid2 = 0x0005,
			CrCreativeLook_FL = 0x0006,
			CrCreativeLook_Film = 0x0006,
			CrCreativeLook_IN = 0x0007,
			CrCreativeLook_Instant = 0x0007,
			CrCreativeLook_SH = 0x0008,
			CrCreativeLook_SoftHighkey = 0x0008,
			CrCreativeLook_BW = 0x0009,
			CrCreativeLook_BlackWhite = 0x0009,
			CrCreativeLook_SE = 0x000A,
			CrCreativeLook_Sepia = 0x000A,
			/// <summary>
			/// This is the only value above 0x000A. It sits apart from the preset looks, and with
			/// no alias it is unlike the paired names above.
			/// </summary>
			CrCreativeLook_CustomLookOffset = 0x0100,
		}

		public enum CrCreativeLookResetEnableStatus : byte
		{
			CrCreativeLookReset_Disable = 0x00,
			CrCreativeLookReset_Enable = 0x01,
		}

		public enum CrCurrentSceneFileEdited : byte
		{
			CrCurrentSceneFileEdited_Unedited = 0x01,
			CrCurrentSceneFileEdited_Edited = 0x02,
		}

		public enum CrCustomWBSizeSetting : byte
		{
			CrCustomWBSizeSetting_S = 0x01,
			CrCustomWBSizeSetting_M = 0x02,
			CrCustomWBSizeSetting_L = 0x03,
		}

		/// <summary>
		/// The high nibble groups the modes: 0x001x for Plus and 0x003x for HDR. Manual_n is 0x0010
		/// + n, so Plus_Manual_3 is 0x0013. HDR_n0Ev is 0x0030 + n, so HDR_40Ev is 0x0034.
		/// </summary>
		public enum CrDRangeOptimizer : ushort
		{
			CrDRangeOptimizer_Off = 0x0000,
			CrDRangeOptimizer_On = 0x0001,
			CrDRangeOptimizer_Plus = 0x0010,
			CrDRangeOptimizer_Plus_Manual_1 = 0x0011,
			CrDRangeOptimizer_Plus_Manual_2 = 0x0012,
			CrDRangeOptimizer_Plus_Manual_3 = 0x0013,
			CrDRangeOptimizer_Plus_Manual_4 = 0x0014,
			CrDRangeOptimizer_Plus_Manual_5 = 0x0015,
			CrDRangeOptimizer_Auto = 0x0020,
			CrDRangeOptimizer_HDR_Auto = 0x0030,
			CrDRangeOptimizer_HDR_10Ev = 0x0031,
			CrDRangeOptimizer_HDR_20Ev = 0x0032,
			CrDRangeOptimizer_HDR_30Ev = 0x0033,
			CrDRangeOptimizer_HDR_40Ev = 0x0034,
			CrDRangeOptimizer_HDR_50Ev = 0x0035,
			CrDRangeOptimizer_HDR_60Ev = 0x0036,
		}
	}
}
