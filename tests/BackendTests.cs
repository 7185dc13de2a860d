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
    }
}
