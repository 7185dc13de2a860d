// The main menu's album and room collection, under the MenuCanvas: the album (a world-space book seen
// by its own camera, pressed through AlbumCamera: the chapter and friends tabs, one page a chapter
// with its share buttons and friends, the leaderboard with its row, the Facebook connect and session
// choice popups), the room collection (RoomPopup with its scroll list, the "Prefabs/Rooms/room_N"
// prefabs it builds, the UI camera, painting cameras and onboarding wait its rooms use), the word
// pick list, and the entries that open the album and the collection.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Placeholders;

namespace Example
{
    /// <summary>
    /// Builds the album and the room collection entirely in code. It wires each component's fields
    /// and each button's persistent call, and leaves every popup and template inactive until
    /// something opens it.
    /// </summary>
    public static class AlbumParts
    {
        /// <summary>
        /// Album makes this many chapter pages and registers this many page decoration prefabs,
        /// both numbered from 1 to Chapters.
        /// </summary>
        const int Chapters = 4;

        /// <summary>
        /// Album returns its root already inactive, so the AlbumEntry click only has to call
        /// SetActive(true) on it, and the album's close button calls SetActive(false). The room
        /// popup is stored on game before RoomsEntry is wired to game's OpenRooms.
        /// </summary>
        public static void Build(Transform menu, GameHandler game)
        {
            var album = Album(menu);
            Child("AlbumEntry", menu).AddComponent<Button>().onClick.AddPersistentListener(album, "SetActive", "true");
            game.roomPopup = Rooms(menu);
            Button("RoomsEntry", menu, game, "OpenRooms");
            WordList(menu);
        }

        // ---- the album ----

