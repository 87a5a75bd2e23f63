// Stand-in for the game server and sign-in service: the console start, `dotnet run -- PORT` (default 5080).
using System.Threading;

internal static class Program
{
    private static void Main(string[] args)
    {
        GameServer server = new GameServer();
        server.Start(args.Length > 0 ? int.Parse(args[0]) : 5080);
        Thread.Sleep(Timeout.Infinite);
    }
}
