using System.Collections.Generic;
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
            SplashScript.ComingFromSplash = true;
            return new Game("WorkWithHouseScene");
        }

        /// <summary>Three levels won on the server, the three stars the house keeps stored, and the server's to-do list.</summary>
        static UserMetaGameTodo TodoAfterThreeLevels()
        {
            for (int i = 0; i < 3; i++)
            {
                CurrentLevelResults level = null;
                WordMemoriesBackend.GetCurrentLevel(l => level = l);
                Game.Settle();
                WordMemoriesBackend.SaveLevelResults(level.LevelId, 0, (ok, r) => { });
                Game.Settle();
            }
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
                System.Linq.Enumerable.First(todo.Items, i => i.ItemId == "sofa").Complete(2, 0, r => result = r);
                Game.Settle();
                Assert.Equal(UserMetaGameCompleteTodoResultType.Success, result);

                SplashScript.ComingFromSplash = true;
                SceneManager.LoadScene("WorkWithHouseScene");
                EnginePlayer.RunUntilIdle(3f);

                Assert.True(MetaGameManager.instance.Loaded);
                var sofa = HouseHandler.instance.GetObject("sofa");
                Assert.Equal(HouseRoomObject.Type.SECOND, sofa.SelectedType);
                Assert.True(sofa.transform.Find("sofa_2").gameObject.activeSelf);
                Assert.False(sofa.transform.Find("Default").gameObject.activeSelf);
                Assert.True(HouseHandler.instance.GetObject("lamp").transform.Find("Default").gameObject.activeSelf);
                Assert.True(UIHandler.Instance.startScreen.activeSelf);

                // Progress ends onboarding: Play enables the buttons and runs the first unseen pre-task of the open tasks (the sofa is done).
                Example.Host.Command("tap PlayButton");
                Assert.Equal(-1, MetaGameOnboarding.instance.OnboardingStep);
                Assert.True(UIHandler.Instance.playButton.activeSelf);
                Assert.True(UIHandler.Instance.todoButton.activeSelf);
                Assert.Equal("task_lamp", WorldEmmaTaskChain.ActiveTaskChain.TaskChainID);
                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                Assert.Equal(1, PlayerPrefs.GetInt("SEEN_PRE_task_lamp"));
            }
        }

        [Fact]
        public void TappingTheSofaRunsItsIdleChainUntilAnotherPieceIsTapped()
        {
            using (TodoTests.Started())
            {
                Example.Host.Command("tap PlayButton");
                Example.Host.Command("tap TodoPopup(Clone)/CloseButton");
                Example.Host.Command("tap sofa");
                var sofa = WorldEmmaTaskChain.GetTaskChain("task_sofa");
                Assert.True(sofa.IsRunning && sofa.IsIdleChain);
                Assert.Contains("hand/Book", Example.Host.Look());

                Example.Host.Command("tap lamp");
                Assert.False(sofa.IsRunning);
                Assert.DoesNotContain("hand/Book", Example.Host.Look());
                Assert.Contains("Text: It is so dark in here.", Example.Host.Look());
            }
        }

        [Fact]
        public void OnboardingStepThreeWithoutAStarGoesBackToTwo()
        {
            using (House())
            {
                Assert.Equal(0L, MetaGameCurrency.instance.Stars);
                MetaGameOnboarding.instance.OnboardingStep = 3;
                Example.Host.Command("tap PlayButton");
                Assert.Equal("OnboardingStep2", WorldEmmaTaskChain.ActiveTaskChain.name);

                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                Example.Host.Command("tap EmmaPopup");
                Assert.Equal(3, MetaGameOnboarding.instance.OnboardingStep);
            }
        }
    }
}
