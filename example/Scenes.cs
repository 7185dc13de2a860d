// The scene builders: short code that creates each scene's root objects with their components and
// sets the references a Unity scene would hold.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Scenes
    {
        public static void Register()
        {
            SceneManager.Register("BackendTest", BackendTest);
        }

        /// <summary>The backend test screen, with the achievements it reports to and the meta game's owner, whose currency the to-do completion reads.</summary>
        static void BackendTest()
        {
            var test = new GameObject("BackendTest");
            test.AddComponent<AchievementsManager>();
            test.AddComponent<BackendTest>();
            var meta = new GameObject("MetaGameManager");
            meta.AddComponent<MetaGameCurrency>();
            meta.AddComponent<MetaGameOnboarding>();
            meta.AddComponent<MetaGameManager>();
        }
    }
}
