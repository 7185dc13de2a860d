using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh game for one test: the server stand-in on its own port, an empty data folder, the host's scenes.</summary>
    public sealed class Game : IDisposable
    {
        public readonly Server.GameServer Server;

        /// <summary>The game's static fields as a fresh start of the app has them, taken when the tests load.</summary>
        static List<(FieldInfo field, object value)> freshStatics;

        [ModuleInitializer]
        internal static void RememberFreshStatics()
        {
            freshStatics = typeof(WordMemoriesBackend).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters && !t.Name.Contains("<"))
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral && !f.IsInitOnly)
                .Select(f => (f, f.GetValue(null))).ToList();
        }

        /// <summary>A game on a fresh data folder, or a restart on the folder a game before left (PlayerPrefs and the server's players).</summary>
        public Game(string scene = null, string data = null)
        {
            EnginePlayer.Reset();
            data ??= Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
            Server = global::Server.GameServer.Start(0, data);
            Server.Clock = () => DateTime.Now.AddSeconds(Time.time);
            if (scene != null) Example.Host.Start(Server.Url, data, scene);
            else
            {
                IxsavelWWW.API_URL = Server.Url;
                PlayerPrefs.DataFolder = data;
            }
        }

        /// <summary>A web server on a free loopback port that answers every request with this body (its address is Prefixes.First()).</summary>
        public static HttpListener Answering(string body)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var page = new HttpListener();
            page.Prefixes.Add("http://127.0.0.1:" + port + "/");
            page.Start();
            new System.Threading.Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = page.GetContext();
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return page;
        }

        /// <summary>Runs frames until the web requests are answered.</summary>
        public static void Settle() { EnginePlayer.RunUntilIdle(0.5f); }

        /// <summary>Quits and starts the app again on the same server and data folder, with fresh statics.</summary>
        public void Restart(string scene)
        {
            PlayerPrefs.Save();
            EnginePlayer.Reset();
            foreach (var (field, value) in freshStatics) field.SetValue(null, value);
            Example.Host.Start(Server.Url, PlayerPrefs.DataFolder, scene);
        }

        /// <summary>Ends the game; the next one starts as the app does, with fresh statics.</summary>
        public void Dispose()
        {
            EnginePlayer.Reset();
            Server.Dispose();
            foreach (var (field, value) in freshStatics) field.SetValue(null, value);
            Facebook.Unity.FacebookStandIn.Reset();
        }
    }
}
