// The host's part: sets the settings, registers the scenes and the Resources prefabs, loads the
// first scene, and turns typed commands into what a player's input and Unity's player do.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Host
    {
        /// <summary>Points the game at the server and the data folder, registers the scenes and loads the first.</summary>
        public static void Start(string apiUrl, string dataFolder, string firstScene)
        {
            IxsavelWWW.API_URL = apiUrl.EndsWith("/") ? apiUrl : apiUrl + "/";
            PlayerPrefs.DataFolder = dataFolder;
            Scenes.Register();
            SceneManager.LoadNow(firstScene);
            EnginePlayer.RunUntilIdle();
        }

        /// <summary>Runs one typed command, then frames until every web request is answered and two more simulated seconds pass.</summary>
        public static string Command(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            string result = "";
            switch (words[0])
            {
                case "wait":
                    EnginePlayer.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "look":
                    return Look();
                case "send":
                    var target = Find(words[1]);
                    if (target == null) return "no active object " + words[1];
                    target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null, SendMessageOptions.RequireReceiver);
                    break;
                default:
                    return "commands: tap NAME | hold NAME SECONDS | swipe NAME NAME ... | send NAME METHOD [ARG] | wait SECONDS | look | quit";
            }
            EnginePlayer.RunUntilIdle();
            return result;
        }

        /// <summary>The active object of that name, or of a Parent/Child path.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var go in UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
            {
                if (go.name != parts[parts.Length - 1]) continue;
                var t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match) return go;
            }
            return null;
        }

        /// <summary>The active screen: the scene, and what OnGUI drew.</summary>
        public static string Look()
        {
            var sb = new StringBuilder();
            sb.AppendLine("Scene: " + SceneManager.GetActiveScene().name);
            foreach (var text in GUI.Shown) sb.AppendLine(text);
            return sb.ToString().TrimEnd();
        }
    }
}
