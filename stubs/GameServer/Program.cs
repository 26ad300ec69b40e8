// Stand-in for the game's server: `dotnet run --project stubs/GameServer -- [--port N] [--data DIR]`.
// Port: --port, else ARMORBLITZ_SERVER_PORT, else 5170 (the game's default). Data folder: --data, else
// ArmorBlitzGameServer under the temp folder. Listens on 127.0.0.1 only; stops on Ctrl+C or SIGTERM.
using System;
using System.IO;
using System.Threading;

namespace ArmorBlitz.GameServer
{
    public static class Program
    {
        public const int DefaultPort = 5170;

        public static int Main(string[] args)
        {
            string portText = Environment.GetEnvironmentVariable("ARMORBLITZ_SERVER_PORT");
            string data = Path.Combine(Path.GetTempPath(), "ArmorBlitzGameServer");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    portText = args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: GameServer [--port N] [--data DIR]");
                    return 2;
                }
            }

            int port = DefaultPort;
            if (!string.IsNullOrEmpty(portText) && (!int.TryParse(portText, out port) || port <= 0 || port > 65535))
            {
                Console.Error.WriteLine("bad port: " + portText);
                return 2;
            }

            SoapServer server = Start(port, data);
            Console.WriteLine("ArmorBlitz game server listening on " + server.Url + " (data: " + Path.GetFullPath(data) + ")");

            ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
            stop.Wait();
            server.Stop();
            return 0;
        }

        // Starts a server on 127.0.0.1:port with its state in dataFolder (also for tests, in-process).
        public static SoapServer Start(int port, string dataFolder)
        {
            SoapServer server = new SoapServer(port, new ServerServices(new ServerState(dataFolder)));
            server.Start();
            return server;
        }
    }
}
