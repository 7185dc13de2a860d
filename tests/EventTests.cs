/*
 * Covers the timed event as the menu shows it: its countdown, its popup, playing its levels,
 * claiming its chest, its sponsor link, its end, and the news list. Tests seed the server's record
 * of the player, such as the event levels done or the event's end time, then tap through the menu
 * and read the host's look text and PlayerPrefs flags. Printed captures standard output around one
 * command, since opening a link prints its address there. Swipe spells a word by brick names so
 * the host's swipe command can trace it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class EventTests
    {
        /// <summary>
        /// The event's id on the server; its seen flag and its link claim are keyed by it.
        /// </summary>
        const long EventId = 7;

        static string Do(string command) { return Example.Host.Command(command); }

        /// <summary>The player as the server knows them (the menu started without the splash has no uid yet).</summary>
        static Server.UserState Player(Game game) { return game.Server.Player(PlayerPrefs.GetString("uid")); }

        /// <summary>
        /// The open event popup, or null once it has closed.
        /// </summary>
        static EventHandler Popup { get { return UnityEngine.Object.FindObjectOfType<EventHandler>(); } }

        /// <summary>What the command printed (Application.OpenURL prints its address).</summary>
        static string Printed(string command)
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Output is redirected only for the one command and restored in finally, even when the
            // command throws.
            Console.SetOut(output);
            try { Do(command); } finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Swipes the word over the circle's bricks, by their names, as the host's player does.</summary>
        static void Swipe(string word)
        {
            // Only bricks the line can still collide with can be swiped.
            var bricks = UnityEngine.Object.FindObjectsOfType<BrickLetter>().Where(b => b.canCollideWithLine).ToList();
            var names = word.Select(c =>
            {
                // Each letter takes the first unused brick showing it and removes that brick, so a
                // repeated letter uses a second brick; Select is lazy, so this runs once, inside
                // the Join below.
                var b = bricks.First(x => x.Letter == c);
                bricks.Remove(b);
                return b.name;
            });
            Do("swipe " + string.Join(" ", names));
        }

        [Fact]
        public void TheMenuCountsTheEventDownAndOpeningItShowsItsProgressAndEmmasFirstMessage()
        {
            using (new Game("MainMenu"))
            {
                // The countdown shows days and hours, their unit letters at 80% size.
                Assert.Contains("EventTime: 2<size=80%>D</size> 23<size=80%>H</size>", Do("look"));
                // The first-time flag stays 0 until the popup has been opened.
                Assert.Equal(0, PlayerPrefs.GetInt("FIRST_TIME_EVENT"));

                Do("tap EventButton");
                string look = Do("look");
                Assert.Contains("Popup: EventPopup(Clone)", look);
                Assert.Contains("EventName: Spring Fair", look);
                Assert.Contains("Progress: 0%", look);
                Assert.Contains("Popup: EmmaPopup", look);
                // After the wait the message is shown, and opening the popup has set both the
                // first-time flag and the seen flag for event 7.
                Do("wait 5");
                Assert.Equal(GameHandler.Get("EmmaEventMessage"), Example.Host.Find("SpeechText").GetComponent<TMPro.TMP_Text>().text);
                Assert.Equal(1, PlayerPrefs.GetInt("FIRST_TIME_EVENT"));
                Assert.Equal(1, PlayerPrefs.GetInt("SEEN_EVENT_7"));

                // Emma speaks the first time only.
                Do("tap EmmaPopup");
                Do("tap EmmaPopup");
                Do("tap CloseButton");
                Do("tap EventButton");
                Assert.DoesNotContain("Popup: EmmaPopup", Do("look"));
            }
        }

        [Fact]
        public void PlayRunsTheNextEventLevelAndItsWinRaisesTheProgress()
        {
            using (var game = new Game("MainMenu"))
            {
                Do("tap EventButton");
                Do("tap PlayButton");
                Assert.Equal("Scenes/Puzzles/Crossword", SceneManager.GetActiveScene().name);
                var puzzle = UnityEngine.Object.FindObjectOfType<BasePuzzleHandler>();
                // The first event level has id 901, and customLevel marks it as played outside the
                // player's own chain.
                Assert.Equal(901L, puzzle.imageInformation.clr.LevelId);
                Assert.True(GameHandler.Instance.customLevel);

                foreach (var word in new[] { "dog", "god", "dogs", "gods" }) Swipe(word);
                // The four words win the level, and continue returns to the menu.
                Do("tap ContinueButton");

                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                // One of the event's two levels done shows as 50%.
                Assert.Contains("Progress: 50%", Do("look"));
                Assert.Equal(new[] { 901L }, Player(game).EventLevelsDone);
                // The player's own level chain has not moved on.
                Assert.Equal(0, Player(game).LevelIndex);

                // The next play is the event's second level.
                Do("tap PlayButton");
                Assert.Equal(902L, UnityEngine.Object.FindObjectOfType<BasePuzzleHandler>().imageInformation.clr.LevelId);
            }
        }

        [Fact]
        public void AWonEventsClaimOpensTheChestWithItsCoinsOnce()
        {
            using (var game = new Game("MainMenu"))
            {
                // Both event levels are marked done on the server, so the event is won without
                // playing.
                Player(game).EventLevelsDone.UnionWith(new[] { 901L, 902L });
                long coins = Player(game).Coins;
                Do("tap EventButton");
                Assert.Contains("EventText: You finished the Spring Fair! Open your chest.", Do("look"));

                Do("tap ClaimButton");
                Assert.Contains("Popup: ChestPopup", Do("look"));
                // The claim pays 150 on the server as soon as the chest popup opens, before the
                // chest itself is opened.
                Assert.Equal(coins + 150, Player(game).Coins);
                Do("tap OpenChestButton");
                Assert.Contains("ChestGoldAmount: +150", Do("look"));
                Assert.Null(Example.Host.Find("ClaimButton"));

                // Claiming twice: the popup asks no more, and the server pays once.
                Do("send EventPopup(Clone) ClickedClaim");
                Assert.Equal(coins + 150, Player(game).Coins);

                // Opened again, the claimed event shows no claim button.
                Do("tap CollectButton");
                Do("tap CloseButton");
                Do("tap EventButton");
                Assert.Null(Example.Host.Find("ClaimButton"));
            }
        }

        [Fact]
        public void VisitingTheSponsorLinkOpensItAndPaysItsCoinsOnce()
        {
            using (var game = new Game("MainMenu"))
            {
                Player(game).EventLevelsDone.UnionWith(new[] { 901L, 902L });
                long coins = Player(game).Coins;
                Do("tap EventButton");
                Assert.NotNull(Example.Host.Find("URLCoins"));

                // Printed catches the address the tap opens.
                Assert.Contains("OpenURL: https://example.com/spring-fair", Printed("tap VisitButton"));
                Assert.Equal(coins + 25, Player(game).Coins);
                Assert.Null(Example.Host.Find("URLCoins"));

                // A second visit opens the link again but pays nothing, and the event's id appears
                // once among the claimed links.
                Assert.Contains("OpenURL: https://example.com/spring-fair", Printed("tap VisitButton"));
                Assert.Equal(coins + 25, Player(game).Coins);
                Assert.Equal(new[] { EventId }, Player(game).EventLinksClaimed);
            }
        }

        [Fact]
        public void ThePopupAndTheMenuEntryCloseWhenTheEventEnds()
        {
            using (var game = new Game("MainMenu"))
            {
                // The event's end is set two seconds ahead of the local clock, and the menu is
                // reloaded so it reads the new end.
                game.Server.EventEnds[EventId] = DateTime.Now.AddSeconds(2);
                Do("send GameHandler LoadMainMenu");
                Do("tap EventButton");
                Assert.NotNull(Popup);

                // Sleeping in real time passes the end; the host's one-second wait then runs the
                // frames that close the popup and remove the menu entry.
                System.Threading.Thread.Sleep(2500);
                Do("wait 1");
                Assert.Null(Popup);
                Assert.Null(Example.Host.Find("EventButton"));
            }
        }

        [Fact]
        public void TheNewsListShowsTheServersItemsAndTheDefaultNewestFirstAndReadMoreOpensTheLink()
        {
            using (var game = new Game("MainMenu"))
            {
                Do("tap NewsButton");
                var items = Example.Host.Find("NewsPopup/List").GetComponentsInChildren<NewsItem>().ToList();
                // The default item comes first, followed by the server's items.
                Assert.Equal(new[] { GameHandler.Get("DefaultNewsHeadline"), "Bonus words pay coins", "The Spring Fair is open", "New rooms to decorate" },
                    items.Select(i => i.Header.text));
                // The date is shown as day/month/year without zero padding, in local time.
                var published = DateTimeOffset.FromUnixTimeSeconds(1769904000).LocalDateTime;
                Assert.Equal(published.Day + "/" + published.Month + "/" + published.Year, items[1].Date.text);
                Assert.Same(Resources.Load<Sprite>("Sprites/NewsIcon_Default"), items[0].Icon.sprite);
                // The default item and the fourth item show no read-more button.
                Assert.False(items[0].ReadMoreButton.activeSelf);
                Assert.False(items[3].ReadMoreButton.activeSelf);
                // Opening the news stores a last-seen value.
                Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("LAST_SEEN_NEWS")));

                var output = new StringWriter();
                var console = Console.Out;
                Console.SetOut(output);
                // The button's handler is invoked directly, its output captured as Printed does.
                try { items[2].ReadMoreButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); } finally { Console.SetOut(console); }
                Assert.Contains("OpenURL: https://example.com/news/spring-fair", output.ToString());

                // After a change of the device's region the default item keeps its date.
                var culture = CultureInfo.CurrentCulture;
                string headline = items[0].Header.text, date = items[0].Date.text;
                // A German culture changes date formatting; the finally restores the old culture,
                // so later tests are not affected.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    game.Restart("MainMenu");
                    Do("tap NewsButton");
                    var again = Example.Host.Find("NewsPopup/List").GetComponentsInChildren<NewsItem>();
                    // The default item, found by its headline, shows the same date text under the
                    // German culture.
                    Assert.Equal(date, again.First(i => i.Header.text == headline).Date.text);
                }
                finally { CultureInfo.CurrentCulture = culture; }
            }
        }
    }
}
