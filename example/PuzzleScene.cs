// The crossword scene (Scenes/Puzzles/Crossword): the game camera, the picture frame, the puzzle's
// owner with its answer grid and letter bricks, the input, the HUD with the boosters' panels and
// the back button, the tutorial, and the popup canvas. The house's MetaGameManager, WwwManager and
// AudioHandler persist into it; when it is loaded directly its own copies stand in.
using TMPro;
using UnityEngine;
using static Example.Placeholders;

namespace Example
{
    public static class PuzzleScene
    {
        /// <summary>
        /// Build wires references that later helpers read, so the call order matters. The puzzle
        /// object and its spawners must exist before the HUD, and Hud must run before Boosters and
        /// ExtraWords. Hud, through BoosterButtons, creates the booster buttons and their onClick
        /// events that Boosters' Make adds listeners to. ExtraWords finds the HUD with
        /// FindObjectOfType.
        /// </summary>
        public static void Build()
        {
            HouseScene.MetaGame();
            new GameObject("WwwManager").AddComponent<WwwManager>();
            RewardParts.Puzzle();
            Fill(new GameObject("AudioHandler").AddComponent<AudioHandler>());
            IxsavelSupersonicManager.Init();

            // The MainCamera tag lets Camera.main find this camera. At z -10 it looks at the
            // sprites placed at z 0 and 1. An orthographic size of 6 shows 12 world units of
            // height, from y -6 to 6, which covers the answer box at y 2.5 and the bricks at y
            // -3.2.
            var cameraObject = new GameObject("GameCamera") { tag = "MainCamera" };
            cameraObject.transform.position = new Vector3(0, 0, -10);
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 6f;
            var cameras = cameraObject.AddComponent<CameraHandler>();
            // One camera is used as both the game camera and the UI camera.
            cameras.GameCamera = cameras.UICamera = camera;

            var progress = new GameObject("ProgressHandler").AddComponent<ProgressHandler>();
            progress.position = Child("CameraPosition", progress.transform).transform;
            // The items are added in rising cameraScore order: 0, 5, 99999. The lower-scored ones
            // carry more of the effect factors.
            progress.cameras.Add(new CameraItem { name = "Old camera", cameraScore = 0, dirtFactor = 0.6f, sepiaFactor = 1f, greyscaleFactor = 0.5f, pixelizeFactor = 0.3f });
            progress.cameras.Add(new CameraItem { name = "Good camera", cameraScore = 5, dirtFactor = 0.2f, sepiaFactor = 0.3f });
            progress.cameras.Add(new CameraItem { name = "Custom camera", cameraScore = 99999 });
            // Every item gets a 1×1 sprite as its paper, so no cameraPaper is left null.
            foreach (var item in progress.cameras) item.cameraPaper = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

            var frame = new GameObject("PictureFrame").AddComponent<PictureFrameHandler>();
            // z 1 puts the frame behind the puzzle at z 0 as seen from the camera at z -10. Its y
            // of 2.5 matches the answer box.
            frame.transform.position = new Vector3(0, 2.5f, 1);
            Child("Background", frame.transform).AddComponent<SpriteRenderer>();
            Fill(frame);

            // The puzzle: its answer grid above, fitted into the ScaleSprite's box, the brick circle below.
            var puzzle = new GameObject("Puzzle");
            var handler = puzzle.AddComponent<CrosswordHandler>();
            handler.gameCamera = camera;
            // Both the scene and the puzzle container are the puzzle object itself.
            handler.SceneContainer = puzzle.transform;
            handler.PuzzleContainer = puzzle.transform;
            var boosters = puzzle.AddComponent<BoosterHandler>();
            // Boosters() later puts every booster object under this container.
            boosters.BoostersContainer = Child("Boosters", puzzle.transform);

            // The AnswerBox renderer is disabled, so it is never drawn, but its sprite keeps a
            // size the answers can be fitted into. At Unity's default 100 pixels per unit, 900×500
            // pixels is 9×5 world units. Centred at local y 2.5, it spans x -4.5..4.5 and y 0..5.
            var scale = Child("AnswerBox", puzzle.transform).AddComponent<SpriteRenderer>();
            scale.transform.localPosition = new Vector3(0, 2.5f, 0);
            scale.sprite = Sprite.Create(new Texture2D(900, 500), new Rect(0, 0, 900, 500), new Vector2(0.5f, 0.5f));
            scale.enabled = false;
            var answers = Child("Answers", puzzle.transform).AddComponent<AnswerSpawner>();
            answers.handler = handler;
            answers.letterAnswer = PuzzlePrefabs.AnswerTile();
            answers.ScaleSprite = scale;
            // The handler and the answer spawner reference each other; the same two-way link is
            // made for the bricks below.
            handler.answerSpawner = answers;

            var bricks = Child("Bricks", puzzle.transform).AddComponent<BrickSpawner>();
            // The brick circle sits below the answer box, at y -3.2 inside the camera's -6..6
            // range.
            bricks.transform.localPosition = new Vector3(0, -3.2f, 0);
            bricks.handler = handler;
            bricks.letterBrick = PuzzlePrefabs.Brick();
            // The line is a sibling of Bricks under Puzzle, not a child of it. CurvedLineRenderer
            // goes on the same object as the LineRenderer.
            bricks.line = Child("Line", puzzle.transform).AddComponent<LineRenderer>();
            bricks.line.gameObject.AddComponent<CurvedLineRenderer>();
            handler.brickSpawner = bricks;

            // GameHandler and RaycastHandler share the one BrickSpawner that the handler uses.
            var game = new GameObject("GameHandler").AddComponent<GameHandler>();
            game.brickSpawner = bricks;
            game.puzzleHandler = handler;
            var input = new GameObject("RaycastHandler").AddComponent<RaycastHandler>();
            input.cam = camera;
            input.brickSpawner = bricks;

            // The popup canvas must exist before Tutorial, ExtraWords and SaleOffer, since they
            // parent their objects into it.
            var popups = Scenes.PopupCanvas();
            Hud(handler, bricks);
            Tutorial(handler, popups);
            Boosters(handler, bricks, camera);
            ExtraWords(bricks, popups);
            Prefabs.SaleOffer(popups.transform);
        }

