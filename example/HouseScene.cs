// The house scene (WorkWithHouseScene): two rooms with furniture whose ids match the server's
// content, their task chains, the onboarding steps, Emma, the house camera, the HUD with the start
// screen, and the popup canvas with the Emma and hand popups.
using System.Collections.Generic;
using IsoTools;
using IsoTools.Physics;
using PolyNav;
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    /// <summary>
    /// Build creates the house scene's objects in one pass, and the helpers return the components
    /// they make so Build can wire them together. Some calls depend on the order of others: Hud
    /// calls ShowPlayAfterEarnStars, which looks up "OnboardingStep2" by name, so Onboarding has to
    /// run before Hud.
    /// </summary>
    public static class HouseScene
    {
        /// <summary>Furniture: item id, room index and iso position.</summary>
        static readonly (string id, int room, Vector3 iso)[] Furniture =
        {
            ("sofa", 0, new Vector3(2, 1, 0)), ("lamp", 0, new Vector3(4, 1, 0)), ("rug", 0, new Vector3(3, 3, 0)),
            ("table", 1, new Vector3(7, 1, 0)), ("plant", 1, new Vector3(9, 1, 0)), ("clock", 1, new Vector3(8, 3, 0)),
        };

        /// <summary>The meta game's owner with every popup prefab, as each scene that may come first holds it (a duplicate destroys itself).</summary>
        internal static MetaGameManager MetaGame()
        {
            // The currency, onboarding and manager components all go on a single GameObject named
            // MetaGameManager.
            var meta = new GameObject("MetaGameManager");
            meta.AddComponent<MetaGameCurrency>();
            meta.AddComponent<MetaGameOnboarding>();
            var manager = meta.AddComponent<MetaGameManager>();
            // The popup prefabs come from several builders: the house popups from Prefabs, the
            // puzzle popups from PuzzlePrefabs, and the daily reward from RewardParts.
            manager.commonPrefab = Prefabs.CommonPopup();
            manager.objectTypePrefab = Prefabs.ObjectTypePopup();
            manager.todoPrefab = Prefabs.TodoPopup();
            manager.afterPuzzlePrefab = PuzzlePrefabs.AfterPuzzlePopup();
            (manager.extraWordPrefab, manager.extraWordProgressPrefab) = (PuzzlePrefabs.ExtraWordPopup(), PuzzlePrefabs.ExtraWordProgressPopup());
            manager.playPrefab = Prefabs.PlayPopup();
            manager.toBeContinuedPrefab = Prefabs.ToBeContinuedPopup();
            (manager.shopPrefab, manager.noAdsPrefab) = (Prefabs.ShopPopup(), Prefabs.NoAdsPopup());
            manager.dailyPrefab = RewardParts.DailyRewardPopup();
            // SettingsPrefabs gets the manager itself, so it assigns the settings popups' fields
            // there rather than here.
            SettingsPrefabs.SetPrefabs(manager);
            // The manager is returned, but Build ignores it, and so does MainMenuScene's Build,
            // which also calls this.
            return manager;
        }

        /// <summary>
        /// The furniture dictionary, Emma, the popup canvas and the HUD each have to exist before
        /// the lines that use them. That is why the rooms and furniture come first and the story
        /// and idle chains are added last.
        /// </summary>
        public static void Build()
        {
            MetaGame();
            // Registering the speech bubble under this Resources path means anything that loads
            // "Prefabs/Emma/EmmaSpeechBubble" gets this built object.
            Resources.Register("Prefabs/Emma/EmmaSpeechBubble", Prefabs.EmmaSpeechBubble());
            Fill(new GameObject("AudioHandler").AddComponent<AudioHandler>());

            // IsoWorld and PolyNav2D share one root object. IsoWorld.Project is what turns the iso
            // coordinates used below into world positions.
            var world = new GameObject("IsoWorld");
            world.AddComponent<IsoWorld>();
            world.AddComponent<PolyNav2D>();

            var house = new GameObject("House");
            var handler = house.AddComponent<HouseHandler>();
            handler.IntroStartPosition = Child("IntroStartPosition", house.transform);
            // The intro start uses iso (5,2,0), the same iso point Emma is placed at further down,
            // so the intro begins where she stands.
            handler.IntroStartPosition.transform.position = IsoWorld.Project(new Vector3(5, 2, 0));
            NightOverlay(house);
            Fill(new GameObject("Roof").AddComponent<HouseRoofController>());

            // Each room's iso point sits among its own furniture. The living room (3,2,0) lies
            // between x 2 and 4, and the dining room (8,2,0) lies between x 7 and 9. Room also
            // puts the room's single waypoint at this same point.
            var rooms = new[] { Room("LivingRoom", house.transform, new Vector3(3, 2, 0)), Room("DiningRoom", house.transform, new Vector3(8, 2, 0)) };
            // The start room is the living room, which is the one marked unlocked just below.
            handler.StartRoom = rooms[0];
            // The living room is open from the start; the dining room waits for the task chain that opens it.
            rooms[0].Unlocked = true;
            // LockedRoom marks the dining room as unlocked by a task chain and covers it. The
            // table's chain, set below, is the one that names this room.
            LockedRoom(rooms[1]);
            var objects = new Dictionary<string, HouseRoomObject>();
            // The room index picks the parent from the rooms array, so ("clock", 1, (8,3,0))
            // becomes a child of DiningRoom. The ids in Furniture are all different, so no
            // dictionary entry is overwritten. Later lines fetch the pieces by these ids.
            foreach (var f in Furniture) objects[f.id] = Object(f.id, rooms[f.room], f.iso);
            // The table opens the dining room; the lamp is lit in the evening.
            objects["table"].shouldUnlockRoom = true;
            objects["table"].roomToUnlock = rooms[1];
            // The lamp's active time of day is Evening, matching the evening shade built in
            // NightOverlay.
            objects["lamp"].DayTimeWhenActive = DayOrNight.Evening;

            // Emma and her shadow get separate IsoObjects. The shadow is linked to her only
            // through its emma field.
            var emma = new GameObject("Emma").AddComponent<IsoObject>();
            emma.position = new Vector3(5, 2, 0);
            emma.gameObject.AddComponent<AudioSource>();
            Child("Body", emma.transform).AddComponent<Animator>();
            // handler.worldEmma is set here because the shadow below needs it, and so does the
            // book, which hangs from Emma's hand.
            handler.worldEmma = Fill(emma.gameObject.AddComponent<WorldEmma>());
            var shadow = new GameObject("EmmaShadow");
            shadow.AddComponent<IsoObject>();
            shadow.AddComponent<WorldEmmaShadow>().emma = handler.worldEmma;

            // Onboarding gets the furniture dictionary so its steps can send Emma to the sofa and
            // the rug. It must run before Hud, which adds a task to OnboardingStep2.
            Onboarding(house.transform, objects);
            Camera(handler);
            // This popup canvas is shared by Emma's popups, the HUD's to-do button and the
            // to-be-continued listener.
            var popups = Scenes.PopupCanvas();
            EmmaPopup(popups);
            Hud(popups, handler);
            // The last story chain ends the story so far.
            var end = new WorldEmmaTask { taskName = "to be continued", taskEvent = new UnityEngine.Events.UnityEvent() };
            // The listener is stored by method name, so firing the task's event calls
            // ShowToBeContinuedPopup on the popup canvas.
            end.taskEvent.AddPersistentListener(popups, "ShowToBeContinuedPopup");
            // The task is appended after the three post tasks that Object built, so the clock's
            // post chain runs walk, look, story, then the to-be-continued popup.
            objects["clock"].GetComponent<WorldEmmaTaskChain>().PostTasks.Add(end);
            // After the lamp's story Emma asks the player to rate the game.
            objects["lamp"].GetComponent<WorldEmmaTaskChain>().PostTasks.Add(new WorldEmmaTask { taskName = "ask for a rating", ShowRatePopup = true });
            // The living room's last story ends the day: night falls, then morning comes.
            objects["rug"].GetComponent<WorldEmmaTaskChain>().PostTasks.Add(new WorldEmmaTask { taskName = "night falls", changeDayTime = true, ChangeToTimeStatus = DayOrNight.Night, completeDelay = 4f });
            // Both tasks go after the rug's own post story, and in this order. Only the night task
            // carries completeDelay 4; the morning task has none.
            objects["rug"].GetComponent<WorldEmmaTaskChain>().PostTasks.Add(new WorldEmmaTask { taskName = "morning comes", changeDayTime = true, ChangeToTimeStatus = DayOrNight.Day });
            // Tapped, the sofa runs its idle chain: Emma walks there and reads a book until another piece is tapped.
            var book = Child("Book", handler.worldEmma.hand);
            // The book is a child of Emma's hand, so it moves with her. It starts inactive, and
            // the read task names it as its EmmaItem with ActivateEmmaItem set.
            book.AddComponent<SpriteRenderer>();
            book.SetActive(false);
            // IdleTasks gets a new list here instead of having tasks appended to it, unlike
            // PreTasks and PostTasks.
            objects["sofa"].GetComponent<WorldEmmaTaskChain>().IdleTasks = new List<WorldEmmaTask>
            {
                new WorldEmmaTask { taskName = "walk to sofa", WalkToThisObject = true },
                new WorldEmmaTask { taskName = "read", ActivateEmmaItem = true, EmmaItem = book, EnableSimpleAnimation = true, simpleAnimationTrigger = "Read", animationLoops = 10, TimeBetweenAnimations = 3f },
            };
        }

        /// <summary>The night overlay with its evening and night shades (clear by day), and the sun that rises in the morning.</summary>
        static void NightOverlay(GameObject house)
        {
            // The controller lives on the House object. Its NightOverlay is built and filled
            // before Fill(controller) runs.
            var controller = house.AddComponent<NightAndDayController>();
            controller.NightOverlay = new GameObject("NightOverlay");
            var night = Fill(controller.NightOverlay.AddComponent<NightObject>());
            // The chained assignment gives both shades one dark blue, (0, 0, 0.2), with alpha 0,
            // so both start fully transparent.
            night.nightFade.color = night.eveningFade.color = new Color(0f, 0f, 0.2f, 0f);
            controller.NightOverlay.SetActive(false);
            // Fill has to run before the sunrise lines, because SunriseObject is only read here
            // and never assigned.
            Fill(controller);
            controller.SunriseObject.AddComponent<UnityEngine.UI.Image>();
            controller.SunriseObject.AddComponent<AlphaScript>();
        }

        /// <summary>A room that a task chain unlocks with its animation: the roof lock, the roof cover, the particles, and a cover over the room while it is locked.</summary>
        static void LockedRoom(HouseRoom room)
        {
            // Fill returns the room, so the flag is set on that same room. RoomRoofLock and
            // RoomRoofFade are also used here without being assigned, so they must already be set
            // after Fill.
            Fill(room).UnlocksFromTaskChain = true;
            room.RoomRoofLock.AddComponent<Animator>();
            room.RoomRoofFade.AddComponent<AlphaScript>();
            var cover = Child("LockedCover", room.transform);
            cover.AddComponent<SpriteRenderer>();
            cover.AddComponent<AlphaScript>();
            // This replaces the empty unlockedParts array that Room set, leaving the cover as the
            // room's only unlocked part.
            room.unlockedParts = new[] { cover };
        }

        /// <summary>
        /// A room is a clickable IsoObject with empty part arrays and one HouseRoomWaypoint under
        /// Waypoints, placed at the room's own iso point.
        /// </summary>
        static HouseRoom Room(string name, Transform parent, Vector3 iso)
        {
            var go = Child(name, parent);
            go.AddComponent<IsoObject>().position = iso;
            var room = go.AddComponent<HouseRoom>();
            room.ClickableWhen = ClickableStates.Anytime;
            // The arrays are set empty rather than left null, so code that loops over the parts
            // finds nothing instead of a null.
            room.parts = new GameObject[0];
            room.unlockedParts = new GameObject[0];
            room.waypointsParent = Child("Waypoints", go.transform);
            var waypoint = Child("Waypoint", room.waypointsParent.transform);
            waypoint.AddComponent<IsoObject>().position = iso;
            waypoint.AddComponent<HouseRoomWaypoint>();
            return room;
        }

        /// <summary>A piece of furniture: the default look and three variants, each a sprite with an iso collider; its to-do chain.</summary>
        static HouseRoomObject Object(string id, HouseRoom room, Vector3 iso)
        {
            var go = Child(id, room.transform);
            go.AddComponent<IsoObject>().position = iso;
            // Four variants are built. Index 0 is "Default" and indexes 1 to 3 are named after the
            // id, so the sofa gets Default, sofa_1, sofa_2 and sofa_3. Only indexes 1 to 3 are
            // assigned to the objectType fields.
            var variants = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                variants[i] = Child(i == 0 ? "Default" : id + "_" + i, go.transform);
                var sprite = variants[i].AddComponent<SpriteRenderer>();
                // Each variant gets its own blank 100×100 texture, with the pivot at the sprite's
                // centre.
                sprite.sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
                variants[i].AddComponent<IsoBoxCollider>();
                variants[i].AddComponent<HouseRoomObjectVariant>();
            }
            var hro = go.AddComponent<HouseRoomObject>();
            hro.ItemId = id;
            hro.ParentHouseRoom = room;
            hro.showSelectionPopup = true;
            hro.objectType1 = variants[1];
            hro.objectType2 = variants[2];
            hro.objectType3 = variants[3];
            hro.extraObjectTypes = new GameObject[0];
            hro.activeObjects = new GameObject[0];

            var chain = go.AddComponent<WorldEmmaTaskChain>();
            // The chain id is "task_" plus the id, for example "task_sofa". The seen task then
            // writes SEEN_PRE_task_sofa = 1 as an integer.
            chain.TaskChainID = "task_" + id;
            // The pre-story runs in order: walk there, tell the story, then record it as seen. The
            // record comes last, so it is written only once the story has been told.
            chain.PreTasks = new List<WorldEmmaTask>
            {
                new WorldEmmaTask { taskName = "walk to " + id, WalkToThisObject = true },
                new WorldEmmaTask { taskName = "tell the story", EnableOnscreenSpeech = true, onscreenPreStory = true, onscreenSpeechTextsID = id },
                new WorldEmmaTask { taskName = "seen", EnableSetPlayerPref = true, playerPrefName = "SEEN_PRE_" + chain.TaskChainID, playerPrefValue = "1", playerPrefIsInteger = true },
            };
            // The post chain starts as walk, a two-second speech bubble, then the story. Build
            // appends more post tasks for the clock, the lamp and the rug.
            chain.PostTasks = new List<WorldEmmaTask>
            {
                new WorldEmmaTask { taskName = "walk to " + id, WalkToThisObject = true },
                new WorldEmmaTask { taskName = "look at it", EnableSpeechBubble = true, houseRoomObjectSpeech = true, speechBubbleTextsID = id, speechBubbleTime = 2f },
                new WorldEmmaTask { taskName = "tell the story", EnableOnscreenSpeech = true, onscreenPostStory = true, onscreenSpeechTextsID = id },
            };
            return hro;
        }

        /// <summary>The onboarding steps: each a short chain that ends by moving META_ONBOARDING_STEP on (-1: done).</summary>
        static void Onboarding(Transform parent, Dictionary<string, HouseRoomObject> objects)
        {
            // A null walkTo means no walk task. An empty id swaps the talk task for the "spend a
            // star" task. next is the value written to META_ONBOARDING_STEP, and the last step
            // writes -1.
            var steps = new[]
            {
                (id: "welcome", walkTo: (Transform)null, next: 1, hideTodo: true, hidePlay: true),
                (id: "todo_list", walkTo: objects["sofa"].transform, next: 2, hideTodo: false, hidePlay: true),
                (id: "earn_stars", walkTo: objects["rug"].transform, next: 3, hideTodo: true, hidePlay: false),
                (id: "", walkTo: objects["sofa"].transform, next: -1, hideTodo: false, hidePlay: false),
            };
            for (int i = 0; i < steps.Length; i++)
            {
                var s = steps[i];
                var chain = new GameObject("OnboardingStep" + i).AddComponent<WorldEmmaTaskChain>();
                chain.TaskChainID = "onboarding_" + i;
                chain.HideTodo = s.hideTodo;
                chain.HidePlay = s.hidePlay;
                if (s.walkTo != null)
                    chain.PreTasks.Add(new WorldEmmaTask { taskName = "walk", EnableWalking = true, walkToTransforms = new[] { s.walkTo } });
                if (s.id != "")
                    chain.PreTasks.Add(new WorldEmmaTask { taskName = "talk", EnableOnscreenSpeech = true, onscreenOnboardingStory = true, onscreenSpeechTextsID = s.id });
                else
                    chain.PreTasks.Add(new WorldEmmaTask { taskName = "spend a star", openTodoList = true, ShouldHighlightTask = true });
                chain.PreTasks.Add(new WorldEmmaTask
                {
                    taskName = "next step", EnableSetPlayerPref = true, playerPrefName = "META_ONBOARDING_STEP",
                    playerPrefValue = s.next.ToString(), playerPrefIsInteger = true,
                });
                // The welcome and the to-do list lead straight into the next step.
                if (i < 2)
                    chain.PreTasks.Add(new WorldEmmaTask { taskName = "go on", EnableExecuteTaskChain = true, taskChainID = "onboarding_" + (i + 1) });
            }
        }

        /// <summary>The step that sends the player to earn stars ends with the play button shown.</summary>
        static void ShowPlayAfterEarnStars(UIHandler ui)
        {
            // The task is appended to step 2's PreTasks after its step update. Step 2 gets no "go
            // on" task, so showing the play button is the last thing it does. The "true" argument
            // is passed to SetActive.
            var show = new WorldEmmaTask { taskName = "show play", taskEvent = new UnityEngine.Events.UnityEvent() };
            show.taskEvent.AddPersistentListener(ui.playButton, "SetActive", "true");
            GameObject.Find("OnboardingStep2").GetComponent<WorldEmmaTaskChain>().PreTasks.Add(show);
        }

        static void Camera(HouseHandler handler)
        {
            // The MainMenuScene tag is what makes this the camera that Camera.main returns. The
            // host's ScreenPoint relies on Camera.main for world taps.
            var go = new GameObject("HouseCamera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0, 2, -10);
            var cam = go.AddComponent<UnityEngine.Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 6f;
            // The bounds sprite is a root object, 200×200 and centred at (0,2,0), the same x and y
            // as the camera. HouseCameraBounds reads it.
            var bounds = Child("CameraBounds", null).AddComponent<SpriteRenderer>();
            bounds.transform.position = new Vector3(0, 2, 0);
            bounds.size = new Vector2(200, 200);
            var movement = go.AddComponent<HouseCameraMovement>();
            movement.worldCamera = cam;
            // The zoom limits are 3 to 12, the focus zoom is 5, and the default of 6 matches the
            // starting orthographicSize.
            movement.minZoom = 3f;
            movement.maxZoom = 12f;
            movement.focusZoom = 5f;
            movement.defaultZoom = 6f;
            var camBounds = go.AddComponent<HouseCameraBounds>();
            camBounds.spriteBounds = bounds;
            movement.CameraBounds = camBounds;
            var worldCamera = go.AddComponent<HouseWorldCamera>();
            worldCamera.movement = movement;
            worldCamera.handler = handler;
        }

        /// <summary>Emma's dialogue overlay (inactive until a chain talks; a tap on it continues) and the pointing hand.</summary>
        static void EmmaPopup(PopupHandler popups)
        {
            // Scenes.EmmaPopup builds the dialogue overlay that the main menu also uses. Only the
            // house adds the hand on top of it.
            Scenes.EmmaPopup(popups);

            var hand = Child("HandPopup", popups.transform);
            // With alpha 0 the hand starts invisible but stays active, so its Animator and button
            // still exist.
            hand.AddComponent<CanvasGroup>().alpha = 0f;
            hand.AddComponent<Animator>();
            var handPopup = hand.AddComponent<HandPopup>();
            hand.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(handPopup, "OnClick");
            Fill(handPopup);
        }

        /// <summary>The coins that fly to the HUD's counter when coins are given, with their "+N" label.</summary>
        internal static void CoinVisual(Transform hud)
        {
            // CoinVisual is internal so the main menu can put the same coin visual on its own
            // popup canvas.
            var go = Child("AddCoinVisual", hud);
            var visual = go.AddComponent<AddCoinVisual>();
            visual.coinParent = go.transform;
            visual.CoinsAmount = Child("CoinsAmount", go.transform).AddComponent<TextMeshPro>();
            visual.CoinsAmount.gameObject.AddComponent<AlphaScript>();
            var coin = Child("AddedCoin", go.transform);
            var added = coin.AddComponent<AddedCoinNew>();
            added.particle = Child("CoinParticle", coin.transform);
            // The particle and the coin are both left inactive, as templates.
            added.particle.AddComponent<DestroyAfterTime>().count = 30;
            added.particle.SetActive(false);
            Fill(added);
            coin.SetActive(false);
            visual.addedCoin = coin;
            Fill(visual);
        }

        /// <summary>The HUD: counters, the to-do and play buttons, the click loader, and the start screen (inactive until SetUpHouse shows it after the splash).</summary>
        static void Hud(PopupHandler popups, HouseHandler handler)
        {
            var hud = new GameObject("HUD", typeof(RectTransform));
            hud.AddComponent<Canvas>();
            var ui = hud.AddComponent<UIHandler>();
            ui.coinsText = Child("Coins", hud.transform).AddComponent<TextMeshProUGUI>();
            ui.starsText = Child("Stars", hud.transform).AddComponent<TextMeshProUGUI>();
            ui.todoButton = Button("TodoButton", hud.transform, popups, "ShowTodoPopup").gameObject;
            ui.playButton = Button("PlayLevelButton", hud.transform, handler, "PressedPlayButton").gameObject;
            // The play button's click listener is swapped for one that passes "0" to
            // PressedPlayButton.
            ui.playButton.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            ui.playButton.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(handler, "PressedPlayButton", "0");
            // This call has to come after playButton is set here. It also relies on Onboarding
            // having already created OnboardingStep2.
            ShowPlayAfterEarnStars(ui);
            var timePasser = Child("TimePasser", hud.transform).AddComponent<TimePasser>();
            // The TimePasser exists on the HUD but starts inactive.
            timePasser.gameObject.SetActive(false);
            var loader = Child("ClickLoader", hud.transform).AddComponent<ClickLoader>();
            Fill(loader);
            CoinVisual(hud.transform);
            RewardParts.House(popups, ui, hud.transform);

            // The start screen keeps its CanvasGroup in cg, and its two buttons call its own
            // PressedPlay and PressedConnect. It is built inactive.
            var start = Child("StartScreen", hud.transform);
            start.AddComponent<CanvasGroup>();
            var screen = start.AddComponent<StartScreen>();
            screen.cg = start.GetComponent<CanvasGroup>();
            screen.PlayButton = Button("PlayButton", start.transform, screen, "PressedPlay").gameObject;
            screen.ConnectButton = Button("ConnectButton", start.transform, screen, "PressedConnect").gameObject;
            ui.startScreen = start;
            start.SetActive(false);
            // FacebookOffer is given both the popup canvas and the HUD, so its parts can go under
            // either one.
            SettingsPrefabs.FacebookOffer(popups.transform, hud.transform);
        }
    }
}
