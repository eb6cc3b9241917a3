/*
 * Gives names to the numeric setting values used by the nested SCRSDK class: device enable flags,
 * monitor display modes, finder quality, display-string kinds, download file types, drive modes,
 * and the E-framing, shutter, LUT and enlarge-screen switches. Each enum's underlying type (int,
 * byte or uint) sets how wide its values are, so a raw value has to be cast at that same width.
 * Every byte-backed enum here starts at 0x01, which means a zero byte matches no member.
 * CrDispMode numbers its modes 1 to 7, while CrDispModeBitNum gives each mode its own bit, and the
 * two orders differ. For example, GraphicDisplay plus Histogram as bits is 0x01 | 0x04 = 0x05, but
 * 0x05 read as a CrDispMode is Level. The enums hold no state and need no call order.
 */
using System;

namespace Sony
{
    public static partial class SCRSDK
    {
        #region enum

        /// <summary>
        /// Unlike the byte-backed switches below, this int-backed setting uses zero as a real
        /// member. A field left at its default value therefore reads as Disable and not as an
        /// undefined value. Only 0 and 1 are declared, so a value such as 2 cast to this type is
        /// not a named member.
        /// </summary>
        public enum CrDeviceSetting : int
        {
            /// <summary>
            /// 設定無効
            /// </summary>
            CrDeviceSetting_Disable = 0x00000000,

            /// <summary>
            /// 設定有効
            /// </summary>
            CrDeviceSetting_Enable = 0x00000001
        }

        /// <summary>
        /// モニタ表示設定設定値
        /// </summary>
        public enum CrDispMode : byte
        {
            /// <summary>
            /// 撮影情報表示のみ
            /// </summary>
            CrDispMode_GraphicDisplay = 0x01,

            /// <summary>
            /// 全ての撮影情報表示
            /// </summary>
            CrDispMode_DisplayAllInfo = 0x02,

            /// <summary>
            /// 撮影情報表示なし
            /// </summary>
            CrDispMode_NoDispInfo = 0x03,

            /// <summary>
            /// ヒストグラム表示
            /// </summary>
            CrDispMode_Histogram = 0x04,

            /// <summary>
            /// レベルメータ表示
            /// </summary>
            CrDispMode_Level = 0x05,

            /// <summary>
            /// ファインダー用撮影情報表示
            /// </summary>
            CrDispMode_ForViewFinder = 0x06,

            /// <summary>
            ///モニター OFF
            /// </summary>
            CrDispMode_MonitorOff = 0x07
        }

        /// <summary>
        /// モニタ表示設定Bit設定値
        /// </summary>
        public enum CrDispModeBitNum : uint
        {
            /// <summary>
            /// 撮影情報表示のみ
            /// </summary>
            CrDispModeBitNum_GraphicDisplay = 0x00000001,

            /// <summary>
            /// 全ての撮影情報表示
            /// </summary>
            CrDispModeBitNum_DisplayAllInfo = 0x00000002,

            /// <summary>
            /// ヒストグラム表示
            /// </summary>
            CrDispModeBitNum_Histogram = 0x00000004,

            /// <summary>
            /// レベルメータ表示
            /// </summary>
            CrDispModeBitNum_Level = 0x00000008,

            /// <summary>
            /// 撮影情報表示なし
            /// </summary>
            CrDispModeBitNum_NoDispInfo = 0x00000010,

            /// <summary>
            /// 以下、撮影情報表示なを細分化した設定
            /// </summary>

            /// <summary>
            /// 撮影情報表示なし[露出中]
            /// </summary>
            CrDispModeBitNum_NoDispInfoExposureOn = 0x00000020,

            /// <summary>
            /// 撮影情報表示なし[露出終了後一定時間経過]
            /// </summary>
            CrDispModeBitNum_NoDispInfoExposureTimeOut = 0x00000040,

            /// <summary>
            /// ファインダー用撮影情報表示
            /// </summary>
            CrDispModeBitNum_ForViewFinder = 0x00000080,

            /// <summary>
            /// モニター OFF
            /// </summary>
            CrDispModeBitNum_MonitorOff = 0x00000100,
        }

