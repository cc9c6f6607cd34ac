// A stand-in for the game's web server, written from the game's callers.
// Usage: dotnet run --project stubs/GameServer -- [port]   (default port 8085)
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8085;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GameServer [port]");
                return 2;
            }
            Server server = new Server(port);
            server.Start();
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { done.Set(); };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
