/*
 * Plays the crossword scene's boosters, the bonus word counter and the first level's tutorial
 * through host commands, using the Swipe and FilledTiles helpers from PuzzleTests. Level seeds the
 * server record of a fixed uid with a level, coins and earlier bonus words before the host starts
 * the scene, because the scene reads them when it starts. A booster is bought with two taps: the
 * first shows its price popup, the second charges and acts. Coins are checked both on the server
 * and in the client's MetaGameCurrency, which can differ while a reward waits for its claim.
 */
using System.Linq;
using UnityEngine;
using Xunit;

using static Tests.PuzzleTests;

namespace Tests
{
    /// <summary>The puzzle's boosters, its bonus words and the first level's tutorial, played through the host.</summary>
    public class BoosterTests
    {
        const string Crossword = "Scenes/Puzzles/Crossword";
        const string Uid = "boosters";

        /// <summary>The crossword at a level past the tutorial (index 1: dog, god, dogs, gods; the clue costs 120), the player holding these coins.</summary>
        static Game Level(long coins, int levelIndex = 1, params string[] extraWords)
        {
            // The game is made without a scene, so the uid and the server record can be set before
            // the host starts the crossword.
            var game = new Game();
            // The uid is saved to PlayerPrefs before the start, so the scene logs in as this
            // record.
            PlayerPrefs.SetString("uid", Uid);
            PlayerPrefs.Save();
            var player = game.Server.Player(Uid);
            player.LevelIndex = levelIndex;
            player.Coins = coins;
            player.ExtraWords.AddRange(extraWords);
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
            return game;
        }

        /// <summary>
        /// Found anew on each access rather than cached.
        /// </summary>
        static BasePuzzleHandler Handler { get { return Object.FindObjectOfType<BasePuzzleHandler>(); } }
        static BoosterHandler Boosters { get { return BoosterHandler.instance; } }
        static string Run(string command) { return Example.Host.Command(command); }

        [Fact]
        public void ClueFirstTapShowsThePriceSecondChargesAndPlacesALetterCloseCancelsAndTooFewCoinsChargeNothing()
        {
            using (var game = Level(200))
            {
                var clue = Boosters.clueButton;
                // A price of 120 against 200 coins: one buy leaves 80, too few for a second.
                Assert.Equal(120L, clue.Cost);
                Run("tap ClueButton");
                Assert.True(clue.PopupText.activeSelf);
                Assert.True(clue.CloseButton.activeSelf);
                // Closing the popup cancels: no tile is filled and no coins are taken.
                Run("tap ClueButton/CloseButton");
                Assert.False(clue.PopupText.activeSelf);
                Assert.Equal(0, FilledTiles());
                Assert.Equal(200L, game.Server.Player(Uid).Coins);

                Run("tap ClueButton");
                Run("tap ClueButton");
                Assert.Equal(80L, game.Server.Player(Uid).Coins);
                Assert.Equal(80L, MetaGameCurrency.instance.Coins);
                Assert.Equal(1, FilledTiles());
                // The one filled tile comes from exactly one distinct clue brick among the answer
                // letters in use.
                Assert.Single(Handler.answerSpawner.activePool.Select(t => t.GetComponent<AnswerLetter>().brickLetter).Where(b => b != null && b.isClue).Distinct());

                // 80 coins buy no clue: the button greys out, and its second tap charges and places nothing.
                Assert.True(clue.interactableImage.activeSelf);
                Run("tap ClueButton");
                Run("tap ClueButton");
                Assert.Equal(80L, game.Server.Player(Uid).Coins);
                Assert.Equal(1, FilledTiles());
            }
        }

