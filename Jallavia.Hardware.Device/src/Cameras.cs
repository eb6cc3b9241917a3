/*
 * Sets the contract a camera implements for its host. A Camera subclass reports its geometry and
 * sample format, is configured through Initialize with CommandArgs, and captures frames. It hands
 * each frame as a DataBuffer to the OnFrameCallback the host assigned. A camera that produces
 * frames itself can start CreatePushTask, which repeats captureNext on a background task until
 * ShouldStopCapture is set; the default StopCapture sets it. Several enums give many spellings to
 * one value so differently written settings land on the same member.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using Jallavia.Hardware.Device;

namespace Jallavia.Hardware.Device.Devices.Cameras
{
    /// <summary>Services the host gives a device. Implemented by the host program.</summary>
    public interface IRuntime { }

    /// <summary>Bytes per sample; (int)DataSize is used as the sample width in bytes.</summary>
    public enum DataSize
    {
        /// <summary>
        /// The value is the byte width: 1 for 8-bit, 2 for every 16-bit alias, which are all equal.
        /// </summary>
        _8bit = 1,
        Bits16 = 2, B16 = 2, UHalf = 2, _16bit = 2, uint16 = 2, UInt16 = 2, Int16Bit = 2, UnsignedShort = 2,
    }

    public enum Interleave
    {
        /// <summary>
        /// Aliases share a value, so Enum.Parse of any spelling gives the same member, and ToString
        /// of that value may return any one of its names.
        /// </summary>
        Bsq = 0, BSQ = 0, bsq = 0, BandSequential = 0,
        Bil = 1, BIL = 1, LineInterleaved = 1, BandInterleavedByLine = 1,
        Bip = 2,
        Available = 3,
    }

    public enum CameraCaptureType { Linescan = 0, Snapshot = 1, ROISnapshot = 2, Continuous = 3 }

    public enum StateType
    {
        /// <summary>
        /// Open and opening both count as Light; closed and closing both count as Dark.
        /// </summary>
        Light = 0, Open = 0, OpeningShutter = 0,
        Dark = 1, Closed = 1, ClosingShutter = 1,
        White = 2, WhiteRef = 2, WhiteReference = 2,
    }

    /// <summary>Raw bytes of one frame.</summary>
    public class DataBuffer
    {
        public DataBuffer(int size) : this(size, 0) { }
        /// <summary>
        /// A dataSize of 0 or less means the whole buffer, e.g. new DataBuffer(4096) has DataSize
        /// 4096; otherwise DataSize can be smaller than Data.Length.
        /// </summary>
        public DataBuffer(int size, int dataSize) { Data = new byte[size]; DataSize = dataSize > 0 ? dataSize : size; }
        /// <summary>
        /// Keeps the caller's array itself, not a copy; the ref argument is never reassigned.
        /// </summary>
        public DataBuffer(ref byte[] data) { Data = data; DataSize = data.Length; }
        public byte[] Data { get; }
        public int DataSize { get; set; }
    }

    /// <summary>Receiver of frames; the host creates it with a sink.</summary>
    public class OnFrameCallback
    {
        public delegate bool FrameSink(DataBuffer data, long timestampTicks, long frameNumber, int dataSize, float temperature);
        /// <summary>
        /// OnFrame calls this only for a non-null buffer; a null buffer makes OnFrame return false
        /// without calling it. A dataSize of 0 or less is replaced by the buffer's own DataSize.
        /// </summary>
        private readonly FrameSink _sink;
        public OnFrameCallback(FrameSink sink) { _sink = sink; }

        /// <returns>false when the receiver wants no more frames.</returns>
        public virtual bool OnFrame(DataBuffer data, long timestampTicks, long frameNumber, int dataSize = 0, float temperature = 0f)
            => data != null && _sink(data, timestampTicks, frameNumber, dataSize > 0 ? dataSize : data.DataSize, temperature);

        /// <summary>
        /// The loop starts at once; stop the camera, then call WaitFinished to join it.
        /// </summary>
        public static PushTask CreatePushTask(Camera camera, Action captureNext) => new PushTask(camera, captureNext);

        /// <summary>Calls captureNext repeatedly on a background task until the camera is asked to stop.</summary>
        public sealed class PushTask
        {
            private readonly Task _task;
            internal PushTask(Camera camera, Action captureNext)
            {
                // Checks ShouldStopCapture before each call, so setting it ends the loop after the
                // current capture returns; if it is never set, the task never ends. An exception
                // from captureNext ends the task and resurfaces, wrapped, from WaitFinished.
                _task = Task.Run(() => { while (!camera.ShouldStopCapture) captureNext(); });
            }
            public void WaitFinished() => _task.Wait();
        }
    }

    public abstract class Camera : IDisposable
    {
        protected Camera(IRuntime runtime) { Runtime = runtime; }

        protected IRuntime Runtime { get; }
        /// <summary>
        /// Looked up on each access by the runtime type's full name, so each subclass logs under
        /// its own name.
        /// </summary>
        protected Logger Logger => LogManager.GetLogger(GetType().FullName);

        // --- identity / host wiring
        /// <summary>Assigned by the host.</summary>
        public int CameraId { get; set; }
        public OnFrameCallback OnFrameCallback { get; set; }
        public bool CameraPushesFrames { get; set; }
        public long FrameNumber { get; set; }
        /// <summary>
        /// Only the default StopCapture sets this, and nothing in this class clears it; while it
        /// stays true, a new PushTask loop ends at once without capturing.
        /// </summary>
        public bool ShouldStopCapture { get; set; }
        public virtual string Warnings { get; set; } = "";

        // --- abstract: every concrete camera defines these
        public abstract float IntegrationTime { get; set; }
        public abstract float FrameRate { get; set; }
        public abstract int ImageWidth { get; }
        public abstract int ImageHeight { get; }
        public abstract string Wavelengths { get; }
        public abstract float MaxSignal { get; }
        public abstract float Temperature { get; }
        public abstract DataSize DataSize { get; }
        public abstract Interleave Interleave { get; }
        public abstract string GetName { get; }
        public abstract string GetCameraType { get; }
        public abstract bool Shutter { get; }
        public abstract void PreCaptureFrames();

        // --- virtual with defaults
        public virtual int ImageLines => 1;
        public virtual CameraCaptureType Type => CameraCaptureType.Linescan;
        public virtual string AllWavelengths => Wavelengths;
        public virtual string RgbBands { get; set; } = "";
        public virtual string SpatialROI { get; set; } = "";
        public virtual string SpectralROI { get; set; } = "1";
        public virtual int BinningSpatial { get; set; } = 1;
        public virtual int BinningSpectral { get; set; } = 1;
        public virtual bool DarkReferenceReal => true;
        public virtual bool WhiteReferenceReal => true;
        public virtual bool HasIGenSettings => false;
        public virtual string FormattedCameraType => GetCameraType;
        public virtual string SerialNo => "";

        public virtual void Initialize(CommandArgs arguments) { }
        public virtual void PreCaptureWarmup() { }
        public virtual void CaptureFrame() { }
        public virtual void PostCaptureFrames() { }
        public virtual void OpenShutter() { }
        public virtual void CloseShutter() { }
        public virtual void OnTakeWhiteReference() { }
        public virtual void OnWhiteReferenceTaken() { }
        /// <summary>
        /// The default only raises the stop flag; the token is ignored.
        /// </summary>
        public virtual void StopCapture(CancellationToken? token = null) { ShouldStopCapture = true; }
        public virtual void AddSpecificProperties(MetaDictionary dictionary) { }
        /// <summary>
        /// null means the camera gives no range data for this property.
        /// </summary>
        public virtual DataTypeSettings GetDataTypeSettings(string propName) => null;

        public record DataTypeSettings(bool IsRange, double Min, double Max, double Increment);

        protected virtual void Dispose(bool disposing) { }
        /// <summary>
        /// Calls Dispose(true), then suppresses finalization; subclasses release their resources by
        /// overriding Dispose(bool).
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    }
}
