/*
 * Builds the callback table handed to the native camera library and routes each native call back
 * to managed events. ConvertToUnmanaged fills a struct with Cdecl function pointers to the static
 * methods below and never reads its managed argument, which carries no data. Each callback
 * converts its native arguments (an int to an enum, a buffer to an array, a char pointer to a
 * string) before CameraEvents.Raise looks up the camera pointer. Because the pointers target
 * static methods, there is no delegate object the garbage collector could reclaim while native
 * code still holds the table.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Sony
{
    /// <summary>
    /// Passes the native library a table of callbacks by value. Each callback receives the camera
    /// pointer from CreateCamera and raises the event on the CameraEvents registered for it.
    /// </summary>
    [CustomMarshaller(typeof(CameraEvents.CameraCallbackFunctions), MarshalMode.ManagedToUnmanagedIn, typeof(CameraCallbackFunctionsMarshaller))]
    internal static unsafe class CameraCallbackFunctionsMarshaller
    {
        /// <summary>
        /// Field order must mirror the native callback struct.
        /// </summary>
        internal struct CameraCallbackFunctionsUnmanaged
        {
            /// <summary>
            /// The compiler checks these signatures against the methods taken in
            /// ConvertToUnmanaged, but nothing checks them against what the native side calls with.
            /// </summary>
            public delegate* unmanaged[Cdecl]<nint, uint, void> OnConnected;
            public delegate* unmanaged[Cdecl]<nint, int, void> OnDisconnected;
            public delegate* unmanaged[Cdecl]<nint, void> OnPropertyChanged;
            public delegate* unmanaged[Cdecl]<nint, uint, uint*, void> OnPropertyChangedCodes;
            public delegate* unmanaged[Cdecl]<nint, char*, void> OnCompleteDownload;
            public delegate* unmanaged[Cdecl]<nint, int, void> OnWarning;
            public delegate* unmanaged[Cdecl]<nint, int, void> OnError;
        }

        public static CameraCallbackFunctionsUnmanaged ConvertToUnmanaged(CameraEvents.CameraCallbackFunctions managed)
        {
            return new CameraCallbackFunctionsUnmanaged
            {
                OnConnected = &Connected,
                OnDisconnected = &Disconnected,
                OnPropertyChanged = &PropertyChanged,
                OnPropertyChangedCodes = &PropertyChangedCodes,
                OnCompleteDownload = &CompleteDownload,
                OnWarning = &Warning,
                OnError = &Error,
            };
        }

        /// <summary>
        /// UnmanagedCallersOnly allows this method to be called only through its function pointer,
        /// never directly from managed code.
        /// </summary>
        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void Connected(nint camera, uint version)
        {
            CameraEvents.Raise(camera, events => events.RaiseConnected(version));
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void Disconnected(nint camera, int error)
        {
            // The native int is cast to CrError unchecked, so a value with no named member still
            // reaches handlers as a number.
            CameraEvents.Raise(camera, events => events.RaiseDisconnected((SCRSDK.CrError)error));
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void PropertyChanged(nint camera)
        {
            CameraEvents.Raise(camera, events => events.RaisePropertyChanged());
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void PropertyChangedCodes(nint camera, uint count, uint* codes)
        {
            // The codes are copied into a managed array before Raise, so handlers never read the
            // native buffer. The uint-backed enum lets the span reinterpret that buffer directly,
            // and a count of 0 gives an empty array.
            SCRSDK.CrDevicePropertyCode[] changed = new ReadOnlySpan<SCRSDK.CrDevicePropertyCode>(codes, (int)count).ToArray();
            CameraEvents.Raise(camera, events => events.RaisePropertyChangedCodes(changed));
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void CompleteDownload(nint camera, char* fileName)
        {
            // This reads UTF-16 chars up to the first null, so the native side must pass a
            // null-terminated 16-bit string.
            string path = new string(fileName);
            CameraEvents.Raise(camera, events => events.RaiseCompleteDownload(path));
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void Warning(nint camera, int warning)
        {
            CameraEvents.Raise(camera, events => events.RaiseWarning((SCRSDK.CrError)warning));
        }

        [UnmanagedCallersOnly(CallConvs = [typeof(CallConvCdecl)])]
        private static void Error(nint camera, int error)
        {
            CameraEvents.Raise(camera, events => events.RaiseError((SCRSDK.CrError)error));
        }
    }
}