        /// <summary>
        /// OLED EVFディスプレイの表示設定
        /// Standard:標準、High:高画質
        /// 
        /// CrDisplayQualityFinderType
        /// </summary>
        public enum CrDisplayQualityFinder : byte
        {
            /// <summary>
            /// Standard is 0x01 and High is 0x02. A zero byte, which is what an uninitialized field
            /// of this type holds, is neither of them, and Enum.IsDefined returns false for it.
            /// </summary>
            CrDisplayQualityFinder_Standard = 0x01,
            /// <summary>
            /// These are the only two values. Any byte other than 0x01 or 0x02 that is cast to this
            /// type stays unnamed.
            /// </summary>
            CrDisplayQualityFinder_High = 0x02,
        }

        /// <summary>
        /// CrDisplayStringType
        /// </summary>
        public enum CrDisplayStringType : uint
        {
            /// <summary>
            /// Every member has an explicit initializer, and together they cover 0x00 through 0x1A
            /// with no holes. Because each value is assigned directly, adding or removing a member
            /// does not shift any other member's number.
            /// </summary>
            CrDisplayStringType_AllList = 0x00,                         // 全てのタイプ取得/取得時のみ有効
            CrDisplayStringType_BaseLook_AELevelOffset_ExposureValue = 0x01,    // 露出値
            CrDisplayStringType_BaseLook_Input_Display = 0x02,              // Look Inputの表示
            CrDisplayStringType_BaseLook_Name_Display = 0x03,               // Look名
            CrDisplayStringType_BaseLook_Output_Display = 0x04,             // Look Output
            CrDisplayStringType_SceneFile_Name_Display = 0x05,              // Scene名
            CrDisplayStringType_ShootingMode_Cinema_ColorGamut_Display = 0x06,  // Cinema - Color Gamut
            CrDisplayStringType_ShootingMode_TargetDisplay_Display = 0x07,      // Shooting - Target Display
            CrDisplayStringType_Camera_Gain_BaseISO_Display = 0x08,             // ISO感度
            CrDisplayStringType_Video_EIGain_Display = 0x09,                    // EI
            /// <summary>
            /// Assign Button appears twice, as Display (0x0A) and ShortDisplay (0x0B). Code has to
            /// pick one of the two by value, because their inline comments are the same.
            /// </summary>
            CrDisplayStringType_Button_Assign_Display = 0x0A,                   // Assign Button
            CrDisplayStringType_Button_Assign_ShortDisplay = 0x0B,              // Assign Button
            /// <summary>
            /// The three FTP kinds, server name, upload directory and job status, take the
            /// consecutive values 0x0C to 0x0E.
            /// </summary>
            CrDisplayStringType_FTP_ServerName_Display = 0x0C,              // FTP Server Name表示
            CrDisplayStringType_FTP_UpLoadDirectory_Display = 0x0D,         // FTP Upload Directory表示
            CrDisplayStringType_FTP_JobStatus_Display = 0x0E,               // FTP Job Status表示
            /// <summary>
            /// The digit in a reserved name does not match its value. Reserved4 is 0x0F and
            /// Reserved7 is 0x12, so a value must not be worked out from the name.
            /// </summary>
            CrDisplayStringType_Reserved4 = 0x0F,
            CrDisplayStringType_Reserved5 = 0x10,
            CrDisplayStringType_Reserved6 = 0x11,
            CrDisplayStringType_Reserved7 = 0x12,
            /// <summary>
            /// Named kinds resume at 0x13, right after the four reserved slots.
            /// </summary>
            CrDisplayStringType_CreativeLook_Name_Display = 0x13,               // Creative LookName表示
            CrDisplayStringType_IPTC_Metadata_Display = 0x14,                   // IPTCメタデータ表示
            CrDisplayStringType_SubjectRecognitionAF_Display = 0x15,            // 被写体認識AF設定の表示
            /// <summary>
            /// Reserved11 and Reserved12 take 0x16 and 0x17, between the subject-recognition kind
            /// at 0x15 and the capability kinds at 0x18.
            /// </summary>
            CrDisplayStringType_Reserved11 = 0x16,
            CrDisplayStringType_Reserved12 = 0x17,
            /// <summary>
            /// The three Function Capability kinds, for buttons, levers and dials, take the
            /// consecutive values 0x18, 0x19 and 0x1A. 0x1A is the highest value declared in this
            /// enum.
            /// </summary>
            CrDisplayStringType_Camera_Button_Function_Capability_Display = 0x18, // Assignable Button1 - 21のプロパティの Function Capability String
            CrDisplayStringType_Camera_Lever_Function_Capability_Display = 0x19,  // Control Lever, Il cyan - Il black の Function Capability String
            CrDisplayStringType_Camera_Dial_Function_Capability_Display = 0x1A,   // Assignable Dial1 - Assignable Dial4 の Function Capability String
        }