        [Fact]
        public void BombFillsEveryEmptySlotAndWinsTheLevel()
        {
            using (var game = Level(2000))
            {
                // With "dog" solved, the bomb takes 1200 of the 2000 coins, leaving 800, and fills
                // the other three words.
                Swipe("dog");
                Run("tap BombButton");
                Run("tap BombButton");
                Assert.Equal(800L, game.Server.Player(Uid).Coins);
                // The win popup appears after the fill; the level index moving from 1 to 2 shows
                // the server recorded the win.
                Run("wait 10");
                Assert.NotNull(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                // The active and completed word lists are equal only when every word is solved.
                Assert.Equal(Handler.activeWords, Handler.completedWords);
                Assert.Equal(2, game.Server.Player(Uid).LevelIndex);
            }
        }

        [Fact]
        public void JokerOnTheLastEmptySlotWinsTheLevel()
        {
            using (var game = Level(2000))
            {
                // With every word solved but "dog", only its middle 'o' is left.
                foreach (var word in new[] { "god", "dogs", "gods" }) Swipe(word);
                Assert.Null(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                // The joker bought on the only empty slot completes the last word.
                Run("tap JokerButton");
                Run("tap JokerButton");
                Run("wait 2");
                Assert.NotNull(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                Assert.Equal(2, game.Server.Player(Uid).LevelIndex);
            }
        }

        [Fact]
        public void AffordableBoostersFlashEveryTenSeconds()
        {
            using (Level(200))
            {
                var clue = Boosters.clueButton.GetComponent<Animator>();
                var bomb = Boosters.bombButton.GetComponent<Animator>();
                // The triggers are cleared first, so only flashes raised during the wait count.
                clue.ResetTrigger("flash");
                bomb.ResetTrigger("flash");
                // Eleven seconds span one ten-second period; 200 coins afford the clue at 120 but
                // not the bomb at 1200.
                Run("wait 11");
                Assert.True(clue.GetBool("flash"));
                Assert.False(bomb.GetBool("flash"));
            }
        }

        [Fact]
        public void ABoosterWithNoEmptySlotIsNotFired()
        {
            using (var game = Level(2000))
            {
                // All four words solved leaves no empty slot for a booster.
                foreach (var word in new[] { "dog", "god", "dogs", "gods" }) Swipe(word);
                Run("wait 2");
                Assert.NotNull(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                Run("tap ClueButton");
                Run("tap ClueButton");
                Assert.False(Boosters.clueButton.PopupText.activeSelf);
                // 2010 is the 2000 coins plus what the won level paid; the clue charged nothing.
                Assert.Equal(2010L, game.Server.Player(Uid).Coins);
            }
        }

        [Fact]
        public void BonusWordsCountUpAndTheFifthShowsTheRewardWhoseClaimAddsTheCoins()
        {
            // Three earlier bonus words start the counter at 3 of 5.
            using (var game = Level(200, 1, "aa", "bb", "cc"))
            {
                var counter = PuzzleUIHandler.Instance.extraWordHandler;
                Assert.Equal((3, 5), (counter.progressWords, counter.maxWords));

                // "do" is not one of the crossword's answers, so it counts as a bonus word.
                Swipe("do");
                Assert.Equal(4, counter.progressWords);
                // The first bonus word ever brings its tutorial, once.
                Assert.NotNull(Example.Host.Find("FirstExtraWordPopup"));
                Run("tap FirstExtraWordOk1");
                Run("tap FirstExtraWordOk2");
                Assert.Null(Example.Host.Find("FirstExtraWordPopup"));

                // The fifth fills the bar: the reward popup waits for its claim (no back button).
                Swipe("go");
                Run("wait 2");
                // The server holds 225 at once, 200 plus a reward of 25, while the client shows
                // 200 until the claim.
                Assert.Equal(225L, game.Server.Player(Uid).Coins);
                var popup = Example.Host.Find("ExtraWordPopup(Clone)");
                Assert.NotNull(popup);
                Assert.Contains("Words: 5/5", Example.Host.Look());
                Assert.False(popup.GetComponent<ExtraWord>().backButton.gameObject.activeSelf);
                Assert.Equal(200L, MetaGameCurrency.instance.Coins);

                Run("tap ClaimButton");
                Run("wait 2");
                Assert.Equal(225L, MetaGameCurrency.instance.Coins);
                Assert.Null(Example.Host.Find("ExtraWordPopup(Clone)"));
                // The claim empties the counter and zeroes its reward, and the tutorial popup
                // stays gone.
                Assert.Equal((0, 0), (counter.progressWords, counter.reward));
                Assert.Null(Example.Host.Find("FirstExtraWordPopup"));
            }
        }

        [Fact]
        public void FirstLevelTutorialHoldsTheWordsBackShowsTheHandAndAdvancesAsTheyAreSolved()
        {
            // Without a seeded record the scene opens the first level, whose words are cat and
            // act.
            using (new Game(Crossword))
            {
                var onboarding = PuzzleOnboarding.instance;
                Assert.Equal(1f, onboarding.cg.alpha);
                Assert.Equal("TutorialStep0", onboarding.currentDialogue.name);
                Assert.Equal(0, onboarding.helpHandOnboarding.wordIndex);
                // The overlay blocks raycasts: a booster under it cannot be tapped until the tutorial ends.
                Assert.Contains("PuzzleOnboarding blocks raycasts over BombButton", Run("tap BombButton"));

                // The second word waits for its step.
                Swipe("act");
                // Swiping "act" before its step completes nothing: every completed slot stays
                // empty.
                Assert.All(Handler.completedWords, w => Assert.Equal("", w));

                Swipe("cat");
                Assert.Equal("cat", Handler.completedWords[0]);
                Assert.Equal("TutorialStep1", onboarding.currentDialogue.name);
                Assert.Equal(1, onboarding.helpHandOnboarding.wordIndex);

                Swipe("act");
                Assert.Equal("act", Handler.completedWords[1]);
                // After the last tutorial word the overlay's alpha is 0, and the bomb answers taps
                // again by showing its price popup.
                Assert.Equal(0f, onboarding.cg.alpha);
                Run("tap BombButton");
                Assert.True(Boosters.bombButton.PopupText.activeSelf);
            }
        }
    }
}
