/*
 * Drives a server over three TCP connections. Commands go out on one of them as JSON lines ending
 * in CR LF, each stamped with a fresh id, and the reply line is parsed and checked before its
 * message is returned. One long-running task reads JSON events line by line from the event port.
 * Another reads binary frames from the stream port and turns them into raw or prediction lines for
 * the callbacks set by StartCapture and StartPredict. Decoding prediction data needs the
 * WorkflowSetup cached by the workflow-loading commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jallavia.Breeze.Client.Core.Commands;
using Jallavia.Hardware.Device.Util;

namespace Jallavia.Breeze.Client.Core
{
    /// <summary>
    /// Command methods block the calling thread on the shared command connection. Capture,
    /// prediction and event callbacks run on the background tasks instead.
    /// </summary>
    public class BreezeClient : IDisposable
    {
        /// <summary>
        /// Gets exceptions from both background loops and the server's "Error" events. It is
        /// optional; with none given, failures of the loops are not reported anywhere.
        /// </summary>
        public delegate void OnErrorEventHandler(Exception exception);
        
        private static readonly object MessageIdLock = new object();

        private readonly TcpClient _commandTcpClient;
        private readonly string _hostName;
        /// <summary>
        /// Static and guarded by MessageIdLock, so ids keep rising across every client in the
        /// process and no two sends share one. The first id is 1.
        /// </summary>
        private static int _messageId;
        private readonly OnErrorEventHandler _onErrorEventHandler;

        /// <summary>
        /// CR LF (13, 10) is sent after every command, and a reply counts as complete once its last
        /// received byte is the LF.
        /// </summary>
        private readonly byte[] _lineEnding;
        /// <summary>
        /// Set by StopTasks and reset when the event loop starts. The loop checks it between reads,
        /// and its 250 ms read timeout keeps those checks frequent.
        /// </summary>
        private bool _stopListeningToServerEvents = false;

        /// <summary>
        /// Replaced by StopReadThread before it starts the stream loop again, so a cancel always
        /// hits the instance of the loop that runs.
        /// </summary>
        private CancellationTokenSource _predictCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Reset when a stream loop starts and set in its finally, so StopReadThread can wait for
        /// the old loop to leave before starting the next one.
        /// </summary>
        private readonly ManualResetEvent _donePredictEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _readThreadStarted = new ManualResetEvent(false);
        /// <summary>
        /// Plays the same role for the event loop and is waited on by StopTasks.
        /// </summary>
        private readonly ManualResetEvent _doneListeningToServerEvents = new ManualResetEvent(false);
        private bool _isDisposed;

        /// <summary>
        /// Replaced on each StartCapture or StartPredict call and read by the background loops, so
        /// frames that arrive later go to the newest callback. Null callbacks are skipped.
        /// </summary>
        private Action<RawLine> _onRawLine;
        private Action<PredictionLines> _onPredictionLine;
        private Action<PredictionObject> _onPredictionObject;

        private readonly Task _listenToServerEventsTask;
        private readonly Action _listenToServer;
        /// <summary>
        /// Not readonly because StopReadThread swaps in a new task each time it restarts the stream
        /// loop.
        /// </summary>
        private Task _listenToServerTask;

        /// <summary>
        /// The command connection is made here on the calling thread, so the constructor throws if
        /// it fails. The event and stream connections are made on the background tasks, and their
        /// failures only reach the error handler.
        /// </summary>
        public BreezeClient(
            OnErrorEventHandler onErrorEventHandler = default,
            bool retryConnect = default,
            string hostName = "127.0.0.1",
            int commandPort = 2000,
            int eventPort = 2500,
            int streamPort = 3000)
        {
            _onErrorEventHandler = onErrorEventHandler;
            _hostName = hostName;
            // retryConnect gives 16 attempts 200 ms apart, about 3 s of waiting. Without it there
            // is one attempt, followed by a 200 ms pause before the error is thrown.
            _commandTcpClient = GetConnection(_hostName, commandPort, retryConnect ? 15 : 0);
            // Disables Nagle batching, so each short command line is sent at once.
            _commandTcpClient.NoDelay = true;

            _lineEnding = new[] { (byte)13, (byte)10 };

            // LongRunning requests a dedicated thread, because the loop blocks for the life of the
            // client.
            _listenToServerEventsTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        ListenToServerEvents(eventPort);
                    }
                    catch (Exception e)
                    {
                        // The exception is caught here so the task completes normally; the loop is
                        // not restarted.
                        _onErrorEventHandler?.Invoke(e);
                    }
                },
                TaskCreationOptions.LongRunning);

            // Kept, so StopReadThread can start the stream loop again after cancelling it.
            _listenToServer = () =>
                {
                    try
                    {
                        ListenToServer(streamPort, true);
                    }
                    catch (Exception e)
                    {
                        _onErrorEventHandler?.Invoke(e);
                    }
                };
            _listenToServerTask = Task.Factory.StartNew(_listenToServer, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// True from the moment a stream loop begins until it exits, for whatever reason.
        /// StopReadThread uses it to skip when no loop runs.
        /// </summary>
        public bool IsListeningToServer { get; private set; }

        private static int GetNewMessageId()
        {
            lock (MessageIdLock)
            {
                return ++_messageId;
            }
        }

        /// <summary>
        /// Parses the status reply. If the server refused the connection, the status is reported as
        /// Idle; other socket errors give null.
        /// </summary>
        public Status GetStatus()
        {
            try
            {
                return Status.FromJson(GetStatusString());
            }
            catch (IOException iE) when (iE.InnerException is SocketException sE)
            {
                if (sE.SocketErrorCode == SocketError.ConnectionRefused)
                {
                    // Server can have stopped between we made the request and got the response. Make sure the status is updated
                    return new Status {State = Status.RuntimeState.Idle};
                }

                // An IOException with no SocketException inside, such as the "Server is
                // disconnected" one raised while reading the reply, passes through uncaught.
                return null;
            }
        }
        
        public string GetStatusString()
        {
            return SendToServer(new GetStatusCommand());
        }

        /// <summary>
        /// Each call costs a status round trip on the command connection.
        /// </summary>
        public bool IsServerPredicting()
        {
            return GetStatus().State == Status.RuntimeState.Predicting;
        }

        public string InitializeMotor(string deviceName)
        {
            return SendToServer(new InitializeMotorCommand(deviceName));
        }

        public string InitializeCamera()
        {
            return SendToServer(new InitializeCameraCommand());
        }

        /// <summary>
        /// With no command given, one built from the single argument "SimulatorCamera" is sent.
        /// </summary>
        public string InitializeSimulatorCamera(InitializeSimulatorCameraCommand command = null)
        {
            if (command == null)
            {
                command = new InitializeSimulatorCameraCommand("SimulatorCamera");    
            }
            
            return SendToServer(command);
        }

        /// <summary>
        /// The retry count and spacing are only passed to the server. The call blocks until the
        /// server's reply line arrives, however long its retries take.
        /// </summary>
        public string Initialize(int tries = 10, int timeBetweenTrialSec = 10)
        {
            return SendToServer(new InitializeCommand(tries, timeBetweenTrialSec));
        }

        public string InitializeSimulatorCamera(
            string rawDataFilePath,
            string darkReferenceFilePath,
            string whiteReferenceFilePath,
            string cameraType)
        {
            return SendToServer(new InitializeSimulatorCameraCommand(
                rawDataFilePath,
                darkReferenceFilePath,
                whiteReferenceFilePath,
                cameraType,
                null));

        }
        
        /// <summary>
        /// The reply message is parsed as a JSON array of workflow setups.
        /// </summary>
        public List<WorkflowSetup> GetServerWorkflows(bool includeTestWorkflows)
        {
            return WorkflowSetup.FromJsonArray(SendToServer(new GetWorkflowsCommand{IncludeTestWorkflows = includeTestWorkflows}));
        }

        public void DeleteWorkflow(string workflowId)
        {
            SendToServer(new DeleteWorkflowCommand{WorkflowId = workflowId});
        }

        public string GetWorkspacePath()
        {
            return SendToServer(new GetWorkspacePathCommand());
        }

        /// <summary>
        /// This and the camera properties below are not cached: each get or set is one command
        /// round trip.
        /// </summary>
        public float IntegrationTime
        {
            get => GetCameraProperty<float>("IntegrationTime");
            set => SetCameraProperty("IntegrationTime", value);
        }

        public float FrameRate
        {
            get => GetCameraProperty<float>("FrameRate");
            set => SetCameraProperty("FrameRate", value);
        }

        public int BandCount => GetCameraProperty<int>("BandCount");
        public int PixelWidth => GetCameraProperty<int>("PixelWidth");
        public int DataSize => GetCameraProperty<int>("DataSize");
        public int MaxSignal => GetCameraProperty<int>("MaxSignal");
        public int Temperature => GetCameraProperty<int>("Temperature");

        /// <summary>
        /// The reply text is converted with the invariant culture, so a reply of "12.5" becomes
        /// 12.5f whatever the machine's locale. A reply that does not parse as T throws from
        /// Convert.ChangeType.
        /// </summary>
        public T GetCameraProperty<T>(string propertyName)
        {
            return (T)Convert.ChangeType(
                SendToServer(new GetCameraPropertyCommand { Property = propertyName }),
                typeof(T),
                CultureInfo.InvariantCulture);
        }

        public string SetCameraProperty(string propertyName, object value)
        {
            return SendToServer(new SetCameraPropertyCommand(propertyName, value));
        }


        /// <summary>
        /// Uses the same conversion as GetCameraProperty, for properties that are not the camera's.
        /// </summary>
        public T GetProperty<T>(string propertyName)
        {
            return (T)Convert.ChangeType(
                SendToServer(new GetPropertyCommand { Property = propertyName }),
                typeof(T),
                CultureInfo.InvariantCulture);
        }

        public string SetProperty(string propertyName, object value)
        {
            return SendToServer(new SetPropertyCommand(propertyName, value));
        }

        /// <summary>
        /// Caches the parsed reply in WorkflowSetup. Prediction frames and prediction objects are
        /// decoded with it, so a workflow must be loaded before predicting.
        /// </summary>
        public string LoadWorkflowFromServer(string workflowId, float? fieldOfView = null)
        {
            string response = SendToServer(new LoadWorkflowCommand{ WorkflowId = workflowId, FieldOfView = fieldOfView });
            
            WorkflowSetup = WorkflowSetup.FromJson(response);
            
            return response;
        }

        /// <summary>
        /// Works like LoadWorkflowFromServer, but the command names a file path instead of a
        /// workflow id.
        /// </summary>
        public string LoadWorkflowFromClient(string filePath, float? fieldOfView = null)
        {
            string response = SendToServer(new LoadWorkflowCommand{ FilePath = filePath, FieldOfView = fieldOfView });
            
            WorkflowSetup = WorkflowSetup.FromJson(response);
            
            return response;
        }

        /// <summary>
        /// Also called from the stream loop when another client starts a stream, to get the setup
        /// needed to decode its frames.
        /// </summary>
        public string GetAndStoreWorkflowSetup()
        {
            string response = SendToServer(new GetWorkflowSetupCommand());
            
            WorkflowSetup = WorkflowSetup.FromJson(response);
            
            return response;
        }
        
        /// <summary>
        /// Set only by the three methods above, and null until one of them succeeds.
        /// </summary>
        public WorkflowSetup WorkflowSetup { get; private set; }

        public string TakeDarkReference()
        {
            return SendToServer(new TakeDarkReferenceCommand());
        }

        public void OpenShutter()
        {
            SendToServer(new OpenShutterCommand());
        }

        public void CloseShutter()
        {
            SendToServer(new CloseShutterCommand());
        }

        public string TakeWhiteReference()
        {
            return SendToServer(new TakeWhiteReferenceCommand());
        }

        /// <summary>
        /// Callbacks are stored before the command is sent, so lines and objects arriving right
        /// after the server starts are not lost.
        /// </summary>
        public string StartPredict(Action<PredictionLines> onPredictionLine = null, Action<PredictionObject> onPredictionObject = null, bool includeObjectShape = false)
        {
            _onPredictionLine = onPredictionLine;
            _onPredictionObject = onPredictionObject;
            
            try
            {
                // The mode comes from the cached WorkflowSetup. With no setup or settings loaded,
                // it counts as Normal and this check passes.
                if (GetPredictionMode() == PredictionMode.ObjectToPixelsPipeline && includeObjectShape)
                {
                    // For now. Can be easily included if it is needed.
                    throw new Exception("Object border is not supported for prediction mode " + nameof(PredictionMode.ObjectToPixelsPipeline));
                }
                
                return SendToServer(new StartPredictCommand {IncludeObjectShape = includeObjectShape});
            }
            catch (Exception)
            {
                // Any failure, including the check above, restarts the stream loop before the
                // exception reaches the caller.
                StopReadThread();
                throw;
            }
        }

        private PredictionMode GetPredictionMode()
        {
            return WorkflowSetup?.Settings != null ? WorkflowSetup.Settings.PredictionMode : PredictionMode.Normal;
        }

        public string StartCapture(Action<RawLine> onRawLine, int lineCount = -1, bool captureAsRGB = false)
        {
            // As in StartPredict, the callback is set before the command goes out.
            _onRawLine = onRawLine;
            
            try
            {
                // lineCount goes out unchanged as the frame count, including its default of -1.
                return SendToServer(new StartCaptureCommand{ NumberOfFrames = lineCount, CaptureAsRGB = captureAsRGB });
            }
            catch (Exception)
            {
                StopReadThread();
                throw;
            }
        }

        public void DisconnectCamera()
        {
            SendToServer(new DisconnectCameraCommand());
        }

        public void Move(string motorId, double speed, double destination, string direction, string driveMode)
        {
            SendToServer(new MoveCommand{ MotorId = motorId, Speed = speed, Destination = destination, Direction = direction, DriveMode = driveMode });
        }

        public void Scan(string motorId, double startLocation, double length, double speed, int frameCount)
        {
            // The frame count is sent as a string.
            SendToServer(new ScanCommand{ MotorId = motorId, StartLocation = startLocation, Length = length, Speed = speed, FrameCounts = frameCount.ToString() });
        }

        /// <summary>
        /// Cancels the stream loop and waits up to 10 s for the event loop to signal completion,
        /// then gives each task 1 s to finish.
        /// </summary>
        private void StopTasks()
        {
            // The flag is set before waiting because the event loop only sees it once its current
            // read returns or times out.
            _stopListeningToServerEvents = true;
            _predictCancellationTokenSource.Cancel();
            _doneListeningToServerEvents.WaitOrThrow(TimeSpan.FromSeconds(10));
            // These limited waits return false on timeout instead of throwing, so a slow task
            // holds up disposal by at most one second each.
            _listenToServerTask.Wait(TimeSpan.FromSeconds(1));
            _listenToServerEventsTask.Wait(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// With checkPredicting, a status round trip comes first. If the server is not predicting,
        /// null is returned and no stop command is sent.
        /// </summary>
        public string StopPredict(bool checkPredicting = true)
        {
            if (checkPredicting)
            {
                if (!IsServerPredicting())
                {
                    return null;
                }
            }

            return SendToServer(new StopPredictCommand());
        }

        public string StopCapture()
        {
            return SendToServer(new StopCaptureCommand());
        }

        /// <summary>
        /// Cancelling ends the stream loop and drops its connection with any partly read frame;
        /// the loop is then started again on a new connection, so later captures and predictions
        /// are still delivered.
        /// </summary>
        private void StopReadThread()
        {
            // There is nothing to stop when no stream loop is running, for example after it exited
            // on an error. No new loop is started in that case either.
            if (!IsListeningToServer)
            {
                return;
            }
            
            _predictCancellationTokenSource.Cancel();
            _donePredictEvent.WaitOrThrow(TimeSpan.FromSeconds(10));
            _listenToServerTask.Wait(TimeSpan.FromSeconds(1));
            // A fresh source is needed because the cancelled token would make the restarted loop
            // exit at its first check.
            _predictCancellationTokenSource = new CancellationTokenSource();
            // Uses the same action as the constructor, so the new loop reconnects to the stream
            // port and reports failures the same way.
            _listenToServerTask = Task.Factory.StartNew(_listenToServer, TaskCreationOptions.LongRunning);
        }

        public string SendToServer(BreezeCommand breezeCommand)
        {
            // Each send gets a new id, even if the same command object is sent again.
            breezeCommand.Id = GetNewMessageId().ToString();
            // Every command name is written to the console.
            Console.WriteLine("Sending command " + breezeCommand.Command + " to server");
            var response = SendToServer(Encoding.ASCII.GetBytes(breezeCommand.ToJson(false)));
            var commandResult = CommandResult.FromJson(response);

            // Success is checked before the id, so a failed reply throws RuntimeException whatever
            // id it carries.
            if (!commandResult.Success)
            {
                throw new RuntimeException(new RuntimeEvent(commandResult, breezeCommand.Command));
            }

            if (commandResult.Id != breezeCommand.Id)
            {
                throw new Exception("Response ID does not match command ID");
            }

            // An empty message becomes "Success"; a missing (null) message is returned as null.
            return commandResult.Message == ""
                ? "Success"
                : commandResult.Message;
        }

        private string SendToServer(byte[] data)
        {
            var stream = _commandTcpClient.GetStream();
            stream.Write(data, 0, data.Length);

            stream.Write(_lineEnding, 0, _lineEnding.Length);

            using (var memoryStream = new MemoryStream())
            {
                // Read chunks are sized to the socket's receive buffer. The loop below tests only
                // the last byte received so far, so a reply is complete once a read ends on LF.
                var readBuffer = new byte[_commandTcpClient.ReceiveBufferSize];

                // Reads until the reply's line ending has arrived, so a reply split across TCP
                // segments with a gap between them is still read whole.
                do
                {
                    int readBytes = stream.Read(readBuffer, 0, readBuffer.Length);
                    if (readBytes == 0)
                    {
                        throw new IOException("Server is disconnected");
                    }

                    memoryStream.Write(readBuffer, 0, readBytes);
                } while (memoryStream.GetBuffer()[memoryStream.Length - 1] != _lineEnding[_lineEnding.Length - 1]);
                
                // Every CR LF pair is removed, not only the trailing one, before the text is
                // parsed as JSON.
                return Encoding.ASCII.GetString(memoryStream.ToArray(), 0, (int)memoryStream.Length).Replace("\r\n", "");
            }
        }

        private void ListenToServerEvents(int eventPort)
        {
            // Reset at entry so StopTasks waits for this run, and so a stop flag left from an
            // earlier run does not end it at once.
            _doneListeningToServerEvents.Reset();
            _stopListeningToServerEvents = false;
            
            try
            {
                // A connect failure here is outside the inner try. It skips the catches below,
                // passes the finally and reaches the error handler through the task.
                using (var tcpClient = GetConnection(_hostName, eventPort))
                using (var stream = tcpClient.GetStream())
                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    tcpClient.NoDelay = true;
                    // Blocked reads fail every 250 ms, which gives the loop a chance to check the
                    // stop flag.
                    stream.ReadTimeout = 250;

                    try
                    {
                        while (!_stopListeningToServerEvents)
                        {
                            // Every exception from one line is swallowed, including read timeouts
                            // and lines that do not parse, so only the stop flag ends this loop.
                            try
                            {
                                // Each line holds one JSON event.
                                var runtimeEvent = RuntimeEvent.FromJson(reader.ReadLine());
                                // Only "PredictionObject" and "Error" events are acted on; any
                                // other event name is ignored.
                                switch (runtimeEvent.Event)
                                {
                                    case "PredictionObject":
                                        // Parsed with the object format of the cached
                                        // WorkflowSetup.
                                        _onPredictionObject?.Invoke(PredictionObject.FromJson(runtimeEvent.Message, WorkflowSetup.ObjectFormat));
                                        break;
                                    case "Error":
                                        _onErrorEventHandler.Invoke(new RuntimeException(runtimeEvent));
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (OperationCanceledException)
                    { // Nothing that we should concern about 
                    }
                    catch (ThreadAbortException)
                    {
                        // Ignore. It's probably because user clicked stop 
                    }
                    catch (Exception exception)
                    {
                        throw new BreezeClientException(exception);
                    }
                }
            }
            finally
            {
                // Set even when connecting fails, so StopTasks does not wait out its full limit.
                _doneListeningToServerEvents.Set();
            }
        }

        /// <summary>
        /// Makes retryMaxCount + 1 attempts, sleeping 200 ms after each failure, then rethrows the
        /// last exception. For example, the default of 10 gives 11 attempts and about 2.2 s of
        /// sleep before giving up.
        /// </summary>
        private static TcpClient GetConnection(string hostName, int port, int retryMaxCount = 10)
        {
            Exception lastException = null;
            
            for (int i = 0; i <= retryMaxCount; ++i)
            {
                try
                {
                    return new TcpClient(hostName, port);
                }
                catch (Exception e)
                {
                    lastException = e;
                }
                
                Thread.Sleep(200);
            }

            if (lastException != null)
            {
                throw lastException;
            }
            
            return null;
        }
        
        private void ListenToServer(int streamPort, bool thisClientStartedStream)
        {
            // The loop is marked running and the done event is reset before connecting, so a
            // StopReadThread call from this point waits for this run.
            IsListeningToServer = true;
            _readThreadStarted.Set();
            _donePredictEvent.Reset();

            try
            {
                // A connect failure exits through the finally to the error handler, and nothing in
                // this method retries it.
                using (var tcpClient = GetConnection(_hostName, streamPort))
                using (var stream = tcpClient.GetStream())
                {
                    tcpClient.NoDelay = true;
                    stream.ReadTimeout = 250;

                    try
                    {
                        while (!_predictCancellationTokenSource.Token.IsCancellationRequested)
                        {
                            // The 25-byte header holds, in order, the stream type (1 byte), frame
                            // number (8), time in UTC ticks (8), metadata length (4) and body size
                            // (4): 1 + 8 + 8 + 4 + 4 = 25.
                            var metaDataHeader = ReadFromStream(stream, 25, _predictCancellationTokenSource.Token);

                            // ReadFromStream returns null when cancelled, so this check must come
                            // before the header is indexed.
                            if (_predictCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                // The token was cancelled during the read
                                return;
                            }

                            var streamType = metaDataHeader[0];
                            // BitConverter reads in this machine's byte order.
                            var frameNumber = BitConverter.ToInt64(metaDataHeader, 1);
                            // Ticks are taken at offset zero and shown in local time, so 10:00 UTC
                            // appears as 12:00 on a machine at UTC+2.
                            var time = new DateTimeOffset(BitConverter.ToInt64(metaDataHeader, 9), TimeSpan.Zero).ToLocalTime();
                            var metaDataLength = BitConverter.ToInt32(metaDataHeader, 17);
                            var dataSize = BitConverter.ToInt32(metaDataHeader, 21);

                            // A zero length yields an empty array without reading; a negative one
                            // from a corrupt header throws.
                            var metaData = ReadFromStream(stream, metaDataLength, _predictCancellationTokenSource.Token);
                            var dataBody = ReadFromStream(stream, dataSize, _predictCancellationTokenSource.Token);

                            if (_predictCancellationTokenSource.Token.IsCancellationRequested)
                            {
                                // The token was cancelled during the read
                                return;
                            }

                            try
                            {
                                // Event frames come back from HandleDataBody as
                                // RuntimeEventException. The switch below lets two event texts
                                // through and rethrows the rest.
                                HandleDataBody(metaData, dataBody, streamType, frameNumber, time);
                            }
                            catch (RuntimeEventException e)
                            {
                                // InnerException holds the raw event text without the message
                                // prefix.
                                switch (e.InnerException?.Message)
                                {
                                    case "StreamStarted":
                                        // We will get the event from both this client and the initializing client. Prevent it to be triggered twice
                                        if (!thisClientStartedStream)
                                        {
                                            GetAndStoreWorkflowSetup();
                                        }
                                        
                                        break;
                                    case "EndOfStream":
                                        break;
                                    default:
                                        // Any other event ends the loop: it is rethrown by the
                                        // catch below and reaches the error handler.
                                        throw;
                                }
                            }
                        }
                    }
                    catch (RuntimeException)
                    {
                        // Both exception types leave unwrapped, so the handler sees them as they
                        // are; any other exception is wrapped in BreezeClientException.
                        throw;
                    }
                    catch (RuntimeEventException)
                    {
                        throw;
                    }
                    catch (OperationCanceledException)
                    { // Nothing that we should concern about 
                    }
                    catch (ThreadAbortException)
                    {
                        // Ignore. It's probably because user clicked stop 
                    }
                    catch (Exception e)
                    {
                        throw new BreezeClientException(e);
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the returns on cancellation, so StopReadThread's
                // wait ends and IsListeningToServer turns false.
                _donePredictEvent.Set();
                _readThreadStarted.Reset();
                IsListeningToServer = false;
            }
        }

        /// <summary>
        /// Reads exactly count bytes in chunks of at most 81920, or returns null once cancellation
        /// is requested. A negative count throws InvalidDataException, and a count of 0 returns an
        /// empty array.
        /// </summary>
        private static byte[] ReadFromStream(Stream stream, int count, CancellationToken cancellationToken)
        {
            if (count < 0)
            {
                throw new InvalidDataException("Invalid length in stream header: " + count);
            }

            var buffer = new byte[Math.Min(count, 81920)];
            int totalReadCount = 0;

            using (var memoryStream = new MemoryStream())
            {
                while (totalReadCount < count)
                {
                    // Each read asks only for what is still missing, so no bytes of the next frame
                    // are taken. For example, count 200000 asks for 81920, 81920, then 36160 bytes
                    // when each read fills its request.
                    Task<int> readTask = stream.ReadAsync(buffer, 0, Math.Min(buffer.Length, count - totalReadCount), cancellationToken);
                    
                    try
                    {
                        // Wait ends on completion or cancellation. Its exceptions are swallowed
                        // and cancellation is tested next; a failed read rethrows when Result is
                        // read.
                        readTask.Wait(cancellationToken);
                    }
                    catch
                    {
                    }

                    if (cancellationToken.IsCancellationRequested)
                    {
                        return null;
                    }
                    
                    int readCount = readTask.Result;
                    
                    // A zero-byte read is retried after 1 ms rather than treated as the end of the
                    // stream.
                    if (readCount == 0)
                    {
                        Thread.Sleep(1);
                    }
                    else
                    {
                        totalReadCount += readCount;
                        memoryStream.Write(buffer, 0, readCount);
                    }
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Values of the first header byte, which HandleDataBody switches on.
        /// </summary>
        private enum StreamType
        {
            RawPixelLine = 1,
            PredictionLines = 2,
            RgbPixelLine = 3,
            Event = 4
        }

        /// <summary>
        /// Carries the server's failed command result or error event. Its message is the event's
        /// text, or null when no event is given.
        /// </summary>
        public class RuntimeException : Exception
        {
            public RuntimeException(RuntimeEvent runtimeEvent) : base(runtimeEvent?.ToString())
            {
                RuntimeEvent = runtimeEvent;
            }

            public RuntimeEvent RuntimeEvent { get; }
        }
        
        /// <summary>
        /// The text is also placed in a plain inner exception, so ListenToServer can match the raw
        /// event name without the prefix.
        /// </summary>
        public class RuntimeEventException : Exception
        {
            public RuntimeEventException(string message) : base("Breeze Runtime event: " + message, new Exception(message))
            {
            }
        }

        /// <summary>
        /// The message includes the inner exception's full ToString, stack trace included.
        /// </summary>
        public class BreezeClientException : Exception
        {
            public BreezeClientException(Exception innerException) : base($"Breeze Client error: {innerException}", innerException)
            {
            }
        }
        
        /// <summary>
        /// Raw and RGB lines both become a RawLine with the body bytes as they are. Prediction
        /// bodies are split into lines using the cached WorkflowSetup. Event frames and unknown
        /// types throw, which is how they leave the stream loop.
        /// </summary>
        private void HandleDataBody(byte[] metaData, byte[] dataBody, byte streamType, long frameNumber, DateTimeOffset time)
        {
            switch (streamType)
            {
                case (byte) StreamType.RawPixelLine:
                case (byte) StreamType.RgbPixelLine:
                    _onRawLine?.Invoke(new RawLine(frameNumber, time, metaData, dataBody));

                    break;
                case (byte) StreamType.PredictionLines:
                    var predictionLines = PredictionLine.FromStream(dataBody, time, WorkflowSetup);
                    _onPredictionLine?.Invoke(new PredictionLines(frameNumber, time, metaData, predictionLines));

                    break;
                case (byte) StreamType.Event:
                    // Event
                    var message = Encoding.ASCII.GetString(dataBody);
                    // The body is read as ASCII text, for example "EndOfStream".
                    throw new RuntimeEventException(message);
                default:
                    // This is not caught by the stream loop's event handling, so it ends the loop
                    // wrapped in BreezeClientException.
                    throw new Exception("Please handle stream type");
            }
        }

        /// <summary>
        /// Closes the command connection first, then StopTasks stops both loops. A second call does
        /// nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _commandTcpClient?.Dispose();
                    // Can block for about 12 s: up to 10 s for the event loop plus 1 s for each
                    // task.
                    StopTasks();
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
