/*
 * Fixes the digital output class at four channels. Each constructor passes its port name,
 * ComInterface or Com on to LucidControlDO and then sets nrOfChannels to 4, the value that every
 * channel check and array-length check in the base reads. All other members hide the base ones
 * with new and forward their arguments unchanged, so the behavior, exceptions and return codes are
 * those of the base class.
 */
using System;

namespace ixberel
{
    // 4-channel digital output product
    public class LucidControlDO4 : LucidControlDO
    {
        // application methods
        public new IoReturn GetIo(byte channel, ValueDI1 value)
        {
            // Hiding with new only changes which declaration the compiler picks for a
            // LucidControlDO4 reference; both paths run the same base code, so a call through a
            // LucidControlDO reference behaves the same.
            return (base.GetIo(channel, value));
        }

        public new IoReturn GetIoGroup(bool[] channels, ValueDI1[] values)
        {
            // Both arrays must be exactly 4 long, and any entries already in values are replaced
            // with new objects by the base call.
            return (base.GetIoGroup(channels, values));
        }

        public new IoReturn SetIo(byte channel, ValueDI1 value)
        {
            return (base.SetIo(channel, value));
        }

        public new IoReturn SetIoGroup(bool[] channels, ValueDI1[] values)
        {
            // Both arrays must be exactly 4 long, and values may not contain a null.
            return (base.SetIoGroup(channels, values));
        }


        // parameter methods
        public new IoReturn GetParamValue(byte channel, ValueDI1 value)
        {
            return (base.GetParamValue(channel, value));
        }

        public new IoReturn SetParamValue(byte channel, Boolean persistent)
        {
            return (base.SetParamValue(channel, persistent));
        }

        public new IoReturn SetParamValue(byte channel, Boolean persistent, ValueDI1 value)
        {
            return (base.SetParamValue(channel, persistent, value));
        }

        public new IoReturn GetParamMode(byte channel, out LCDOMode mode)
        {
            // mode comes back as INACTIVE when the read fails or when the device returns an
            // unknown code.
            return (base.GetParamMode(channel, out mode));
        }

        public new IoReturn SetParamMode(byte channel, Boolean persistent)
        {
            return (base.SetParamMode(channel, persistent));
        }

        public new IoReturn SetParamMode(byte channel, Boolean persistent, LCDOMode mode)
        {
            return (base.SetParamMode(channel, persistent, mode));
        }

        public new IoReturn SetParamFlags(byte channel, Boolean persistent)
        {
            return (base.SetParamFlags(channel, persistent));
        }

        public new IoReturn GetParamFlagCanCancel(byte channel, out Boolean canCancel)
        {
            return (base.GetParamFlagCanCancel(channel, out canCancel));
        }

        public new IoReturn SetParamFlagCanCancel(byte channel, Boolean persistent, Boolean canCancel)
        {
            // The base reads the flags byte and writes it back with one bit changed, so the other
            // flags are kept.
            return (base.SetParamFlagCanCancel(channel, persistent, canCancel));
        }

        public new IoReturn GetParamFlagCanRetrigger(byte channel, out Boolean canRetrigger)
        {
            return (base.GetParamFlagCanRetrigger(channel, out canRetrigger));
        }

        public new IoReturn SetParamFlagCanRetrigger(byte channel, Boolean persistent, Boolean canRetrigger)
        {
            return (base.SetParamFlagCanRetrigger(channel, persistent, canRetrigger));
        }

        public new IoReturn GetParamFlagInverted(byte channel, out Boolean inverted)
        {
            return (base.GetParamFlagInverted(channel, out inverted));
        }

        public new IoReturn SetParamFlagInverted(byte channel, Boolean persistent, Boolean inverted)
        {
            return (base.SetParamFlagInverted(channel, persistent, inverted));
        }

        public new IoReturn GetParamCycleTime(byte channel, out UInt32 cycleTime)
        {
            // The out value is 0 on failure and is decoded little-endian on success.
            return (base.GetParamCycleTime(channel, out cycleTime));
        }

        public new IoReturn SetParamCycleTime(byte channel, Boolean persistent)
        {
            return (base.SetParamCycleTime(channel, persistent));
        }

        public new IoReturn SetParamCycleTime(byte channel, Boolean persistent, UInt32 cycleTime)
        {
            return (base.SetParamCycleTime(channel, persistent, cycleTime));
        }

        public new IoReturn GetParamDutyCycle(byte channel, out ushort dutyCycle)
        {
            return (base.GetParamDutyCycle(channel, out dutyCycle));
        }

        public new IoReturn SetParamDutyCycle(byte channel, Boolean persistent)
        {
            return (base.SetParamDutyCycle(channel, persistent));
        }

        public new IoReturn SetParamDutyCycle(byte channel, Boolean persistent, ushort dutyCycle)
        {
            return (base.SetParamDutyCycle(channel, persistent, dutyCycle));
        }

        public new IoReturn GetParamOnHold(byte channel, out UInt32 onHold)
        {
            return (base.GetParamOnHold(channel, out onHold));
        }

        public new IoReturn SetParamOnHold(byte channel, Boolean persistent)
        {
            return (base.SetParamOnHold(channel, persistent));
        }

        public new IoReturn SetParamOnHold(byte channel, Boolean persistent, UInt32 onHold)
        {
            return (base.SetParamOnHold(channel, persistent, onHold));
        }

        public new IoReturn GetParamOnDelay(byte channel, out UInt32 onDelay)
        {
            return (base.GetParamOnDelay(channel, out onDelay));
        }

        public new IoReturn SetParamOnDelay(byte channel, Boolean persistent)
        {
            return (base.SetParamOnDelay(channel, persistent));
        }

        public new IoReturn SetParamOnDelay(byte channel, Boolean persistent, UInt32 onDelay)
        {
            return (base.SetParamOnDelay(channel, persistent, onDelay));
        }

        //Info methods
        public new DeviceType GetDeviceType()
        {
            // Throws InvalidOperationException when the inherited id data is not marked valid.
            return (base.GetDeviceType());
        }

        public new String GetDeviceTypeName()
        {
            return (base.GetDeviceTypeName());
        }

        //Constructor
        public LucidControlDO4(String portName)
            :
            base(portName)
        {
            // Assigned after the base constructor returns. With this value, channels 0 to 3 pass
            // the base checks and channel 4 throws ArgumentException.
            nrOfChannels = 4;
        }

        public LucidControlDO4(ComInterface comInterface)
            :
            base(comInterface)
        {
            // The same channel count, for a connection given as a ComInterface.
            nrOfChannels = 4;
        }

        public LucidControlDO4(Com com)
            :
            base(com)
        {
            // The same channel count, for a connection given as a Com.
            nrOfChannels = 4;
        }
    }
}