        /// <summary>
        /// 設定ファイル型
        /// CrDownloadSettingFileType
        /// </summary>
        public enum CrDownloadSettingFileType : uint
        {
            /// <summary>
            /// Only 0x00 and 0x02 name real file types. 0x01 is not declared, so a value of 1 cast
            /// to this type matches no member.
            /// </summary>
            CrDownloadSettingFileType_Setup = 0x00,                 // 0 : セットアップファイル
            CrDownloadSettingFileType_FTPTransferSetting = 0x02,    // 2 : FTP 転送設定ファイル
            /// <summary>
            /// None is uint.MaxValue. If it is cast unchecked to int it becomes -1, so compare it
            /// against this member rather than against a signed literal.
            /// </summary>
            CrDownloadSettingFileType_None = 0xFFFFFFFF,            // 0xFFFFFFFF : ダウンロード対象ファイルが無い場合
        }

        /// <summary>
        /// ドライブモード
        /// CrDriveModeType
        /// </summary>
        public enum CrDriveMode : uint
        {
            /// 単写
            CrDrive_Single = 0x00000001,
            
            /// 高速連写-Hi
            CrDrive_Continuous_Hi = 0x00010001,
            
            /// 高速連写-Hi+
            CrDrive_Continuous_Hi_Plus = 0x00010002,
            
            /// ライブビュー連写-Hi
            CrDrive_Continuous_Hi_Live = 0x00010003,
            
            /// 高速連写-Lo
            CrDrive_Continuous_Lo = 0x00010004,
            
            /// 連続撮影
            CrDrive_Continuous = 0x00010005,

            /// 高速連写 (動画優先)
            CrDrive_Continuous_SpeedPriority = 0x00010006,
            
            ///静音連写-Mid
            CrDrive_Continuous_Mid = 0x00010007,
            
            ///ライブビュー静音連写-Mid
            CrDrive_Continuous_Mid_Live = 0x00010008,
            
            ///ライブビュー連写-Lo
            CrDrive_Continuous_Lo_Live = 0x00010009,

            /// <summary>
            /// These three burst modes have the same high half, 0x0001, as the continuous modes
            /// above. Their low half starts at 0x1001 instead of 0x0001, so grouping drive modes by
            /// the high half alone puts them together with the continuous ones.
            /// </summary>
            CrDrive_SingleBurstShooting_lo = 0x00011001,
            CrDrive_SingleBurstShooting_mid = 0x00011002,
            CrDrive_SingleBurstShooting_hi = 0x00011003,
            ///フォーカスブラケット
            CrDrive_FocusBracket = 0x00012001,
            ///インターバル
            CrDrive_Timelapse = 0x00020001,
            ///セルフタイマー 2秒
            CrDrive_Timer_2s = 0x00030001,
            ///セルフタイマー 5秒
            CrDrive_Timer_5s = 0x00030002,
            ///セルフタイマー 10秒
            CrDrive_Timer_10s = 0x00030003,

