/*
 * Carries a property code, its data type and a raw 64-bit value between managed code and a native
 * struct of two uints and a ulong, through a marshaller that converts field by field in each
 * direction.
 */
using Sony;
using static Sony.SCRSDK;
using System.Runtime.InteropServices.Marshalling;

namespace CustomMarshalling {
    [NativeMarshalling(typeof(DevicePropertyMarshaller))]
    public class DeviceProperty {
        public CrDevicePropertyCode Code;
        public CrDataType Type;
        public ulong Value;
    }

    /// <summary>
    /// ElementRef mode makes this marshaller apply to DeviceProperty elements inside marshalled
    /// collections.
    /// </summary>
    [CustomMarshaller(typeof(DeviceProperty), MarshalMode.ElementRef, typeof(DevicePropertyMarshaller))]
    static class DevicePropertyMarshaller {
        public static DevicePropertyUnmanaged ConvertToUnmanaged(DeviceProperty managed) {
            return new DevicePropertyUnmanaged {
                code = (uint)managed.Code,
                type = (uint)managed.Type,
                value = managed.Value,
            };
        }

        public static DeviceProperty ConvertToManaged(DevicePropertyUnmanaged unmanaged) {
            return new DeviceProperty {
                Code = (CrDevicePropertyCode)unmanaged.code,
                Type = (CrDataType)unmanaged.type,
                Value = unmanaged.value
            };
        }

        /// <summary>
        /// Nothing to release, because the native form is a plain value struct holding no pointers.
        /// </summary>
        public static void Free(DevicePropertyUnmanaged unmanaged) {
        }

        internal struct DevicePropertyUnmanaged {
            public uint code;
            public uint type;
            public ulong value;
        }
    }
}
