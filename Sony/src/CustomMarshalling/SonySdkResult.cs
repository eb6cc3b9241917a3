/*
 * Turns a native result struct, an int code plus a fixed 256-character message, into a managed
 * object, and lets callers throw when the code is not CrError_None. The marshaller converts only
 * from native to managed.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices.Marshalling;
using static Sony.SCRSDK;
using System.Runtime.CompilerServices;

namespace CustomMarshalling {
    [NativeMarshalling(typeof(SonySdkResultMarshaller))]
    class SonySdkResult {
        public int Code;
        public string Message = "";

        /// <summary>
        /// CallerMemberName fills in the calling method's name, so the exception text says which
        /// SDK wrapper failed and shows the code both as its enum name and in hex.
        /// </summary>
        public void ThrowIfError([CallerMemberName] string callingFunction = "") {
            if (Code != (int)CrError.CrError_None) {
                throw new ApplicationException($"Sony SDK {callingFunction} failed. {Message} ({(CrError)Code} 0x{Code:x})");
            }
        }
    }

    [CustomMarshaller(typeof(SonySdkResult), MarshalMode.Default, typeof(SonySdkResultMarshaller))]
    static class SonySdkResultMarshaller {
        public static unsafe SonySdkResult ConvertToManaged(SonyErrorUnmanaged unmanaged) {
            // All 256 characters are copied, then cut at the first NUL when building Message.
            char[] managedMessageBuffer = ArrayMarshaller<char, char>.AllocateContainerForManagedElements(unmanaged.Message, 256);
            ArrayMarshaller<char, char>.GetUnmanagedValuesSource(unmanaged.Message, 256)
                .CopyTo(ArrayMarshaller<char, char>.GetManagedValuesDestination(managedMessageBuffer));

            return new SonySdkResult() {
                Code = unmanaged.Code,
                Message = new(managedMessageBuffer.TakeWhile(c => c != '\0').ToArray()),
            };
        }

        public static void Free(SonyErrorUnmanaged unmanaged) {
        }

        internal unsafe ref struct SonyErrorUnmanaged {
            public int Code;
            public fixed char Message[256];
        }
    }
}
