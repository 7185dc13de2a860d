// The main menu (MainMenu): GameHandler with the menu's entries, the menu canvas (the event entry
// with its countdown, the news button; the album, room collection and language change parts go
// under the same MenuCanvas), the news list, and the popup canvas with the loading overlay, Emma's
// dialogue, the coin visual and the chest popup. The meta game's owner (the balances), WwwManager and
// AudioHandler persist from it.
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class MainMenuScene
    {
        public static void Build()
        {
            Resources.Register("Sprites/NewsIcon_Default", Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f)));

            HouseScene.MetaGame();
            new GameObject("WwwManager").AddComponent<WwwManager>();
            Fill(new GameObject("AudioHandler").AddComponent<AudioHandler>());

            var loading = new GameObject("LoadingScene", typeof(RectTransform)).AddComponent<LoadingHandler>();
            loading.quote = Child("quote", loading.transform);
            Fill(loading);

            var popups = Scenes.PopupCanvas();
            Scenes.EmmaPopup(popups);
            HouseScene.CoinVisual(popups.transform);
            RewardParts.ChestItems();
            RewardParts.ChestPopup(popups.transform);

            var game = new GameObject("GameHandler").AddComponent<GameHandler>();
            game.eventPopupPrefab = MenuPrefabs.EventPopup();
            Menu(game, popups);
        }

        /// <summary>The menu canvas: the coin counter, the event entry (hidden until the server names a running event; a tap opens it)
        /// with its countdown, and the news button opening the news list placed inactive on the popup canvas.</summary>
        static void Menu(GameHandler game, PopupHandler popups)
        {
            var menu = new GameObject("MenuCanvas", typeof(RectTransform));
            menu.AddComponent<Canvas>();
            // The coin counter the menu's rewards count up and fly to; the house's start (its content) stays off.
            var counters = menu.AddComponent<UIHandler>();
            counters.coinsText = Child("Coins", menu.transform).AddComponent<TextMeshProUGUI>();
            counters.starsText = Child("Stars", menu.transform).AddComponent<TextMeshProUGUI>();
            counters.enabled = false;
            LanguageParts.Build(menu.transform);
            AlbumParts.Build(menu.transform, game);

            var entry = Button("EventButton", menu.transform, game, "OpenEvent").gameObject;
            var countdown = entry.AddComponent<EventUpdateTime>();
            countdown.menuObject = entry;
            countdown.textObject = Child("EventTime", entry.transform).AddComponent<TextMeshProUGUI>();
            entry.SetActive(false);
            game.eventEntry = entry;

            var news = Object.Instantiate(MenuPrefabs.NewsPopup(), popups.transform);
            news.name = "NewsPopup";
            news.SetActive(false);
            Child("NewsButton", menu.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(news, "SetActive", "true");
        }
    }
}
