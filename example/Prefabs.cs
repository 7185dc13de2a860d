// The popup prefabs, built as assets for MetaGameManager's prefab fields and Instantiate.
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    /// <summary>
    /// Each popup prefab is built through EnginePlayer.BuildAsset. Every root is created with
    /// typeof(RectTransform), which is why the builders can cast popup.transform to RectTransform.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>The common popup: a title, a text and an OK or a yes/no pair of labelled buttons.</summary>
        public static RectTransform CommonPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("CommonPopup", typeof(RectTransform));
                // Every popup root gets the same Animator event, TriggerClose at 0.3 calling
                // SetActiveFalse, along with a ClosePopup component.
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                Child("Title", popup.transform).AddComponent<TextMeshProUGUI>();
                Child("Text", popup.transform).AddComponent<TextMeshProUGUI>();
                // All three buttons are built, each with its own Label child. None of them is
                // hidden or wired here.
                foreach (var name in new[] { "OkButton", "YesButton", "NoButton" })
                {
                    var button = Child(name, popup.transform);
                    button.AddComponent<UnityEngine.UI.Button>();
                    Child("Label", button.transform).AddComponent<TextMeshProUGUI>();
                }
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The variant choice: a row of items (one made from the inactive template a variant), a confirm and a close button.</summary>
        public static RectTransform ObjectTypePopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ObjectTypePopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                // global:: names the type in the global namespace, apart from this class's method
                // of the same name. The same form is used for StarEffect, PlayPopup, ShopPopup,
                // ShopItem and SalePopup.
                var script = popup.AddComponent<global::ObjectTypePopup>();
                script.itemParent = Child("Items", popup.transform).transform;

                // The item template points back at the popup script, so each item made from it can
                // reach the popup.
                var template = Child("ItemTemplate", popup.transform);
                var item = template.AddComponent<ObjectTypePopupItem>();
                item.popup = script;
                item.image = Child("Image", template.transform).AddComponent<UnityEngine.UI.Image>();
                item.frameImage = Child("Frame", template.transform).AddComponent<UnityEngine.UI.Image>();
                item.coinsFrame = Child("CoinsFrame", template.transform);
                Child("Price", item.coinsFrame.transform).AddComponent<TextMeshProUGUI>();
                // A click on an item calls its OnClick. Fill runs only after image, frameImage and
                // coinsFrame are set.
                template.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(item, "OnClick");
                Fill(item);
                // The template is hidden and stored as itemPrefab. Items are placed under
                // itemParent, not under the template.
                template.SetActive(false);
                script.itemPrefab = item;

                var confirm = Button("ConfirmButton", popup.transform, script, "Confirm");
                // The confirm button's CanvasGroup becomes buttonCG. The close button calls Cancel
                // on the same script.
                script.buttonCG = confirm.gameObject.AddComponent<CanvasGroup>();
                Button("CloseButton", popup.transform, script, "Cancel");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The to-do popup: its three tabs (tasks with their row and invite row templates and the empty state,
        /// the seven daily reward days, settings) with the buttons that switch them, and the star effect with its star.</summary>
        public static RectTransform TodoPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("TodoPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var todo = popup.AddComponent<TodoListPopup>();
                todo.cg = popup.AddComponent<CanvasGroup>();
                // Tab order is fixed: index 0 is tasks, 1 is daily rewards and 2 is settings. The
                // three arrays and the calls below rely on that order.
                var names = new[] { "TasksTab", "DailyRewardTab", "SettingsTab" };
                todo.tabs = new GameObject[3];
                todo.activeButtons = new GameObject[3];
                todo.inactiveButtons = new GameObject[3];
                for (int i = 0; i < 3; i++)
                {
                    todo.tabs[i] = Child(names[i], popup.transform);
                    // Every tab starts hidden. Each tab also has two separate objects, an Active
                    // marker and a Button.
                    todo.tabs[i].SetActive(false);
                    todo.activeButtons[i] = Child(names[i] + "Active", popup.transform);
                    todo.inactiveButtons[i] = Child(names[i] + "Button", popup.transform);
                    // i.ToString() is evaluated now and stored as the persistent argument, so each
                    // button keeps its own index. For example, DailyRewardTabButton calls
                    // ChangeTab("1").
                    todo.inactiveButtons[i].AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(todo, "ChangeTab", i.ToString());
                }
                TasksTab(todo, todo.tabs[0]);
                DailyRewardTab(todo.tabs[1]);
                var settings = todo.tabs[2].AddComponent<TodoListSettingsTab>();
                // The settings tab carries its own CanvasGroup as optionsCG. Its two buttons call
                // methods on the settings component.
                settings.optionsCG = todo.tabs[2].AddComponent<CanvasGroup>();
                Button("UserInfoButton", todo.tabs[2].transform, settings, "OpenGDPRPopup");
                Button("LanguageButton", todo.tabs[2].transform, settings, "OpenLanguagePopup");
                // SettingsPrefabs.SettingsTab is given the settings tab's transform to build on.
                SettingsPrefabs.SettingsTab(todo.tabs[2].transform);
                // The star effect is a child of the popup root, not of any tab, so switching tabs
                // does not hide it.
                StarEffect(popup.transform);
                // The close button calls ClosePopup.Close.
                Button("CloseButton", popup.transform, close, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The task list: a scrolled content holding one row a task (tap: spend its stars) made from the inactive row template, the invite row and the out-of-content state.</summary>
        static void TasksTab(TodoListPopup todo, GameObject go)
        {
            var tab = go.AddComponent<TodoListTaskTab>();
            tab.popup = todo;
            // The ScrollRect and the CanvasGroup sit on the tab object itself. The scrolled
            // content is its Content child.
            tab.scrollRect = go.AddComponent<UnityEngine.UI.ScrollRect>();
            tab.tasksCG = go.AddComponent<CanvasGroup>();
            tab.content = (RectTransform)Child("Content", go.transform).transform;
            tab.scrollRect.content = tab.content;
            tab.tasksParent = Child("Tasks", tab.content).transform;
            // The empty state's text is set here, and the empty state starts hidden.
            tab.NoTodoItems = Child("NoTodoItems", go.transform);
            Child("NoTodoItemsText", tab.NoTodoItems.transform).AddComponent<TextMeshProUGUI>().text = "More tasks are coming soon!";
            tab.NoTodoItems.SetActive(false);
            // tab.task keeps the component, while InviteFriendTask keeps the GameObject. That is
            // why the invite row's texts below are reached through GetComponent.
            tab.task = TaskRow("TaskRow", tab.tasksParent, false);
            tab.InviteFriendTask = TaskRow("InviteRow", tab.tasksParent, true).gameObject;
            tab.InviteFriendTask.GetComponent<TodoListTask>().TaskNameText.text = "Invite a friend";
            // The invite row is labelled "Invite a friend" with a requirement of "25". Both rows
            // start hidden.
            tab.InviteFriendTask.GetComponent<TodoListTask>().TaskRequirementText.text = "25";
        }

        static TodoListTask TaskRow(string name, Transform parent, bool invite)
        {
            var row = Child(name, parent);
            var task = row.AddComponent<TodoListTask>();
            task.inviteTask = invite;
            // The name, requirement and icon sit under Container, while Background is a sibling of
            // Container.
            task.Container = Child("Container", row.transform);
            task.Background = Child("Background", row.transform).AddComponent<UnityEngine.UI.Image>();
            task.TaskNameText = Child("TaskName", task.Container.transform).AddComponent<TextMeshProUGUI>();
            task.TaskRequirementText = Child("TaskPrice", task.Container.transform).AddComponent<TextMeshProUGUI>();
            task.TaskRequirementIcon = Child("TaskPriceIcon", task.Container.transform).AddComponent<UnityEngine.UI.Image>();
            // A click on the row calls Clicked on its task. The row starts hidden.
            row.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(task, "Clicked");
            row.SetActive(false);
            return task;
        }

        /// <summary>The daily reward tab: the days are made from the inactive day template, whose claimable state holds the claim button.</summary>
        static void DailyRewardTab(GameObject go)
        {
            var tab = go.AddComponent<TodoListDailyRewardTab>();
            tab.dayParent = (RectTransform)Child("Days", go.transform).transform;
            var template = Child("DayTemplate", go.transform);
            var day = template.AddComponent<TodoListDailyRewardDay>();
            // The claim sound plays from an AudioSource on the template itself, so each day made
            // from it has its own source.
            day.claimSource = template.AddComponent<AudioSource>();
            day.claimSource.clip = AudioClip.Create("ClaimSound", 0.5f);
            day.ClaimableObject = Child("Claimable", template.transform);
            day.ClaimedObject = Child("Claimed", template.transform);
            day.NextObject = Child("Next", template.transform);
            // The claim button is a child of the Claimable state, so it shows only while that
            // state is active.
            Button("ClaimButton", day.ClaimableObject.transform, day, "Claim");
            // nameTexts and amountTexts each hold a single text.
            day.nameTexts = new[] { Child("DayName", template.transform).AddComponent<TextMeshProUGUI>() };
            day.amountTexts = new[] { Child("DayAmount", template.transform).AddComponent<TextMeshProUGUI>() };
            // Labels match states by index: Claimable shows "Today", Claimed shows "Claimed" and
            // Next shows "Next". All three states start hidden.
            var labels = new[] { "Today", "Claimed", "Next" };
            var states = new[] { day.ClaimableObject, day.ClaimedObject, day.NextObject };
            for (int i = 0; i < 3; i++)
            {
                Child("DayState", states[i].transform).AddComponent<TextMeshProUGUI>().text = labels[i];
                states[i].SetActive(false);
            }
            // The day template is hidden and stored as dailyRewardDay. The days themselves go
            // under dayParent.
            template.SetActive(false);
            tab.dailyRewardDay = template;
        }

        /// <summary>Stars fly from the effect's start point; one star (inactive template) is made for each star spent.</summary>
        static void StarEffect(Transform parent)
        {
            var go = Child("StarEffect", parent);
            go.AddComponent<AudioSource>().clip = AudioClip.Create("StarsSound", 0.5f);
            var effect = go.AddComponent<global::StarEffect>();
            effect.starPosition = Child("StarPosition", go.transform).transform;
            // starPosition and starTransformPosition are the same transform.
            effect.starTransformPosition = effect.starPosition;
            var star = Child("Star", go.transform);
            var obj = star.AddComponent<StarEffectObject>();
            obj.cg = star.AddComponent<CanvasGroup>();
            obj.StarImage = Child("StarImage", star.transform).transform;
            obj.StarImage.gameObject.AddComponent<UnityEngine.UI.Image>();
            obj.targetTransform = Child("Target", star.transform).transform;
            obj.controlPointTransform = Child("ControlPoint", star.transform).transform;
            // The control point sits 3 units above the star's origin.
            obj.controlPointTransform.localPosition = new Vector3(0, 3, 0);
            Fill(obj);
            // The star is hidden after Fill and kept as starObject.
            star.SetActive(false);
            effect.starObject = star;
        }

        /// <summary>The play popup over the loading curtain: an encouragement, Play (on to the puzzle) and Cancel (curtain and popup go).</summary>
        public static RectTransform PlayPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("PlayPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var play = popup.AddComponent<global::PlayPopup>();
                // The encouragement is a child of the popup, with its own text.
                var encourage = Child("Encourage", popup.transform).AddComponent<EncouragePopup>();
                encourage.encourageText = Child("EncourageText", encourage.transform).AddComponent<TextMeshProUGUI>();
                Button("PlayButton", popup.transform, play, "PressedPlay");
                // Cancel calls AbortLoading first and then ClosePopup.Close, in the order the two
                // listeners are added.
                var cancel = Button("CancelButton", popup.transform, play, "AbortLoading");
                cancel.onClick.AddPersistentListener(close, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The end of the story so far: its button starts the game again from scratch.</summary>
        public static RectTransform ToBeContinuedPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ToBeContinuedPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                popup.AddComponent<ClosePopup>();
                var script = popup.AddComponent<global::ToBeContinuedPopup>();
                Child("Text", popup.transform).AddComponent<TextMeshProUGUI>().text = "To be continued...";
                // The restart button's CanvasGroup becomes buttonCG. Its click calls
                // PressedButton.
                script.buttonCG = Button("RestartButton", popup.transform, script, "PressedButton").gameObject.AddComponent<CanvasGroup>();
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The bubble Emma speaks a furniture's line in, registered under Prefabs/Emma/EmmaSpeechBubble.</summary>
        public static GameObject EmmaSpeechBubble()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                // The bubble uses world-space TextMeshPro and a SpriteRenderer, so its root is a
                // plain GameObject without a RectTransform, and the method returns the GameObject.
                var bubble = new GameObject("EmmaSpeechBubble");
                var script = bubble.AddComponent<WorldSpeechBubble>();
                script.textObject = Child("Text", bubble.transform).AddComponent<TextMeshPro>();
                script.ThinkingText = Child("ThinkingText", bubble.transform).AddComponent<TextMeshPro>();
                script.spriteObject = Child("Sprite", bubble.transform).AddComponent<SpriteRenderer>();
                // There are exactly two small bubbles, in this order.
                script.smallBubbles = new[] { Child("SmallBubble1", bubble.transform), Child("SmallBubble2", bubble.transform) };
                Fill(script);
                return bubble;
            });
        }

        /// <summary>The coin shop: five coin packs and the ad removal (tap: buy), their tags, the loading icon,
        /// the small buttons (free coins video, offerwall, Instagram, Facebook, restore) and the close button.</summary>
        public static RectTransform ShopPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("ShopPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var shop = popup.AddComponent<global::ShopPopup>();
                var items = Child("Items", popup.transform);
                // The coin packs and the ad removal sit under Items, whose CanvasGroup becomes
                // shopItemsCG. The loading icon is a separate child of the root.
                shop.shopItemsCG = items.AddComponent<CanvasGroup>();
                shop.loadingIconCG = Child("LoadingIcon", popup.transform).AddComponent<CanvasGroup>();
                shop.ShopBestValue = Child("ShopBestValue", items.transform);
                shop.ShopMostPopular = Child("ShopMostPopular", items.transform);
                shop.shopItems = new ShopItem[5];
                // Five coin packs, CoinPack1 to CoinPack5, fill shopItems. The ad removal is kept
                // apart in adFreeItem and labelled "No ads".
                for (int i = 0; i < 5; i++) shop.shopItems[i] = ShopItem("CoinPack" + (i + 1), items.transform, false);
                shop.adFreeItem = ShopItem("AdFree", items.transform, true);
                shop.adFreeItem.AmountText.text = "No ads";
                // One ShopTinyButton on the root serves all five small buttons. Only the free
                // coins button is stored, as adVideoButton.
                var tiny = popup.AddComponent<ShopTinyButton>();
                shop.adVideoButton = Button("FreeCoinsButton", popup.transform, tiny, "ShowRewardVideo");
                Button("OfferwallButton", popup.transform, tiny, "ShowOfferWall");
                Button("InstagramButton", popup.transform, tiny, "FollowInstagram");
                Button("FacebookButton", popup.transform, tiny, "LikeFacebook");
                Button("RestoreButton", popup.transform, tiny, "RestorePurchase");
                Button("CloseButton", popup.transform, close, "Close");
                Fill(shop);
                return (RectTransform)popup.transform;
            });
        }

        static ShopItem ShopItem(string name, Transform parent, bool adFree)
        {
            var go = Child(name, parent);
            var item = go.AddComponent<global::ShopItem>();
            item.isAdFree = adFree;
            // Text names are prefixed with the item's name, for example CoinPack1Amount and
            // CoinPack1Price.
            item.AmountText = Child(name + "Amount", go.transform).AddComponent<TextMeshProUGUI>();
            item.PriceText = Child(name + "Price", go.transform).AddComponent<TextMeshProUGUI>();
            item.Button = go.AddComponent<UnityEngine.UI.Button>();
            // The button's target graphic is the Image on the same object. A click calls
            // ItemClicked.
            item.Button.image = go.AddComponent<UnityEngine.UI.Image>();
            item.Button.onClick.AddPersistentListener(item, "ItemClicked");
            item.AlternativeButtonSprites = new Sprite[4];
            // Four alternative sprites, each from its own new 1 by 1 texture, and two alternative
            // text colours follow. Fill runs after them.
            for (int i = 0; i < 4; i++) item.AlternativeButtonSprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            item.AlternativeTextColors = new[] { new Color(1f, 0.9f, 0.2f, 1f), new Color(0.3f, 0.9f, 0.3f, 1f) };
            Fill(item);
            return item;
        }

        /// <summary>The ad removal offer shown after an interstitial: its price on the buy button, and the close button.</summary>
        public static RectTransform NoAdsPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("NoAdsPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var script = popup.AddComponent<global::NoAdsPopup>();
                script.loadingCG = Child("Loading", popup.transform).AddComponent<CanvasGroup>();
                var buy = Button("BuyButton", popup.transform, script, "ClickedPurchase");
                // The price text is a child of the buy button. The loading CanvasGroup becomes
                // loadingCG.
                script.buttonText = Child("NoAdsPrice", buy.transform).AddComponent<TextMeshProUGUI>();
                Button("CloseButton", popup.transform, close, "Close");
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>The puzzle's sale offer: the sale button opens a fresh popup from the prefab on the popup canvas,
        /// showing the campaign for the level (offer, icon with bonus, price, struck default price, countdown with its clock).</summary>
        public static void SaleOffer(Transform popups)
        {
            // The prefab is built once, when SaleOffer runs.
            var prefab = EnginePlayer.BuildAsset(() => SalePopup());
            // A runtime listener, unlike the persistent ones elsewhere. Every click instantiates
            // another copy of the prefab under the popups transform.
            Child("SaleButton", popups).AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => Object.Instantiate(prefab, popups));
        }

        /// <summary>
        /// Unlike the other builders, this one is not wrapped in BuildAsset itself. SaleOffer wraps
        /// it.
        /// </summary>
        static GameObject SalePopup()
        {
            var popup = new GameObject("SalePopup", typeof(RectTransform));
            popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
            var close = popup.AddComponent<ClosePopup>();
            var sale = popup.AddComponent<global::SalePopup>();
            var icons = new[] { "Wallet", "Sack", "Briefcase", "Chest", "Safe" };
            var objects = new GameObject[5];
            var percents = new TextMeshProUGUI[5];
            for (int i = 0; i < 5; i++)
            {
                // Each of the five icons gets a Bonus text and starts hidden.
                objects[i] = Child(icons[i], popup.transform);
                percents[i] = Child(icons[i] + "Bonus", objects[i].transform).AddComponent<TextMeshProUGUI>();
                objects[i].SetActive(false);
            }
            (sale.wallet, sale.sack, sale.briefcase, sale.chest, sale.safe) = (objects[0], objects[1], objects[2], objects[3], objects[4]);
            (sale.walletPercent, sale.sackPercent, sale.briefcasePercent, sale.chestPercent, sale.safePercent) = (percents[0], percents[1], percents[2], percents[3], percents[4]);
            // The clock's hand is its Hand child, and the clock is stored as clockRotate.
            var clock = Child("Clock", popup.transform).AddComponent<ClockRotate>();
            clock.hand = Child("Hand", clock.transform).transform;
            sale.clockRotate = clock;
            sale.coinAmountText = Child("SaleCoins", popup.transform).AddComponent<TextMeshProUGUI>();
            sale.defaultPriceText = Child("SaleDefaultPrice", popup.transform).AddComponent<TextMeshProUGUI>();
            sale.timeLeftText = Child("SaleTimeLeft", popup.transform).AddComponent<TextMeshProUGUI>();
            var buy = Button("BuyButton", popup.transform, sale, "Buy");
            // The price text is a child of the buy button, which calls Buy. Fill runs last, after
            // every field above is set.
            sale.priceText = Child("SalePrice", buy.transform).AddComponent<TextMeshProUGUI>();
            Button("CloseButton", popup.transform, close, "Close");
            Fill(sale);
            return popup;
        }
    }
}
