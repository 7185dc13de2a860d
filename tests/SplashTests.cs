/*
 * Covers the splash scene's start-up paths: the consent popup and its retry, the no-internet popup
 * when the server is unreachable or answers with a web page, and the forced-update popup driven by
 * the server's app settings. Each test changes what the server or the preferences hold, starts or
 * restarts the splash, and checks which popup or scene results.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SplashTests
    {
        /// <summary>
        /// Returns the first loaded object of the type, or null when there is none.
        /// </summary>
        static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

        [Fact]
        public void SplashAsksConsentOnceThenLoadsTheHouse()
        {
            using (var game = new Game("FirstSplash"))
            {
                var gdpr = Find<GDPRPopup>();
                Assert.NotNull(gdpr);
                Assert.Equal("I am 16 years or older", gdpr.ageText.text);
                // A fresh player starts on day 1 of the daily rewards.
                Assert.Equal(1, TodoListDailyRewardTab.CurrentDay);

                // One toggle off: OK shows the hand over it and the splash waits.
                Example.Host.Command("tap FirstToggle");
                Example.Host.Command("tap OkButton");
                Assert.Equal("FirstSplash", SceneManager.GetActiveScene().name);
                Assert.NotNull(Find<GDPRPopup>());

                // Turning the toggle back on and confirming lets the splash continue to the house,
                // with the start screen shown and consent stored.
                Example.Host.Command("tap FirstToggle");
                Example.Host.Command("tap OkButton");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
                Assert.True(UIHandler.Instance.startScreen.activeSelf);
                Assert.Equal(1, PlayerPrefs.GetInt("ACCEPTED_GDPR"));

                // A second start goes straight to the house.
                game.Restart("FirstSplash");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void WithoutTheServerTheNoInternetPopupRestartsTheSplash()
        {
            using (var game = new Game())
            {
                // The engine is reset before starting on an address with no server listening, so
                // only the failed registration decides what shows.
                EnginePlayer.Reset();
                Example.Host.Start("http://127.0.0.1:1/", PlayerPrefs.DataFolder, "FirstSplash");
                Assert.NotNull(Find<SplashInternetPopup>());
                Assert.Null(Find<GDPRPopup>());
                // Restarting reloads the splash, which fails the same way and shows the popup
                // again.
                Example.Host.Command("tap RestartButton");
                Assert.Equal("FirstSplash", SceneManager.GetActiveScene().name);
                Assert.NotNull(Find<SplashInternetPopup>());

                // A network's sign-in page instead of the server is no registration either.
                PlayerPrefs.SetString("uid", "kept");
                PlayerPrefs.Save();
                // Game.Answering serves that HTML page, and its first prefix is used as the server
                // address.
                using (var page = Game.Answering("<html><body>Sign in to this network</body></html>"))
                {
                    EnginePlayer.Reset();
                    Example.Host.Start(page.Prefixes.First(), PlayerPrefs.DataFolder, "FirstSplash");
                    Assert.NotNull(Find<SplashInternetPopup>());
                }
            }
        }

        [Fact]
        public void AForcedNewerVersionStopsAtTheUpdatePopup()
        {
            using (var game = new Game())
            {
                // With force_android set and a server version of 2.0, the splash stops at the
                // update popup before consent.
                game.Server.AppSettings["force_android"] = 1;
                game.Server.AppSettings["android_version"] = "2.0";
                game.Restart("FirstSplash");
                var update = Find<ForceUpdatePopup>();
                Assert.Equal("https://play.example/word-game", update.StoreUrl);
                Assert.Null(Find<GDPRPopup>());
                var printed = new System.IO.StringWriter();
                var console = System.Console.Out;
                System.Console.SetOut(printed);
                // The store link is printed to the console, which is captured for the tap and
                // restored in finally.
                try { Example.Host.Command("tap UpdateButton"); } finally { System.Console.SetOut(console); }
                Assert.Contains("OpenURL: https://play.example/word-game", printed.ToString());

                // The same version as the game's, written with more parts, is not forced.
                game.Server.AppSettings["android_version"] = Application.version + ".0";
                game.Restart("FirstSplash");
                // With no forced update the splash goes on to the consent popup, because consent
                // was never given in this game.
                Assert.Null(Find<ForceUpdatePopup>());
                Assert.NotNull(Find<GDPRPopup>());
            }
        }
    }
}