        static GameObject Album(Transform menu)
        {
            // Every album part hangs under this root, so deactivating it hides the camera, pages,
            // tabs and popups together. This happens both through the close button and at the end
            // of this method.
            var root = new GameObject("Album");
            root.transform.SetParent(menu, false);
            var handler = root.AddComponent<AlbumHandler>();

            var camera = Child("AlbumCamera", root.transform);
            // Tagged MainCamera so that Camera.main can find it while the album is active. It sits
            // 10 units in front of the pages at z 0.
            camera.tag = "MainCamera";
            camera.transform.localPosition = new Vector3(0, 0, -10);
            camera.AddComponent<Camera>().orthographicSize = 5f;
            camera.AddComponent<AlbumCamera>();
            // The close button sits at the top right corner. On release it calls
            // root.SetActive(false). Pressable puts it on the album layer and gives it a collider.
            Pressable(AlbumButtonAt("CloseAlbum", root.transform, new Vector3(4.5f, 4.5f, 0), root, "SetActive", "false"));

            var chapters = Child("ChaptersPage", root.transform);
            handler.pages = new AlbumPage[Chapters];
            // Pages are spaced 2.4 units apart starting at x -3.6: Chapter1 at -3.6, Chapter2 at
            // -1.2, Chapter3 at 1.2 and Chapter4 at 3.6, so the row is centred on 0. Page numbers
            // start at 1 while the array starts at 0, so pages[0] is Chapter1.
            for (int i = 0; i < Chapters; i++) handler.pages[i] = Page(i + 1, chapters.transform, new Vector3(-3.6f + 2.4f * i, 0, 0));
            for (int id = 1; id <= Chapters; id++)
            {
                // name is declared inside the loop body, so each iteration has its own variable.
                // Each lambda therefore captures its own name, PageDecoration_1 to
                // PageDecoration_4, and not the last one.
                string name = "PageDecoration_" + id;
                // Each decoration is just an empty GameObject registered under
                // Prefabs/PageDecorations/ with the page's number.
                Resources.Register("Prefabs/PageDecorations/" + name, EnginePlayer.BuildAsset(() => new GameObject(name)));
            }

            var friends = Child("FriendsPage", root.transform);
            var toplist = friends.AddComponent<AlbumPageToplist>();
            toplist.albumHandler = handler;
            // The page number text, list parent and empty text are all children of the friends
            // page, so they show and hide with it.
            toplist.pageNumberText = Child("PageNumber", friends.transform).AddComponent<TextMeshPro>();
            toplist.listParent = Child("List", friends.transform).transform;
            toplist.emptyText = Child("EmptyText", friends.transform).AddComponent<TextMeshPro>();
            toplist.emptyText.text = "No friends yet";
            var row = Child("FriendRow", friends.transform).AddComponent<AlbumListObject>();
            // The four text children are created before the lookups below find them by name with
            // transform.Find. If a name here and a name below stop matching, Find returns null and
            // the GetComponent call on it throws.
            foreach (var part in new[] { "Rank", "Name", "Score", "Levels" }) Child(part, row.transform).AddComponent<TextMeshPro>();
            row.rankText = row.transform.Find("Rank").GetComponent<TextMeshPro>();
            row.nameText = row.transform.Find("Name").GetComponent<TextMeshPro>();
            row.scoreText = row.transform.Find("Score").GetComponent<TextMeshPro>();
            row.levelsText = row.transform.Find("Levels").GetComponent<TextMeshPro>();
            Fill(row);
            // The row is hidden and handed over as toplist.listObject, so it serves only as the
            // pattern for list entries and never shows itself.
            row.gameObject.SetActive(false);
            toplist.listObject = row;
            // The friends page starts hidden. The chapters page stays visible, matching the
            // chapters tab's startActive.
            friends.SetActive(false);

            // tabPages holds the chapters page first and the friends page second.
            handler.tabPages = new[] { chapters, friends };
            handler.toplist = toplist;
            var chaptersTab = Tab("ChaptersTab", root.transform, new Vector3(-1.5f, 4f, 0), handler, chapters);
            var friendsTab = Tab("FriendsTab", root.transform, new Vector3(1.5f, 4f, 0), handler, friends);
            chaptersTab.startActive = true;
            friendsTab.requireFacebook = true;
            // The two tabs point at each other through otherTabs, so each one knows the single
            // other tab. Only the friends tab has requireFacebook set.
            chaptersTab.otherTabs = new[] { friendsTab };
            friendsTab.otherTabs = new[] { chaptersTab };

            // At z -2 the session choice sits closer to the camera at z -10 than the connect popup
            // at -1 and the pages at 0.
            var select = Child("SelectSession", root.transform).AddComponent<AlbumSelectSession>();
            select.transform.localPosition = new Vector3(0, 0, -2);
            select.content = Child("Content", select.transform);
            select.descrTextObject = Child("Description", select.content.transform).AddComponent<TextMeshPro>();
            // The cloud and device buttons sit 1 unit left and right of centre. Their null
            // argument means ClickedCloud and ClickedMobile are called without one.
            Pressable(AlbumButtonAt("CloudButton", select.content.transform, new Vector3(-1, -1.5f, 0), select, "ClickedCloud", null));
            Pressable(AlbumButtonAt("DeviceButton", select.content.transform, new Vector3(1, -1.5f, 0), select, "ClickedMobile", null));
            Fill(select);
            select.gameObject.SetActive(false);

            // The session choice is built first because the connect popup keeps a reference to it
            // in selectSession.
            var connect = Child("FacebookPopup", root.transform).AddComponent<AlbumFacebookPopup>();
            connect.transform.localPosition = new Vector3(0, 0, -1);
            connect.handler = handler;
            connect.selectSession = select;
            connect.content = Child("Content", connect.transform);
            // The title text comes from GameHandler.Get with the key FacebookTitle, not from a
            // fixed string.
            Child("Title", connect.content.transform).AddComponent<TextMeshPro>().text = GameHandler.Get("FacebookTitle");
            Pressable(AlbumButtonAt("ConnectButton", connect.content.transform, new Vector3(-1, -1.5f, 0), connect, "Connect", null));
            Pressable(AlbumButtonAt("SkipButton", connect.content.transform, new Vector3(1, -1.5f, 0), connect, "Skip", null));
            Fill(connect);
            connect.gameObject.SetActive(false);
            handler.facebookPopup = connect;

            // Fill on the handler runs only after pages, tabPages, toplist and facebookPopup have
            // all been assigned.
            Fill(handler);
            root.SetActive(false);
            return root;
        }

