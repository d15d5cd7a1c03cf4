// The game server stand-in's start: dotnet run --project stubs/Server -- [httpPort] [tcpPort]
using System;

namespace GameServerStub
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8080;
            int tcpPort = args.Length > 1 ? int.Parse(args[1]) : 8888;
            UnityEngine.Debug.Quiet = true;
            new GameServer(httpPort, tcpPort).Run();
        }
    }
}
