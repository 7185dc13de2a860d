/*
 * Drives one word-puzzle level. Start fetches the current level from WwwManager. CreateQuiz resets
 * the word arrays, lets a subclass spawn answers and bricks through OnSpawn, and restores saved
 * progress. ShowGame then fades the board in and starts the session clock. Progress is stored per
 * level id in PlayerPrefs as a two-part string that SaveProgress writes and LoadProgress reads
 * back. Won hides the board, saves the result to WordMemoriesBackend, logs analytics, waits for
 * readyToContinue and a currency sync, then returns to the house or loads the next level.
 * imageInformation must be set before CreateQuiz, because LoadProgress and StartOnboarding key off
 * its level id.
 */
using UnityEngine;
using I2.Loc;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using com.ootii.Messages;
using NodeCanvas.StateMachines;
using com.playgenieinc.PlayGenieSDK;
using Boomlagoon.JSON;
using Facebook.Unity;

public class BasePuzzleHandler : MonoBehaviour
{

    public Transform SceneContainer;
    public Transform PuzzleContainer;

    public AnswerSpawner answerSpawner;
    public BrickSpawner brickSpawner;
    public string[] activeWords;
    public string[] completedWords;
    public string[] possibleWords;
    /// <summary>
    /// The level's CoinWord value, copied in CreateQuiz so subclasses can use it in OnSpawn.
    /// </summary>
    protected int coinWord;
    public ImageInformation imageInformation;

    /// <summary>
    /// Default price until CreateQuiz replaces it with the level's CluePrice.
    /// </summary>
    protected long clueCost = 25;

    /// <summary>
    /// True from the start of a win until ShowGame's brick fade-in completes.
    /// </summary>
    public bool playingWinAnimation = true;

    public Camera gameCamera;

    public RectTransform top;
    public RectTransform backButton;
    public RectTransform coins;

    public delegate void AfterWon();

    /// <summary>
    /// Invoked once per win, after the backend save and readyToContinue, possibly before the
    /// currency sync callback has run.
    /// </summary>
    public AfterWon AfterWonDelegate;

    /// <summary>
    /// Shared by every handler. When it is above zero and the synced star count reaches it, a win
    /// returns to the house instead of loading the next level.
    /// </summary>
    public static int starGoal = 0;

    /// <summary>
    /// won waits on this after a successful save and then resets it to false; nothing in this class
    /// sets it true.
    /// </summary>
    public bool readyToContinue;
    /// <summary>
    /// Suppresses the interstitial in the next CreateQuiz, which clears it.
    /// </summary>
    public bool justWatchedAd;

    void Awake()
    {
    }

    void Start()
    {
        // A NoLevel result shows a popup whose button returns to the house, and the loading screen
        // is hidden either way. Only a real level here gets onboarding; the reload after a win
        // skips it.
        WwwManager.Instance.GetLevel((ImageInformation imageInformation) =>
        {
            if (imageInformation.NoLevel)
            {

                PopupHandler.Instance.ShowCommonPopup(MetaGameManager.GetI2Term("NoLevelTitle"), MetaGameManager.GetI2Term("NoLevelText"), () =>
                {
                    GoToHouse();
                    PopupHandler.Instance.HideCommonPopup();
                }, null, null, MetaGameManager.GetI2Term("Ok"),"No");

                if(LoadingHandler.instance != null)
                LoadingHandler.instance.PlayThirdAnimation(()=>{AudioHandler.Instance.RefreshMixers();LoadingHandler.instance.Hide();});
            }
            else
            {
                this.imageInformation = imageInformation;
                CreateQuiz(imageInformation);
                ShowGame();
                StartOnboarding();
            }
        });
    }

    public void StartOnboarding()
    {
        // Onboarding is offered only for the first level in order, and only when that level has no
        // saved progress string.
        if (imageInformation.clr.LevelOrder == 1)
        {
            string progress = PlayerPrefs.GetString("LEVEL_PROGRESS_" + imageInformation.clr.LevelId, string.Empty);

            if (string.IsNullOrEmpty(progress))
            {
                // The level hasn't been started before

                PuzzleOnboarding.instance.ShowOnboarding();
            }
        }
    }

    public virtual void OnSpawn()
    {

    }

