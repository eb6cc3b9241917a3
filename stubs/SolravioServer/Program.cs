// Start command of the stand-in for the Solravio "Oculus" camera server (see CameraServer.cs):
// dotnet run --project stubs/SolravioServer
namespace Stubs.SolravioServer;

public static class Program
{
    public static void Main()
    {
        using var server = new CameraServer();
        Console.WriteLine($"Solravio camera stand-in: HTTP http://127.0.0.1:{CameraServer.HttpPort}/, frame stream tcp 127.0.0.1:{CameraServer.StreamPort}; Ctrl+C stops");
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.Wait();
    }
}
