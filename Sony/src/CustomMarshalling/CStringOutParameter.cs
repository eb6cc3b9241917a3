/*
 * Wraps a fixed-size UTF-16 character buffer for native code to fill, and supplies the marshaller
 * the source generator uses for it. Going out, only an empty native buffer of the same length is
 * allocated. Coming back, the native characters are copied into a new managed array, and Free
 * releases the native memory. ToString then reads the text up to the first NUL.
 */
using System.Linq;
using System.Runtime.InteropServices.Marshalling;

namespace CustomMarshalling {
    [NativeMarshalling(typeof(CStringOutParameterMarshaller))]
    class CStringOutParameter {
        public char[] Buffer;
        public int Size;

        /// <summary>
        /// The default is 256 characters, and Size starts equal to Buffer.Length.
        /// </summary>
        public CStringOutParameter(int size = 256) {
            Size = size;
            Buffer = new char[Size];
        }

        /// <summary>
        /// Stops at the first '\0'; if the native side wrote none, all characters in Buffer are
        /// returned.
        /// </summary>
        public override string ToString() {
            return new string(Buffer.TakeWhile(c => c != '\0').ToArray());
        }
    }

    [CustomMarshaller(typeof(CStringOutParameter), MarshalMode.Default, typeof(CStringOutParameterMarshaller))]
    static class CStringOutParameterMarshaller {
        /// <summary>
        /// The element values are not copied, so whatever the managed buffer held never reaches
        /// native code; size receives the element count.
        /// </summary>
        public unsafe static CStringOutParameterUnmanaged ConvertToUnmanaged(CStringOutParameter managed) {
            return new() {
                buffer = ArrayMarshaller<char, char>.AllocateContainerForUnmanagedElements(managed.Buffer, out int size),
                size = size
            };
        }

        public unsafe static CStringOutParameter ConvertToManaged(CStringOutParameterUnmanaged unmanaged) {
            CStringOutParameter managed = new CStringOutParameter(256) {
                Buffer = ArrayMarshaller<char, char>.AllocateContainerForManagedElements(unmanaged.buffer, unmanaged.size),
                Size = unmanaged.size,
            };
            ArrayMarshaller<char, char>.GetUnmanagedValuesSource(unmanaged.buffer, unmanaged.size)
                .CopyTo(ArrayMarshaller<char, char>.GetManagedValuesDestination(managed.Buffer));
            return managed;
        }

        public unsafe static void Free(CStringOutParameterUnmanaged unmanaged) {
            ArrayMarshaller<char, char>.Free(unmanaged.buffer);
        }

        internal ref struct CStringOutParameterUnmanaged {
            public unsafe char* buffer;
            public int size;
        }
    }
}
