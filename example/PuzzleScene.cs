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
        public static void Build()
        {
            var meta = new GameObject("MetaGameManager");
            meta.AddComponent<MetaGameCurrency>();
            meta.AddComponent<MetaGameOnboarding>();
            var manager = meta.AddComponent<MetaGameManager>();
            manager.commonPrefab = Prefabs.CommonPopup();
            manager.afterPuzzlePrefab = PuzzlePrefabs.AfterPuzzlePopup();
            new GameObject("WwwManager").AddComponent<WwwManager>();
            Fill(new GameObject("AudioHandler").AddComponent<AudioHandler>());
            IxsavelSupersonicManager.Init();

            var cameraObject = new GameObject("GameCamera") { tag = "MainCamera" };
            cameraObject.transform.position = new Vector3(0, 0, -10);
            var camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 6f;
            var cameras = cameraObject.AddComponent<CameraHandler>();
            cameras.GameCamera = cameras.UICamera = camera;

            var progress = new GameObject("ProgressHandler").AddComponent<ProgressHandler>();
            progress.position = Child("CameraPosition", progress.transform).transform;
            progress.cameras.Add(new CameraItem { name = "Old camera", cameraScore = 0, dirtFactor = 0.6f, sepiaFactor = 1f, greyscaleFactor = 0.5f, pixelizeFactor = 0.3f });
            progress.cameras.Add(new CameraItem { name = "Good camera", cameraScore = 5, dirtFactor = 0.2f, sepiaFactor = 0.3f });
            progress.cameras.Add(new CameraItem { name = "Custom camera", cameraScore = 99999 });
            foreach (var item in progress.cameras) item.cameraPaper = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));

            var frame = new GameObject("PictureFrame").AddComponent<PictureFrameHandler>();
            frame.transform.position = new Vector3(0, 2.5f, 1);
            Child("Background", frame.transform).AddComponent<SpriteRenderer>();
            Fill(frame);

            // The puzzle: its answer grid above, fitted into the ScaleSprite's box, the brick circle below.
            var puzzle = new GameObject("Puzzle");
            var handler = puzzle.AddComponent<CrosswordHandler>();
            handler.gameCamera = camera;
            handler.SceneContainer = puzzle.transform;
            handler.PuzzleContainer = puzzle.transform;
            var boosters = puzzle.AddComponent<BoosterHandler>();
            boosters.BoostersContainer = Child("Boosters", puzzle.transform);

            var scale = Child("AnswerBox", puzzle.transform).AddComponent<SpriteRenderer>();
            scale.transform.localPosition = new Vector3(0, 2.5f, 0);
            scale.sprite = Sprite.Create(new Texture2D(900, 500), new Rect(0, 0, 900, 500), new Vector2(0.5f, 0.5f));
            scale.enabled = false;
            var answers = Child("Answers", puzzle.transform).AddComponent<AnswerSpawner>();
            answers.handler = handler;
            answers.letterAnswer = PuzzlePrefabs.AnswerTile();
            answers.ScaleSprite = scale;
            handler.answerSpawner = answers;

            var bricks = Child("Bricks", puzzle.transform).AddComponent<BrickSpawner>();
            bricks.transform.localPosition = new Vector3(0, -3.2f, 0);
            bricks.handler = handler;
            bricks.letterBrick = PuzzlePrefabs.Brick();
            bricks.line = Child("Line", puzzle.transform).AddComponent<LineRenderer>();
            bricks.line.gameObject.AddComponent<CurvedLineRenderer>();
            handler.brickSpawner = bricks;

            var game = new GameObject("GameHandler").AddComponent<GameHandler>();
            game.brickSpawner = bricks;
            game.puzzleHandler = handler;
            var input = new GameObject("RaycastHandler").AddComponent<RaycastHandler>();
            input.cam = camera;
            input.brickSpawner = bricks;

            var popups = Scenes.PopupCanvas();
            bricks.popupParent = popups.transform;
            Hud(handler, bricks);
            Tutorial(handler, popups);
        }

        /// <summary>The puzzle's HUD: counters, the boosters' side panels with the ad wheel, the to-do notes, the back button.</summary>
        static void Hud(BasePuzzleHandler handler, BrickSpawner bricks)
        {
            var boosters = handler.GetComponent<BoosterHandler>();
            var hud = new GameObject("PuzzleHUD", typeof(RectTransform));
            hud.AddComponent<Canvas>();
            var ui = hud.AddComponent<PuzzleUIHandler>();
            ui.extraWordHandler = hud.AddComponent<ExtraWordHandler>();
            ui.coinsText = Child("Coins", hud.transform).AddComponent<TextMeshProUGUI>();
            ui.starsText = Child("Stars", hud.transform).AddComponent<TextMeshProUGUI>();
            ui.boostersLeft = (RectTransform)Child("BoostersLeft", hud.transform).transform;
            ui.boostersRight = (RectTransform)Child("BoostersRight", hud.transform).transform;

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

            // The boosters' buttons (their boosters come with the boosters' issue).
            var names = new[] { "ClueButton", "ShuffleButton", "RocketsButton", "BombButton" };
            boosters.btns = new BoosterButton[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                var go = Child(names[i], i < 2 ? ui.boostersLeft : ui.boostersRight);
                go.AddComponent<Animator>();
                boosters.btns[i] = Fill(go.AddComponent<BoosterButton>());
                go.AddComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(boosters.btns[i], "Clicked");
            }
            boosters.clueButton = boosters.btns[0];
            boosters.blickButton = boosters.btns[1];
            boosters.rocketsButton = boosters.btns[2];
            boosters.bombButton = boosters.btns[3];

            ui.CoinShopButton = Child("CoinShopButton", hud.transform).AddComponent<UnityEngine.UI.Image>();
            ui.CoinShopButton.gameObject.AddComponent<CanvasGroup>();
            Fill(ui);
            ui.finishedTaskObject.SetActive(false);
            ui.todoTaskObject.SetActive(false);

            handler.backButton = (RectTransform)Button("BackButton", hud.transform, handler, "GoToHouse").transform;
            handler.top = (RectTransform)Child("Top", hud.transform).transform;
            handler.coins = (RectTransform)ui.coinsText.transform;
            Fill(handler);
        }

        /// <summary>The first level's tutorial: two steps, each freeing one word and waiting until it is solved.</summary>
        static void Tutorial(BasePuzzleHandler handler, PopupHandler popups)
        {
            var overlay = Child("PuzzleOnboarding", popups.transform);
            var onboarding = overlay.AddComponent<PuzzleOnboarding>();
            onboarding.basePuzzleHandler = handler;
            onboarding.cg = overlay.AddComponent<CanvasGroup>();
            onboarding.cg.alpha = 0f;
            var hand = new GameObject("HelpHand").AddComponent<HelpHandOnboarding>();
            hand.handler = handler;
            hand.gameObject.SetActive(false);
            onboarding.helpHandOnboarding = hand;

            PuzzleOnboardingDialogue next = null;
            for (int i = 1; i >= 0; i--)
            {
                var go = Child("TutorialStep" + i, overlay.transform);
                var dialogue = go.AddComponent<PuzzleOnboardingDialogue>();
                dialogue.DialogueBG = Child("DialogueBG", go.transform);
                Child("Text", dialogue.DialogueBG.transform).AddComponent<TextMeshProUGUI>().text = i == 0 ? "Swipe the letters of a word." : "Now find the next word.";
                dialogue.OnActiveEvent = new UnityEngine.Events.UnityEvent();
                dialogue.OnActiveEvent.AddPersistentListener(onboarding, i == 0 ? "EnableFirstWord" : "EnableSecondWord");
                dialogue.IsWordDependent = true;
                dialogue.ThisWordIndex = i;
                dialogue.handWordIndex = i;
                dialogue.showHand = true;
                dialogue.nextDialogue = next;
                go.SetActive(false);
                next = dialogue;
            }
            onboarding.currentDialogue = next;
        }
    }
}