            /// 連続AEB-3枚/0.3段ステップ
            CrDrive_Continuous_Bracket_03Ev_3pics = 0x00040301,	
            /// 連続AEB-5枚/0.3段ステップ
            CrDrive_Continuous_Bracket_03Ev_5pics = 0x00040302,
            /// 連続AEB-9枚/0.3段ステップ
            CrDrive_Continuous_Bracket_03Ev_9pics = 0x00040303,	
            /// 連続AEB-3枚/0.5段ステップ
            CrDrive_Continuous_Bracket_05Ev_3pics = 0x00040304,
            /// 連続AEB-5枚/0.5段ステップ
            CrDrive_Continuous_Bracket_05Ev_5pics = 0x00040305,        
            /// 連続AEB-9枚/0.5段ステップ
            CrDrive_Continuous_Bracket_05Ev_9pics = 0x00040306,
            /// 連続AEB-3枚/0.7段ステップ
            CrDrive_Continuous_Bracket_07Ev_3pics = 0x00040307,
            /// 連続AEB-5枚/0.7段ステップ
            CrDrive_Continuous_Bracket_07Ev_5pics = 0x00040308,        
            /// 連続AEB-9枚/0.7段ステップ
            CrDrive_Continuous_Bracket_07Ev_9pics = 0x00040309,
            /// 連続AEB-3枚/1段ステップ
            CrDrive_Continuous_Bracket_10Ev_3pics = 0x0004030a,
            /// 連続AEB-5枚/1段ステップ
            CrDrive_Continuous_Bracket_10Ev_5pics = 0x0004030b,        
            /// 連続AEB-9枚/1段ステップ
            CrDrive_Continuous_Bracket_10Ev_9pics= 0x0004030c,
            /// 連続AEB-3枚/2段ステップ
            CrDrive_Continuous_Bracket_20Ev_3pics = 0x0004030d,
            /// 連続AEB-5枚/2段ステップ
            CrDrive_Continuous_Bracket_20Ev_5pics = 0x0004030e,
            /// 連続AEB-3枚/3段ステップ
            CrDrive_Continuous_Bracket_30Ev_3pics = 0x0004030f,
            /// 連続AEB-5枚/3段ステップ
            CrDrive_Continuous_Bracket_30Ev_5pics = 0x00040310,
            /// 連続AEB-2枚/0.3段ステップ/＋側
            CrDrive_Continuous_Bracket_03Ev_2pics_Plus = 0x00040311,
            /// 連続AEB-2枚/0.3段ステップ/－側
            CrDrive_Continuous_Bracket_03Ev_2pics_Minus = 0x00040312,
            /// 連続AEB-7枚/0.3段ステップ
            CrDrive_Continuous_Bracket_03Ev_7pics = 0x00040313,
            /// 連続AEB-2枚/0.5段ステップ/＋側
            CrDrive_Continuous_Bracket_05Ev_2pics_Plus = 0x00040314,
            /// 連続AEB-2枚/0.5段ステップ/－側
            CrDrive_Continuous_Bracket_05Ev_2pics_Minus = 0x00040315,
            /// 連続AEB-7枚/0.5段ステップ
            CrDrive_Continuous_Bracket_05Ev_7pics = 0x00040316,
            /// 連続AEB-2枚/0.7段ステップ/＋側
            CrDrive_Continuous_Bracket_07Ev_2pics_Plus = 0x00040317,
            /// 連続AEB-2枚/0.7段ステップ/－側
            CrDrive_Continuous_Bracket_07Ev_2pics_Minus = 0x00040318,
            /// 連続AEB-7枚/0.7段ステップ
            CrDrive_Continuous_Bracket_07Ev_7pics = 0x00040319,
            /// 連続AEB-2枚/1段ステップ/＋側
            CrDrive_Continuous_Bracket_10Ev_2pics_Plus = 0x0004031a,
            /// 連続AEB-2枚/1段ステップ/－側
            CrDrive_Continuous_Bracket_10Ev_2pics_Minus = 0x0004031b,
            /// 連続AEB-7枚/1段ステップ
            CrDrive_Continuous_Bracket_10Ev_7pics = 0x0004031c,
            
