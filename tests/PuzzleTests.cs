/*
 * Drives the crossword scene end to end through a Game fixture and the host's text commands. Each
 * test opens a level, swipes words by naming the circle's bricks, and then checks the handler's
 * completed words, the filled grid cells, PlayerPrefs saves and the fake server's player record.
 * Puzzle and UnlaidLevel start the scene, Swipe acts on it and FilledTiles reads it, while the
 * last test checks CrossedWord's placement rules with no scene at all. Inside one using block,
 * state carries from step to step, so each reload or PlayerPrefs edit depends on the calls made
 * before it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PuzzleTests
    {
        const string Crossword = "Scenes/Puzzles/Crossword";

        /// <summary>
        /// Each test wraps this in using, so the Game is disposed when the test ends.
        /// </summary>
        static Game Puzzle()
        {
            return new Game(Crossword);
        }

        /// <summary>
        /// Looked up on every read, so that after SceneManager.LoadScene the tests see the new
        /// scene's handler, not the destroyed one.
        /// </summary>
        static BasePuzzleHandler Handler { get { return Object.FindObjectOfType<BasePuzzleHandler>(); } }

        /// <summary>Swipes the word over the circle's bricks, by their names, as the host's player does.</summary>
        internal static void Swipe(string word)
        {
            // Bricks whose canCollideWithLine is false are never picked.
            var bricks = Object.FindObjectsOfType<BrickLetter>().Where(b => b.canCollideWithLine).ToList();
            // Each letter takes the first remaining brick with that letter and removes it from the
            // list, so a repeated letter maps to two different bricks. A letter with no brick left
            // makes First throw. The query runs once, inside string.Join, so the bricks are used
            // in word order.
            var names = word.Select(c =>
            {
                var b = bricks.First(x => x.Letter == c);
                bricks.Remove(b);
                return b.name;
            });
            Example.Host.Command("swipe " + string.Join(" ", names));
        }

        /// <summary>The grid's cells showing a letter (a crossing's two tiles are one cell).</summary>
        internal static int FilledTiles()
        {
            // Tiles are grouped by local position so that a crossing counts once. For example,
            // "cat" and "act" sharing a cell give 5 cells, not 6.
            return Handler.answerSpawner.activePool.Where(t => t.GetComponent<AnswerLetter>().brickLetter != null).Select(t => t.transform.localPosition).Distinct().Count();
        }

        [Fact]
        public void LevelLoadsAndASwipeFillsItsRow()
        {
            using (Puzzle())
            {
                // Look returns a text dump of the screen, and the level counts as shown once its
                // letters and a row appear in it.
                string look = Example.Host.Look();
                Assert.Contains("Letters: Brick0=", look);
                Assert.Contains("Row: ", look);
                Assert.Equal(101L, Handler.imageInformation.clr.LevelId);
                Assert.Equal(0, FilledTiles());

                Swipe("cat");
                Assert.Equal("cat", Handler.completedWords[0]);
                Assert.Equal(3, FilledTiles());
                Assert.True(Handler.answerSpawner.answerWords.Single(w => w.Word == "cat").completed);
                // The save starts with the list of completed words, one comma-separated slot per
                // word of the level, so a first solved word reads "cat," and then the empty slots.
                Assert.StartsWith("cat,", PlayerPrefs.GetString("LEVEL_PROGRESS_101"));
            }
        }

        [Fact]
        public void WordCheckCountsABonusWordAndShakesAWrongOne()
        {
            using (var game = Puzzle())
            {
                // An accepted word that is not in the grid counts as an extra word, and the server
                // records it. With the server reachable, EXTRA_WORDS_QUEUE stays empty.
                Swipe("sat");
                Assert.Equal(1, PlayerPrefs.GetInt("EXTRA_WORDS_FOUND"));
                Assert.Equal(new[] { "sat" }, game.Server.Player(PlayerPrefs.GetString("uid")).ExtraWords);
                Assert.Equal("", PlayerPrefs.GetString("EXTRA_WORDS_QUEUE"));

                // Neither this wrong word nor the next one may fill a cell or raise the extra-word
                // count.
                Swipe("tsa");
                Swipe("act"); // the tutorial frees the second word only once the first is solved
                Assert.All(Handler.completedWords, w => Assert.Equal("", w));
                Assert.Equal(0, FilledTiles());
                Assert.Equal(1, PlayerPrefs.GetInt("EXTRA_WORDS_FOUND"));
                // The bricks of the word are back in the circle, none left selected or spelled out.
                Assert.Equal(4, Handler.brickSpawner.activePool.Count);
            }
        }

        [Fact]
        public void LeavingAndComingBackRestoresTheLevelAndDropsAStaleSave()
        {
            using (Puzzle())
            {
                Swipe("cat");
                Swipe("act"); // the tutorial's overlay holds the back button until its two words are solved
                // Tap commands name scene objects, and the back button leaves for the house scene.
                Example.Host.Command("tap BackButton");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);

                SceneManager.LoadScene(Crossword);
                // RunUntilIdle gives the reloaded scene up to three seconds to start before the
                // asserts read it. The restored words cat and act share a cell, which gives 5
                // cells.
                EnginePlayer.RunUntilIdle(3f);
                Assert.Equal("cat", Handler.completedWords[0]);
                Assert.Equal(5, FilledTiles());

                // A save of words that are not this level's is dropped.
                PlayerPrefs.SetString("LEVEL_PROGRESS_101", "dog,,,,;0,d,dog-1,o,dog-2,g,dog-");
                // The stored list has the level's five slots, but "dog" is not one of its words,
                // so the key is also cleared.
                SceneManager.LoadScene(Crossword);
                EnginePlayer.RunUntilIdle(3f);
                Assert.All(Handler.completedWords, w => Assert.Equal("", w));
                Assert.Equal(0, FilledTiles());
                Assert.Equal("", PlayerPrefs.GetString("LEVEL_PROGRESS_101"));

                // So is a save of fewer words than the level has now, and the level starts.
                PlayerPrefs.SetString("LEVEL_PROGRESS_101", "cat,act;0,c,cat-1,a,cat-2,t,cat-");
                // Here the saved list has 2 slots and the level has 5. completedWords keeps the
                // level's length of 5, and no cell is filled.
                SceneManager.LoadScene(Crossword);
                EnginePlayer.RunUntilIdle(3f);
                Assert.Equal(5, Handler.completedWords.Length);
                Assert.Equal(0, FilledTiles());
                Assert.Contains("Letters: Brick0=", Example.Host.Look());
            }
        }

        /// <summary>The second level as the server sends it without a stored layout, changed by change.</summary>
        static Game UnlaidLevel(System.Action<System.Text.Json.Nodes.JsonNode> change = null)
        {
            // The uid is stored before Host.Start so that the app loads this player. LevelIndex 1
            // selects the second server level, and an empty crossword gives it no stored layout.
            // The change callback runs after these edits, so it can replace the level's words
            // before the host starts.
            var game = new Game();
            PlayerPrefs.SetString("uid", "unlaid");
            PlayerPrefs.Save();
            game.Server.Player("unlaid").LevelIndex = 1;
            game.Server.Levels[1]["crossword"] = "";
            change?.Invoke(game.Server.Levels[1]);
            Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
            return game;
        }

        [Fact]
        public void ALevelWithoutALayoutKeepsItsGeneratedCrosswordAndProgressAndMarksItsCoinWordInRows()
        {
            using (UnlaidLevel())
            {
                // The layout built for level 102 is stored under its own key, which lets a reload
                // rebuild the same grid and still match the saved progress.
                Assert.NotEqual("", PlayerPrefs.GetString("CROSSWORD_LEVEL_102"));
                Swipe("dog");
                SceneManager.LoadScene(Crossword);
                EnginePlayer.RunUntilIdle(3f);
                Assert.Equal("dog", Handler.completedWords[0]);
                Assert.Equal(3, FilledTiles());
            }
            // Words that cross nowhere go in rows, shortest first; the bonus stays on the level's coin word (the first).
            using (UnlaidLevel(level => { level["word1"] = "dogs"; level["word2"] = "cat"; level["word3"] = level["word4"] = null; level["coin_word"] = 1; }))
            {
                // coin_word 1 names the first word, "dogs", and the bonus stays on it even though
                // the shorter "cat" is laid out first.
                Assert.Equal("dogs", Handler.answerSpawner.answerWords.Single(w => w.bonusWord).Word);
            }
        }

        static void SolveFirstLevel()
        {
            // All five words of level 101, with cat and act first because the tutorial releases
            // words in turn.
            foreach (var word in new[] { "cat", "act", "cats", "cast", "scat" }) Swipe(word);
        }

        [Fact]
        public void WinningShowsTheResultSavesACoinsAndAStarAndGoesOnToTheNextLevel()
        {
            using (var game = Puzzle())
            {
                SolveFirstLevel();
                // Gives the win time to reach the server and open the result popup.
                Example.Host.Command("wait 2");
                Assert.NotNull(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                var player = game.Server.Player(PlayerPrefs.GetString("uid"));
                Assert.Equal(1, player.LevelIndex);
                Assert.Equal(210L, player.Coins);

                Example.Host.Command("tap ContinueButton");
                Assert.Null(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                // Continue applies the star locally and loads level 102 in the same scene.
                Assert.Equal(1L, MetaGameCurrency.instance.Stars);
                Assert.Equal(210L, MetaGameCurrency.instance.Coins);
                Assert.Equal(102L, Handler.imageInformation.clr.LevelId);
                Assert.Equal(Crossword, SceneManager.GetActiveScene().name);
                Assert.Contains("Letters: Brick0=", Example.Host.Look());
            }
        }

        [Fact]
        public void NoLevelLeftLeadsThroughTheNoLevelPopupToTheHouse()
        {
            using (var game = new Game())
            {
                PlayerPrefs.SetString("uid", "done");
                PlayerPrefs.Save();
                // An index past the server's last level.
                game.Server.Player("done").LevelIndex = 11;
                Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
                string look = Example.Host.Look();
                Assert.True(look.Contains("Title: No more levels"), look);
                Example.Host.Command("tap OkButton");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);

                // A level answer with a code this game does not know leads there too.
                using (var page = Game.Answering("{\"success\":true,\"code\":2}"))
                {
                    // The host starts against the first prefix that the stub answers on.
                    Example.Host.Start(page.Prefixes.First(), PlayerPrefs.DataFolder, Crossword);
                    Assert.Contains("Title: No more levels", Example.Host.Look());
                }
            }
        }

        [Fact]
        public void TheLevelShowsTheBalancesTheServerKeeps()
        {
            using (var game = new Game())
            {
                // The device keeps older balances than the server's.
                PlayerPrefs.SetString("uid", "elsewhere");
                // These local balances differ from the server's. After start, both
                // MetaGameCurrency and the HUD must show the server's values.
                PlayerPrefs.SetString("COINS", "50");
                PlayerPrefs.SetString("STARS", "4");
                PlayerPrefs.Save();
                Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
                var player = game.Server.Player("elsewhere");
                Assert.Equal(player.Coins, MetaGameCurrency.instance.Coins);
                Assert.Equal(player.Stars, MetaGameCurrency.instance.Stars);
                Assert.Contains("Coins: " + player.Coins, Example.Host.Look());
            }
        }

        [Fact]
        public void AFailedSaveOfTheWinGoesBackToTheHouseAndTheLevelIsWonAndSavedAgain()
        {
            using (var game = new Game())
            {
                PlayerPrefs.SetString("uid", "unsaved");
                PlayerPrefs.Save();
                game.Server.Player("unsaved").LevelIndex = 1;
                Example.Host.Start(game.Server.Url, PlayerPrefs.DataFolder, Crossword);
                foreach (var word in new[] { "dog", "god", "dogs" }) Swipe(word);
                // The server cannot be reached while the last word wins the level.
                IxsavelWWW.API_URL = "http://127.0.0.1:1/";
                Swipe("gods");
                Example.Host.Command("wait 3");
                // The real URL is restored before the longer wait, so the retry that follows
                // reaches the server. LevelIndex stays 1 because the win was never saved.
                IxsavelWWW.API_URL = game.Server.Url;
                Example.Host.Command("wait 10");
                Assert.Equal("WorkWithHouseScene", SceneManager.GetActiveScene().name);
                Assert.Equal(1, game.Server.Player("unsaved").LevelIndex);

                // On reopening, the level shows its win again and this time saves it, which moves
                // LevelIndex to 2.
                SceneManager.LoadScene(Crossword);
                EnginePlayer.RunUntilIdle(5f);
                Assert.NotNull(Example.Host.Find("AfterPuzzlePopup(Clone)"));
                Assert.Equal(2, game.Server.Player("unsaved").LevelIndex);
            }
        }

        [Fact]
        public void TheHelpHandGoesOverEveryLetterOfTheCircle()
        {
            using (Puzzle())
            {
                // No scene of the host holds the help hand: it is put in the level as a scene would.
                var hand = new GameObject("HelpHand", typeof(RectTransform)).AddComponent<HelpHandNew>();
                var seen = new System.Collections.Generic.HashSet<Vector3>();
                // Switching the object off and on makes the hand choose its three positions again.
                // Over 40 rounds, the union of positions must reach all four letters of the
                // circle.
                for (int i = 0; i < 40; i++)
                {
                    hand.gameObject.SetActive(false);
                    hand.gameObject.SetActive(true);
                    seen.UnionWith(new[] { hand.pos1, hand.pos2, hand.pos3 });
                }
                Assert.Equal(4, seen.Count);
            }
        }

        /// <summary>
        /// Builds a word placed at cell (x, y) in the given direction, to test placement rules
        /// without a scene.
        /// </summary>
        static CrossedWord Word(string word, CrossedWord.Direction direction, int x, int y)
        {
            var w = new CrossedWord(word, string.Empty) { WordDirection = direction };
            w.StartingPosition = new CrosswordTile(x, y);
            return w;
        }

        [Fact]
        public void CrossedWordAcceptsACrossingAndRefusesClashesAndContacts()
        {
            var cats = Word("cats", CrossedWord.Direction.Horizontal, 0, 0);
            // "act" down through the 'a' of "cats": one crossing.
            Assert.Equal(1, cats.CanAccept(Word("act", CrossedWord.Direction.Vertical, 1, -0)));
            // Another letter on a shared cell, a parallel overlap, a side contact without crossing.
            Assert.Equal(-1, cats.CanAccept(Word("act", CrossedWord.Direction.Vertical, 0, 0)));
            Assert.Equal(-1, cats.CanAccept(Word("cat", CrossedWord.Direction.Horizontal, 0, 0)));
            Assert.Equal(-1, cats.CanAccept(Word("cat", CrossedWord.Direction.Horizontal, 0, 1)));
            // Three rows down there is no contact at all, so the result is 0 crossings and not a
            // refusal.
            Assert.Equal(0, cats.CanAccept(Word("cat", CrossedWord.Direction.Horizontal, 0, 3)));

            // The 'a' of "act" (index 0) lies in "cats" at x=1.
            var tiles = cats.SimilarLetterTiles(Word("act", CrossedWord.Direction.Vertical, 0, 0));
            // tiles is indexed by letter position in the other word, and its one match for index 0
            // lies at X 1.
            Assert.Equal(1, tiles[0].Single().X);
        }
    }
}
