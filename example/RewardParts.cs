// The reward parts of the scenes: the chest popup (ChestHandler) with the chest item prefabs it shows,
// the timed chests popup (MetaGameManager.dailyPrefab), the achievements panel on the house HUD with
// its progress fly-in, the coins that fly to the counter from a chest, and the house's GameHandler and
// WwwManager (the coin, level and picture lookups the rewards go through).
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    /// <summary>
    /// Builds the reward objects in code: House wires them into a HUD and popup handler that
    /// already exist, ChestItems registers two prefabs under Resources paths, and DailyRewardPopup
    /// returns a popup built as an asset.
    /// </summary>
    public static class RewardParts
    {
        /// <summary>The house's reward parts: called by the HUD builder once the HUD's counters and coin visual exist.</summary>
        public static void House(PopupHandler popups, UIHandler ui, Transform hud)
        {
            // GameHandler gets its own root object with no fields set here.
            new GameObject("GameHandler").AddComponent<GameHandler>();
            // The level lookups and the room item's picture; a copy kept from the puzzle stays instead.
            new GameObject("WwwManager").AddComponent<WwwManager>();
            // The two chest item prefabs are registered before the chest popup is built, so their
            // Resources paths exist before any chest can show its items.
            ChestItems();
            ChestPopup(popups.transform);
            // Passing true to GetComponentInChildren also finds an AddCoinVisual on an inactive
            // object. The HUD must already hold one, because Coins3D reads visual.transform at
            // once.
            Coins3D(hud.GetComponentInChildren<AddCoinVisual>(true), ui.coinsText.transform);
            // The button sits directly under the HUD, and its click calls ShowDailyPopup on the
            // popup handler through a persistent listener.
            Button("ChestsButton", hud, popups, "ShowDailyPopup");
            Achievements(hud);
        }

        /// <summary>The puzzle's achievements, which the solved words count toward.</summary>
        public static void Puzzle()
        {
            // The puzzle gets only the manager, with no panel, button or fly-in.
            new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
        }

        /// <summary>The chest's rewards under Resources "Prefabs/ChestItems/": the coins ("+N") and a room item (its picture fitted into a frame).</summary>
        public static void ChestItems()
        {
            // Each prefab is built once by BuildAsset and stored under its path.
            Resources.Register("Prefabs/ChestItems/ChestGold", EnginePlayer.BuildAsset(() =>
            {
                var go = new GameObject("ChestGold");
                var item = go.AddComponent<ChestItem>();
                // For gold, the measured sprite is the coin icon itself, a blank 100×100 sprite.
                item.type = ChestItem.Type.Gold;
                item.spriteObject = Child("CoinIcon", go.transform).AddComponent<SpriteRenderer>();
                item.spriteObject.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                item.meassureSprite = item.spriteObject;
                // The amount text keeps no reference on the item, so only its child name
                // "ChestGoldAmount" identifies it.
                Child("ChestGoldAmount", go.transform).AddComponent<TextMeshPro>();
                return go;
            }));
            Resources.Register("Prefabs/ChestItems/ChestItem", EnginePlayer.BuildAsset(() =>
            {
                var go = new GameObject("ChestItem");
                var item = go.AddComponent<ChestItem>();
                item.type = ChestItem.Type.Item;
                item.spriteObject = Child("RoomItem", go.transform).AddComponent<SpriteRenderer>();
                // For a room item, the measured sprite is a separate 200×200 frame, while the
                // picture goes on the RoomItem renderer that is fitted into it.
                item.meassureSprite = Child("Frame", go.transform).AddComponent<SpriteRenderer>();
                item.meassureSprite.sprite = Sprite.Create(new Texture2D(200, 200), new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f));
                Child("ChestItemName", go.transform).AddComponent<TextMeshPro>().text = "New room item";
                return go;
            }));
        }

        /// <summary>The chest popup (inactive until a chest is shown): the closed chest to tap, the items' place and the collect button.</summary>
        public static ChestHandler ChestPopup(Transform parent)
        {
            // ChestHandler sits on the outer object, which stays active. Only the inner ChestPopup
            // child is deactivated at the end, so the handler keeps running while the popup is
            // hidden.
            var go = Child("ChestHandler", parent);
            var popup = Child("ChestPopup", go.transform);
            var handler = go.AddComponent<ChestHandler>();
            handler.chestPopup = popup;
            handler.chestAnimator = Child("Chest", popup.transform).AddComponent<Animator>();
            handler.openButton = Button("OpenChestButton", popup.transform, handler, "OpenChest").gameObject;
            handler.itemParent = Child("ChestItems", popup.transform).transform;
            Button("CollectButton", popup.transform, handler, "CloseChestPopup");
            // Deactivation comes last, after every child and listener has been set up.
            handler.chestPopup.SetActive(false);
            return handler;
        }

        /// <summary>The coins a chest gives (AddCoins3D) fly to the HUD's counter.</summary>
        static void Coins3D(AddCoinVisual visual, Transform counter)
        {
            // Two coin templates come from one loop. Each tuple pairs an object name with a
            // CoinSpace, and that space decides which AddCoinVisual field receives the coin.
            foreach (var (name, space) in new[] { ("AddedCoin3D", AddedCoinNew.CoinSpace.ThreeD), ("AddedCoinAlbum", AddedCoinNew.CoinSpace.Album) })
            {
                var coin = Child(name, visual.transform);
                var added = coin.AddComponent<AddedCoinNew>();
                added.cSpace = space;
                added.target = counter;
                added.particle = Child("CoinParticle", coin.transform);
                added.particle.AddComponent<DestroyAfterTime>().count = 30;
                added.particle.SetActive(false);
                // Both the coin and its particle start inactive.
                coin.SetActive(false);
                // Any space other than ThreeD, which here means only Album, goes to
                // addedCoinAlbum.
                if (space == AddedCoinNew.CoinSpace.ThreeD) visual.addedCoin3D = coin;
                else visual.addedCoinAlbum = coin;
            }
        }

        /// <summary>The timed chests popup: three chests in a chain (tap: open when ready, else its countdown shows) and the daily chest with its bar of levels played.</summary>
        public static RectTransform DailyRewardPopup()
        {
            return EnginePlayer.BuildAsset(() =>
            {
                var popup = new GameObject("DailyRewardPopup", typeof(RectTransform));
                popup.AddComponent<Animator>().AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
                var close = popup.AddComponent<ClosePopup>();
                var script = popup.AddComponent<global::DailyRewardPopup>();
                script.cg = popup.AddComponent<CanvasGroup>();
                // Three timed chests get tiers 1 to 3, and the daily cell below gets tier 4. For i
                // = 0 the objects are named "Chest1", "Chest1Time", "Chest1Opened" and
                // "Chest1Later".
                script.cells = new DailyRewardCell[3];
                for (int i = 0; i < 3; i++)
                {
                    var cell = Cell("Chest" + (i + 1), popup.transform, script, false);
                    cell.tier = i + 1;
                    // Each timed cell has three sibling panels: Today, Past and Future. The time
                    // text and lock sit under Today, so they show only while that panel is active.
                    cell.TodayPanel = Child("Today", cell.transform);
                    cell.timeText = Child("Chest" + (i + 1) + "Time", cell.TodayPanel.transform).AddComponent<TextMeshProUGUI>();
                    cell.lockIcon = Child("Lock", cell.TodayPanel.transform);
                    cell.PastPanel = Child("Past", cell.transform);
                    Child("Chest" + (i + 1) + "Opened", cell.PastPanel.transform).AddComponent<TextMeshProUGUI>().text = "Opened";
                    cell.FuturePanel = Child("Future", cell.transform);
                    Child("Chest" + (i + 1) + "Later", cell.FuturePanel.transform).AddComponent<TextMeshProUGUI>().text = "Later";
                    // Fill runs after the explicit assignments and skips any reference that is
                    // already non-null. Only the fields still unset get placeholders, and the
                    // panels and texts above are kept.
                    Fill(cell);
                    script.cells[i] = cell;
                }
                // The daily cell is built with isDaily true. It gets an image, a bar mask and a
                // bar text instead of the three panels.
                var daily = Cell("DailyChest", popup.transform, script, true);
                daily.tier = 4;
                daily.chestImage = Child("DailyChestImage", daily.transform).AddComponent<UnityEngine.UI.Image>();
                daily.barMask = (RectTransform)Child("DailyChestBar", daily.transform).transform;
                daily.barText = Child("DailyChestText", daily.transform).AddComponent<TextMeshProUGUI>();
                Fill(daily);
                script.dailyCell = daily;
                // The exit button calls Close on the popup's own ClosePopup.
                script.exitButton = Button("CloseButton", popup.transform, close, "Close").gameObject;
                return (RectTransform)popup.transform;
            });
        }

        /// <summary>
        /// Builds the parts every cell shares. The button's persistent listener calls Claim on the
        /// cell itself, and Popup links back to the owning popup script.
        /// </summary>
        static DailyRewardCell Cell(string name, Transform parent, global::DailyRewardPopup popup, bool daily)
        {
            var go = Child(name, parent);
            var cell = go.AddComponent<DailyRewardCell>();
            cell.isDaily = daily;
            cell.Popup = popup;
            cell.image = go.AddComponent<UnityEngine.UI.Image>();
            cell.button = go.AddComponent<UnityEngine.UI.Button>();
            cell.button.onClick.AddPersistentListener(cell, "Claim");
            cell.claimParticles = Child("ClaimParticles", go.transform).AddComponent<ParticleSystem>();
            return cell;
        }

        /// <summary>The achievements: the HUD button (gold icon while one is claimable) opens the panel of three goals
        /// (name, "n/m", bar; claim button once completed) and the group chest for three claimed; progress flies to the button.</summary>
        static void Achievements(Transform hud)
        {
            // The handler's object is a child of the HUD. The AchievementsManager gets a separate
            // root object, which Puzzle also creates on its own.
            var go = Child("Achievements", hud);
            new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
            var handler = go.AddComponent<AchievementHandler>();
            // The button gets three listeners, added in this order: Init on the handler, then
            // showing the panel, then moving the panel last among its siblings so it draws above
            // them.
            var button = Button("AchievementsButton", hud, handler, "Init");
            handler.normalIcons = new[] { Child("AchievementsIcon", button.transform) };
            handler.goldIcons = new[] { Child("AchievementsIconGold", button.transform) };

            var panel = Child("AchievementsPopup", go.transform);
            button.onClick.AddPersistentListener(panel, "SetActive", "true");
            button.onClick.AddPersistentListener(panel.transform, "SetAsLastSibling");
            Child("CloseButton", panel.transform).AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(panel, "SetActive", "false");

            // n sizes all seven per-row arrays, and the loop below fills every index from 0 to n −
            // 1.
            int n = 3;
            (handler.achievementName, handler.barProgress) = (new TextMeshProUGUI[n], new TextMeshProUGUI[n]);
            (handler.barSize, handler.lockedParent, handler.claimParent, handler.unlockedParent) = (new GameObject[n], new GameObject[n], new GameObject[n], new GameObject[n]);
            handler.achievementPanel = new AchievementPanel[n];
            // A claim flies to the group bar, which grows by one and shows the group chest at three.
            var claimed = Child("ClaimedProgress", panel.transform);
            var claimedProgress = claimed.AddComponent<AchievementProgressObj>();
            (claimedProgress.lastBarProgress, claimedProgress.achievementHandler) = (true, handler);
            claimedProgress.particle = Child("ClaimedParticle", claimed.transform);
            claimedProgress.particle.AddComponent<DestroyAfterTime>().count = 30;
            claimedProgress.particle.SetActive(false);
            claimed.SetActive(false);
            for (int i = 0; i < n; i++)
            {
                // For i = 0, k is "1", giving Achievement1, Name1, Progress1, Bar1, Locked1,
                // Claim1 and Unlocked1.
                string k = (i + 1).ToString();
                var row = Child("Achievement" + k, panel.transform);
                row.AddComponent<Animator>();
                // Fill returns the component it filled, so the row index can be set in the same
                // expression.
                Fill(row.AddComponent<AchievementExpandCollapse>()).index = i;
                handler.achievementName[i] = Child("Name" + k, row.transform).AddComponent<TextMeshProUGUI>();
                handler.barProgress[i] = Child("Progress" + k, row.transform).AddComponent<TextMeshProUGUI>();
                handler.barSize[i] = Child("Bar" + k, row.transform);
                handler.lockedParent[i] = Child("Locked" + k, row.transform);
                handler.claimParent[i] = Child("Claim" + k, row.transform);
                handler.unlockedParent[i] = Child("Unlocked" + k, row.transform);
                Child("Claimed" + k, handler.unlockedParent[i].transform).AddComponent<TextMeshProUGUI>().text = "Claimed";
                var rowPanel = row.AddComponent<AchievementPanel>();
                rowPanel.achievementHandler = handler;
                rowPanel.num = i;
                rowPanel.claimedParent = handler.claimParent[i];
                rowPanel.unlockedParent = handler.unlockedParent[i];
                rowPanel.claimedObject = claimed;
                rowPanel.achievementTransform = row.transform;
                // Each claim button lives under its row's Claim object and calls ClaimReward on
                // that row's AchievementPanel.
                Button("ClaimButton" + k, handler.claimParent[i].transform, rowPanel, "ClaimReward");
                handler.achievementPanel[i] = rowPanel;
                // The claim and unlocked parts start hidden, and the locked part stays visible.
                handler.claimParent[i].SetActive(false);
                handler.unlockedParent[i].SetActive(false);
            }

            // The group chest shows pending text. Its GroupReady child holds the claim button and
            // starts inactive.
            handler.lastPanel = Child("GroupChest", panel.transform);
            Child("GroupPending", handler.lastPanel.transform).AddComponent<TextMeshProUGUI>().text = "Claim three goals for the chest";
            var ready = Child("GroupReady", handler.lastPanel.transform);
            Button("GroupChestButton", ready.transform, handler, "ClaimAchievementGroup");
            ready.SetActive(false);
            handler.lastBar = Child("GroupBar", panel.transform);
            handler.lastBarProgress = Child("GroupProgress", panel.transform).AddComponent<TextMeshProUGUI>();
            (claimedProgress.target, claimedProgress.barMask) = (handler.lastBar.transform, (RectTransform)handler.lastBar.transform);
            // The panel is hidden once all its children exist. The HUD button's listeners show it
            // again.
            panel.SetActive(false);

            // The progress fly-in heads for the HUD button and uses the same group bar as its
            // mask.
            var fly = Child("AchievementProgress", go.transform);
            var progress = fly.AddComponent<AchievementProgressObj>();
            progress.target = button.transform;
            progress.achievementHandler = handler;
            progress.barMask = (RectTransform)handler.lastBar.transform;
            progress.particle = Child("ProgressParticle", fly.transform);
            progress.particle.AddComponent<DestroyAfterTime>().count = 30;
            progress.particle.SetActive(false);
            fly.SetActive(false);
            // The handler keeps the fly-in's GameObject rather than its AchievementProgressObj
            // component.
            handler.achievementProgressObj = fly;
        }
    }
}