            /// 連続AEB-2枚/1.3段ステップ/＋側
            CrDrive_Continuous_Bracket_13Ev_2pics_Plus = 0x0004031d,
            /// 連続AEB-2枚/1.3段ステップ/－側
            CrDrive_Continuous_Bracket_13Ev_2pics_Minus = 0x0004031e,
            /// 連続AEB-3枚/1.3段ステップ
            CrDrive_Continuous_Bracket_13Ev_3pics = 0x0004031f,
            /// 連続AEB-5枚/1.3段ステップ
            CrDrive_Continuous_Bracket_13Ev_5pics = 0x00040320,
            /// 連続AEB-7枚/1.3段ステップ
            CrDrive_Continuous_Bracket_13Ev_7pics = 0x00040321,
            /// 連続AEB-2枚/1.5段ステップ/＋側
            CrDrive_Continuous_Bracket_15Ev_2pics_Plus = 0x00040322,
            /// 連続AEB-2枚/1.5段ステップ/－側
            CrDrive_Continuous_Bracket_15Ev_2pics_Minus = 0x00040323,
            /// 連続AEB-3枚/1.5段ステップ
            CrDrive_Continuous_Bracket_15Ev_3pics = 0x00040324,
            /// 連続AEB-5枚/1.5段ステップ
            CrDrive_Continuous_Bracket_15Ev_5pics = 0x00040325,
            /// 連続AEB-7枚/1.5段ステップ
            CrDrive_Continuous_Bracket_15Ev_7pics = 0x00040326,
            /// 連続AEB-2枚/1.7段ステップ/＋側
            CrDrive_Continuous_Bracket_17Ev_2pics_Plus = 0x00040327,
            /// 連続AEB-2枚/1.7段ステップ/－側
            CrDrive_Continuous_Bracket_17Ev_2pics_Minus = 0x00040328,
            /// 連続AEB-3枚/1.7段ステップ
            CrDrive_Continuous_Bracket_17Ev_3pics = 0x00040329,
            /// 連続AEB-5枚/1.7段ステップ
            CrDrive_Continuous_Bracket_17Ev_5pics = 0x0004032a,
            /// 連続AEB-7枚/1.7段ステップ
            CrDrive_Continuous_Bracket_17Ev_7pics = 0x0004032b,
            /// 連続AEB-2枚/2段ステップ/＋側
            CrDrive_Continuous_Bracket_20Ev_2pics_Plus = 0x0004032c,
            /// 連続AEB-2枚/2段ステップ/－側
            CrDrive_Continuous_Bracket_20Ev_2pics_Minus = 0x0004032d,
            /// 連続AEB-7枚/2段ステップ
            CrDrive_Continuous_Bracket_20Ev_7pics = 0x0004032e,
            /// 連続AEB-2枚/2.3段ステップ/＋側
            CrDrive_Continuous_Bracket_23Ev_2pics_Plus = 0x0004032f,
            /// 連続AEB-2枚/2.3段ステップ/－側
            CrDrive_Continuous_Bracket_23Ev_2pics_Minus = 0x00040330,
            /// 連続AEB-3枚/2.3段ステップ
            CrDrive_Continuous_Bracket_23Ev_3pics = 0x00040331,
            /// 連続AEB-5枚/2.3段ステップ
            CrDrive_Continuous_Bracket_23Ev_5pics = 0x00040332,
            /// 連続AEB-2枚/2.5段ステップ/＋側
            CrDrive_Continuous_Bracket_25Ev_2pics_Plus = 0x00040333,
            /// 連続AEB-2枚/2.5段ステップ/－側
            CrDrive_Continuous_Bracket_25Ev_2pics_Minus = 0x00040334,
            /// 連続AEB-3枚/2.5段ステップ
            CrDrive_Continuous_Bracket_25Ev_3pics = 0x00040335,
            /// 連続AEB-5枚/2.5段ステップ
            CrDrive_Continuous_Bracket_25Ev_5pics = 0x00040336,
            /// 連続AEB-2枚/2.7段ステップ/＋側
            CrDrive_Continuous_Bracket_27Ev_2pics_Plus = 0x00040337,
            /// 連続AEB-2枚/2.7段ステップ/－側
            CrDrive_Continuous_Bracket_27Ev_2pics_Minus = 0x00040338,
            /// 連続AEB-3枚/2.7段ステップ
            CrDrive_Continuous_Bracket_27Ev_3pics = 0x00040339,
            /// 連続AEB-5枚/2.7段ステップ
            CrDrive_Continuous_Bracket_27Ev_5pics = 0x0004033a,
            /// 連続AEB-2枚/3段ステップ/＋側
            CrDrive_Continuous_Bracket_30Ev_2pics_Plus = 0x0004033b,
            /// 連続AEB-2枚/3段ステップ/－側
            CrDrive_Continuous_Bracket_30Ev_2pics_Minus = 0x0004033c,