        /// <summary>The puzzle's HUD: counters, the boosters' side panels with the ad wheel, the to-do notes, the back button.</summary>
        static void Hud(BasePuzzleHandler handler, BrickSpawner bricks)
        {
            // The BoosterHandler is read from the handler's GameObject, which is the Puzzle object
            // where Build added it.
            var boosters = handler.GetComponent<BoosterHandler>();
            // The HUD is created with a RectTransform so it works as a UI root for its Canvas.
            var hud = new GameObject("PuzzleHUD", typeof(RectTransform));
            hud.AddComponent<Canvas>();
            var ui = hud.AddComponent<PuzzleUIHandler>();
            ui.extraWordHandler = hud.AddComponent<ExtraWordHandler>();
            ui.coinsText = Child("Coins", hud.transform).AddComponent<TextMeshProUGUI>();
            ui.starsText = Child("Stars", hud.transform).AddComponent<TextMeshProUGUI>();
            HouseScene.CoinVisual(hud.transform);
            ui.boostersLeft = (RectTransform)Child("BoostersLeft", hud.transform).transform;
            ui.boostersRight = (RectTransform)Child("BoostersRight", hud.transform).transform;

            // A single object is both a BoosterButton and a RewardedAdsButton. Its Button click
            // reaches RewardedAdsButton.Clicked.
            var wheel = Child("WheelButton", ui.boostersRight);
            wheel.AddComponent<CanvasGroup>();
            wheel.AddComponent<Animator>();
            var wheelBooster = wheel.AddComponent<BoosterButton>();
            Fill(wheelBooster);
            var ads = wheel.AddComponent<RewardedAdsButton>();
            ads.brickSpawner = bricks;
            ads.button = wheel.AddComponent<UnityEngine.UI.Button>();
            ads.button.onClick.AddPersistentListener(ads, "Clicked");
            Fill(ads);
            ui.rewardedAdsButton = ads;

            // This runs after boostersLeft and boostersRight are set, because the booster buttons
            // are parented into those panels.
            BoosterButtons(boosters, ui);

            ui.CoinShopButton = Child("CoinShopButton", hud.transform).AddComponent<UnityEngine.UI.Image>();
            ui.CoinShopButton.gameObject.AddComponent<CanvasGroup>();
            Fill(ui);
            // Both to-do notes start hidden.
            ui.finishedTaskObject.SetActive(false);
            ui.todoTaskObject.SetActive(false);

            // The back button calls the handler's GoToHouse. Its rect, the Top rect and the coin
            // counter's rect are handed to the handler.
            handler.backButton = (RectTransform)Button("BackButton", hud.transform, handler, "GoToHouse").transform;
            handler.top = (RectTransform)Child("Top", hud.transform).transform;
            handler.coins = (RectTransform)ui.coinsText.transform;
            Fill(handler);
        }

