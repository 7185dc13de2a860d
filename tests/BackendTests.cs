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
                // A fresh device completes the to-do items with the stars it has not stored yet.
                Assert.Contains("Complete results: Success", log);
            }
        }
    }
}