            /// <summary>
            /// The single-shot bracket values mirror the continuous bracket values in order. The
            /// low byte is the same, and only the high half changes from 0x0004 to 0x0005 and the
            /// second byte from 0x03 to 0x00. For example, continuous 03Ev_3pics is 0x00040301 and
            /// single 03Ev_3pics is 0x00050001.
            /// </summary>
            CrDrive_Single_Bracket_03Ev_3pics = 0x00050001,	
            /// <summary>
            /// In the first twelve entries, 0x01 to 0x0C, the step cycles 3, 5 and 9 pictures for
            /// steps 0.3, 0.5, 0.7 and 1.0. As the continuous entries' comments show, the digits in
            /// the name give the step in tenths.
            /// </summary>
            CrDrive_Single_Bracket_03Ev_5pics = 0x00050002,
            CrDrive_Single_Bracket_03Ev_9pics = 0x00050003,	
            CrDrive_Single_Bracket_05Ev_3pics = 0x00050004,
            CrDrive_Single_Bracket_05Ev_5pics = 0x00050005,
            CrDrive_Single_Bracket_05Ev_9pics = 0x00050006,
            CrDrive_Single_Bracket_07Ev_3pics = 0x00050007,
            CrDrive_Single_Bracket_07Ev_5pics = 0x00050008,
            CrDrive_Single_Bracket_07Ev_9pics = 0x00050009,
            /// <summary>
            /// Step 1.0 (10Ev) fills 0x0A to 0x0C with 3, 5 and 9 pictures. It is the last step in
            /// the first block that has a 9-picture mode.
            /// </summary>
            CrDrive_Single_Bracket_10Ev_3pics = 0x0005000a,
            CrDrive_Single_Bracket_10Ev_5pics = 0x0005000b,
            CrDrive_Single_Bracket_10Ev_9pics= 0x0005000c,
            /// <summary>
            /// Steps 2.0 and 3.0 have only 3 and 5 pictures in this first block, at 0x0D–0x0E and
            /// 0x0F–0x10.
            /// </summary>
            CrDrive_Single_Bracket_20Ev_3pics = 0x0005000d,
            CrDrive_Single_Bracket_20Ev_5pics = 0x0005000e,
            CrDrive_Single_Bracket_30Ev_3pics = 0x0005000f,
            CrDrive_Single_Bracket_30Ev_5pics = 0x00050010,
            /// <summary>
            /// From 0x11 onward, each step from 0.3 to 1.0 adds three modes in a fixed order: 2
            /// pictures on the plus side, 2 on the minus side, then 7 pictures. For example, 0x14
            /// to 0x16 are the three added modes for step 0.5.
            /// </summary>
            CrDrive_Single_Bracket_03Ev_2pics_Plus = 0x00050011,
            CrDrive_Single_Bracket_03Ev_2pics_Minus = 0x00050012,
            CrDrive_Single_Bracket_03Ev_7pics = 0x00050013,
            CrDrive_Single_Bracket_05Ev_2pics_Plus = 0x00050014,
            CrDrive_Single_Bracket_05Ev_2pics_Minus = 0x00050015,
            CrDrive_Single_Bracket_05Ev_7pics = 0x00050016,
            CrDrive_Single_Bracket_07Ev_2pics_Plus = 0x00050017,
            CrDrive_Single_Bracket_07Ev_2pics_Minus = 0x00050018,
            CrDrive_Single_Bracket_07Ev_7pics = 0x00050019,
            CrDrive_Single_Bracket_10Ev_2pics_Plus = 0x0005001a,
            CrDrive_Single_Bracket_10Ev_2pics_Minus = 0x0005001b,
            /// <summary>
            /// 0x1C closes the added modes for step 1.0. The values for one step are therefore
            /// split into two runs, here 0x0A–0x0C and 0x1A–0x1C, so a step's full set cannot be
            /// found with a single range check.
            /// </summary>
            CrDrive_Single_Bracket_10Ev_7pics = 0x0005001c,
            