        /// <summary>The first level's tutorial: two steps, each freeing one word and waiting until it is solved.</summary>
        static void Tutorial(BasePuzzleHandler handler, PopupHandler popups)
        {
            // The tutorial overlay lives under the popup canvas, above the HUD.
            var overlay = Child("PuzzleOnboarding", popups.transform);
            var onboarding = overlay.AddComponent<PuzzleOnboarding>();
            onboarding.basePuzzleHandler = handler;
            onboarding.cg = overlay.AddComponent<CanvasGroup>();
            onboarding.cg.alpha = 0f;
            // Hidden over the whole screen until ShowOnboarding makes it block raycasts.
            onboarding.cg.blocksRaycasts = false;
            ((RectTransform)overlay.transform).anchorMin = Vector2.zero;
            ((RectTransform)overlay.transform).anchorMax = Vector2.one;
            // The help hand is a root object, not a child of the overlay. It starts inactive.
            var hand = new GameObject("HelpHand").AddComponent<HelpHandOnboarding>();
            hand.handler = handler;
            hand.gameObject.SetActive(false);
            onboarding.helpHandOnboarding = hand;

            // The steps are built from last to first so each can link to the one after it. i=1 is
            // made with nextDialogue null. i=0 is then made with nextDialogue set to step 1. After
            // the loop, next holds step 0, which becomes currentDialogue.
            PuzzleOnboardingDialogue next = null;
            for (int i = 1; i >= 0; i--)
            {
                var go = Child("TutorialStep" + i, overlay.transform);
                var dialogue = go.AddComponent<PuzzleOnboardingDialogue>();
                dialogue.DialogueBG = Child("DialogueBG", go.transform);
                Child("Text", dialogue.DialogueBG.transform).AddComponent<TextMeshProUGUI>().text = i == 0 ? "Swipe the letters of a word." : "Now find the next word.";
                dialogue.OnActiveEvent = new UnityEngine.Events.UnityEvent();
                // Step 0 calls EnableFirstWord when it becomes active, and step 1 calls
                // EnableSecondWord.
                dialogue.OnActiveEvent.AddPersistentListener(onboarding, i == 0 ? "EnableFirstWord" : "EnableSecondWord");
                dialogue.IsWordDependent = true;
                // Each step waits on the word with its own index, and the hand points at that same
                // word.
                dialogue.ThisWordIndex = i;
                dialogue.handWordIndex = i;
                dialogue.showHand = true;
                dialogue.nextDialogue = next;
                // Every step starts inactive; currentDialogue decides which one shows first.
                go.SetActive(false);
                next = dialogue;
            }
            onboarding.currentDialogue = next;
        }
    

