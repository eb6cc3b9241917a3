// Start command for the stand-in runtime server (see RuntimeServer.cs):
//   dotnet run --project stubs/BreezeServer -- [CommandPort=2000] [EventPort=2500] [StreamPort=3000] [Workspace=<dir>]
namespace Stubs.BreezeServer;

public static class Program
{
    public static void Main(string[] args)
    {
        var settings = args.Select(a => a.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1], StringComparer.OrdinalIgnoreCase);
        int Port(string key, int value) => settings.TryGetValue(key, out var text) ? int.Parse(text) : value;
        using var server = new RuntimeServer(Port("CommandPort", 2000), Port("EventPort", 2500), Port("StreamPort", 3000),
            settings.GetValueOrDefault("Workspace"));
        var stop = new ManualResetEvent(false);
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        Console.WriteLine($"Runtime server on 127.0.0.1: commands {server.CommandPort}, events {server.EventPort}, stream {server.StreamPort}; workspace {server.Workspace}. Ctrl+C stops.");
        stop.WaitOne();
    }
}
