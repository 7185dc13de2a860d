using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh game for one test: the server stand-in on its own port, an empty data folder, the host's scenes.</summary>
    public sealed class Game : IDisposable
    {
        public readonly Server.GameServer Server;

        public Game(string scene = null)
        {
            EnginePlayer.Reset();
            Server = global::Server.GameServer.Start();
            string data = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
            if (scene != null) Example.Host.Start(Server.Url, data, scene);
            else
            {
                IxsavelWWW.API_URL = Server.Url;
                PlayerPrefs.DataFolder = data;
            }
        }

        /// <summary>Runs frames until the web requests are answered.</summary>
        public static void Settle() { EnginePlayer.RunUntilIdle(0.5f); }

        public void Dispose()
        {
            EnginePlayer.Reset();
            Server.Dispose();
        }
    }
}
