using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BackendTests
    {
        static string Log() { return string.Join("\n", GUI.Shown); }

        [Fact]
        public void BackendTestScreenRunsTheWholeChain()
        {
            using (new Game("BackendTest"))
            {
                EnginePlayer.RunUntilIdle(5f);
                string log = Log();
                Assert.Contains("Got CheckRegistration result: True", log);
                Assert.Contains("Show daily reward popup with days = 1", log);
                Assert.Contains("CoinsGained: 10, ScoreGained: 1, Next level id: 102", log);
                Assert.Contains("CoinsGained: 10, ScoreGained: 1, Next level id: 104", log);
                // 200 coins to start, 25 for the first day and 10 a level.
                Assert.Contains("Currency is now: 255", log);
                Assert.Contains("Currency is now: 305", log);
                Assert.Contains("Locale ID set to 2: True", log);
                Assert.Contains("Purchasing results = False", log);
                Assert.Contains("currency.Stars = ", log);
            }
        }

        [Fact]
        public void AfterTheHouseHasLoadedTheScreenCompletesEveryTodo()
        {
            using (var game = new Game("FirstSplash"))
            {
                Example.Host.Command("tap OkButton");
                Assert.Equal("WorkWithHouseScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                PlayerPrefs.Save();
                EnginePlayer.Reset();
                Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, "BackendTest");
                EnginePlayer.RunUntilIdle(5f);
                string log = Log();
                // The splash reported today's activity, so six levels are solved.
                Assert.Contains("No daily reward received.", log);
                Assert.Contains("Next level id: 107", log);
                Assert.Contains("Currency is now: 335", log);
                var completions = log.Split('\n').Where(l => l.StartsWith("Complete results: ")).ToList();
                Assert.Equal(3, completions.Count);
                Assert.All(completions, l => Assert.Contains(l, new[] { "Complete results: Success", "Complete results: NotEnoughStars" }));
            }
        }

        /// <summary>In the backend test screen: its levels solved, the three stars the house keeps stored, and the server's to-do list.</summary>
        internal static UserMetaGameTodo TodoAfterThreeLevels()
        {
            EnginePlayer.RunUntilIdle(5f);
            PlayerPrefs.SetString("STARS", "3");
            UserMetaGameTodo todo = null;
            WordMemoriesBackend.GetUserMetaGameTodo(t => todo = t);
            Game.Settle();
            return todo;
        }

        [Fact]
        public void TodoCompletionChargesStarsAndRefusesWhenShort()
        {
            using (new Game("BackendTest"))
            {
                var todo = TodoAfterThreeLevels();
                var results = new List<UserMetaGameCompleteTodoResultType>();
                foreach (var item in todo.Items) item.Complete(0, 0, r => results.Add(r));
                Game.Settle();
                // sofa and lamp cost one star each, the rug two: whichever comes last finds too few stars.
                Assert.Equal(new[] { UserMetaGameCompleteTodoResultType.Success, UserMetaGameCompleteTodoResultType.Success, UserMetaGameCompleteTodoResultType.NotEnoughStars }, results.OrderBy(r => r == UserMetaGameCompleteTodoResultType.NotEnoughStars));
                IList<UserMetaGameProgress> progress = null;
                WordMemoriesBackend.GetUserMetaGameProgress(p => progress = p);
                Game.Settle();
                Assert.Equal(2, progress.Count);
            }
        }

        [Fact]
        public void UidIsKeptAcrossStarts()
        {
            using (new Game())
            {
                string first = null, second = null;
                WordMemoriesBackend.GetUniqueIdentifier((ok, uid) => first = uid);
                Game.Settle();
                WordMemoriesBackend.GetUniqueIdentifier((ok, uid) => second = uid);
                Assert.StartsWith("u", first);
                Assert.Equal(first, second);
            }
        }

        [Fact]
        public void FailedRequestGivesNullAndTheCallersFailure()
        {
            using (new Game())
            {
                IxsavelWWW.API_URL = "http://127.0.0.1:1/";
                string body = "unset";
                bool? success = null;
                IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_user_currency.php", null, r => body = r, false, false);
                WordMemoriesBackend.GetUserCurrency((ok, ucr) => success = ok);
                Game.Settle();
                Assert.Null(body);
                Assert.False(success);
            }
        }

        [Fact]
        public void CoinsCannotGoBelowZero()
        {
            using (new Game())
            {
                bool? ok = null;
                UserCurrencyResults result = null;
                WordMemoriesBackend.AddCoins(-100000, (s, r) => { ok = s; result = r; });
                Game.Settle();
                Assert.False(ok);
                Assert.Equal(200, result.Coins);
            }
        }

        [Fact]
        public void WrongLevelIdGainsNothing()
        {
            using (new Game())
            {
                LevelCompletedResults result = null;
                WordMemoriesBackend.SaveLevelResults(999, 0, (s, r) => result = r);
                Game.Settle();
                Assert.Equal(0, result.CoinsGained);
                Assert.Equal(101, result.NextLevel.LevelId);
            }
        }

        [Fact]
        public void BillingStandInAnswersUnpaidUnlessATestPays()
        {
            using (new Game())
            {
                WordMemoriesBackend.Initialize();
                var results = new List<bool>();
                IAPManager.Buy(IAPManager.GetSku(IAPTypes.AdFree), (s, msg) => results.Add(s), IapExtra.NONE, 0L);
                Assert.False(WordMemoriesBackend.HasAdFree());
                UnityEngine.Purchasing.StoreStandIn.PaysForTests = true;
                try { IAPManager.Buy(IAPManager.GetSku(IAPTypes.AdFree), (s, msg) => results.Add(s), IapExtra.NONE, 0L); }
                finally { UnityEngine.Purchasing.StoreStandIn.PaysForTests = false; }
                Game.Settle();
                Assert.Equal(new[] { false, true }, results);
                Assert.True(WordMemoriesBackend.HasAdFree());
            }
        }
    }
}
