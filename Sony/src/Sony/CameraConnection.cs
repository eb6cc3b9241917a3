/*
 * Opens the SDK library, creates a native camera object wired to a CameraEvents instance, and
 * connects to one camera by id. It blocks until the SDK callbacks report success or failure, or
 * about ten seconds pass. The connected and error callbacks set IsConnected and a failure flag
 * with its error code, which Connect polls. A failed connection surfaces as
 * ConnectionFailedException, which says whether a retry may help. On a construction error the
 * handles made so far are disposed; Dispose disconnects, waits for the disconnected callback,
 * releases the camera and frees the handles.
 */
using NLog;
using Jallavia.Hardware.Device.Util;
using System;
using static Sony.CameraEvents;
using static Sony.SCRSDK;

namespace Sony
{
    public class CameraConnection : IDisposable
    {
        private bool _isDisposed;
        /// <summary>
        /// Set by _cameraEvents_OnError from an SDK callback and read by the wait predicate in
        /// Connect.
        /// </summary>
        bool _connectionFailed = false;
        CrError _errorCode;
        /// <summary>
        /// True only for the errors in the first group of _cameraEvents_OnError; it stays false for
        /// the rest and for timeouts.
        /// </summary>
        bool _mayRetryFailedConnection = false;

        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region PUBLIC INTERFACE

        public SonyCameraHandle Handle { get; }
        public bool IsConnected { get; private set; }

        public class ConnectionFailedException : Exception
        {
            public ConnectionFailedException(string message, bool mayRetry) : base(message)
            {
                MayRetry = mayRetry;
            }

            // Retrying the connection process is most likely futile (e.g. in the case of "You don't have rights for this connection method")
            public bool MayRetry { get; }
        }

        #endregion

        #region CONSTRUCTION

        private readonly SonyLibHandle _sonyLibraryHandle;
        private readonly CameraEvents _events;

        public CameraConnection(
            string cameraId,
            PropertyChangedEventHandler onPropertyChanged,
            PropertyChangedCodesEventHandler onPropertyChangedCodes,
            CompleteDownloadEventHandler onCompleteDownload,
            WarningEventHandler onWarning,
            ErrorEventHandler onError)
        {
            try
            {
                // Each resource is created before the one that depends on it: the library handle,
                // then the event sink, then the camera created with the sink's callbacks.
                _sonyLibraryHandle = SonyLibHandle.OpenLibHandle();

                _events = new CameraEvents();
                _events.OnConnected += _cameraEvents_OnConnected;
                _events.OnDisconnected += _cameraEvents_OnDisconnected;
                _events.OnPropertyChanged += onPropertyChanged;
                _events.OnPropertyChangedCodes += onPropertyChangedCodes;
                _events.OnCompleteDownload += onCompleteDownload;
                _events.OnWarning += onWarning;
                // Multicast handlers run in subscription order, so the internal handler records
                // the failure before the caller's onError sees the same error.
                _events.OnError += _cameraEvents_OnError;
                _events.OnError += onError;

                Handle = _sonyLibraryHandle.Lib.CreateCamera(_events.Callbacks);
                _events.AssignCamera(Handle);

                Connect(cameraId);
            }
            catch
            {
                // Fields not yet assigned are null and skipped; the original exception is rethrown
                // unchanged.
                Handle?.Dispose();
                _events?.Dispose();
                _sonyLibraryHandle?.Dispose();

                throw;
            }
        }

        #endregion

        #region CONNECTION HANDLING

        private void Connect(string cameraId)
        {

            try
            {

                // The outcome is reported through the OnConnected or OnError callbacks, so the
                // state they set is polled below for up to ten seconds (a TimeSpan of 0 h, 0 min,
                // 10 s).
                _sonyLibraryHandle.Lib.ConnectCamera(Handle, cameraId);

                Waiting.WaitRoughlyUntil(
                    conn => conn.IsConnected || conn._connectionFailed,
                    this,
                    new(0, 0, 10),

                    $"Connect Camera {cameraId}");

                    // A failure flagged by an error callback is thrown here with its recorded
                    // code; the camera is not disconnected on this path, and the constructor's
                    // catch disposes the handles.
                    if (_connectionFailed)
                        throw new ConnectionFailedException(
                            $"Failed to connect to camera. Error {(int)_errorCode} {_errorCode}.", 
                            _mayRetryFailedConnection);
            }
            catch (TimeoutException)
            {
                // A timeout tears down the attempt and is reported as not retryable.
                Disconnect();
                throw new ConnectionFailedException(
                    $"Connection attempt to camera {cameraId} timed out.", mayRetry: false);
            }
        }