            /// <summary>
            /// Steps 1.3, 1.5 and 1.7 each use five consecutive values, in the order 2 plus, 2
            /// minus, 3, 5, 7. For example, step 1.5 runs from 0x22 to 0x26.
            /// </summary>
            CrDrive_Single_Bracket_13Ev_2pics_Plus = 0x0005001d,
            CrDrive_Single_Bracket_13Ev_2pics_Minus = 0x0005001e,
            CrDrive_Single_Bracket_13Ev_3pics = 0x0005001f,
            CrDrive_Single_Bracket_13Ev_5pics = 0x00050020,
            CrDrive_Single_Bracket_13Ev_7pics = 0x00050021,
            CrDrive_Single_Bracket_15Ev_2pics_Plus = 0x00050022,
            CrDrive_Single_Bracket_15Ev_2pics_Minus = 0x00050023,
            CrDrive_Single_Bracket_15Ev_3pics = 0x00050024,
            CrDrive_Single_Bracket_15Ev_5pics = 0x00050025,
            CrDrive_Single_Bracket_15Ev_7pics = 0x00050026,
            CrDrive_Single_Bracket_17Ev_2pics_Plus = 0x00050027,
            CrDrive_Single_Bracket_17Ev_2pics_Minus = 0x00050028,
            CrDrive_Single_Bracket_17Ev_3pics = 0x00050029,
            CrDrive_Single_Bracket_17Ev_5pics = 0x0005002a,
            CrDrive_Single_Bracket_17Ev_7pics = 0x0005002b,
            /// <summary>
            /// Step 2.0 gets only 2 plus, 2 minus and 7 here, at 0x2C to 0x2E. Its 3- and 5-picture
            /// modes are the earlier 0x0D and 0x0E.
            /// </summary>
            CrDrive_Single_Bracket_20Ev_2pics_Plus = 0x0005002c,
            CrDrive_Single_Bracket_20Ev_2pics_Minus = 0x0005002d,
            CrDrive_Single_Bracket_20Ev_7pics = 0x0005002e,
            /// <summary>
            /// Steps 2.3, 2.5 and 2.7 each take four values, in the order 2 plus, 2 minus, 3, 5,
            /// with no 7-picture mode. For example, step 2.5 runs from 0x33 to 0x36.
            /// </summary>
            CrDrive_Single_Bracket_23Ev_2pics_Plus = 0x0005002f,
            CrDrive_Single_Bracket_23Ev_2pics_Minus = 0x00050030,
            CrDrive_Single_Bracket_23Ev_3pics = 0x00050031,
            CrDrive_Single_Bracket_23Ev_5pics = 0x00050032,
            CrDrive_Single_Bracket_25Ev_2pics_Plus = 0x00050033,
            CrDrive_Single_Bracket_25Ev_2pics_Minus = 0x00050034,
            CrDrive_Single_Bracket_25Ev_3pics = 0x00050035,
            CrDrive_Single_Bracket_25Ev_5pics = 0x00050036,
            CrDrive_Single_Bracket_27Ev_2pics_Plus = 0x00050037,
            CrDrive_Single_Bracket_27Ev_2pics_Minus = 0x00050038,
            CrDrive_Single_Bracket_27Ev_3pics = 0x00050039,
            CrDrive_Single_Bracket_27Ev_5pics = 0x0005003a,
            /// <summary>
            /// Step 3.0 adds only the plus and minus 2-picture modes, at 0x3B and 0x3C. Its 3- and
            /// 5-picture modes are 0x0F and 0x10, and 0x3C is the highest low byte in both bracket
            /// groups.
            /// </summary>
            CrDrive_Single_Bracket_30Ev_2pics_Plus = 0x0005003b,
            CrDrive_Single_Bracket_30Ev_2pics_Minus = 0x0005003c,
            
            /// WB Bracket
            CrDrive_WB_Bracket_Lo = 0x00060001,
            /// <summary>
            /// White-balance bracketing has its own high half, 0x0006. Lo and Hi are the only two
            /// values, 1 and 2.
            /// </summary>
            CrDrive_WB_Bracket_Hi = 0x00060002,

            /// DRO Bracket
            CrDrive_DRO_Bracket_Lo = 0x00070001,
            /// <summary>
            /// DRO bracketing uses the high half 0x0007, with the same Lo = 1 and Hi = 2 pattern as
            /// white-balance bracketing.
            /// </summary>
            CrDrive_DRO_Bracket_Hi = 0x00070002,
            
            /// 連続タイマー
            CrDrive_Continuous_Timer_3pics = 0x00080001,
            /// <summary>
            /// Within high half 0x0008, odd low values mean 3 pictures and even ones mean 5. Each
            /// pair moves to the next delay: none, then 2 seconds, then 5 seconds.
            /// </summary>
            CrDrive_Continuous_Timer_5pics = 0x00080002,
            /// <summary>
            /// By that pattern, 0x00080003 is a 2-second delay with 3 pictures and 0x00080004 is a
            /// 2-second delay with 5 pictures.
            /// </summary>
            CrDrive_Continuous_Timer_2s_3pics = 0x00080003,
            CrDrive_Continuous_Timer_2s_5pics = 0x00080004,
            /// <summary>
            /// The last pair, 0x00080005 and 0x00080006, covers the 5-second delay. No
            /// continuous-timer value is declared past 0x00080006.
            /// </summary>
            CrDrive_Continuous_Timer_5s_3pics = 0x00080005,
            CrDrive_Continuous_Timer_5s_5pics = 0x00080006,

