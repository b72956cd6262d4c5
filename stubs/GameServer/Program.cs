// Stands in for the game's UDP server: runs the Server on 127.0.0.1 (port from the first argument, else 11000) until killed.
using System;
using System.Threading;
using ServerClientCommon;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : CONSTANTS.Port;
            Server server = new Server(port);
            server.Log = Console.WriteLine;
            server.Start();
            Console.WriteLine("Game server stand-in listening on 127.0.0.1:{0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