        /// <summary>The boosters' buttons: clue and joker on the left, bomb on the right (the rockets button has no booster and stays hidden). A paid button's first tap enlarges it over its filler with its text and close button; the close button (or the filler) cancels.</summary>
        static void BoosterButtons(BoosterHandler boosters, PuzzleUIHandler ui)
        {
            // names and texts are parallel arrays read with the same index. The rockets entry at
            // index 2 has an empty text.
            var names = new[] { "ClueButton", "JokerButton", "RocketsButton", "BombButton" };
            var texts = new[] { "A letter in the next word.", "A letter in a random place.", "", "Every letter in its place." };
            var buttons = new BoosterButton[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Indexes 0 and 1 (clue and joker) go into the left panel. The rest go into the
                // right panel, next to the wheel.
                var go = Child(names[i], i < 2 ? ui.boostersLeft : ui.boostersRight);
                go.AddComponent<Animator>();
                var button = go.AddComponent<BoosterButton>();
                var filler = Child("Filler", go.transform);
                button.fillerButton = filler.AddComponent<UnityEngine.UI.Button>();
                button.fillerButton.targetGraphic = filler.AddComponent<UnityEngine.UI.Image>();
                // The filler's Button and its Image both start disabled, so the filler catches no
                // taps until something enables it.
                button.fillerButton.enabled = button.fillerButton.targetGraphic.enabled = false;
                var close = Child("CloseButton", go.transform).AddComponent<UnityEngine.UI.Button>();
                // Tapping either the close button or the filler calls the same CancelClick.
                foreach (var cancel in new[] { close, button.fillerButton })
                    cancel.onClick.AddPersistentListener(button, "CancelClick");
                button.CloseButton = close.gameObject;
                button.PopupText = Child("PopupText", go.transform);
                button.PopupText.AddComponent<TextMeshProUGUI>().text = texts[i];
                // The grey overlay over a booster that cannot be used or afforded.
                button.interactableImage = Child("Unavailable", go.transform);
                button.interactableImage.AddComponent<UnityEngine.UI.Image>();
                // The label comes from the name with "Button" removed, so "ClueButton" shows "Clue
                // greyed out".
                button.interactableImage.AddComponent<TextMeshProUGUI>().text = names[i].Replace("Button", "") + " greyed out";
                button.interactableImage.SetActive(false);
                // A fresh event is created here so that Boosters' Make can add the ShowBooster
                // listener to it later.
                button.onClick = new UnityEngine.Events.UnityEvent();
                Fill(button);
                // The object's own Button calls Clicked; the onClick event set up above is a
                // separate event.
                go.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(button, "Clicked");
                buttons[i] = button;
            }
            // The joker's button is stored in blickButton.
            boosters.clueButton = buttons[0];
            boosters.blickButton = buttons[1];
            boosters.rocketsButton = buttons[2];
            boosters.bombButton = buttons[3];
            boosters.rocketsButton.gameObject.SetActive(false);
            // The buttons shown flash in turn.
            boosters.btns = new[] { buttons[0], buttons[1], buttons[3] };
            // Clue bricks and the joker start from the clue button.
            ui.ClueButtonObject = boosters.clueButton.gameObject;
        }

        /// <summary>The boosters in BoostersContainer, each fired by its button's onClick through BoosterHandler.ShowBooster(name); the bomb's flower and the joker are templates beside them.</summary>
        static void Boosters(BasePuzzleHandler handler, BrickSpawner bricks, Camera camera)
        {
            var boosters = handler.GetComponent<BoosterHandler>();
            // Make puts the booster under BoostersContainer and points the button at it. It also
            // adds ShowBooster(boosterName) to the button's onClick, which only exists after
            // BoosterButtons has run.
            T Make<T>(string name, string boosterName, BoosterButton button) where T : Booster
            {
                var booster = Child(name, boosters.BoostersContainer.transform).AddComponent<T>();
                booster.handler = handler;
                booster.brickSpawner = bricks;
                booster.answerSpawner = handler.answerSpawner;
                booster.boosterName = boosterName;
                button.booster = booster;
                button.onClick.AddPersistentListener(boosters, "ShowBooster", boosterName);
                return booster;
            }
            var clue = Make<ClueBooster>("ClueBooster", "clue", boosters.clueButton);
            var joker = Make<RandomClueBooster>("RandomClueBooster", "joker", boosters.blickButton);
            // The joker has no rule of its own (Booster.CanUseBooster is false): its button asks the clue's, any empty slot.
            boosters.blickButton.booster = clue;
            joker.jokerObject = Child("Joker", joker.transform);
            // 80×80 pixels is 0.8×0.8 world units at the default 100 pixels per unit. The joker
            // sprite starts hidden.
            joker.jokerObject.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(80, 80), new Rect(0, 0, 80, 80), new Vector2(0.5f, 0.5f));
            joker.jokerObject.SetActive(false);

