using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class RewardTests
    {
        /// <summary>
        /// One uid shared by Started, ServerCoins and Achievement, so they all address the same
        /// server player.
        /// </summary>
        const string Uid = "rewarder";
        static readonly string[] Items = { "sofa", "lamp", "rug", "table", "plant", "clock" };

        /// <summary>A player past onboarding, whose server state the setup prepares, starts from the splash; the day's reward popup is closed.</summary>
        static Game Started(Action<Game> setup = null)
        {
            var game = new Game();
            PlayerPrefs.SetString("uid", Uid);
            PlayerPrefs.SetInt("ACCEPTED_GDPR", 1);
            PlayerPrefs.SetInt("META_ONBOARDING_STEP", -1);
            foreach (var id in Items) PlayerPrefs.SetInt("SEEN_PRE_task_" + id, 1);
            // setup runs before Save and Start, so its PlayerPrefs and server changes are in place
            // when the app boots.
            if (setup != null) setup(game);
            PlayerPrefs.Save();
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, "FirstSplash");
            Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
            // The popup does not always open, so it is closed only when found; otherwise Do would
            // fail the test.
            if (Example.Host.Find("TodoPopup(Clone)") != null) Do("tap TodoPopup(Clone)/CloseButton");
            return game;
        }

        static string Do(string command)
        {
            string result = Example.Host.Command(command);
            // The host reports a tap on a missing or inactive object with this phrase instead of
            // throwing, and this check makes such a tap fail the test.
            Assert.DoesNotContain("no active object", result);
            return result;
        }

        static string Text(string name) { return Example.Host.Find(name).GetComponent<TMPro.TMP_Text>().text; }
        static long ServerCoins(Game game) { return game.Server.Player(Uid).Coins; }
        static void Achievement(Game game, long id, long value, bool claimed = false)
        {
            var p = game.Server.Player(Uid).Achievement(id);
            (p.Value, p.Completed, p.Claimed) = (value, claimed || value >= new[] { 0L, 10, 3, 5 }[id], claimed);
        }

        [Fact]
        public void TheFirstChestOpensWithItsCoinsAndTheNextChestCountsDown()
        {
            using (var game = Started())
            {
                long before = ServerCoins(game);
                Do("tap ChestsButton");
                // Before the first claim, the label shows the localized ClaimChest text.
                Assert.Equal(GameHandler.Get("ClaimChest"), Text("Chest1Time"));
                Do("tap DailyRewardPopup(Clone)/Chest1");
                Assert.NotNull(Example.Host.Find("ChestPopup"));
                // Tapping the chest credits its 25 coins on the server at once, before the popup
                // is opened.
                Assert.Equal(before + 25, ServerCoins(game));

                Do("tap OpenChestButton");
                string opened = Example.Host.Look();
                Assert.Contains("ChestGoldAmount: +25", opened);
                Do("wait 5");
                Assert.Null(Example.Host.Find("ChestPopup"));
                Assert.Equal(ServerCoins(game) + "", Text("Coins"));
                Assert.Equal("Opened", Text("Chest1Opened"));
                // TMP rich text for a countdown of 1 hour 59 minutes, just under the two hours
                // that the next test waits out.
                Assert.StartsWith("1<size=80%>H</size> 59", Text("Chest2Time"));
                Assert.Equal(1, PlayerPrefs.GetInt("CHEST_ACTIVE"));
            }
        }

        [Fact]
        public void AWaitingChestIsOffAndOpensWithItsCoinsOnceItsTimeHasCome()
        {
            using (var game = Started())
            {
                Do("tap ChestsButton");
                Do("tap DailyRewardPopup(Clone)/Chest1");
                Do("tap OpenChestButton");
                Do("tap CollectButton");
                long before = ServerCoins(game);
                // cells[1], the second chest, cannot be tapped while its countdown runs.
                Assert.False(UnityEngine.Object.FindObjectOfType<DailyRewardPopup>().cells[1].button.interactable);

                // Two hours on, the second chest opens with its coins.
                Do("wait 7200");
                Assert.Equal("Claim!", Text("Chest2Time"));
                Do("tap DailyRewardPopup(Clone)/Chest2");
                Do("tap OpenChestButton");
                Do("tap CollectButton");
                Assert.Equal(before + 50, ServerCoins(game));
                Assert.Equal(ServerCoins(game) + "", Text("Coins"));
            }
        }

        [Fact]
        public void AChestsCountdownStartsOnceTheServerGrantsItAndSurvivesARegionChange()
        {
            // Saved and restored in finally, so the region change does not carry over to other
            // tests.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                // This server unlock time, an hour ahead, keeps the first chest locked.
                using (var game = Started(g => g.Server.PlayerRewards(Uid).ChestUnlock[1] = DateTime.Now.AddHours(1)))
                {
                    // The server has not unlocked the first chest yet: it stays to claim.
                    Do("tap ChestsButton");
                    Do("tap DailyRewardPopup(Clone)/Chest1");
                    Assert.Null(Example.Host.Find("ChestPopup"));
                    // The -1 default shows that the key was never written.
                    Assert.Equal(-1, PlayerPrefs.GetInt("CHEST_ACTIVE", -1));
                    Assert.Equal(GameHandler.Get("ClaimChest"), Text("Chest1Time"));

                    // Granted, the next chest's countdown reads the same after the device's region changes.
                    game.Server.PlayerRewards(Uid).ChestUnlock[1] = DateTime.MinValue;
                    Do("tap DailyRewardPopup(Clone)/Chest1");
                    Do("tap OpenChestButton");
                    Do("tap CollectButton");
                    Do("tap DailyRewardPopup(Clone)/CloseButton");
                    // The countdown started under en-US must still read 1 H 59 under de-DE.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    Do("tap ChestsButton");
                    Assert.StartsWith("1<size=80%>H</size> 59", Text("Chest2Time"));
                }
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void TheDailyChestOpensAfterFiveLevelsWithCoinsAndARoomItem()
        {
            using (var game = Started(g =>
            {
                // Written in the invariant culture, a minute in the past, so the unlock time has
                // already passed.
                PlayerPrefs.SetString("DAILY_CHEST_UNLOCK_DATE", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetInt("DAILY_MEMORIES_PLAYED", 4);
                g.Server.PlayerRewards(Uid).LevelsSinceDailyChest = 4;
            }))
            {
                Do("tap ChestsButton");
                Assert.Equal("4/5", Text("DailyChestText"));
                long before = ServerCoins(game);
                // The cell is claimed directly while only 4 of 5 levels are played, and nothing
                // may happen: no popup, no coins and an unchanged counter. Game.Settle runs before
                // the asserts so that any request has finished.
                UnityEngine.Object.FindObjectOfType<DailyRewardPopup>().dailyCell.Claim();
                Game.Settle();
                Assert.Null(Example.Host.Find("ChestPopup"));
                Assert.Equal(before, ServerCoins(game));
                Assert.Equal(4, PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED"));
                Assert.Equal("4/5", Text("DailyChestText"));
                Do("tap DailyRewardPopup(Clone)/CloseButton");

                // The fifth level.
                PlayerPrefs.SetInt("DAILY_MEMORIES_PLAYED", 5);
                PlayerPrefs.SetString("DAILY_CHEST_UNLOCK_DATE", DateTime.Now.AddMinutes(-1).ToString(CultureInfo.InvariantCulture));
                // The device and the server both count 5 levels.
                game.Server.PlayerRewards(Uid).LevelsSinceDailyChest = 5;
                Do("tap ChestsButton");
                Assert.Equal(GameHandler.Get("ClaimChest"), Text("DailyChestText"));
                Do("tap DailyRewardPopup(Clone)/DailyChest");
                Assert.Equal(before + 75, ServerCoins(game));
                // The claim credits 75 coins and resets the device's level counter to 0.
                Assert.Equal(0, PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED"));
                Do("tap OpenChestButton");
                string opened = Example.Host.Look();
                Assert.Contains("ChestGoldAmount: +75", opened);
                Assert.Contains("ChestItemName: New room item", opened);
                Do("wait 5");
                Assert.Equal(ServerCoins(game) + "", Text("Coins"));
            }
        }

        [Fact]
        public void SolvingAWordAdvancesAnAchievementWithAFlyInAndTheCompletedOneIsClaimedForItsCoins()
        {
            // Achievement 1 starts one word short of its goal of 10.
            using (var game = Started(g => Achievement(g, 1, 9)))
            {
                Do("tap AchievementsButton");
                Assert.Equal("9/10", Text("Progress1"));
                Assert.Null(Example.Host.Find("ClaimButton1"));

                // One solved word brings it to 10/10, shows a progress badge under HUD for less
                // than two seconds, and turns the icon gold while a claim is waiting.
                AchievementsManager.Instance.SolvedWord("sofa", false);
                EnginePlayer.RunUntilIdle(0.2f);
                Assert.NotNull(Example.Host.Find("HUD/AchievementProgress(Clone)"));
                Do("wait 2");
                Assert.Null(Example.Host.Find("HUD/AchievementProgress(Clone)"));
                Assert.Equal("10/10", Text("Progress1"));
                Assert.NotNull(Example.Host.Find("AchievementsIconGold"));

                long before = ServerCoins(game);
                Do("tap ClaimButton1");
                Do("wait 3");
                Assert.Equal(before + 25, ServerCoins(game));
                Assert.Equal("Claimed", Text("Claimed1"));
                Assert.Equal(ServerCoins(game) + "", Text("Coins"));
                Assert.NotNull(Example.Host.Find("AchievementsIcon"));
            }
        }

        [Fact]
        public void ThreeClaimedAchievementsOpenTheGroupChest()
        {
            // Achievements 1 and 2 are claimed, and 3 is completed but not claimed, since 5 meets
            // its goal of 5. That gives 2/3 and no chest button.
            using (var game = Started(g => { Achievement(g, 1, 10, true); Achievement(g, 2, 3, true); Achievement(g, 3, 5); }))
            {
                Do("tap AchievementsButton");
                Assert.Equal("2/3", Text("GroupProgress"));
                Assert.Null(Example.Host.Find("GroupChestButton"));
                // The third claim flies to the group bar, which shows the chest.
                Do("tap ClaimButton3");
                Assert.Equal("3/3", Text("GroupProgress"));

                // A chest opened and still shown leaves none of its items in the next chest's popup.
                Do("tap ChestsButton");
                Do("tap DailyRewardPopup(Clone)/Chest1");
                Do("tap OpenChestButton");
                long before = ServerCoins(game);
                // The first chest stays open behind the group chest's claim of 150 coins, and its
                // +25 must not show up in the new popup.
                Do("tap GroupChestButton");
                Assert.Equal(before + 150, ServerCoins(game));
                Assert.DoesNotContain("ChestGoldAmount", Example.Host.Look());
                Do("tap OpenChestButton");
                Assert.Contains("ChestGoldAmount: +150", Example.Host.Look());
                Assert.DoesNotContain("ChestGoldAmount: +25", Example.Host.Look());
                Do("wait 5");
                Assert.Equal(ServerCoins(game) + "", Text("Coins"));
                // The next three goals.
                Assert.Equal("Word master", Text("Name1"));
                // The group bar starts again at 0/3 for the next three goals.
                Assert.Equal("0/3", Text("GroupProgress"));
            }
        }

        [Fact]
        public void SolvedWordsInThePuzzleCountTowardAchievementsAndAWonLevelTowardTheDailyChest()
        {
            // Static fields keep their values across tests, so both are set before the scene
            // loads.
            BasePuzzleHandler.starGoal = 0;
            HouseHandler.AUTO_OPEN_TODO = false;
            using (var game = new Game("Scenes/Puzzles/Crossword"))
            {
                foreach (var word in new[] { "cat", "act", "cats", "cast", "scat" })
                {
                    // The same brick choice as PuzzleTests.Swipe, written out inline.
                    var bricks = UnityEngine.Object.FindObjectsOfType<BrickLetter>().Where(b => b.canCollideWithLine).ToList();
                    var names = word.Select(c => { var b = bricks.First(x => x.Letter == c); bricks.Remove(b); return b.name; });
                    Example.Host.Command("swipe " + string.Join(" ", names));
                }
                Example.Host.Command("wait 2");
                var player = game.Server.Player(PlayerPrefs.GetString("uid"));
                // Five solved words give achievement 1 a value of 5.
                Assert.Equal(5L, player.Achievement(1).Value);
                // Level 101's coin word is its fourth, "cast".
                Assert.Equal(1L, player.Achievement(2).Value);
                // One won level counts 1 toward the daily chest on both the device and the server.
                Assert.Equal(1, PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED"));
                Assert.Equal(1, game.Server.PlayerRewards(PlayerPrefs.GetString("uid")).LevelsSinceDailyChest);
            }
        }
    }
}