            /// LPFブラケット
            CrDrive_LPF_Bracket = 0x10000001,


            // 以下はパラメータ変更通知でのみ適応
            /// リモートコマンダー
            CrDrive_RemoteCommander = 0x10000002,
            /// ミラーアップ
            CrDrive_MirrorUp = 0x10000003,
            /// セルフポートレート2秒
            CrDrive_SelfPortrait_1 = 0x10000004,
            /// セルフポートレート4秒
            CrDrive_SelfPortrait_2 = 0x10000005,
            
        }

        /// <summary>
        /// HDMI出力 画角選択
        /// CrEframingHDMICrop
        /// </summary>
        public enum CrEframingHDMICrop : byte
        {
            /// <summary>
            /// Off is 0x01 and On is 0x02, so a zero byte is neither. The other Off/On switches
            /// below use the same two values.
            /// </summary>
            CrEframingHDMICrop_Off = 0x01,
            CrEframingHDMICrop_On = 0x02
        }

        /// <summary>
        /// E-framing 被写体キックモード
        /// CrEframingModeAuto
        /// </summary>
        public enum CrEframingModeAuto : byte
        {
            /// <summary>
            /// The four kick modes take 0x01 to 0x04 in order. Any other byte is not a named mode.
            /// </summary>
            CrEframingModeAuto_Auto = 0x01,
            CrEframingModeAuto_TouchKick = 0x02,
            /// <summary>
            /// TimeSequenceA and TimeSequenceB take 0x03 and 0x04 and differ only by value.
            /// </summary>
            CrEframingModeAuto_TimeSequenceA = 0x03,
            CrEframingModeAuto_TimeSequenceB = 0x04
        };

        /// <summary>
        /// E-framing 記録映像画角選択
        /// CrEframingRecordingImageCrop
        /// </summary>
        public enum CrEframingRecordingImageCrop : byte
        {
            /// <summary>
            /// Uses the same 0x01 Off and 0x02 On values as the HDMI crop switch, but the two are
            /// separate types, so moving a value from one to the other needs an explicit cast.
            /// </summary>
            CrEframingRecordingImageCrop_Off = 0x01,
            CrEframingRecordingImageCrop_On = 0x02
        };

        /// <summary>
        /// E-framing サイズモード
        /// CrEframingScaleAuto
        /// </summary>
        public enum CrEframingScaleAuto : byte
        {
            /// <summary>
            /// Low, Mid and High take 0x01 to 0x03 in rising order. That lets a numeric comparison
            /// rank the sizes, and 0 falls below every one of them.
            /// </summary>
            CrEframingScaleAuto_Low = 0x01,
            CrEframingScaleAuto_Mid = 0x02,
            CrEframingScaleAuto_High = 0x03
        };

        /// <summary>
        /// シャッター幕の電子先幕方式設定
        /// CrElectricFrontCurtainShutter
        /// </summary>
        public enum CrElectricFrontCurtainShutter : byte
        {
            /// <summary>
            /// Off is 0x01 and On is 0x02. A zero byte, the default for this type, matches neither.
            /// </summary>
            CrElectricFrontCurtainShutter_Off = 0x01,
            CrElectricFrontCurtainShutter_On = 0x02
        }

        /// <summary>
        /// LUTファイル 切り替え
        /// CrEmbedLUTFile
        /// </summary>
        public enum CrEmbedLUTFile : byte
        {
            /// <summary>
            /// The values mirror the other Off/On byte switches: 0x01 is Off and 0x02 is On.
            /// </summary>
            CrEmbedLUTFile_Off = 0x01,
            CrEmbedLUTFile_On = 0x02
        };

        /// <summary>
        /// Enlarge Screen
        /// CrEnlargeScreenSetting
        /// </summary>
        public enum CrEnlargeScreenSetting : byte
        {
            /// <summary>
            /// OFF is 0x01 and ON is 0x02. These members use uppercase names, unlike the mixed-case
            /// Off and On members in the switches above.
            /// </summary>
            CrEnlargeScreenSetting_OFF = 0x01,
            CrEnlargeScreenSetting_ON = 0x02
        }
        #endregion
    }
}
