/*
 * Tests the shop, the sale, rewarded videos, interstitial ads and the social links inside the
 * crossword scene. Puzzle starts the host directly in the crossword for a seeded player. It then
 * initializes the backend and runs the engine until idle, because the splash that would do that is
 * skipped. Purchases pay only while StoreStandIn.PaysForTests is set, so each test shows that
 * unpaid taps change nothing and paid taps move the server balance from the starting 200.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        const string Crossword = "Scenes/Puzzles/Crossword";

        /// <summary>The crossword for a player at the given level (index into the server's levels), with the backend, store and ads started.</summary>
        static Game Puzzle(int levelIndex = 0)
        {
            // Opening a task's play popup sets this static goal to 1, so it is cleared here to
            // keep it from carrying into the puzzle.
            BasePuzzleHandler.starGoal = 0;
            var game = new Game();
            PlayerPrefs.SetString("uid", "shopper");
            PlayerPrefs.Save();
            // The level index selects which server level the crossword loads for this player.
            game.Server.Player("shopper").LevelIndex = levelIndex;
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
            // The backend (with the store and the ads) that the splash starts before the puzzle.
            WordMemoriesBackend.Initialize();
            // Running until idle lets the store and ads finish starting before the test taps
            // anything.
            EnginePlayer.RunUntilIdle();
            return game;
        }

        static long ServerCoins(Game game) { return game.Server.Player("shopper").Coins; }

        static List<string> Logs(Action run)
        {
            var lines = new List<string>();
            Action<LogType, string> add = (t, s) => lines.Add(s);
            Debug.Logged += add;
            try { run(); } finally { Debug.Logged -= add; }
            return lines;
        }

        [Fact]
        public void ShopListsThePacksWithStorePricesBuyingUnpaidAddsNothingAndRestoreFindsNothing()
        {
            using (var game = Puzzle())
            {
                Example.Host.Command("send PopupCanvas ShowShopPopup");
                string look = Example.Host.Look();
                Assert.Contains("Popup: ShopPopup(Clone)", look);
                Assert.Contains("CoinPack1Amount: 100", look);
                // Prices are the store's formatted prices for each product.
                Assert.Contains("CoinPack1Price: $0.99", look);
                Assert.Contains("CoinPack5Price: $19.99", look);
                Assert.Contains("AdFreePrice: $2.99", look);

                Example.Host.Command("tap CoinPack3");
                Example.Host.Command("tap AdFree");
                // Neither unpaid tap changes the balance, which stays at the starting 200, and
                // neither grants ad removal.
                Assert.Equal(200L, ServerCoins(game));
                Assert.False(WordMemoriesBackend.HasAdFree());

                Example.Host.Command("tap RestoreButton");
                // The restore reply is compared with the game's own no-purchases text, looked up
                // through GameHandler, rather than with a literal.
                Assert.Contains("Text: " + GameHandler.Get("RestoreNo"), Example.Host.Look());
            }
        }

        [Fact]
        public void APaidPurchaseAddsItsCoinsOnTheServerAndInTheHudAndThePaidAdRemovalIsKept()
        {
            using (var game = Puzzle())
            {
                Example.Host.Command("send PopupCanvas ShowShopPopup");
                // Reset in finally so a failing tap cannot leave later tests buying without the
                // flag being intended.
                StoreStandIn.PaysForTests = true;
                try
                {
                    Example.Host.Command("tap CoinPack2");
                    Example.Host.Command("tap AdFree");
                }
                finally { StoreStandIn.PaysForTests = false; }
                // The starting 200 plus coin pack 2's 250 gives 450, both on the server and in the
                // HUD.
                Assert.Equal(450L, ServerCoins(game));
                Assert.Equal(450L, MetaGameCurrency.instance.Coins);
                Assert.True(WordMemoriesBackend.HasAdFree());

                // The ad level then shows no interstitial and no ad removal offer.
                game.Server.Player("shopper").LevelIndex = 5;
                // The level is reloaded with the player at index 5 inside Logs, so any
                // interstitial shown on load is captured.
                var logs = Logs(() =>
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene(Crossword);
                    EnginePlayer.RunUntilIdle(3f);
                });
                Assert.DoesNotContain(logs, l => l.Contains("interstitial shown"));
                Assert.Null(Example.Host.Find("NoAdsPopup(Clone)"));
            }
        }

        [Fact]
        public void TheSaleShowsTheLevelsCampaignUnpaidAddsNothingAndPaidAddsTheOffer()
        {
            using (var game = Puzzle())
            {
                Example.Host.Command("tap SaleButton");
                string look = Example.Host.Look();
                Assert.Contains("SaleCoins: 600", look);
                Assert.Contains("SalePrice: $0.99", look);
                Assert.Contains("SaleDefaultPrice: $1.99", look);
                Assert.Contains("SackBonus: +50%", look);
                // Right after the sale opens, the time left reads 23 hours 59 minutes, just under
                // a day; the size tags are part of the shown text.
                Assert.Contains("SaleTimeLeft: 23<size=80%>H</size> 59<size=80%>M</size>", look);

                Example.Host.Command("tap SalePopup(Clone)/BuyButton");
                // The unpaid buy leaves 200; the paid one below adds the sale's 600 for a total of
                // 800.
                Assert.Equal(200L, ServerCoins(game));

                StoreStandIn.PaysForTests = true;
                try { Example.Host.Command("tap SalePopup(Clone)/BuyButton"); }
                finally { StoreStandIn.PaysForTests = false; }
                Assert.Equal(800L, ServerCoins(game));
            }
        }

        [Fact]
        public void ACoinsVideoAddsTwentyCoinsAndTheWheelVideoLoadsTheWheelScene()
        {
            using (var game = Puzzle(1))
            {
                Example.Host.Command("send PopupCanvas ShowShopPopup");
                Example.Host.Command("tap FreeCoinsButton");
                // The video adds 20 to the starting 200, the same on the server and in the HUD.
                Assert.Equal(220L, ServerCoins(game));
                Assert.Equal(220L, MetaGameCurrency.instance.Coins);

                var logs = Logs(() => Example.Host.Command("tap WheelButton"));
                // The wheel video only loads the wheel scene, seen in the log, and gives no coins
                // of its own.
                Assert.Contains(logs, l => l.Contains("Scene 'WheelScene'"));
                Assert.Equal(220L, ServerCoins(game));
            }
        }

        [Fact]
        public void AnAdLevelShowsOneInterstitialThenTheNoAdsOfferAndNotAgain()
        {
            // Declared outside the using block so the count can be taken after the game is
            // disposed, including anything logged while it shuts down.
            List<string> logs = null;
            using (var game = new Game())
            {
                logs = Logs(() =>
                {
                    PlayerPrefs.SetString("uid", "shopper");
                    PlayerPrefs.Save();
                    game.Server.Player("shopper").LevelIndex = 5;
                    // The ads start with the backend, as at the splash, so an interstitial is loaded by the level.
                    WordMemoriesBackend.Initialize();
                    EnginePlayer.RunUntilIdle();
                    // Unlike in Puzzle, the host starts after the backend here, so the level finds
                    // an interstitial already loaded.
                    Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
                    string look = Example.Host.Look();
                    Assert.Contains("Popup: NoAdsPopup(Clone)", look);
                    Assert.Contains("NoAdsPrice: $2.99", look);
                    Example.Host.Command("tap NoAdsPopup(Clone)/BuyButton");
                    // An unpaid buy from the offer grants nothing.
                    Assert.False(WordMemoriesBackend.HasAdFree());
                    Example.Host.Command("tap NoAdsPopup(Clone)/CloseButton");

                    // Loading the level a second time must show neither the offer nor, by the
                    // count below, another interstitial.
                    UnityEngine.SceneManagement.SceneManager.LoadScene(Crossword);
                    EnginePlayer.RunUntilIdle(3f);
                    Assert.Null(Example.Host.Find("NoAdsPopup(Clone)"));
                });
            }
            // Exactly one interstitial is shown across both loads.
            Assert.Equal(1, logs.Count(l => l.Contains("interstitial shown")));
        }

        [Fact]
        public void FollowOnInstagramAndLikeOnFacebookOpenTheirUrls()
        {
            using (Puzzle())
            {
                Example.Host.Command("send PopupCanvas ShowShopPopup");
                var output = new StringWriter();
                var console = Console.Out;
                // Both links are printed to the console, so it is redirected for the two taps and
                // restored in finally.
                Console.SetOut(output);
                try
                {
                    Example.Host.Command("tap InstagramButton");
                    Example.Host.Command("tap FacebookButton");
                }
                finally { Console.SetOut(console); }
                Assert.Contains("OpenURL: https://www.instagram.com/puzzleappgame", output.ToString());
                Assert.Contains("OpenURL: https://www.facebook.com/puzzleappgame/", output.ToString());
            }
        }
    }
}
