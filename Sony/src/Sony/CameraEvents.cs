/*
 * Holds the managed events for one native camera, plus the static entry point the native callbacks
 * use to reach them. A caller creates the object, passes Callbacks to CreateCamera, then calls
 * AssignCamera with the resulting handle so the camera pointer maps to this object in the shared
 * GlobalCameraEvents dictionary. Callbacks that arrive before that, or after Dispose removes the
 * entry, find nothing and are dropped. Raise does the lookup and calls one RaiseX method, which
 * wraps its arguments in an EventArgs subclass and invokes the event with this object as sender.
 */
using NLog;

namespace Sony
{
    /// <summary>
    /// The events of one camera. The native library calls back with the camera pointer; the
    /// callbacks look this object up in GlobalCameraEvents (registered by AssignCamera) and raise
    /// the matching event.
    /// </summary>
    public class CameraEvents : IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public delegate void ConnectedEventHandler(object sender, CameraConnectedEventArgs e);
        public delegate void DisconnectedEventHandler(object sender, CameraDisconnectedEventArgs e);
        public delegate void PropertyChangedEventHandler(object sender, EventArgs e);
        public delegate void PropertyChangedCodesEventHandler(object sender, PropertyChangedCodesEventArgs e);
        public delegate void CompleteDownloadEventHandler(object sender, CompleteDownloadEventArgs e);
        public delegate void WarningEventHandler(object sender, WarningEventArgs e);
        public delegate void ErrorEventHandler(object sender, ErrorEventArgs e);

        public class CameraConnectedEventArgs : EventArgs
        {
            public CameraConnectedEventArgs(uint version)
            {
                Version = version;
            }

            public uint Version { get; }
        }

        public class CameraDisconnectedEventArgs : EventArgs
        {
            public CameraDisconnectedEventArgs(SCRSDK.CrError error)
            {
                Error = error;
            }

            public SCRSDK.CrError Error { get; }
        }

        public class PropertyChangedCodesEventArgs : EventArgs
        {
            public PropertyChangedCodesEventArgs(SCRSDK.CrDevicePropertyCode[] properties)
            {
                Properties = properties;
            }

            public SCRSDK.CrDevicePropertyCode[] Properties { get; }
        }

        public class CompleteDownloadEventArgs : EventArgs
        {
            public CompleteDownloadEventArgs(string fileName)
            {
                FileName = fileName;
            }

            /// <summary>
            /// Full path of the downloaded file.
            /// </summary>
            public string FileName { get; }
        }

        public class WarningEventArgs : EventArgs
        {
            public WarningEventArgs(SCRSDK.CrError warning)
            {
                Warning = warning;
            }

            public SCRSDK.CrError Warning { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
            public ErrorEventArgs(SCRSDK.CrError error)
            {
                Error = error;
            }

            public SCRSDK.CrError Error { get; }
        }

        /// <summary>
        /// Handed to CreateCamera; CameraCallbackFunctionsMarshaller turns it into the native table
        /// of callback function pointers.
        /// </summary>
        public class CameraCallbackFunctions
        {
        }

        public event ConnectedEventHandler? OnConnected;
        public event DisconnectedEventHandler? OnDisconnected;
        public event PropertyChangedEventHandler? OnPropertyChanged;
        public event PropertyChangedCodesEventHandler? OnPropertyChangedCodes;
        public event CompleteDownloadEventHandler? OnCompleteDownload;
        public event WarningEventHandler? OnWarning;
        public event ErrorEventHandler? OnError;

        /// <summary>
        /// This holds no data; it only gives the marshaller an instance to convert.
        /// </summary>
        public CameraCallbackFunctions Callbacks { get; } = new();

        /// <summary>
        /// This is the key registered by AssignCamera and the one Dispose removes; it stays zero
        /// until AssignCamera runs.
        /// </summary>
        private nint _camera;
        private bool _isDisposed;

        public void AssignCamera(SonyCameraHandle handle)
        {
            _camera = handle.Get();
            // Indexer assignment overwrites, so a second object assigned the same pointer replaces
            // this one, which then stops receiving events.
            GlobalCameraEvents.Events[_camera] = this;
        }

        public void Dispose()
        {
            if (!_isDisposed)
            {
                // Only the dictionary entry is removed and the handlers stay attached; from now
                // on, callbacks for this pointer are dropped.
                GlobalCameraEvents.Events.TryRemove(_camera, out _);
                // The flag makes a second Dispose do nothing.
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Raises on the camera's events object, if any. Handler exceptions are logged: they must
        /// not unwind into the native caller.
        /// </summary>
        internal static void Raise(nint camera, Action<CameraEvents> raise)
        {
            try
            {
                // A pointer with no registered object, either before AssignCamera or after
                // Dispose, is ignored without logging.
                if (GlobalCameraEvents.Events.TryGetValue(camera, out CameraEvents? events))
                {
                    raise(events);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the lookup, ends here and the event is lost.
                // Handlers after the failing one in the invocation list don't run.
                Logger.Error(e, "Camera event handler failed");
            }
        }

        /// <summary>
        /// The null-conditional invoke reads the event once and skips building the EventArgs when
        /// no handler is subscribed.
        /// </summary>
        internal void RaiseConnected(uint version) => OnConnected?.Invoke(this, new CameraConnectedEventArgs(version));
        internal void RaiseDisconnected(SCRSDK.CrError error) => OnDisconnected?.Invoke(this, new CameraDisconnectedEventArgs(error));
        internal void RaisePropertyChanged() => OnPropertyChanged?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// All handlers receive the same array copied by the marshaller, so a change one handler
        /// makes is seen by the next.
        /// </summary>
        internal void RaisePropertyChangedCodes(SCRSDK.CrDevicePropertyCode[] codes) => OnPropertyChangedCodes?.Invoke(this, new PropertyChangedCodesEventArgs(codes));
        internal void RaiseCompleteDownload(string fileName) => OnCompleteDownload?.Invoke(this, new CompleteDownloadEventArgs(fileName));
        internal void RaiseWarning(SCRSDK.CrError warning) => OnWarning?.Invoke(this, new WarningEventArgs(warning));
        internal void RaiseError(SCRSDK.CrError error) => OnError?.Invoke(this, new ErrorEventArgs(error));
    }
}
