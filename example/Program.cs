// The host's start: starts the server stand-in (its clock moving with the simulated time), sets the
// game's settings, registers the scenes, loads the first one and runs frames, reading typed commands.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string scene = "FirstSplash", api = null;
            string data = Path.Combine(Path.GetTempPath(), "wordgame-data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--scene": scene = args[i + 1]; break;
                    case "--api": api = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    default: Console.Error.WriteLine("usage: [--scene NAME] [--api URL] [--data DIR]"); return 2;
                }
            }

            using var server = api == null ? Server.GameServer.Start(0, data) : null;
            if (server != null) server.Clock = () => DateTime.Now.AddSeconds(Time.time);
            Host.Start(api ?? server.Url, data, scene);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                Console.WriteLine(Host.Command(line));
            }
            PlayerPrefs.Save();
            return 0;
        }
    }
}