        /// <summary>One chapter page: its picture behind a mask, lock, title, quote, completed mark, coins icon,
        /// the Instagram and Facebook share buttons and five friend slots.</summary>
        static AlbumPage Page(int number, Transform parent, Vector3 position)
        {
            // Objects are named Chapter1 to Chapter4 from the 1-based number. The position places
            // the page within the chapters row.
            var go = Child("Chapter" + number, parent);
            go.transform.localPosition = position;
            var page = go.AddComponent<AlbumPage>();
            page.container = Child("Container", go.transform);
            page.picture = Child("Picture", go.transform).AddComponent<SpriteRenderer>();
            page.spriteMask = Child("Mask", go.transform).AddComponent<SpriteMask>();
            // The mask's sprite covers the whole of a new 200 by 200 texture, with its pivot at
            // the centre.
            page.spriteMask.sprite = Sprite.Create(new Texture2D(200, 200), new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f));
            page.lockSprite = Child("Lock", go.transform).AddComponent<SpriteRenderer>();
            page.lockFade = Child("LockFade", go.transform).AddComponent<SpriteRenderer>();
            page.title = Child("Title", go.transform).AddComponent<TextMeshPro>();
            page.quote = Child("Quote", go.transform).AddComponent<TextMeshPro>();
            page.completedObject = Child("Completed", go.transform);
            page.completedObject.AddComponent<SpriteRenderer>();
            // The Instagram button is first and the Facebook button second. Each release calls the
            // matching share method on this page.
            page.shareButtons = new[]
            {
                Pressable(AlbumButtonAt("InstagramButton", go.transform, new Vector3(-0.5f, -1.5f, 0), page, "ShareToInstagram", null)),
                Pressable(AlbumButtonAt("FacebookButton", go.transform, new Vector3(0.5f, -1.5f, 0), page, "ShareToFacebook", null)),
            };
            // The coins icon is a child of the first share button, so it moves and hides with that
            // button and not with the page.
            page.coinsIcon = Child("CoinsIcon", page.shareButtons[0].transform).AddComponent<SpriteRenderer>();
            // There are always exactly five friend slots, Friend1 to Friend5. Each has its own
            // sprite and three named sprite children.
            page.friendObjects = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                var friend = Child("Friend" + (i + 1), go.transform);
                friend.AddComponent<SpriteRenderer>();
                foreach (var part in new[] { "FriendIcon", "MeassureSprite", "FBIcon" }) Child(part, friend.transform).AddComponent<SpriteRenderer>();
                page.friendObjects[i] = friend;
            }
            // Only the container is hidden. The page object itself and its other children stay
            // active.
            page.container.SetActive(false);
            return page;
        }

        /// <summary>
        /// Sets the tab's handler and page before Fill. Pressable then puts it on the album layer
        /// with a collider, so AlbumCamera's rays can hit the tab like a button.
        /// </summary>
        static AlbumTab Tab(string name, Transform parent, Vector3 position, AlbumHandler handler, GameObject page)
        {
            var go = Child(name, parent);
            go.transform.localPosition = position;
            var tab = go.AddComponent<AlbumTab>();
            tab.albumHandler = handler;
            tab.tabPage = page;
            Fill(tab);
            Pressable(go);
            return tab;
        }

        /// <summary>A sprite button that AlbumCamera presses; its release calls the method on the target.</summary>
        static GameObject AlbumButtonAt(string name, Transform parent, Vector3 position, Object target, string method, string argument)
        {
            var go = Child(name, parent);
            go.transform.localPosition = position;
            var button = go.AddComponent<AlbumButton>();
            // Both events are created fresh, so onPressed exists but stays empty. Only onReleased
            // gets the call, with a null argument for no-argument methods or strings such as
            // "true" and "false" for SetActive.
            button.onPressed = new UnityEvent();
            button.onReleased = new UnityEvent();
            button.onReleased.AddPersistentListener(target, method, argument);
            Fill(button);
            // The down and inactive objects are switched off only after Fill, so a new button
            // shows neither of them.
            button.down.SetActive(false);
            button.inactive.SetActive(false);
            return go;
        }

        /// <summary>On the album's layer with a collider, so AlbumCamera's rays find it.</summary>
        static GameObject Pressable(GameObject go)
        {
            go.layer = LayerMask.NameToLayer("AlbumPopupLayer");
            // The box collider is 0.8 by 0.8 units and 0.2 deep, centred on the object.
            go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.8f, 0.2f);
            return go;
        }

        // ---- the room collection ----

        static RoomPopup Rooms(Transform menu)
        {
            // The UI camera the zoomed rooms are dragged in, the painting cameras' materials, Emma's wait.
            var uiCamera = new GameObject("UICamera").AddComponent<Camera>();
            var cameras = uiCamera.gameObject.AddComponent<CameraHandler>();
            // A single camera serves as both GameCamera and UICamera.
            cameras.GameCamera = cameras.UICamera = uiCamera;
            var progress = new GameObject("ProgressHandler").AddComponent<ProgressHandler>();
            // The progress handler gets exactly one camera item, scored 0, with a material on the
            // Sprites/Default shader.
            progress.cameras.Add(new CameraItem { name = "Old camera", cameraScore = 0, uiMaterial = new Material(Shader.Find("Sprites/Default")) });
            // The onboarding handler is created but not stored. It lives as a separate root
            // object.
            new GameObject("OnboardingHandler").AddComponent<OnboardingHandler>();

            var go = Child("RoomPopup", menu);
            // The popup starts fully transparent (alpha 0) but stays active, unlike the album,
            // which starts inactive.
            go.AddComponent<CanvasGroup>().alpha = 0f;
            var popup = go.AddComponent<RoomPopup>();
            popup.ScrollRect = Child("Scroll", go.transform).AddComponent<ScrollRect>();
            popup.Content = (RectTransform)Child("Content", popup.ScrollRect.transform).transform;
            popup.ScrollRect.content = popup.Content;
            // Parent and the scroll content are the same RectTransform, so whatever is built under
            // Parent scrolls.
            popup.Parent = popup.Content;
            // A linear curve: 0 maps to 0 and 1 maps to 1.
            popup.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            popup.backButton = Button("BackButton", go.transform, popup, "GoBack").gameObject;
            popup.backButton.AddComponent<CanvasGroup>();
            var close = Child("RoomsCloseButton", go.transform).AddComponent<Button>();
            // The close button first calls GoBack and then sets the popup's alpha back to 0, in
            // the order the two listeners are added.
            close.onClick.AddPersistentListener(popup, "GoBack");
            close.onClick.AddPersistentListener(go.GetComponent<CanvasGroup>(), "set_alpha", "0");
            // Registers room_1 up to room_amountOfRooms, each built by its own RoomPrefab call. If
            // amountOfRooms is 0, no room is registered.
            for (int i = 1; i <= popup.amountOfRooms; i++) Resources.Register("Prefabs/Rooms/room_" + i, RoomPrefab(i));
            return popup;
        }

        /// <summary>A room: its picture with the drag edge markers, two item places, five painting places,
        /// the lock cover and the paintings and items counters; a tap on it calls Pressed.</summary>
        static GameObject RoomPrefab(int number)
        {
            return EnginePlayer.BuildAsset(() =>
            {
                // The root carries a RectTransform, so the room can be laid out inside the scroll
                // content.
                var go = new GameObject("room_" + number, typeof(RectTransform));
                var container = Child("Container", go.transform);
                var image = Child("RoomImage", container.transform);
                image.AddComponent<Image>();
                // The four edge markers are empty children of the room image, holding only their
                // names and positions.
                foreach (var edge in new[] { "Left", "Right", "Top", "Bottom" }) Child(edge, image.transform);
                for (int i = 1; i <= 2; i++)
                {
                    var slot = Child("Item" + i, container.transform).AddComponent<RoomItemSlot>();
                    // Item slots are indexed 1 and 2. Their images start fully transparent (alpha
                    // 0), so an empty slot shows nothing.
                    slot.itemIndex = i;
                    slot.itemImage = Child("ItemImage", slot.transform).AddComponent<Image>();
                    slot.itemImage.color = new Color(0, 0, 0, 0);
                }
                for (int i = 1; i <= 5; i++)
                {
                    var slot = Child("Painting" + i, container.transform).AddComponent<RoomPaintingSlot>();
                    // Painting slots are indexed 1 to 5, matching the object names Painting1 to
                    // Painting5.
                    slot.pictureIndex = i;
                    slot.paintingImage = Child("PaintingImage", slot.transform).AddComponent<Image>();
                }
                var room = go.AddComponent<Room>();
                room.lockedObject = Child("Locked", go.transform);
                room.lockedObject.AddComponent<CanvasGroup>();
                Child("LockImage", room.lockedObject.transform).AddComponent<Image>();
                // The lock cover starts hidden.
                room.lockedObject.SetActive(false);
                room.paintingsAmountText = Child("PaintingsAmount", go.transform).AddComponent<TextMeshProUGUI>();
                room.itemsAmountText = Child("ItemsAmount", go.transform).AddComponent<TextMeshProUGUI>();
                room.itemsAmountImage = Child("ItemsIcon", go.transform);
                // room_1 has no pre-unlock terms. Every later room, for example room_2, gets
                // RoomUnlocked. All rooms get RoomFinished after unlocking.
                room.preUnlockTerms = number > 1 ? new[] { "RoomUnlocked" } : new string[0];
                room.postUnlockTerms = new[] { "RoomFinished" };
                // The Button sits on the room's root, so a tap anywhere on the room calls
                // Room.Pressed.
                go.AddComponent<Button>().onClick.AddPersistentListener(room, "Pressed");
                return go;
            });
        }

        // ---- the word pick list ----

        /// <summary>The word pick list (inactive until shown) with its row template.</summary>
        static void WordList(Transform menu)
        {
            var popup = Child("SelectWordPopup", menu).AddComponent<SelectWordPopup>();
            // content and parent are the same RectTransform.
            popup.content = (RectTransform)Child("Content", popup.transform).transform;
            popup.parent = popup.content;
            var row = Child("WordItem", popup.transform);
            row.AddComponent<WordItem>().indexText = Child("Index", row.transform).AddComponent<TextMeshProUGUI>();
            row.SetActive(false);
            // The word row is hidden and kept as wordPrefab, so it is only a pattern for rows. The
            // popup is hidden last, after it is fully wired.
            popup.wordPrefab = row;
            popup.gameObject.SetActive(false);
        }
    }
}