            var bomb = Make<BombBooster>("BombBooster", "bomb", boosters.bombButton);
            var sound = bomb.gameObject.AddComponent<AudioSource>();
            // With playOnAwake off, the bomb's sound plays only when started on purpose.
            sound.playOnAwake = false;
            sound.clip = AudioClip.Create("BombSound", 1f);
            bomb.cam = camera;
            var flower = Child("BombFlower", bomb.transform);
            // A gravity scale of 0 stops the flower's 2D body from falling while it is active.
            flower.AddComponent<Rigidbody2D>().gravityScale = 0f;
            var bombFlower = flower.AddComponent<BombFlower>();
            bombFlower.worldCamera = camera;
            bombFlower.rotator = Child("Rotator", flower.transform).transform;
            // The flower and the particles are children of the bomb and start inactive.
            flower.SetActive(false);
            bomb.flowerObject = flower;
            bomb.particleObject = Child("BombParticles", bomb.transform);
            bomb.particleObject.AddComponent<ParticleSystem>();
            bomb.particleObject.AddComponent<DestroyAfterTime>().count = 30;
            bomb.particleObject.SetActive(false);
        }

        /// <summary>The HUD's bonus-words button (the count, or the reward to claim), and the first bonus word's tutorial: two panels, each with its OK.</summary>
        static void ExtraWords(BrickSpawner bricks, PopupHandler popups)
        {
            // This needs Hud to have run already, since it looks up the PuzzleUIHandler that Hud
            // added.
            var hud = Object.FindObjectOfType<PuzzleUIHandler>().transform;
            // The bonus-words button is placed on the HUD and calls the popup handler's
            // ShowExtraWordInfoPopup.
            Button("ExtraWordsButton", hud, popups, "ShowExtraWordInfoPopup");

            var go = Child("FirstExtraWordPopup", popups.transform);
            go.AddComponent<CanvasGroup>().alpha = 0f;
            var animator = go.AddComponent<Animator>();
            animator.AddEvent("", 0f, "StageOne");
            animator.AddEvent("TriggerClose", 0.3f, "SetActiveFalse");
            go.AddComponent<ClosePopup>();
            var first = go.AddComponent<FirstExtraWord>();
            // Panel 1's OK calls StageTwo and panel 2's OK calls StageThree, so the popup moves
            // through its stages one tap at a time.
            first.okPanel1 = (RectTransform)Child("Panel1", go.transform).transform;
            Child("Text", first.okPanel1).AddComponent<TextMeshProUGUI>().text = "You found a bonus word!";
            Button("FirstExtraWordOk1", first.okPanel1, first, "StageTwo");
            first.okPanel2 = (RectTransform)Child("Panel2", go.transform).transform;
            Child("Text", first.okPanel2).AddComponent<TextMeshProUGUI>().text = "Bonus words add up here: every few pay coins.";
            Button("FirstExtraWordOk2", first.okPanel2, first, "StageThree");
            Fill(first);
            // The popup starts inactive with alpha 0. The brick spawner holds it so it can bring
            // it up.
            go.SetActive(false);
            bricks.firstExtraWord = first;
        }
    }
}
