/*
 * Wraps a single HySpex line profiler from the SDK. Configure detects and initializes it from a
 * settings file, and CaptureOnTriggerAsync streams its profile lines into a binary file until
 * cancelled. Configure must succeed before a capture, because it sets both the profiler and the
 * output folder.
 */
using hyspex;
using NLog;

namespace Jallavia.Hardware.HySpex;

public class HySpexLineProfiler
{
    private const string SettingsFileName = "hyspex_lineprofiler.json";
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private string _settingsFolder;
    private ProfilerManager _manager;
    private Profiler3D _profiler;
    private string _binDir;

    public HySpexLineProfiler(string settingsFolder)
    {
        _settingsFolder = settingsFolder;
    }

    public void Configure(string binDir)
    {
        // Calling Configure again releases the previous manager, and its profiler, before a new one
        // is created.
        _manager?.Dispose();
        _profiler = null;
        _binDir = null;

        var settingsFile = Path.Combine(_settingsFolder, SettingsFileName);

        _manager = new ProfilerManager();
        // Succeeds only when exactly one profiler is detected. On any failure, the profiler and
        // the output folder stay null.
        if (_manager.readProfilerConfigFile(settingsFile) == false || _manager.detectProfilers() == false ||
            _manager.getProfilerCount() != 1)
        {
            Logger.Warn("Unable to detect HySpex Line Profiler at: " + settingsFile);
            return;
        }

        _profiler = _manager.getProfilerByIndex(0);

        if (_profiler.init() != Profiler3D.ReturnCode.RC_SUCCESS)
        {
            Logger.Warn("Unable to initialize Line Profiler");
            _profiler = null;
            return;
        }

        _binDir = binDir;
        
    }

    public async Task<ProfilerData> CaptureOnTriggerAsync(CancellationToken cancellationToken)
    {
        var count = 0;
        // The file name takes the first 8 characters of a new GUID, as in
        // lineprofiler1a2b3c4d.bin, so each capture gets its own file.
        var fileName = Path.Combine(_binDir, "lineprofiler" + Guid.NewGuid().ToString()[..8] + ".bin");

        Logger.Info("Capturing line profiler data to: " + fileName);

        _profiler.start();

        ProfileWriter writer = null;
        try
        {
            writer = new ProfileWriter();
            if (writer.open(fileName) == false)
            {
                throw new IOException("Unable to open file: " + fileName);
            }

            // Cancellation is the normal end of a capture. The loop exits on the flag, and a
            // cancellation thrown from the awaits is caught below, so both paths return the data.
            while (!cancellationToken.IsCancellationRequested)
            {

                var profileLine = await Task.Run(_profiler.getUniformProfile, cancellationToken);
                if (profileLine.meta == null) // Ignore empty messages caused by GetProfile being called before new data is available
                {
                    await Task.Delay(1, cancellationToken).ConfigureAwait(false);
                    continue;
                }

                writer.addUniformProfileLine(profileLine);
                count++;
            }
        }
        catch (TaskCanceledException )
        {
        }
        finally
        {
            // Closes the file and stops the profiler whether the loop ended normally, by
            // cancellation or by an error.
            writer?.close();
            writer?.Dispose();
            _profiler.stop();
        }
        
        // FrameCount counts only the non-empty lines written to the file.
        return new ProfilerData(fileName, count);
    }

    public record ProfilerData(string FilePath, int FrameCount);
}
