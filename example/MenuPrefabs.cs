// The main menu's popup prefabs: the event popup (its progress, complete and in-game views) and the
// news list with its row, built as assets for GameHandler's prefab field and the MainMenu scene.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Placeholders;

namespace Example
{
    public static class MenuPrefabs
    {
        /// <summary>The event popup: the progress view (countdown, bar, play), the complete view (chest to claim,
        /// sponsor link with its coins) and the in-game view, each inactive until EventHandler scales it in.</summary>
        public static EventHandler EventPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("EventPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var handler = popup.AddComponent<EventHandler>();
                handler.fadeImage = Child("Fade", popup.transform).AddComponent<CanvasGroup>();
                handler.colliderImage = Child("Collider", popup.transform);

                handler.progressView = View("ProgressView", popup.transform);
                Button("PlayButton", handler.progressView.transform, handler, "ClickedPlay");
                Button("CloseButton", handler.progressView.transform, handler, "ClickedClose");

                handler.completeView = View("CompleteView", popup.transform);
                var complete = handler.completeView;
                complete.claimButton = (RectTransform)Button("ClaimButton", complete.transform, handler, "ClickedClaim").transform;
                complete.visitButton = (RectTransform)Button("VisitButton", complete.transform, handler, "ClickedVisit").transform;
                complete.hand = Child("Hand", complete.transform).AddComponent<CanvasGroup>();
                complete.hand.alpha = 0f;
                complete.chestAnimator = Child("Chest", complete.transform).AddComponent<Animator>();
                Button("CloseButton", complete.transform, handler, "ClickedClose");
                Fill(complete);

                handler.gameView = View("GameView", popup.transform);
                handler.gameView.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
                Fill(handler);
                return handler;
            });
        }

        /// <summary>One of the popup's views, with its image lists (one image each) and inactive.</summary>
        static EventView View(string name, Transform parent)
        {
            var view = Child(name, parent).AddComponent<EventView>();
            view.levelImages = new[] { Child("LevelImage", view.transform).AddComponent<Image>() };
            view.eventIconImages = new[] { Child("EventIcon", view.transform).AddComponent<Image>() };
            view.timeLeftText = Child("TimeLeft", view.transform).AddComponent<TextMeshProUGUI>();
            view.eventHandlerText = Child("EventName", view.transform).AddComponent<TextMeshProUGUI>();
            view.eventText = Child("EventText", view.transform).AddComponent<TextMeshProUGUI>();
            view.progressText = Child("Progress", view.transform).AddComponent<TextMeshProUGUI>();
            view.barMask = (RectTransform)Child("BarMask", view.transform).transform;
            view.linkText = Child("LinkText", view.transform).AddComponent<TextMeshProUGUI>();
            view.urlCoins = Child("URLCoins", view.transform).AddComponent<Image>();
            view.claimCoins = Child("ClaimCoins", view.transform).AddComponent<Image>();
            view.gameObject.SetActive(false);
            return view;
        }

        /// <summary>The news list: the list parent the rows grow, the inactive row template (icon, date, headline,
        /// text, Read More), and the close button.</summary>
        public static GameObject NewsPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("NewsPopup", typeof(RectTransform));
                var news = popup.AddComponent<NewsPopup>();
                news.listParent = Child("List", popup.transform).transform;

                var row = Child("NewsItem", popup.transform);
                row.AddComponent<CanvasGroup>().alpha = 0f;
                var item = row.AddComponent<NewsItem>();
                item.Icon = Child("Icon", row.transform).AddComponent<Image>();
                item.Icon.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
                item.Date = Child("Date", row.transform).AddComponent<TextMeshProUGUI>();
                item.Header = Child("Header", row.transform).AddComponent<TextMeshProUGUI>();
                item.Text = Child("Text", row.transform).AddComponent<TextMeshProUGUI>();
                item.ReadMoreButton = Button("ReadMoreButton", row.transform, item, "OpenUrl").gameObject;
                Fill(item);
                row.SetActive(false);
                news.listItem = row;

                Child("CloseButton", popup.transform).AddComponent<Button>().onClick.AddPersistentListener(popup, "SetActive", "false");
                return popup;
            });
        }
    }
}