        private void Disconnect()
        {
            // ReleaseCamera runs only once the wait below returns, after the disconnected callback
            // has cleared IsConnected.
            _sonyLibraryHandle.Lib.DisconnectCamera(Handle);

            Waiting.WaitRoughlyUntil(
                conn => !conn.IsConnected,
                this,
                new(0, 0, 10),
                "Camera Disconnect");

            _sonyLibraryHandle.Lib.ReleaseCamera(Handle);
        }

        private void _cameraEvents_OnConnected(object sender, CameraConnectedEventArgs e)
        {
            IsConnected = true;
        }

        private void _cameraEvents_OnDisconnected(object sender, CameraDisconnectedEventArgs e)
        {
            IsConnected = false;

            // CrError_None marks a requested disconnection; any other code is logged as a warning
            // with its number and name.
            if (e.Error == CrError.CrError_None)
            {
                Logger.Info($"Orderly disconnection of {nameof(SonyCamera)} complete.");
            }
            else
            {
                Logger.Warn($"Disorderly disconnection of {nameof(SonyCamera)}: {(int)e.Error} {e.Error}.");
            }
        }

        private void _cameraEvents_OnError(object sender, ErrorEventArgs e)
        {
            switch (e.Error)
            {
                // These codes fail the pending connection and set the retry flag; the next group
                // fails it without setting that flag.
                case CrError.CrError_Connect_Connect:
                case CrError.CrError_Connect_Release:
                case CrError.CrError_Connect_Disconnected:
                case CrError.CrError_Connect_FailBusy:
                case CrError.CrError_Connect_Cancel:
                case CrError.CrError_Connect_SessionAlreadyOpened:
                    Logger.Warn($"Failed to connect to Sony camera. Error: {(int)e.Error} {e.Error}.");
                    _connectionFailed = true;
                    _errorCode = e.Error;
                    _mayRetryFailedConnection = true;
                    break;

                case CrError.CrError_Connect:
                case CrError.CrError_Connect_ConnectIP:
                case CrError.CrError_Connect_GetProperty:
                case CrError.CrError_Connect_SendCommand:
                case CrError.CrError_Connect_HandlePlugin:
                case CrError.CrError_Connect_TimeOut:
                case CrError.CrError_Connect_FailRejected:
                case CrError.CrError_Connect_FailUnspecified:
                case CrError.CrError_Connect_ContentsTransfer_NotSupported:
                case CrError.CrError_Connect_SSH_NotSupported:
                case CrError.CrError_Connect_SSH_InvalidParameter:
                case CrError.CrError_Connect_SSH_ServerConnectFailed:
                case CrError.CrError_Connect_SSH_ServerAuthenticationFailed:
                case CrError.CrError_Connect_SSH_UserAuthenticationFailed:
                case CrError.CrError_Connect_SSH_PortfowardFailed:
                case CrError.CrError_Connect_SSH_GetFingerprintFailed:
                case CrError.CrError_Connect_RemoteTransfer_NotSupported:
                    
                    Logger.Error($"Failed to connect to Sony camera. Error: {(int)e.Error} {e.Error}.");
                    _connectionFailed = true;
                    _errorCode = e.Error;
                    break;

                // These codes are ignored, as are all codes not listed, so they neither fail a
                // pending connection nor change its state.
                case CrError.CrError_Reconnect_TimeOut:
                case CrError.CrError_Reserved1:
                case CrError.CrError_Reserved2:
                    break;
            }
        }

        #endregion

        #region DISPOSE

        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // Disconnect errors are only logged, so the native handles below are still
                    // disposed.
                    try { Disconnect(); }
                    catch(Exception ex) { Logger.Error("Error Dispose-Disconnecting Camera: " + ex.Message); }
                    Handle?.Dispose();
                    _events?.Dispose();
                    _sonyLibraryHandle.Dispose();
                }

                // Also set when disposing is false, in which case nothing is released.
                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
