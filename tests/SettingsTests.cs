/*
 * Runs the settings, Facebook, data-request, notification, language, invite, messaging-token and
 * rating flows end to end. Each test builds a fresh game and server with Started, drives the UI
 * through text commands on the host, and checks screen text, saved preferences, logged lines and
 * the server's player records. Started seeds preferences that skip consent and onboarding. Its
 * optional callback can prepare the server or preferences before the splash runs. Logs captures
 * every debug log line written during one action, and CloudSession gives the test Facebook user a
 * second server profile so the progress-choice popup appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Task ids whose pre-story is marked seen in Started, so no story chain interrupts the
        /// commands that follow the splash.
        /// </summary>
        static readonly string[] Items = { "sofa", "lamp", "rug", "table", "plant", "clock" };

        /// <summary>A player past onboarding starts the game from the splash, signed out of Facebook.</summary>
        static Game Started(Action<Game> before = null)
        {
            // Reset first so a Facebook login left by an earlier test does not carry over and the
            // player starts signed out.
            FacebookStandIn.Reset();
            var game = new Game();
            // These keys skip the consent popup and the onboarding, so the splash goes straight to
            // the house scene asserted below.
            PlayerPrefs.SetInt("ACCEPTED_GDPR", 1);
            PlayerPrefs.SetInt("META_ONBOARDING_STEP", -1);
            foreach (var id in Items) PlayerPrefs.SetInt("SEEN_PRE_task_" + id, 1);
            // Saved before the host starts, because the host is given this same data folder to
            // read from.
            PlayerPrefs.Save();
            // The callback runs after the defaults are written and before the splash, so it can
            // override the uid or seed the server state the splash will read.
            before?.Invoke(game);
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, "FirstSplash");
            Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
            return game;
        }

        /// <summary>
        /// A command whose reply mentions no active object fails the test at once instead of
        /// silently doing nothing, so a failure shows up where it happens rather than in a later
        /// assertion.
        /// </summary>
        static string Do(string command)
        {
            string result = Example.Host.Command(command);
            Assert.DoesNotContain("no active object", result);
            return result;
        }

        static string Uid { get { return PlayerPrefs.GetString("uid"); } }

        /// <summary>Start, then the to-do popup's settings tab.</summary>
        static void OpenSettings()
        {
            Do("tap PlayButton");
            // The to-do popup may already be open on its own after Play, so the to-do button is
            // tapped only when the popup is not found.
            if (Example.Host.Find("TodoPopup(Clone)") == null) Do("tap TodoButton");
            Do("tap SettingsTabButton");
        }

        static List<string> Logs(Action run)
        {
            var lines = new List<string>();
            // The log type is ignored; messages of every type are collected in the order they are
            // logged.
            Action<LogType, string> add = (t, m) => lines.Add(m);
            Debug.Logged += add;
            // The handler is removed in finally so that a throwing action still leaves the shared
            // Debug.Logged event as it was, while the exception still reaches the test.
            try { run(); } finally { Debug.Logged -= add; }
            return lines;
        }

        /// <summary>Another device has saved the Facebook test user's session on the server, with 999 coins.</summary>
        static void CloudSession(Game game)
        {
            using (var http = new HttpClient())
            {
                // Posting as uid cloud with the test user's Facebook id links that id to a second
                // server player, as if it were saved from another device.
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "uid", "cloud" }, { "fbid", FacebookStandIn.UserId }, { "fb_device", "1" } });
                // Blocks on the response; EnsureSuccessStatusCode throws on a non-success status,
                // so a failed setup stops the test before the splash.
                http.PostAsync(game.Server.Url + "save_facebook_user.php", form).GetAwaiter().GetResult().EnsureSuccessStatusCode();
            }
            // A balance different from the device's lets the progress-choice popup and the chosen
            // outcome be told apart by coins.
            game.Server.Player("cloud").Coins = 999;
        }

        [Fact]
        public void SoundAndMusicTogglesMuteUnmuteAndKeepTheirState()
        {
            using (Started())
            {
                OpenSettings();
                // Checked before tapping, so the later off state is known to come from the taps.
                Assert.Contains("SoundToggleState: on", Example.Host.Look());
                Do("tap SoundToggle");
                Do("tap MusicToggle");
                Assert.Equal(-80f, AudioHandler.Instance.EffectsVolume);
                Assert.Equal(-80f, AudioHandler.Instance.MusicVolume);
                // The mixer's exposed parameter is read as well, so the test covers the value on
                // the mixer and not only the handler's stored property.
                AudioHandler.Instance.audioMixer.GetFloat("MusicVolume", out float music);
                Assert.Equal(-80f, music);

                // The off labels after closing and reopening show that the toggles keep their
                // state beyond the popup that changed them.
                Do("tap CloseButton");
                Do("tap TodoButton");
                Do("tap SettingsTabButton");
                string screen = Example.Host.Look();
                Assert.Contains("SoundToggleState: off", screen);
                Assert.Contains("MusicToggleState: off", screen);

                // Unmuting restores each channel to its own level, effects to 0 and music to -5,
                // not to one shared value.
                Do("tap SoundToggle");
                Do("tap MusicToggle");
                Assert.Equal(0f, AudioHandler.Instance.EffectsVolume);
                Assert.Equal(-5f, AudioHandler.Instance.MusicVolume);
            }
        }

        [Fact]
        public void ThePushToggleTurnsChestNotificationsOffAndOn()
        {
            using (Started())
            {
                OpenSettings();
                Do("tap PushToggle");
                // With the setting off, scheduling a chest push stores no key, which is how the
                // test sees that the push was skipped.
                Assert.False(PushManager.GetPushSetting(PushTypes.Chests));
                PushManager.SchedulePush(PushTypes.Chests, "CHEST_1", "chest", DateTime.Now.AddHours(1));
                Assert.False(PlayerPrefs.HasKey("ANDROID_PUSH_CHEST_1"));

                Do("tap PushToggle");
                Assert.True(PushManager.GetPushSetting(PushTypes.Chests));
                // The push is scheduled one hour ahead, but a little time passes before the delay
                // is logged, so the log reads either just under an hour or exactly 01:00:00.
                var logs = Logs(() => PushManager.SchedulePush(PushTypes.Chests, "CHEST_1", "chest", DateTime.Now.AddHours(1)));
                Assert.True(PlayerPrefs.HasKey("ANDROID_PUSH_CHEST_1"));
                Assert.Contains(logs, l => l.StartsWith("Notification scheduled in 00:59:") || l.StartsWith("Notification scheduled in 01:00:00"));
            }
        }

        [Fact]
        public void TheDailyRewardNotificationIsScheduledForTomorrowNoon()
        {
            using (Started())
            {
                // Opening the settings schedules the daily-reward notification, so its log line is
                // captured around OpenSettings; Single also fails if it is scheduled twice.
                var logs = Logs(() => OpenSettings());
                var line = logs.Single(l => l.StartsWith("Notification scheduled in ") && l.Contains("daily reward"));
                // The delay is the text between the prefix and the message that follows it, parsed
                // as a TimeSpan.
                var delay = TimeSpan.Parse(line.Substring("Notification scheduled in ".Length).Split(": Wordington")[0]);
                // The expected delay is tomorrow at noon minus now: at 15:30 today it is 20:30:00.
                // The one-minute tolerance absorbs the time the test itself takes.
                var expected = DateTime.Today.AddDays(1).AddHours(12) - DateTime.Now;
                Assert.True(Math.Abs((delay - expected).TotalMinutes) < 1, line);
            }
        }

        [Fact]
        public void TheStartScreensConnectLinksFacebook()
        {
            using (var game = Started())
            {
                // The start screen's own connect button, without opening settings, links the
                // signed-in test user to the current uid on the server.
                Do("tap ConnectButton");
                Assert.Equal(1, PlayerPrefs.GetInt("FBConnected", 0));
                Assert.Equal(FacebookStandIn.UserId, game.Server.Player(Uid).FacebookId);
            }
        }

        [Fact]
        public void TheSettingsToggleConnectsAndDisconnects()
        {
            using (var game = Started())
            {
                OpenSettings();
                Do("tap FacebookToggle");
                // The default of 0 means the assertion only passes if the flag was actually
                // written as 1.
                Assert.Equal(1, PlayerPrefs.GetInt("FBConnected", 0));
                Assert.Contains("FacebookToggleState: on", Example.Host.Look());
                Assert.Equal(FacebookStandIn.UserId, game.Server.Player(Uid).FacebookId);

                // The second tap disconnects; the default of 1 below makes a missing key fail, so
                // only an explicitly stored 0 passes.
                Do("tap FacebookToggle");
                Assert.Equal(0, PlayerPrefs.GetInt("FBConnected", 1));
                Assert.Contains("FacebookToggleState: off", Example.Host.Look());
                Assert.Equal("", game.Server.Player(Uid).FacebookId);
            }
        }

        [Fact]
        public void TheFacebookPopupLinksAndCloses()
        {
            using (var game = Started())
            {
                Do("tap PlayButton");
                Do("tap FacebookPopupButton");
                // Linking from the popup both sets the connected flag and closes the popup.
                Do("tap FacebookPopup/ConnectButton");
                Assert.Equal(1, PlayerPrefs.GetInt("FBConnected", 0));
                Assert.Null(Example.Host.Find("FacebookPopup"));
            }
        }

        [Fact]
        public void ChoosingTheCloudSaveReloadsItsProgressAndSkipsOnboarding()
        {
            // CloudSession runs before the splash, so the server already holds a second profile
            // for the test Facebook user when Connect is tapped.
            using (var game = Started(CloudSession))
            {
                Do("tap ConnectButton");
                string screen = Example.Host.Look();
                Assert.Contains("Choose your progress", screen);
                Assert.Contains("Coins: 999", screen);
                // The device uid is read before the choice so it can be compared with the cloud
                // player afterwards.
                string uid = Uid;

                Do("tap YesButton");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
                // The same object means the device uid now resolves to the cloud player's record
                // on the server, not a copy with equal values.
                Assert.Same(game.Server.Player("cloud"), game.Server.Player(uid));
                // The default of 0 makes a missing key fail; the stored -1 is the value the test
                // expects once onboarding is skipped for the loaded profile.
                Assert.Equal(-1, PlayerPrefs.GetInt("ONBOARDING_STEP", 0));
                Assert.Equal(1, PlayerPrefs.GetInt("FBConnected", 0));
                Assert.Equal(999, MetaGameCurrency.instance.Coins);
            }
        }

        [Fact]
        public void ChoosingTheDeviceKeepsItsProgressAndLinksIt()
        {
            using (var game = Started(CloudSession))
            {
                Do("tap ConnectButton");
                Do("tap NoButton");
                // Choosing the device closes the common popup, moves the Facebook link to the
                // device's player, and leaves the cloud player unlinked and separate.
                Assert.Null(Example.Host.Find("CommonPopup(Clone)"));
                Assert.Equal(FacebookStandIn.UserId, game.Server.Player(Uid).FacebookId);
                Assert.Equal("", game.Server.Player("cloud").FacebookId);
                Assert.NotSame(game.Server.Player("cloud"), game.Server.Player(Uid));
                Assert.Equal(225, MetaGameCurrency.instance.Coins);
            }
        }

        [Fact]
        public void ACopyOfMyDataNeedsFacebookThenIsSent()
        {
            using (Started())
            {
                OpenSettings();
                Do("tap UserInfoButton");
                Do("tap ViewButton");
                // Without a Facebook link the request stops at a prompt instead of being sent.
                Assert.Contains("Connect to Facebook first", Example.Host.Look());
                Do("tap OkButton");
                Assert.Null(Example.Host.Find("UserInfoPopup(Clone)"));

                Do("tap FacebookToggle");
                Do("tap UserInfoButton");
                // Both taps run inside Logs so that the analytics event, which must carry the
                // linked Facebook id, is captured.
                var logs = Logs(() => { Do("tap ViewButton"); Do("tap YesButton"); });
                Assert.Contains(logs, l => l.StartsWith("Jallano event: request_data_info") && l.Contains("facebook_id=" + FacebookStandIn.UserId));
                Assert.Contains("Your request has been sent", Example.Host.Look());

                // A request that fails says so.
                Do("tap OkButton");
                // The failure flag is static and shared, so it is cleared in finally even if a tap
                // fails, and later tests send normally.
                Jallano.DataRequestsFailForTests = true;
                try
                {
                    Do("tap UserInfoButton");
                    Do("tap ViewButton");
                    Do("tap YesButton");
                }
                finally { Jallano.DataRequestsFailForTests = false; }
                Assert.Contains("could not be sent", Example.Host.Look());
                // Both checks rule out the popup showing the success text alongside, or instead
                // of, the failure text.
                Assert.DoesNotContain("has been sent", Example.Host.Look());
            }
        }

        [Fact]
        public void RemovingMyDataLogsOutWipesLocalDataAndStartsAgain()
        {
            using (Started())
            {
                OpenSettings();
                Do("tap FacebookToggle");
                // Kept so the test can show that the removal issued a new uid.
                string uid = Uid;
                Do("tap UserInfoButton");
                Do("tap RemoveButton");
                Do("tap YesButton");
                // A successful removal returns to the splash, signs out of Facebook and deletes
                // the consent key, so the consent popup shows again.
                Assert.Equal("FirstSplash", SceneManager.GetActiveScene().name);
                Assert.False(FB.IsLoggedIn);
                Assert.False(PlayerPrefs.HasKey("ACCEPTED_GDPR"));
                Assert.NotEqual(uid, Uid);
                Assert.NotNull(Example.Host.Find("GDPRPopup"));
            }
        }

        [Fact]
        public void AFailedRemovalKeepsTheDataAndSaysSo()
        {
            using (Started())
            {
                OpenSettings();
                string uid = Uid;
                Jallano.DataRequestsFailForTests = true;
                try
                {
                    Do("tap UserInfoButton");
                    Do("tap RemoveButton");
                    Do("tap YesButton");
                }
                finally { Jallano.DataRequestsFailForTests = false; }
                // A failed deletion must leave everything as it was: the same scene, the same uid,
                // and consent still stored.
                Assert.Contains("could not be deleted", Example.Host.Look());
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
                Assert.Equal(uid, Uid);
                Assert.Equal(1, PlayerPrefs.GetInt("ACCEPTED_GDPR", 0));
            }
        }

        [Fact]
        public void ChoosingALanguageReloadsTheGameInIt()
        {
            using (Started())
            {
                OpenSettings();
                Do("tap LanguageButton");
                Do("tap German");
                // Choosing German reloads into the house scene; the locale id held by GameHandler
                // is compared as text.
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
                Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
                Assert.Equal("2", GameHandler.Get("LocaleID"));
            }
        }

        [Fact]
        public void TheInviteTaskSharesALinkAndGives25CoinsOnce()
        {
            using (var game = Started())
            {
                Do("tap PlayButton");
                if (Example.Host.Find("TodoPopup(Clone)") == null) Do("tap TodoButton");
                Do("tap TasksTabButton");
                // The balance is read from the server before the tap, so the reward is checked as
                // a difference of exactly 25 coins.
                long before = game.Server.Player(Uid).Coins;
                var logs = Logs(() => Do("tap InviteRow(Clone)"));
                Assert.Contains(logs, l => l.StartsWith("Jallano share") && l.Contains("https://invite.example/?source=task_list"));
                Assert.Contains(logs, l => l.StartsWith("Jallano event: app_share"));
                Assert.Equal(before + 25, game.Server.Player(Uid).Coins);
                // The default of 1 means the test fails unless the flag was explicitly cleared to
                // 0, the state in which the invite row is absent below.
                Assert.Equal(0, PlayerPrefs.GetInt("CAN_INVITE_TASK", 1));

                // The popup closes after the share; reopening it shows tasks but no invite row, so
                // the reward cannot be taken a second time.
                Assert.Null(Example.Host.Find("TodoPopup(Clone)"));
                Do("tap TodoButton");
                Assert.NotNull(Example.Host.Find("TaskRow(Clone)"));
                Assert.Null(Example.Host.Find("InviteRow(Clone)"));
            }
        }

        [Fact]
        public void TheFirebaseTokenIsSavedWhenTheBackendStarts()
        {
            using (var game = Started())
            {
                // The token is already on the server right after Started, because it is saved
                // while the backend starts during the splash.
                Assert.Equal(Firebase.Messaging.FirebaseMessaging.StandInToken, game.Server.Player(Uid).FirebaseToken);
                var logs = Logs(() => Firebase.Messaging.FirebaseMessaging.Deliver("sender-1"));
                // Single fails if the message is handled, and so logged, more than once.
                Assert.Single(logs, l => l == "Received a new message from: sender-1");

                // After the splash has run again (a language change), a refreshed token is saved once.
                OpenSettings();
                Do("tap LanguageButton");
                Do("tap German");
                // Settle lets the save request finish inside the captured window; Single shows
                // that running the splash again did not save the token twice.
                logs = Logs(() => { Firebase.Messaging.FirebaseMessaging.RefreshToken("fcm-refreshed"); Game.Settle(); });
                Assert.Single(logs, l => l == "Successfully saved token");
                Assert.Equal("fcm-refreshed", game.Server.Player(Uid).FirebaseToken);
            }
        }

        [Fact]
        public void AfterLevel16TheLampsStoryEndsInTheRatePopupWhoseButtonOpensTheStore()
        {
            // Runs the same story twice with the level's order at 16 and then 17, to show that the
            // rate popup appears only above 16.
            foreach (long order in new long[] { 16, 17 })
            {
                // A player with the sofa done and a star plays a level of that order, then buys the lamp.
                using (var game = Started(g =>
                {
                    // This callback runs before the splash, so the host starts with this uid and
                    // the server player seeded here is the one loaded.
                    PlayerPrefs.SetString("uid", "rater");
                    PlayerPrefs.Save();
                    var player = g.Server.Player("rater");
                    (player.Stars, player.LevelIndex) = (1, 1);
                    player.CompletedTodos.Add(new Server.CompletedTodo { TodoId = 1, SelectedType = 1 });
                    // The order of the server level at index 1, the player's level index set
                    // above, is the value the rating rule is tested against.
                    g.Server.Levels[1]["order"] = order;
                }))
                {
                    Do("tap PlayButton");
                    // The to-do popup may open by itself after Play, and it is closed so the
                    // play-level button can be reached.
                    if (Example.Host.Find("TodoPopup(Clone)") != null) Do("tap CloseButton");
                    Do("tap PlayLevelButton");
                    Do("tap PlayPopup(Clone)/PlayButton");
                    Assert.Equal("Scenes/Puzzles/Crossword", SceneManager.GetActiveScene().name);
                    Do("tap BackButton");
                    // Returning from the puzzle may land on the start screen, whose Play button
                    // has to be tapped first.
                    if (Example.Host.Find("PlayButton") != null) Do("tap PlayButton");
                    Do("tap TodoButton");
                    Do("tap TaskRow(Clone)");
                    Do("tap Type2");
                    Do("tap ConfirmButton");
                    // Emma walks to the lamp and speaks her bubble, then tells its story; the rating comes last.
                    Assert.Equal("task_lamp", WorldEmmaTaskChain.ActiveTaskChain.TaskChainID);
                    Assert.Contains("Text: Let there be light!", Example.Host.Look());
                    // After the wait the speech bubble has moved on to the story's next line.
                    Do("wait 3");
                    Assert.Contains("SpeechText: The room looks warm again.", Example.Host.Look());
                    // The rate popup must not appear while the story is still running.
                    Assert.Null(Example.Host.Find("RatePopup(Clone)"));
                    while (Example.Host.Find("EmmaPopup") != null) Do("tap EmmaPopup");
                    // Every story popup has been tapped away before the rating is checked, so the
                    // popup's presence depends only on the level order.
                    Assert.False(WorldEmmaTaskChain.IsRunningTaskchain());
                    Assert.Equal(order > 16, Example.Host.Find("RatePopup(Clone)") != null);
                    // Order 16 ends here; only order 17 goes on to test the rate button.
                    if (order <= 16) continue;

                    var output = new System.IO.StringWriter();
                    var console = Console.Out;
                    Console.SetOut(output);
                    // The store link is printed to the console, so standard output is redirected
                    // around the tap and restored in finally.
                    try { Do("tap RateButton"); } finally { Console.SetOut(console); }
                    Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.ixsavel.wordington", output.ToString());
                    Assert.Null(Example.Host.Find("RatePopup(Clone)"));
                }
            }
        }
    }
}
