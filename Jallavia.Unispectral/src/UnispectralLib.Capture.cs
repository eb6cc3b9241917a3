using System.Runtime.InteropServices;

namespace Jallavia.Unispectral;

public partial class UnispectralLib
{
    /// <summary>
    /// Captures one plane of Height x Width samples per band of the LUT in use, packed from the start of frames.
    /// </summary>
    public void Capture(ushort[,,] frames)
    {
        var handle = GCHandle.Alloc(frames, GCHandleType.Pinned);
        try
        {
            CheckHResult((int) CaptureLUT(_handle, 1, handle.AddrOfPinnedObject()), "CaptureLUT");
        }
        finally
        {
            handle.Free();
        }
    }
}
