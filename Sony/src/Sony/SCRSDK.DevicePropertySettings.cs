namespace Sony
{
    public static partial class SCRSDK
    {

        //========================
        // Device Property Enable/Disable Setting Value
        //========================
        //Device Debug Mode
        public enum CrDebugMode : byte
        {
            /**
           Normal status
           */
            CrDebugMode_OFF = 1,
            /**
            Emulation mode using the pseudo update with Fake firmware
            */
            CrDebugMode_Pseudo_update_with_Fake_Firmware = 2,
        }// CrDebugMode

        //Device Overheating State
        public enum CrDeviceOverheatingState : byte
        {
            /**
            Not Overheating
            */
            CrDeviceOverheatingState_NotOverheating = 0,
            /**
            Confirming device overheating
            */
            CrDeviceOverheatingState_PreOverheating = 1,
            /**
            It is overheating, please wait for a while.
            */
            CrDeviceOverheatingState_Overheating = 2,
        }// CrDeviceOverheatingState

        //Depth-of-field adjustment setting mode
        public enum CrDepthOfFieldAdjustmentMode : byte
        {
            /**
            Auto adjust of depth-of-field is off.
            In this setting the depth-of-field does not change with camera infomation.
            */
            CrDepthOfFieldAdjustmentMode_OFF = 1,
            /**
            Auto adjust of depth-of-field is on. In this setting, when the camera refers to the depth-of-field change pattern
            (CrDepthOfFieldAdjustmentInterlockingMode)  built into the camera, the depth-of-field matched to the camera setting
            will automatically set.
            */
            CrDepthOfFieldAdjustmentMode_ON = 2,
        }// CrDepthOfFieldAdjustmentMode

        //Depth-of-field adjustment interlocking mode
        public enum CrDepthOfFieldAdjustmentInterlockingMode : byte
        {
            /**
            Set the depth-of-field to reference pattern with ND built into the camera.
            */
            CrDepthOfFieldAdjustmentInterlockingMode_NDInterlockingMode = 1,
            /**
            Set the depth-of-field to Reference pattern with gain built into the camera.
            */
            CrDepthOfFieldAdjustmentInterlockingMode_GainInterlockingMode = 2,
        }// CrDepthOfFieldAdjustmentInterlockingMode

        // User Base/Look Information Delete/Delete all
        public enum CrDeleteUserBaseLook : ushort
        {
            /**
            Invalid value
            */
            CrDeleteUserBaseLook_Invalid = 0,
            /**
            Can set this value to specify, "Delete all the User base and Look.".
            */
            CrDeleteUserBaseLook_All = 0xFFFF,
        }// CrDeleteUserBaseLook

        //========================
        // Device Property Setting Information
        //========================

        /**
        @brief The UInt data type of Sony Camera Remote SDK. \n
        The following data types are assignable. \n
        Undefined uint8 uint16 uint32 uint64 uint128 \n
        int8 int16 int32 int64 int128 \n
        uint8Array uint16Array uint32Array uint64Array uint128Array \n
        int8Array int16Array int32Array int64Array int128Array \n
        uint8Range uint16Range uint32Range uint64Range uint128Range \n
        int8Range int16Range int32Range int64Range int128Range \n
        string
        */
        public enum CrDataType : UInt32
        {
            /**
            * @brief Undefined 0
            */
            CrDataType_Undefined = 0x0000,
            /**
            * @brief uint8 1
            */
            CrDataType_UInt8 = 0x0001,
            /**
            * @brief uint16 2
            */
            CrDataType_UInt16 = 0x0002,
            /**
            * @brief uint32 3
            */
            CrDataType_UInt32 = 0x0003,
            /**
            * @brief uint64 4
            */
            CrDataType_UInt64 = 0x0004,
            /**
            * @brief uint128 5
            */
            CrDataType_UInt128 = 0x0005,
            /**
            * @brief The bit of the signed data type. \n
            Check the existence of the sign bit using \n
            data type and (logical product of) CrDataType_SignBit. \n
            Checking the type with the bitwise operator \n
            checks the content of the sign bit.
            Ex.) CrDataType_Int128 = uint128 (CrDataType_UInt128) +
                                    sign bit (CrDataType_SignBit)
            */
            CrDataType_SignBit = 0x1000,
            /**
            * @brief int8 0x1001
            * <PRE> = uint8 = CrDataType_UInt8 + sign bit = CrDataType_SignBit </PRE>
            */
            CrDataType_Int8 = (CrDataType_UInt8 | CrDataType_SignBit),

            /**
            * @brief int16 0x1002
            * <PRE> = uint16 = CrDataType_UInt16 + sign bit = CrDataType_SignBit </PRE>
            */
            CrDataType_Int16 = (CrDataType_UInt16 | CrDataType_SignBit),
            /**
            * @brief int32 0x1003
            * <PRE> = uint32 = CrDataType_UInt32 + sign bit = CrDataType_SignBit </PRE>
            */
            CrDataType_Int32 = (CrDataType_UInt32 | CrDataType_SignBit),

            /**
            * @brief int64 0x1004
            * <PRE> = uint64 = CrDataType_UInt64 + sign bit = CrDataType_SignBit </PRE>
            */
            CrDataType_Int64 = (CrDataType_UInt64 | CrDataType_SignBit),

            /**
            * @brief int128 0x1005
            * <PRE> = uint128 = CrDataType_UInt128 + sign bit = CrDataType_SignBit </PRE>
            */
            CrDataType_Int128 = (CrDataType_UInt128 | CrDataType_SignBit),

            /**
            * @brief The bit of the array data type. \n
            Checking the existence of the Array using \n
            the data type and (logical product of) the CrDataType_ArrayBit. \n
            Checking the type with the bitwise operator \n
            checks the content of Array bit.
            CrDataType_uint8Array = uint8 (CrDataType_UInt8) +
                            Array bit (CrDataType_ArrayBit)
            */
            CrDataType_ArrayBit = 0x2000,


            /**
            * @brief uint8Array 0x2001
            * <PRE> = uint8 = CrDataType_UInt8 + Array bit = CrDataType_ArrayBit </PRE>
            */
            CrDataType_UInt8Array = (CrDataType_UInt8 | CrDataType_ArrayBit),

            /**
            * @brief uint16Array 0x2002
            * <PRE> = uint16 = CrDataType_UInt16 + Array bit = CrDataType_ArrayBit </PRE>
            */
            CrDataType_UInt16Array = (CrDataType_UInt16 | CrDataType_ArrayBit),

            /**
            * @brief uint32Array 0x2003
            * <PRE> = uint32 = CrDataType_UInt32 + Array bit = CrDataType_ArrayBit </PRE>
            */
            CrDataType_UInt32Array = (CrDataType_UInt32 | CrDataType_ArrayBit),

            /**
            * @brief uint64Array 0x2004
            * <PRE> = uint64 = CrDataType_UInt64 + Array bit = CrDataType_ArrayBit </PRE>
            */
            CrDataType_UInt64Array = (CrDataType_UInt64 | CrDataType_ArrayBit),

            /**
            * @brief uint128Array 0x2005
            * <PRE> = uint128 = CrDataType_UInt128 + Array bit = CrDataType_ArrayBit </PRE>
            */
            CrDataType_UInt128Array = (CrDataType_UInt128 | CrDataType_ArrayBit),
            /**
            * @brief int8Array 0x3001
            * <PRE> = int8 (CrDataType_Int8) + Array bit (CrDataType_ArrayBit) </PRE>
            */
            CrDataType_Int8Array = (CrDataType_Int8 | CrDataType_ArrayBit),
            /**
            * @brief int16Array 0x3002
            * <PRE> = int16 (CrDataType_Int16) + Array bit (CrDataType_ArrayBit) </PRE>
            */
            CrDataType_Int16Array = (CrDataType_Int16 | CrDataType_ArrayBit),
            /**
            * @brief int32Array 0x3003
            * <PRE> = int32 (CrDataType_Int32) + Array bit (CrDataType_ArrayBit) </PRE>
            */
            CrDataType_Int32Array = (CrDataType_Int32 | CrDataType_ArrayBit),
            /**
            * @brief int64Array 0x3004
            * <PRE> = int64 (CrDataType_Int64) + Array bit (CrDataType_ArrayBit) </PRE>
            */
            CrDataType_Int64Array = (CrDataType_Int64 | CrDataType_ArrayBit),
            /**
            * @brief int128Array 0x3005
            * <PRE> = int128 (CrDataType_Int128) + Array bit (CrDataType_ArrayBit) </PRE>
            */
            CrDataType_Int128Array = (CrDataType_Int128 | CrDataType_ArrayBit),

            /**
            * @brief The bit of the the range data type. \n
            Checking the existence of the Range using the data type and \n
            (logical product of) the CrDataType_RangeBit. \n
            Checking the type with the bitwise operator \n
            checks the content of Range data type.
            Ex.) CrDataType_uint8Range = uint8 (CrDataType_UInt8) +
                                    Range bit (CrDataType_RangeBit)
            */
            CrDataType_RangeBit = 0x4000,
            /**
            * @brief uint8Range 0x4001
            * <PRE> = uint8 = CrDataType_UInt8 + Range bit = CrDataType_RangeBit </PRE>
            */
            CrDataType_UInt8Range = (CrDataType_UInt8 | CrDataType_RangeBit),
            /**
            * @brief uint16Range 0x4002
            * <PRE> = uint16 = CrDataType_UInt16 + Range bit = CrDataType_RangeBit </PRE>
            */
            CrDataType_UInt16Range = (CrDataType_UInt16 | CrDataType_RangeBit),
            /**
            * @brief uint32Range 0x4003
            * <PRE> = uint32 = CrDataType_UInt32 + Range bit = CrDataType_RangeBit </PRE>
            */
            CrDataType_UInt32Range = (CrDataType_UInt32 | CrDataType_RangeBit),
            /**
            * @brief uint64Range 0x4004
            * <PRE> = uint64 = CrDataType_UInt64 + Range bit = CrDataType_RangeBit </PRE>
            */
            CrDataType_UInt64Range = (CrDataType_UInt64 | CrDataType_RangeBit),
            /**
            * @brief uint128Range 0x4005
            * <PRE> = uint128 = CrDataType_UInt128 + Range bit = CrDataType_RangeBit </PRE>
            */
            CrDataType_UInt128Range = (CrDataType_UInt128 | CrDataType_RangeBit),

            /**
            * @brief int8Range 0x5001
            * <PRE> = int8 (CrDataType_Int8) + Range bit (CrDataType_RangeBit) </PRE>
            */
            CrDataType_Int8Range = (CrDataType_Int8 | CrDataType_RangeBit),
            /**
            * @brief int16Range 0x5002
            * <PRE> = int16 (CrDataType_Int16) + Range bit (CrDataType_RangeBit) </PRE>
            */
            CrDataType_Int16Range = (CrDataType_Int16 | CrDataType_RangeBit),
            /**
            * @brief int32Range 0x5003
            * <PRE> = int32 (CrDataType_Int32) + Range bit (CrDataType_RangeBit) </PRE>
            */
            CrDataType_Int32Range = (CrDataType_Int32 | CrDataType_RangeBit),
            /**
            * @brief int64Range 0x5004
            * <PRE> = int64 (CrDataType_Int64) + Range bit (CrDataType_RangeBit) </PRE>
            */
            CrDataType_Int64Range = (CrDataType_Int64 | CrDataType_RangeBit),
            /**
            * @brief int128Range 0x5005
            * <PRE> = int128 (CrDataType_Int128) + Range bit (CrDataType_RangeBit) </PRE>
            */
            CrDataType_Int128Range = (CrDataType_Int128 | CrDataType_RangeBit),

            /**
            * @brief string 0xFFFF
            */
            CrDataType_STR = 0xffff,

        }//CrDataType
    }
}
