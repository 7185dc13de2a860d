/*
 * Checks the to-do task list end to end: listing the server's tasks, spending stars on a task and
 * choosing its look, refusals from the server, the play popup that leads to a puzzle, the daily
 * reward, the night and morning that open the dining room, and the final to-be-continued restart.
 * Started gives a fresh player past consent and onboarding, standing in the house scene. EarnStars
 * and the direct backend calls change the server state without the UI, with Game.Settle after each
 * call so its callback has run before the result is read. Restarts through the splash make the
 * house reload from that server state.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class TodoTests
    {
        /// <summary>
        /// Each task's pre-story is marked seen so no story plays when the house opens; only the
        /// post-story after a purchase runs.
        /// </summary>
        static readonly string[] Items = { "sofa", "lamp", "rug", "table", "plant", "clock" };

        /// <summary>A player past onboarding who has seen every task's story starts the game from the splash.</summary>
        internal static Game Started()
        {
            var game = new Game();
            PlayerPrefs.SetInt("ACCEPTED_GDPR", 1);
            PlayerPrefs.SetInt("META_ONBOARDING_STEP", -1);
            foreach (var id in Items) PlayerPrefs.SetInt("SEEN_PRE_task_" + id, 1);
            PlayerPrefs.Save();
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, "FirstSplash");
            Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
            return game;
        }

        /// <summary>Wins levels on the server (a star each), then the HUD syncs.</summary>
        static void EarnStars(int stars)
        {
            for (int i = 0; i < stars; i++)
            {
                CurrentLevelResults level = null;
                // Each pass fetches the current level, which moves on after every saved win, so
                // the loop wins consecutive levels.
                WordMemoriesBackend.GetCurrentLevel(l => level = l);
                Game.Settle();
                bool saved = false;
                // The win is saved with 0 and must succeed; a failed save stops the test at the
                // assert instead of leaving the star count short.
                WordMemoriesBackend.SaveLevelResults(level.LevelId, 0, (ok, r) => saved = ok);
                Game.Settle();
                Assert.True(saved);
            }
            // Syncs the HUD's currency from the server once all wins are saved, so the HUD shows
            // the new stars.
            MetaGameCurrency.instance.Sync(null, true);
            Game.Settle();
        }

        static UserMetaGameCurrency ServerCurrency()
        {
            UserMetaGameCurrency currency = null;
            // Reads the balance straight from the server, so assertions can tell it apart from
            // what the HUD shows.
            WordMemoriesBackend.GetUserMetaGameCurrency(c => currency = c);
            Game.Settle();
            return currency;
        }

        static string Do(string command)
        {
            string result = Example.Host.Command(command);
            Assert.DoesNotContain("no active object", result);
            return result;
        }

        /// <summary>Start, then the to-do popup's task tab (the day's reward opens the popup on its daily tab first).</summary>
        static void OpenTasks()
        {
            Do("tap PlayButton");
            // Play may open the popup on the daily tab by itself; the tasks tab button is tapped
            // only when it is present.
            if (Example.Host.Find("TodoPopup(Clone)") == null) Do("tap TodoButton");
            if (Example.Host.Find("TasksTabButton") != null) Do("tap TasksTabButton");
        }

        [Fact]
        public void TheListShowsTheServersTasksWithTheirStarPrices()
        {
            using (Started())
            {
                OpenTasks();
                string screen = Example.Host.Look();
                // Carriage returns are stripped so the name and price lines match whatever the
                // line endings are.
                Assert.Contains("TaskName: Fix the sofa\nTaskPrice: 1", screen.Replace("\r", ""));
                Assert.Contains("TaskName: Lay a new rug\nTaskPrice: 2", screen.Replace("\r", ""));
                Assert.False(Example.Host.Find("NoTodoItems") != null);
            }
        }

        [Fact]
        public void AnEmptyListShowsTheOutOfContentState()
        {
            using (Started())
            {
                // Nine stars are earned first so the completions below do not fail for lack of
                // stars.
                EarnStars(9);
                // Each round completes whatever tasks the server lists at that moment; the second
                // round takes the tasks listed only after the first round is done.
                for (int round = 0; round < 2; round++)
                {
                    UserMetaGameTodo todo = null;
                    WordMemoriesBackend.GetUserMetaGameTodo(t => todo = t);
                    Game.Settle();
                    // Every completion must report Success, which the callback asserts.
                    foreach (var item in todo.Items) item.Complete(1, 0, r => Assert.Equal(UserMetaGameCompleteTodoResultType.Success, r));
                    Game.Settle();
                }
                OpenTasks();
                Assert.NotNull(Example.Host.Find("NoTodoItems"));
                Assert.DoesNotContain("TaskName: Fix", Example.Host.Look());
            }
        }

        [Fact]
        public void SpendingStarsCompletesTheTaskWithTheChosenLookAndARestartKeepsIt()
        {
            string data;
            long coins;
            using (Started())
            {
                // Two stars: one to buy the sofa, and one to show the refund and the balance
                // afterwards.
                EarnStars(2);
                OpenTasks();
                Do("tap TaskRow(Clone)");
                // The star has flown, Emma stands at the sofa and the variant popup offers three looks.
                Assert.Equal(1L, MetaGameCurrency.instance.Stars);
                // The HUD text drops too, because the star is taken before the look is chosen.
                Assert.Equal("1", UIHandler.Instance.starsText.text);
                Assert.NotNull(Example.Host.Find("ObjectTypePopup(Clone)"));
                Assert.NotNull(Example.Host.Find("Type3"));
                // Closing the looks gives the star back, and the task can still be bought.
                Do("tap ObjectTypePopup(Clone)/CloseButton");
                // Back to 2 after the close, so a cancelled choice costs nothing.
                Assert.Equal("2", UIHandler.Instance.starsText.text);
                Do("tap TodoButton");
                Do("tap TaskRow(Clone)");
                Do("tap Type2");
                Do("tap ConfirmButton");
                var sofa = HouseHandler.instance.GetObject("sofa");
                // Type2 maps to the SECOND look; the server now holds one star, the other having
                // paid for the sofa.
                Assert.Equal(HouseRoomObject.Type.SECOND, sofa.SelectedType);
                Assert.Equal(1L, ServerCurrency().Stars);
                // The post chain tells the sofa's story.
                Assert.Equal("task_sofa", WorldEmmaTaskChain.ActiveTaskChain.TaskChainID);
                while (Example.Host.Find("EmmaPopup") != null) Do("tap EmmaPopup");

                // Once bought, the sofa leaves the list and the lamp task appears.
                Do("tap TodoButton");
                Assert.DoesNotContain("Fix the sofa", Example.Host.Look());
                Assert.Contains("Replace the lamp", Example.Host.Look());

                // The prefs are saved, and the folder and coins kept, so the next game restarted
                // on the same folder can be compared with this one.
                PlayerPrefs.Save();
                data = PlayerPrefs.DataFolder;
                coins = MetaGameCurrency.instance.Coins;
            }
            // A restart of the app and the server on the same folder keeps the look, the coins, the star and the level.
            using (var game = new Game("FirstSplash", data))
            {
                Assert.Equal(HouseRoomObject.Type.SECOND, HouseHandler.instance.GetObject("sofa").SelectedType);
                Assert.Equal(coins, MetaGameCurrency.instance.Coins);
                Assert.Equal(1L, MetaGameCurrency.instance.Stars);
                // The level index is 2 after the two wins earned above.
                Assert.Equal(2, game.Server.Player(PlayerPrefs.GetString("uid")).LevelIndex);
                Do("tap PlayButton");
                Do("tap TodoButton");
                Assert.DoesNotContain("Fix the sofa", Example.Host.Look());
            }
        }

        [Fact]
        public void AnUnsuccessfulPurchaseOrChangeOfALookAnswersOnceAndTheLookCanBeBoughtAgain()
        {
            using (Started())
            {
                EarnStars(1);
                OpenTasks();
                Do("tap TaskRow(Clone)");
                Do("tap Type2");
                // The real API URL is kept so it can be put back after each refused call.
                string api = IxsavelWWW.API_URL;
                var refusals = new System.Collections.Generic.List<string>();
                // Only log lines about a refused keep are counted, so the test can check that each
                // refusal is reported once.
                System.Action<LogType, string> add = (t, m) => { if (m.Contains("did not keep")) refusals.Add(m); };
                Debug.Logged += add;
                try
                {
                    // This listener answers every request with success false.
                    using (var page = Game.Answering("{\"success\":false}"))
                    {
                        // Pointing the API at the listener makes only the next confirm be refused;
                        // the URL is restored straight after it.
                        IxsavelWWW.API_URL = page.Prefixes.First();
                        Do("tap ConfirmButton");
                        IxsavelWWW.API_URL = api;
                        Assert.Single(refusals);
                        // One refusal is logged and the server still holds the star, so the
                        // refused purchase spent nothing.
                        Assert.Equal(1L, ServerCurrency().Stars);
                        // The same look is confirmed again against the real server, and this time
                        // it succeeds and spends the star.
                        Do("tap ConfirmButton");
                        Assert.Equal(0L, ServerCurrency().Stars);
                        while (Example.Host.Find("EmmaPopup") != null) Do("tap EmmaPopup");

                        // The bought sofa's next look, refused by the server, is refused once.
                        Do("hold sofa 1");
                        Do("tap Type3");
                        // The look change is refused the same way; the count rising to 2 shows
                        // exactly one report for it.
                        IxsavelWWW.API_URL = page.Prefixes.First();
                        Do("tap ConfirmButton");
                        IxsavelWWW.API_URL = api;
                        Assert.Equal(2, refusals.Count);
                    }
                }
                finally { Debug.Logged -= add; }
            }
        }

        [Fact]
        public void PlayPopupGoesOnToThePuzzleWhoseWinOpensTheTodoListAndCancelGoesBack()
        {
            using (Started())
            {
                OpenTasks();
                Do("tap TaskRow(Clone)");
                // With no stars the task opens the play popup instead of the looks, sets starGoal
                // to 1 and raises the loading curtain.
                Assert.Null(Example.Host.Find("TodoPopup(Clone)"));
                Assert.NotNull(Example.Host.Find("PlayPopup(Clone)"));
                Assert.Equal(1, BasePuzzleHandler.starGoal);
                Assert.Equal(1f, LoadingHandler.instance.curtain.alpha);
                Assert.Equal(0L, ServerCurrency().Stars);

                // Cancel lowers the curtain and stays in the house.
                Do("tap CancelButton");
                Assert.Null(Example.Host.Find("PlayPopup(Clone)"));
                Assert.Equal(0f, LoadingHandler.instance.curtain.alpha);
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);

                Do("tap TodoButton");
                Do("tap TaskRow(Clone)");
                Do("tap PlayButton");
                Assert.Equal("Scenes/Puzzles/Crossword", SceneManager.GetActiveScene().name);
                Assert.NotNull(LoadingHandler.instance);

                // The won star reaches the task's goal: back in the house the to-do list opens, without the start screen.
                foreach (var word in new[] { "cat", "act", "cats", "cast", "scat" }) PuzzleTests.Swipe(word);
                // The wait lets the win screen appear before Continue is tapped.
                Do("wait 2");
                Do("tap ContinueButton");
                Assert.NotNull(Example.Host.Find("TodoPopup(Clone)"));
                Assert.Null(Example.Host.Find("StartScreen"));
            }
        }

        [Fact]
        public void TheDaysRewardIsClaimedOnceAndItsCoinsAreOnTheServer()
        {
            using (var game = Started())
            {
                Do("tap PlayButton");
                // The first Play of the day opens the popup on the daily reward tab by itself.
                Assert.NotNull(Example.Host.Find("DailyRewardTab"));
                var days = Object.FindObjectsOfType<TodoListDailyRewardDay>();
                Assert.Equal(7, days.Length);
                // 200 is the starting balance, without the reward yet.
                Assert.Equal("200", UIHandler.Instance.coinsText.text);
                // Closed unclaimed and opened again by hand, the tab still shows the balance without the reward.
                Do("tap TodoPopup(Clone)/CloseButton");
                Do("tap TodoButton");
                Do("tap DailyRewardTabButton");
                Assert.Equal("200", UIHandler.Instance.coinsText.text);

                Do("tap ClaimButton");
                // Claiming adds 25, giving 225 in the HUD and on the server.
                Assert.Equal(225L, MetaGameCurrency.instance.Coins);
                Assert.Equal(225L, ServerCurrency().Coins);

                // The tab opened again shows the day claimed, with nothing left to claim.
                Do("tap TasksTabButton");
                Do("tap DailyRewardTabButton");
                // No claim button remains, so the tab offers no second claim.
                Assert.Null(Example.Host.Find("ClaimButton"));
                // After the wait the balance is still 225, so nothing is added a second time in
                // the background.
                Do("wait 2");
                Assert.Equal(225L, MetaGameCurrency.instance.Coins);
                Assert.Equal(225L, ServerCurrency().Coins);
                Assert.Equal("225", UIHandler.Instance.coinsText.text);

                // A later start the same day shows the week with the day claimed.
                game.Restart("FirstSplash");
                Do("tap PlayButton");
                // On the later start the popup does not open by itself, since the day is already
                // claimed.
                Assert.Null(Example.Host.Find("TodoPopup(Clone)"));
                Do("tap TodoButton");
                Do("tap DailyRewardTabButton");
                Assert.Equal(7, Object.FindObjectsOfType<TodoListDailyRewardDay>().Length);
                Assert.Contains("DayState: Claimed\nDayName: Day 1", Example.Host.Look().Replace("\r", ""));
                Assert.Null(Example.Host.Find("ClaimButton"));
                Assert.Equal("225", UIHandler.Instance.coinsText.text);
            }
        }

        [Fact]
        public void TheLivingRoomsLastTaskBringsNightAndMorningAndOpensTheDiningRoom()
        {
            using (var game = Started())
            {
                EarnStars(4);
                // Completes the named task directly on the server, or none when given null, then
                // restarts through the splash so the house reloads from the server's state.
                void Load(string done)
                {
                    UserMetaGameTodo todo = null;
                    WordMemoriesBackend.GetUserMetaGameTodo(t => todo = t);
                    Game.Settle();
                    if (done != null) todo.Items.First(i => i.ItemId == done).Complete(1, 0, r => Assert.Equal(UserMetaGameCompleteTodoResultType.Success, r));
                    Game.Settle();
                    game.Restart("FirstSplash");
                }
                // The lamp as the current task lights the house in the evening.
                Load("sofa");
                Assert.Contains("Time of day: Evening", Example.Host.Look());
                Load("lamp");
                // With the lamp done, the dining room is still shown under its locked cover.
                Assert.Contains("DiningRoom/LockedCover", Example.Host.Look());

                // The rug, the living room's last task: its story ends in the night, then morning comes and the dining room opens.
                OpenTasks();
                Do("tap TaskRow(Clone)");
                Do("tap Type1");
                Do("tap ConfirmButton");
                // Taps the story popups or waits, up to 15 steps, until night falls; the bound
                // means a missing night fails at the assert instead of hanging.
                for (int i = 0; i < 15 && !Example.Host.Look().Contains("Time of day: Night"); i++) Example.Host.Command(Example.Host.Find("EmmaPopup") != null ? "tap EmmaPopup" : "wait 1");
                Assert.Contains("Time of day: Night", Example.Host.Look());
                // Up to 30 one-second waits for the morning that removes the locked cover.
                for (int i = 0; i < 30 && Example.Host.Look().Contains("LockedCover"); i++) Do("wait 1");
                Assert.Contains("Time of day: Day", Example.Host.Look());
                Assert.DoesNotContain("LockedCover", Example.Host.Look());
                // The table in the newly opened room can now be tapped.
                Do("tap table");
                Assert.Contains("Text: The table wobbles.", Example.Host.Look());

                // A later load keeps it open.
                Load(null);
                // After a reload the room is still unlocked, so the unlock is kept in the loaded
                // state and not only shown by the transition.
                Assert.True(HouseHandler.instance.GetObject("table").ParentHouseRoom.Unlocked);
                Assert.DoesNotContain("LockedCover", Example.Host.Look());
            }
        }

        [Fact]
        public void TheLastStoryChainEndsInToBeContinuedWhichStartsAgain()
        {
            using (var game = Started())
            {
                // Every task but the clock is done.
                EarnStars(9);
                // Two rounds complete every listed task except the clock, leaving it the only
                // task.
                for (int round = 0; round < 2; round++)
                {
                    UserMetaGameTodo todo = null;
                    WordMemoriesBackend.GetUserMetaGameTodo(t => todo = t);
                    Game.Settle();
                    // The callbacks are ignored here; the restart and the purchase below show
                    // whether the state is right.
                    foreach (var item in todo.Items.Where(i => i.ItemId != "clock")) item.Complete(1, 0, r => { });
                    Game.Settle();
                }
                // The restart loads the house with only the clock left.
                game.Restart("FirstSplash");
                string uid = PlayerPrefs.GetString("uid");

                OpenTasks();
                Do("tap TaskRow(Clone)");
                Do("tap Type1");
                Do("tap ConfirmButton");
                // Up to 15 steps, tapping story popups or waiting two seconds, until the
                // to-be-continued popup appears; the assert prints the screen if it never does.
                for (int i = 0; i < 15 && Example.Host.Find("ToBeContinuedPopup(Clone)") == null; i++) Example.Host.Command(Example.Host.Find("EmmaPopup") != null ? "tap EmmaPopup" : "wait 2");
                Assert.True(Example.Host.Find("ToBeContinuedPopup(Clone)") != null, Example.Host.Look());

                // Restarting from that popup wipes consent and issues a new uid, as for a new
                // player.
                Do("tap RestartButton");
                Assert.Equal("FirstSplash", SceneManager.GetActiveScene().name);
                Assert.Equal(0, PlayerPrefs.GetInt("ACCEPTED_GDPR"));
                Assert.NotEqual(uid, PlayerPrefs.GetString("uid"));
            }
        }
    }
}
