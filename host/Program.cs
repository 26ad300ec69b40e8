// The start of Armor Blitz here: does Unity's part (the scenes and assets, the frame loop) and is the device.
// `dotnet run --project host`, with the game server stand-in running (see README.md). It loads UserLoadingScene, then
// reads typed commands on standard input, one a line:
//   show                 the active UI: each element's path, its text, and buttons with their state
//   tap PATH             press that button (PATH: the object's name path from a root, e.g. Canvas/Overworld/Menu/SettingsButton)
//   drag PATH X Y        drag that element to the screen point (X, Y)
//   key NAME             press a key for one frame (e.g. Escape)
//   wait SECONDS         run that much game time
//   quit                 leave
// After each command the host runs frames until the game settles. Errors the game logs are printed as "error: ...".
// Settings: ARMORBLITZ_SERVER_URL (or ARMORBLITZ_SERVER_PORT) the game server, ARMORBLITZ_PLAYER this machine's
// player, ARMORBLITZ_DATA_PATH the data folder (Application.persistentDataPath); ARMORBLITZ_LOG=1 prints every log line.
using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace ArmorBlitz.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            Debug.Echo = Environment.GetEnvironmentVariable("ARMORBLITZ_LOG") == "1";
            UnityEngine.Random.InitState(Environment.TickCount); // as Unity does, from the clock: each start rolls anew

            Scenes.Register();
            Application.LoadLevel(Scenes.UserLoading);
            Device.Settle();
            PrintErrors();
            Console.Out.WriteLine("Armor Blitz is running. Commands: show, tap PATH, drag PATH X Y, key NAME, wait SECONDS, quit");

            string line;
            while (!Device.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                    continue;
                Console.Out.WriteLine("> " + line);
                try
                {
                    Run(line);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("error: " + e.Message);
                }
                PrintErrors();
            }
            return 0;
        }

        static void Run(string line)
        {
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();

            switch (command.ToLowerInvariant())
            {
                case "show":
                    Console.Out.Write(Device.Show());
                    break;
                case "tap":
                    Device.Tap(rest);
                    break;
                case "drag":
                    string[] parts = rest.Split(' ');
                    if (parts.Length < 3)
                        throw new ArgumentException("usage: drag PATH X Y");
                    float x = float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture);
                    float y = float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
                    string path = string.Join(" ", parts, 0, parts.Length - 2);
                    Device.Drag(path, x, y);
                    break;
                case "key":
                    Device.Key(rest);
                    break;
                case "wait":
                    Device.Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "quit":
                    Device.Quit();
                    break;
                case "scene": case "run": DevTools.Command(command.ToLowerInvariant(), rest); break; // developer tools (host/DevTools.cs)
                default:
                    throw new ArgumentException("unknown command: " + command + " (show, tap, drag, key, wait, quit)");
            }
        }

        // the errors the game logged since the last command, one line each
        static void PrintErrors()
        {
            foreach (string error in Debug.Errors)
            {
                string first = error.Substring("Error: ".Length);
                int end = first.IndexOf('\n');
                Console.Out.WriteLine("error: " + (end < 0 ? first : first.Substring(0, end)).TrimEnd());
            }
            Debug.ClearLines();
        }
    }
}
