using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class HouseTests
    {
        /// <summary>The house as the splash leaves it: the start screen waits for Play.</summary>
        static Game House()
        {
            // Set before the Game loads the scene, since the house reads it on start.
            SplashScript.ComingFromSplash = true;
            return new Game("WorkWithHouseScene");
        }

        /// <summary>Three levels won on the server, the three stars the house keeps stored, and the server's to-do list.</summary>
        static UserMetaGameTodo TodoAfterThreeLevels()
        {
            for (int i = 0; i < 3; i++)
            {
                CurrentLevelResults level = null;
                // level is set only by the callback, so Settle must run before its id is used to
                // save the result.
                WordMemoriesBackend.GetCurrentLevel(l => level = l);
                Game.Settle();
                // Saving each level's result moves the server on, so three rounds win three
                // levels.
                WordMemoriesBackend.SaveLevelResults(level.LevelId, 0, (ok, r) => { });
                Game.Settle();
            }
            // Three stars are stored locally, one for each level won.
            PlayerPrefs.SetString("STARS", "3");
            UserMetaGameTodo todo = null;
            WordMemoriesBackend.GetUserMetaGameTodo(t => todo = t);
            Game.Settle();
            return todo;
        }

        [Fact]
        public void HouseLoadsTheServersProgressIntoTheFurniture()
        {
            using (new Game("Scenes/Puzzles/Crossword"))
            {
                var todo = TodoAfterThreeLevels();
                var result = UserMetaGameCompleteTodoResultType.UnknownError;
                // The sofa is completed with 2, which is why it loads below with its second look.
                System.Linq.Enumerable.First(todo.Items, i => i.ItemId == "sofa").Complete(2, 0, r => result = r);
                Game.Settle();
                Assert.Equal(UserMetaGameCompleteTodoResultType.Success, result);

                SplashScript.ComingFromSplash = true;
                SceneManager.LoadScene("WorkWithHouseScene");
                // Runs the engine until idle, so the house has fetched and applied the progress
                // before the asserts.
                EnginePlayer.RunUntilIdle(3f);

                Assert.True(MetaGameManager.instance.Loaded);
                var sofa = HouseHandler.instance.GetObject("sofa");
                Assert.Equal(HouseRoomObject.Type.SECOND, sofa.SelectedType);
                Assert.True(sofa.transform.Find("sofa_2").gameObject.activeSelf);
                Assert.False(sofa.transform.Find("Default").gameObject.activeSelf);
                // The lamp has no progress, so it keeps its default look.
                Assert.True(HouseHandler.instance.GetObject("lamp").transform.Find("Default").gameObject.activeSelf);
                Assert.True(UIHandler.Instance.startScreen.activeSelf);

                // Progress ends onboarding: Play enables the buttons and runs the first unseen pre-task of the open tasks (the sofa is done).
                Example.Host.Command("tap PlayButton");
                Assert.Equal(-1, MetaGameOnboarding.instance.OnboardingStep);
                Assert.True(UIHandler.Instance.playButton.activeSelf);
                Assert.True(UIHandler.Instance.todoButton.activeSelf);
                // The sofa is done, so the first open task chain is the lamp's.
                Assert.Equal("task_lamp", WorldEmmaTaskChain.ActiveTaskChain.TaskChainID);
                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                // Two taps finish its pre-task speech, which marks it seen.
                Assert.Equal(1, PlayerPrefs.GetInt("SEEN_PRE_task_lamp"));
            }
        }

        [Fact]
        public void TappingTheSofaRunsItsIdleChainUntilAnotherPieceIsTapped()
        {
            using (TodoTests.Started())
            {
                Example.Host.Command("tap PlayButton");
                // The to-do popup that Play opens is closed first, so the next tap reaches the
                // sofa.
                Example.Host.Command("tap TodoPopup(Clone)/CloseButton");
                Example.Host.Command("tap sofa");
                var sofa = WorldEmmaTaskChain.GetTaskChain("task_sofa");
                // Tapping the sofa starts its idle chain, which puts the book in hand.
                Assert.True(sofa.IsRunning && sofa.IsIdleChain);
                Assert.Contains("hand/Book", Example.Host.Look());

                // Tapping another piece stops the sofa's chain and starts the lamp's, whose line
                // is then shown.
                Example.Host.Command("tap lamp");
                Assert.False(sofa.IsRunning);
                Assert.DoesNotContain("hand/Book", Example.Host.Look());
                Assert.Contains("Text: It is so dark in here.", Example.Host.Look());
            }
        }

        [Fact]
        public void ProgressOfAPieceTheHouseLacksStillLoadsTheHouse()
        {
            using (new Game("Scenes/Puzzles/Crossword"))
            {
                // The sofa gets progress on the server, then LoadNow makes the scene exist at
                // once, so the sofa can be destroyed before the house loads that progress.
                TodoAfterThreeLevels().Items.First(i => i.ItemId == "sofa").Complete(2, 0, r => { });
                Game.Settle();
                SplashScript.ComingFromSplash = true;
                SceneManager.LoadNow("WorkWithHouseScene");
                // This house has no sofa.
                Object.DestroyImmediate(Example.Host.Find("sofa"));
                EnginePlayer.RunUntilIdle(3f);
                Assert.True(MetaGameManager.instance.Loaded);
                Assert.True(UIHandler.Instance.startScreen.activeSelf);
            }
        }

        [Fact]
        public void EmmaSpeaksFromTheRightSideEachTimeATaskAsksForIt()
        {
            using (House())
            {
                foreach (var step in new[] { "OnboardingStep0", "OnboardingStep1" })
                    GameObject.Find(step).GetComponent<WorldEmmaTaskChain>().PreTasks.First(t => t.EnableOnscreenSpeech).onscreenRightSide = true;
                var emma = PopupHandler.Instance.EmmaPopup.GetComponent<EmmaPopup>().emmaObject.transform;
                Example.Host.Command("tap PlayButton");
                // A negative x scale mirrors the character, so it faces in from the right.
                Assert.True(emma.localScale.x < 0);
                // Taps through the speech, at most ten rounds, until the to-do line; the character
                // must still be mirrored then.
                for (int i = 0; i < 10 && !Example.Host.Look().Contains("SpeechText: Open the to-do list"); i++)
                    Example.Host.Command(Example.Host.Find("EmmaPopup") != null ? "tap EmmaPopup" : "wait 1");
                Assert.Contains("SpeechText: Open the to-do list", Example.Host.Look());
                Assert.True(emma.localScale.x < 0);
            }
        }

        [Fact]
        public void AnEventChainRunsOnlyTheFirstTimeTheHouseShowsIt()
        {
            using (var game = House())
            {
                // Each call builds a new event chain with one task that counts its runs, then lets
                // one second pass so the chain can start.
                int Runs()
                {
                    int runs = 0;
                    var task = new WorldEmmaTask { taskName = "spring", taskEvent = new UnityEngine.Events.UnityEvent() };
                    task.taskEvent.AddListener(() => runs++);
                    var chain = new GameObject("SpringEvent").AddComponent<WorldEmmaEventChain>();
                    chain.TaskChainID = "event_spring";
                    chain.EventTasks = new List<WorldEmmaTask> { task };
                    Example.Host.Command("wait 1");
                    return runs;
                }
                Assert.Equal(1, Runs());
                // After a restart the chain with the same id does not run again, so its having
                // been shown is kept across scenes.
                game.Restart("WorkWithHouseScene");
                Assert.Equal(0, Runs());
            }
        }

        [Fact]
        public void FurnitureWhoseLooksStreamInSwitchesFromOneToTheNext()
        {
            using (House())
            {
                // A vase whose looks load as prefabs: the default's sprite sits on a child, the first
                // look has no sprite and fades as a whole, the second is the default's again.
                Resources.Register("vase_0", EnginePlayer.BuildAsset(() =>
                {
                    var go = new GameObject("vase_0");
                    new GameObject("Body").AddComponent<SpriteRenderer>().transform.parent = go.transform;
                    return go;
                }));
                Resources.Register("vase_1", EnginePlayer.BuildAsset(() => new GameObject("vase_1")));
                HouseRoomObject vase;
                var looks = new GameObject[3];
                // Each look loads one prefab: look 1 loads vase_1, the other two load vase_0, and
                // only look 1 fades.
                using (EnginePlayer.DeferAwake())
                {
                    var go = new GameObject("vase");
                    go.transform.parent = HouseHandler.instance.StartRoom.transform;
                    for (int i = 0; i < 3; i++)
                    {
                        looks[i] = new GameObject(i == 0 ? "Default" : "vase_" + i);
                        looks[i].transform.parent = go.transform;
                        looks[i].AddComponent<HouseRoomObjectPrefab>().prefabsToLoad = new[] { i == 1 ? "vase_1" : "vase_0" };
                        looks[i].AddComponent<HouseRoomObjectVariant>().usefading = i == 1;
                    }
                    // The fading look gets an AlphaScript to fade through.
                    looks[1].AddComponent<AlphaScript>();
                    vase = go.AddComponent<HouseRoomObject>();
                    (vase.ItemId, vase.ParentHouseRoom, vase.enterType) = ("vase", HouseHandler.instance.StartRoom, true);
                    (vase.objectType1, vase.objectType2) = (looks[1], looks[2]);
                }
                // SetUpDefault shows the default; each switch then gets one second to load and
                // fade.
                vase.SetUpDefault();
                Example.Host.Command("wait 1");
                vase.SwitchToTypeThroughTaskChain(1);
                Example.Host.Command("wait 1");
                // Only the chosen look is active: index 0 is Default, and 1 and 2 are the two
                // types.
                Assert.Equal(new[] { false, true, false }, looks.Select(l => l.activeSelf));
                vase.SwitchToTypeThroughTaskChain(2);
                Example.Host.Command("wait 1");
                Assert.Equal(new[] { false, false, true }, looks.Select(l => l.activeSelf));
            }
        }

        [Fact]
        public void TheRoofOverTheHouseLeavesALockedRoomAsItIs()
        {
            using (House())
            {
                // A room with a part to open but no roof cover locks itself when it wakes.
                var logged = new List<string>();
                // Exceptions logged while the attic wakes are collected, and none may occur.
                System.Action<LogType, string> log = (type, text) => { if (type == LogType.Exception) logged.Add(text); };
                Debug.Logged += log;
                using (EnginePlayer.DeferAwake())
                {
                    var attic = new GameObject("Attic").AddComponent<HouseRoom>();
                    attic.UnlockParent = new GameObject("AtticDoor");
                    attic.waypointsParent = new GameObject("AtticWaypoints");
                }
                // The handler is removed before the assert, so later logs are not caught.
                Debug.Logged -= log;
                Assert.Empty(logged);

                // The living room's roof goes on with a fade; the dining room, still locked, keeps its cover.
                HouseRoofController.Instance.RoofObject.AddComponent<AlphaScript>();
                var living = HouseHandler.instance.StartRoom;
                living.RoofOn = true;
                living.ChangeRoof(true);
                // LockedCover's alpha staying at 1 shows the locked room's cover was not faded
                // with the roof.
                Assert.Equal(1f, Example.Host.Find("LockedCover").GetComponent<AlphaScript>().alpha);
            }
        }

        [Fact]
        public void OnboardingStepThreeWithoutAStarGoesBackToTwo()
        {
            using (House())
            {
                Assert.Equal(0L, MetaGameCurrency.instance.Stars);
                // Step 3 is set directly; Play without a star starts step 2's chain instead.
                MetaGameOnboarding.instance.OnboardingStep = 3;
                Example.Host.Command("tap PlayButton");
                Assert.Equal("OnboardingStep2", WorldEmmaTaskChain.ActiveTaskChain.name);

                // Three taps finish step 2's speech, which moves the step on to 3 again.
                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                Assert.Equal(3, MetaGameOnboarding.instance.OnboardingStep);
            }
        }
    }
}