    public void Won()
    {
        StartCoroutine(won());
    }

    IEnumerator won()
    {
        playingWinAnimation = true;
        bool canContinue = false;

        PlayerPrefs.SetString("CROSSWORD_LEVEL_" + imageInformation.clr.LevelId, string.Empty);
        PlayerPrefs.Save();


        yield return Yielders.Get(0.75f);
        AudioHandler.Instance.PlayLevelCompleteSound();
        PopupHandler.Instance.ShowAfterPuzzlePopup();

        // HideGame is awaited first, so the answer and brick spawners are cleared before the
        // backend save starts.
        yield return HideGame();

        WordMemoriesBackend.SaveLevelResults(imageInformation.clr.LevelId, Data.Clues, (bool success, LevelCompletedResults lcr) =>
        {
            if (success)
            {
                canContinue = true;
                {
                    Dictionary<string, object> eventParameters = new Dictionary<string, object>();
                    eventParameters.Add (AppEventParameterName.Level, imageInformation.clr.LevelId);    
                    FB.LogAppEvent(AppEventName.AchievedLevel, parameters: eventParameters);
                }

                // Seconds since 1970 by the local clock, computed the same way as in ShowGame, so
                // the subtractions below are durations. Example: a session started at 1000 and
                // completed at 1300 logs active_time 300.
                var d = System.DateTime.Now;
                var ts = d.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0));

                var seconds = (long)ts.TotalSeconds;

                Data.CompletedLevel = seconds;


                long activeTime = Data.CompletedLevel - Data.StartedActiveLevelSession;
                long totalTime = Data.CompletedLevel - Data.StartedLevelFirstTime;

                int extraWords = PlayerPrefs.GetInt("EXTRA_WORDS_FOUND", 0);

                Dictionary<string, string> analyticsData = new Dictionary<string, string>();
                analyticsData.Add("order", imageInformation.clr.LevelOrder + string.Empty);
                analyticsData.Add("end_coins", MetaGameCurrency.instance.Coins + string.Empty);
                analyticsData.Add("opens", Data.LevelOpens + string.Empty);
                analyticsData.Add("shuffles", Data.Shuffles + string.Empty);
                analyticsData.Add("purchases", Data.Purchases + string.Empty);
                analyticsData.Add("moves", Data.Moves + string.Empty);
                analyticsData.Add("clues", Data.Clues + string.Empty);
                analyticsData.Add("active_time", activeTime + string.Empty);
                analyticsData.Add("total_time", totalTime + string.Empty);
                analyticsData.Add("possible_words", possibleWords.Length + string.Empty);
                analyticsData.Add("correct_words", completedWords.Length + string.Empty);
                analyticsData.Add("patch", imageInformation.clr.Patch + string.Empty);
                analyticsData.Add("extra_words", extraWords+ string.Empty);

                MetaGameManager.LogLevel(analyticsData);

                // Reset comes after the dictionary is filled; resetting earlier would log the
                // cleared counters.
                Data.Reset();
                // One more finished level toward the daily chest.
                PlayerPrefs.SetInt("DAILY_MEMORIES_PLAYED", PlayerPrefs.GetInt("DAILY_MEMORIES_PLAYED", 0) + 1);
            }
            else
            {
                // The level stays the server's current one, and its saved words win it again when
                // it is played from the house.
                GoToHouse();
            }
        });

        // Waits for a successful save; a failed one leaves the scene for the house.
        while (!canContinue)
        {
            yield return null;
        }

        // Reached only after a successful save. Both flags are cleared afterwards so they can gate
        // the next win.
        while (!readyToContinue)
        {
            yield return null;
        }

        readyToContinue = false;

        canContinue = false;

        MetaGameCurrency.instance.Sync(()=> 
        {
            PuzzleUIHandler.Instance.Coins = MetaGameCurrency.instance.Coins;
            PuzzleUIHandler.Instance.Stars = MetaGameCurrency.instance.Stars;
            canContinue = true;
        });

        // Runs right after Sync is started, so coins and stars may not be refreshed yet.
        if(AfterWonDelegate != null)
        {
            AfterWonDelegate.Invoke();
        }

        while (!canContinue)
        {
            yield return null;
        }

        // Example: starGoal 10 with 12 synced stars goes to the house with AUTO_OPEN_TODO set,
        // while starGoal 0 always loads the next level.
        if (starGoal > 0 && MetaGameCurrency.instance.Stars >= starGoal)
        {
            HouseHandler.AUTO_OPEN_TODO = true;
            GoToHouse();
        }
        else
        {
            // Same flow as Start, without onboarding.
            WwwManager.Instance.GetLevel((ImageInformation imageInformation) =>
            {
                if (imageInformation.NoLevel)
                {

                    PopupHandler.Instance.ShowCommonPopup(MetaGameManager.GetI2Term("NoLevelTitle"), MetaGameManager.GetI2Term("NoLevelText"), () =>
                    {
                        GoToHouse();
                        PopupHandler.Instance.HideCommonPopup();
                    }, null, null, MetaGameManager.GetI2Term("Ok"),"No");

                    if(LoadingHandler.instance != null)
                    LoadingHandler.instance.PlayThirdAnimation(()=>{AudioHandler.Instance.RefreshMixers();LoadingHandler.instance.Hide();});
                }
                else
                {
                    this.imageInformation = imageInformation;
                    CreateQuiz(imageInformation);
                    ShowGame();
                }
            });
        }


    }

    public void CreateQuiz(ImageInformation ii)
    {

        // completedWords mirrors activeWords with one slot per word; an empty string means the
        // word is not yet solved.
        activeWords = ii.GetWordsArray();
        completedWords = new string[activeWords.Length];

        for (int i = 0; i < completedWords.Length; i++)
        {
            completedWords[i] = string.Empty;
        }

        possibleWords = ii.GetPossibleWordsArray();

        if (ii.clr.LevelOrder > 16)
        {
            // Levels after the sixteenth set CAN_SEE_RATE; nothing here clears it.
            PlayerPrefs.SetInt("CAN_SEE_RATE", 1);
            PlayerPrefs.Save();
        }

        // The clue price goes both to this handler and to the BoosterHandler on the same
        // GameObject.
        ClueCost = ii.clr.CluePrice;
        GetComponent<BoosterHandler>().BaseCost = ii.clr.CluePrice;

        // The interstitial shows once per level id and is skipped right after a rewarded ad and once the ads are removed.
        if (ii.clr.AdLevel && IxsavelSupersonicManager.Instance != null && PlayerPrefs.GetInt("LEVEL_AD_SEEN_" + ii.clr.LevelId, 0) == 0 && !justWatchedAd && !WordMemoriesBackend.HasAdFree())
        {
            PlayerPrefs.SetInt("LEVEL_AD_SEEN_" + ii.clr.LevelId, 1);
            IxsavelSupersonicManager.Instance.ShowInterstitial();
            justWatchedAd = false;
        }

        // The flag suppresses only one level's interstitial, so it is cleared whatever happened
        // above.
        justWatchedAd = false;

        PlayerPrefs.SetInt("LEVEL_ORDER", ii.clr.LevelOrder);
        PlayerPrefs.Save();

        // Both spawners are cleared before OnSpawn, so a reloaded level does not stack on the
        // previous board.
        brickSpawner.Clear();
        answerSpawner.Clear();

        coinWord = ii.clr.CoinWord;

        // OnSpawn runs before LoadProgress, which may replace completedWords and adds saved clues
        // to brickSpawner.
        OnSpawn();

        LoadProgress();

        // Recounted from the restored words. Example: {"CAT","","DOG"} gives 2.
        brickSpawner.completeOrder = 0;

        foreach(string s in completedWords)
        {
            if(s.Length > 0)
            {
                Debug.Log(s.Length);
                brickSpawner.completeOrder++;
            }
        }
    }

    /// <summary>
    /// Reads the string SaveProgress writes: comma-separated completed words, a ';', then
    /// '-'-separated index,letter,word entries. Example: with activeWords {"CAT","DOG"},
    /// "CAT,;0,C,CAT-1,A,CAT-" restores {"CAT",""} and adds two saved clues. The trailing '-'
    /// leaves an empty entry that is skipped.
    /// </summary>
    public void LoadProgress()
    {
        string progress = PlayerPrefs.GetString("LEVEL_PROGRESS_" + imageInformation.clr.LevelId, string.Empty);

        bool delete = false;

        // No saved string means a fresh level. This check also ends the recursive call made after
        // a stale save is blanked.
        if(string.IsNullOrEmpty(progress))
            return;

        string[] lines = progress.Split(';');

        // Kept so that a rejected save can restore the freshly emptied array.
        string[] backup = completedWords;

        // Line 1

        string words = lines[0];

        // An empty first part leaves the fresh array in place.
        if (!string.IsNullOrEmpty(words))
        {
            string[] text = words.Split(',');
            completedWords = text;
        }

        // A save with another number of words than the level has now is stale.
        delete = completedWords.Length != activeWords.Length;

        // Each non-empty saved word must equal the active word at the same index; empty slots are
        // unsolved and pass.
        for (int i = 0; i < activeWords.Length && !delete; i++)
        {
            string saveW = completedWords[i];

            if (saveW.Length == 0)
                continue;

            if (!saveW.Equals(activeWords[i]))
            {
                delete = true;
            }
        }

        // Line 2
        string answerPositions = lines[1];

        string[] positions = answerPositions.Split('-');

        foreach (string pos in positions)
        {
            if (string.IsNullOrEmpty(pos))
                continue;

            string[] split = pos.Split(',');

            int index = 0;
            // An unparsable index becomes 0.
            int.TryParse(split[0], out index);

            char letter = ' ';
            char.TryParse(split[1], out letter);

            string word = split[2];

            bool correct = false;

            int realIndex = -1;

            // An entry passes if its word matches any active word, at any position.
            for (int i = 0; i < activeWords.Length; i++)
            {
                if (word.Equals(activeWords[i]))
                {
                    correct = true;
                    realIndex = i;
                }
            }

            if (!correct)
            {
                delete = true;
            }                
        }

        // One bad word or entry discards the whole save. The stored string is blanked, and the
        // recursive call returns at the empty check, leaving the board as OnSpawn built it.
        if (delete)
        {
            completedWords = backup;
            PlayerPrefs.SetString("LEVEL_PROGRESS_" + imageInformation.clr.LevelId, string.Empty);
            PlayerPrefs.Save();


            LoadProgress();
            return;
        }
        else
        {
            // Entries are parsed a second time only after all of them passed, so a rejected save
            // adds no clue.
            foreach (string pos in positions)
            {
                if (string.IsNullOrEmpty(pos))
                    continue;

                string[] split = pos.Split(',');

                int index = 0;
                int.TryParse(split[0], out index);

                char letter = ' ';
                char.TryParse(split[1], out letter);

                string word = split[2];

                brickSpawner.AddSavedClue(index, letter, word);
            }

            brickSpawner.SpawnSavedBricks();
        }
    }

    /// <summary>
    /// Blanks progress for level ids 0 through 999 only, saving once at the end.
    /// </summary>
    public static void ClearAllProgress()
    {
        for (int i = 0; i < 1000; i++)
        {
            string progress = string.Empty;

            PlayerPrefs.SetString("LEVEL_PROGRESS_" + i, progress);

        }

        PlayerPrefs.Save();
    }

    public void ClearProgress()
    {
        string progress = string.Empty;
        PlayerPrefs.SetString("LEVEL_PROGRESS_" + imageInformation.clr.LevelId, progress);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Example: completedWords {"CAT",""} with a T placed at index 2 of CAT gives "CAT,;2,T,CAT-".
    /// Answer letters without a brick are left out.
    /// </summary>
    public void SaveProgress()
    {

        string saveString = string.Empty;
        for (int i = 0; i < completedWords.Length; i++)
        {
            // The last word gets no comma, so splitting yields exactly completedWords.Length
            // parts.
            if (i == completedWords.Length - 1)
                saveString += completedWords[i];
            else
                saveString += completedWords[i] + ",";
        }

        saveString += ";";
        foreach (GameObject answerObject in answerSpawner.activePool)
        {
            AnswerLetter al = answerObject.GetComponent<AnswerLetter>();

            if (al.brickLetter == null)
                continue;

            saveString += string.Empty + al.charIndex + "," + al.brickLetter.Letter + "," + al.answerWord.Word + "-";
        }

        PlayerPrefs.SetString("LEVEL_PROGRESS_" + imageInformation.clr.LevelId, saveString);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Fades every answer letter and brick over half a second. The first callback from each pool
    /// clears that spawner once, guarded by its flag, and bricks get their standard tint back.
    /// </summary>
    public IEnumerator HideGame()
    {
        PuzzleUIHandler.Instance.MoveUIOut();
        bool clearedAnswers = false;
        bool clearedBricks = false;

        foreach (GameObject aObject in answerSpawner.activePool)
        {
            AnswerLetter al = aObject.GetComponent<AnswerLetter>();
            al.FadeOut(0.5f, () =>
            {
                if(!clearedAnswers)
                    answerSpawner.Clear();
                clearedAnswers = true;
            });
        }

        foreach (GameObject bObject in brickSpawner.activePool)
        {
            BrickLetter br = bObject.GetComponent<BrickLetter>();
            br.FadeOut(0.5f, () =>
            {
                br.meshRenderer.material.color = br.StandardColorTint;

                if(!clearedBricks)
                    brickSpawner.Clear();
                clearedBricks = true;
            });
        }

        // The loop ends as soon as either flag is set, which happens only after at least one fade
        // callback has run.
        while (!clearedAnswers && !clearedBricks)
        {
            yield return null;
        }
    }

    public void ShowGame()
    {
        // Without MetaGameCurrency the loading screen is hidden straight away; otherwise it is
        // hidden after the currency sync, which also updates the coin and star display.
        if(MetaGameCurrency.instance == null)
        {
            if(LoadingHandler.instance != null)
            LoadingHandler.instance.PlayThirdAnimation(()=>{AudioHandler.Instance.RefreshMixers();LoadingHandler.instance.Hide();});
        }
        else
        {
        MetaGameCurrency.instance.Sync(()=>{ 

            if(LoadingHandler.instance != null)
            LoadingHandler.instance.PlayThirdAnimation(()=>{AudioHandler.Instance.RefreshMixers();LoadingHandler.instance.Hide();});
            PuzzleUIHandler.Instance.Coins = MetaGameCurrency.instance.Coins;
            PuzzleUIHandler.Instance.Stars = MetaGameCurrency.instance.Stars;});
        }

        answerSpawner.FadeInActive(0.5f, null);
        // Session bookkeeping waits for the bricks to fade in. Each opening counts toward
        // LevelOpens, and the active-session start is reset every time. The first-start time is
        // kept once set, so total_time in won spans all sessions.
        brickSpawner.FadeInActive(0.5f, () =>
        {
            // Analytics event here
            Data.LevelOpens++;

            var d = System.DateTime.Now;
            var ts = d.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0));

            long seconds = (long)ts.TotalSeconds;

            Data.StartedActiveLevelSession = seconds;

            if(Data.StartedLevelFirstTime == 0)
            {
                Data.StartedLevelFirstTime = seconds;
            }

            PuzzleUIHandler.Instance.MoveUIIn();
            playingWinAnimation = false;
            PuzzleUIHandler.Instance.ShowTodoNotifications();
            brickSpawner.CheckExtraWordsInQueue();
            brickSpawner.CheckIfWon();
        });
    }


    public long ClueCost
    {
        get
        {
            return clueCost;
        }

        set
        {
            clueCost = value;
        }
    }

    public void GoToHouse()
    {

        // Leaving is refused while a booster is showing, and this includes the failed-save path in
        // won.
        if (Booster.isShowingBooster)
        {
            return;
        }

        StartCoroutine(BeginLoadingHouse());
    }

    /// <summary>
    /// The loading scene is added on top first. The house scene loads through LoadAssetBundle only
    /// after the first two loading animations finish, and mixers are refreshed when it completes.
    /// </summary>
    public IEnumerator BeginLoadingHouse()
    {
        yield return SceneManager.LoadSceneAsync("LoadingScene", LoadSceneMode.Additive);
        LoadingHandler.instance.PlayFirstAndSecondAnimation(()=>{
        LoadAssetBundle.LoadScene("WorkWithHouseScene", false, (float val) =>
        {

        }, () =>
        {
            AudioHandler.Instance.RefreshMixers();
        });


        });
    }
}
