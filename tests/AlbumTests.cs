/*
 * Drives the album and rooms popups of the running game by text commands to the host, then checks
 * the host's printed view and the components' fields. Each test opens a Game in a scene, which the
 * using block disposes. The helpers read the server's record for the uid kept in PlayerPrefs and
 * find chapter pages by the name "Chapter" plus their number. Server state is changed before a
 * popup opens, so the scene builds from the changed values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class AlbumTests
    {
        /// <summary>
        /// Sends one command to the host and returns its text reply; "look" replies with the
        /// visible state as "Label: value" text, which the asserts search.
        /// </summary>
        static string Do(string command) { return Example.Host.Command(command); }

        /// <summary>
        /// Looks the player up by the uid the game stored in PlayerPrefs, so the test and the scene
        /// act on the same server record.
        /// </summary>
        static Server.UserState Player(Game game) { return game.Server.Player(PlayerPrefs.GetString("uid")); }

        /// <summary>
        /// n is the chapter number as it appears in the object's name, starting at 1.
        /// </summary>
        static AlbumPage Chapter(int n) { return Example.Host.Find("Chapter" + n).GetComponent<AlbumPage>(); }

        [Fact]
        public void TheAlbumShowsTheActiveChapterAndLocksTheLaterOnes()
        {
            using (new Game("MainMenu"))
            {
                Do("tap AlbumEntry");
                string look = Do("look");
                Assert.Contains("Title: The Entrance", look);
                Assert.Contains("Quote: ~ Every journey begins at the door ~", look);
                // A locked chapter shows its lock sprite, an empty quote and no share buttons.
                Assert.False(Chapter(1).lockSprite.enabled);
                Assert.True(Chapter(2).lockSprite.enabled);
                Assert.Equal("", Chapter(2).quote.text);
                Assert.False(Chapter(2).shareButtons[0].activeSelf);
            }
        }

        [Fact]
        public void ACompletedChapterPaysItsCoinsForTheFirstShareOnly()
        {
            using (var game = new Game("MainMenu"))
            {
                Player(game).LevelIndex = 5; // room 2: chapter 1 is completed
                Do("tap AlbumEntry");
                Assert.True(Chapter(1).completedObject.activeSelf);
                // Coins are read after the album opens, so the +25 below is measured against the
                // count the album shows.
                long coins = Player(game).Coins;
                Assert.Contains("Coins: " + coins, Do("look"));

                Do("tap Chapter1/InstagramButton");
                Assert.Equal(coins + 25, Player(game).Coins);
                Assert.Contains("Coins: " + (coins + 25), Do("look"));
                Assert.False(Chapter(1).coinsIcon.gameObject.activeSelf);
                // The share flag key joins the pack number and the locale id; it reads 1 once the
                // chapter has paid, which is why the second share below pays nothing.
                Assert.Equal(1, PlayerPrefs.GetInt("SHARED_PACK_1_l_" + GameHandler.Get("LocaleID")));

                Do("tap Chapter1/FacebookButton");
                Assert.Equal(coins + 25, Player(game).Coins);
            }
        }

        [Fact]
        public void TheFriendsTabOffersFacebookThenListsFriendsByScore()
        {
            using (var game = new Game("FirstSplash"))
            {
                // Tapping OK on the splash gives the player a uid, and the restart then opens the
                // menu as that player.
                Do("tap OkButton");
                game.Restart("MainMenu");
                Do("tap AlbumEntry");
                Do("tap FriendsTab");
                Assert.Contains("Popup: FacebookPopup", Do("look"));
                Assert.Contains("EmptyText: No friends yet", Do("look"));

                Do("tap ConnectButton");
                // Rows are ordered by rank text, a string order, which puts rank 1 first while
                // ranks are single digits.
                var rows = Object.FindObjectsOfType<AlbumListObject>().OrderBy(r => r.rankText.text).ToList();
                Assert.Equal(5, rows.Count);
                Assert.Equal("Bo Lind", rows[0].nameText.text);
                Assert.Equal("720", rows[0].scoreText.text);
                Assert.Equal("David Holm", rows[1].nameText.text);
                // Five friends spread over two pages.
                Assert.Contains("PageNumber: 1 / 2", Do("look"));
                Do("tap ChaptersTab");
                // Back on the chapters tab, the first chapter shows all five friends.
                Assert.Equal(5, Chapter(1).friendObjects.Count(f => f.activeSelf));
            }
        }

        [Fact]
        public void TheRoomsUpToThePlayersAreOpenWithTheirOwnedItemsLit()
        {
            using (var game = new Game("MainMenu"))
            {
                // The rug is added to the server's rewards before the popup opens, so the room
                // loads it as owned.
                game.Server.PlayerRewards(PlayerPrefs.GetString("uid")).RoomItems.Add("entrance_rug");
                Do("tap RoomsEntry");
                var popup = RoomPopup.Instance;
                // Rooms are found by listIndex, which starts at 1, not by their position in the
                // list.
                Room Room(int n) { return popup.rooms.First(r => r.listIndex == n); }
                Assert.False(Room(1).Locked);
                Assert.False(Room(2).Locked);
                Assert.True(Room(3).Locked);
                Assert.Equal("1/5", Room(1).paintingsAmountText.text);
                // An owned item is drawn white; an unowned one is black at full alpha.
                Assert.Equal(Color.white, Room(1).GetItemSlotFromIndex(1).itemImage.color);
                Assert.Equal(new Color(0, 0, 0, 1), Room(1).GetItemSlotFromIndex(2).itemImage.color);

                // The room is a prefab clone, so its tap name carries the (Clone) suffix.
                Do("tap room_1(Clone)");
                Assert.True(Room(1).open);
                Do("tap BackButton");
                Assert.False(Room(1).open);
            }
        }

        [Fact]
        public void ANewPaintingIsRevealedAndTheNextRoomUnlocks()
        {
            using (var game = new Game("MainMenu"))
            {
                Player(game).LevelIndex = 10; // room 2's painting level is won: level 111 is in room 3
                Do("tap RoomsEntry");
                var popup = RoomPopup.Instance;
                Room room2 = popup.rooms.First(r => r.listIndex == 2), room3 = popup.rooms.First(r => r.listIndex == 3);
                // Waits one second at a time, at most 20 times, until the reveal popup shows, so
                // the test cannot hang; room 3 is still locked while it speaks.
                for (int i = 0; i < 20 && !Do("look").Contains("Popup: EmmaPopup"); i++) Do("wait 1");
                Assert.True(room3.Locked);
                Do("wait 2");
                Assert.Contains("SpeechText: " + GameHandler.Get("RoomFinished"), Do("look"));
                // Each round taps the popup while it is shown and waits otherwise, until room 3
                // unlocks and the popup is gone, capped at 30 rounds.
                for (int i = 0; i < 30 && (room3.Locked || Example.Host.Find("EmmaPopup") != null); i++) Do(Example.Host.Find("EmmaPopup") != null ? "tap EmmaPopup" : "wait 1");
                // The fifth painting has faded in to full alpha, compared to two decimal places.
                Assert.Equal(1f, room2.GetPaintingSlotFromIndex(5).paintingImage.color.a, 2);
                Assert.Equal("5/5", room2.paintingsAmountText.text);
                Assert.False(room3.Locked);

                // Closing and reopening the rooms must not replay the reveal for the same
                // painting.
                Do("tap RoomsCloseButton");
                Do("tap RoomsEntry");
                Do("wait 5");
                Assert.DoesNotContain("Popup: EmmaPopup", Do("look"));
            }
        }

        [Fact]
        public void ItemsOfRoomsTheCollectionLacksAreSkipped()
        {
            using (new Game("MainMenu"))
            {
                // A collection of eight rooms, while the server has items up to room 12.
                RoomPopup.Instance.amountOfRooms = 8;
                // Reset makes the popup build its rooms again with the smaller count;
                // initiatedItems being true shows that the server's items for rooms past 8 did not
                // stop the build.
                RoomPopup.Instance.Reset();
                Do("tap RoomsEntry");
                Assert.True(RoomPopup.Instance.initiatedItems);
            }
        }

        [Fact]
        public void ARoomsUnlockGoesOnWhenItsItemsCannotBeFetched()
        {
            using (var game = new Game("MainMenu"))
            {
                Player(game).LevelIndex = 10;
                Do("tap RoomsEntry");
                var popup = RoomPopup.Instance;
                for (int i = 0; i < 20 && !Do("look").Contains("Popup: EmmaPopup"); i++) Do("wait 1");
                // The connection is lost before the unlocked room fetches its items.
                IxsavelWWW.API_URL = "http://127.0.0.1:1/";
                // The loop ends once the popup accepts taps again, which shows the unlock finished
                // despite the failed fetch.
                for (int i = 0; i < 30 && !popup.canClick; i++) Do(Example.Host.Find("EmmaPopup") != null ? "tap EmmaPopup" : "wait 1");
                Assert.True(popup.canClick);
                Assert.False(popup.rooms.First(r => r.listIndex == 3).Locked);
            }
        }

        [Fact]
        public void ChangingTheLanguageSetsTheServerLocaleAndRestartsFromTheSplash()
        {
            using (var game = new Game("MainMenu"))
            {
                // The German locale's id on the server is the string "2", and the language change
                // reloads the splash scene.
                Do("tap LanguageGerman");
                Assert.Equal("2", Player(game).Locale);
                Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
                Assert.Equal("FirstSplash", SceneManager.GetActiveScene().name);
            }
        }
    }
}
