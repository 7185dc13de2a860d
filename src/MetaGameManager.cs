/*
 * Drives start-up of the house meta game and later progress syncs. One instance survives scene
 * loads. InitiateMetaGame loads a prefab from the asset bundle, then fetches currency, content
 * items, onboarding state and progress in that order, and only then sets Loaded. Backend calls
 * answer through callbacks, and each coroutine waits by polling a local flag every frame. Saved
 * progress is applied to house objects, and objects without progress get defaults. After that, the
 * room and camera are set up, followed by either the start screen or the onboarding and daily
 * flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using I2.Loc;
using IsoTools;
using PolyNav;
using taecg.tools;
using UnityEngine;

public class MetaGameManager : MonoBehaviour {
    public static MetaGameManager instance;

    [HideInInspector]
    public static int AssetBundleVersion = -1;

    /// <summary>
    /// Filled by InitiateAllMetaGame; GetItem searches it, so it must be loaded before GetItem is
    /// called.
    /// </summary>
    public List<MetaGameContentItem> items;
    public HouseRoomObject CurrentRoomObject;
    public List<HouseRoomObject> WorldIdleTasks;

    public bool Loaded;

    [HideInInspector]
    public MetaGameCurrency currency;
    [HideInInspector]
    public MetaGameOnboarding onboarding;

    [Header("Prefab references")]
    public RectTransform playPrefab;
    public RectTransform todoPrefab;
    public RectTransform shopPrefab;
    public RectTransform afterPuzzlePrefab;
    public RectTransform dailyPrefab;
    public RectTransform objectTypePrefab;
    public RectTransform noAdsPrefab;
    public RectTransform languagePrefab;
    public RectTransform toBeContinuedPrefab;
    public RectTransform commonPrefab;
    public RectTransform userInfoPrefab;
    public RectTransform extraWordPrefab;
    public RectTransform extraWordProgressPrefab;
    public RectTransform ratePrefab;

    [HideInInspector]
    public HouseRoom CurrentHouseRoom;
    /// <summary>
    /// Read by StartOnboarding: while false, an unseen pre task is marked seen instead of being
    /// started. The flag is then reset to true, so it affects only one call.
    /// </summary>
    public static bool ShouldAutoStartPreTask = true;

    /// <summary>
    /// The first instance wires the sibling currency and onboarding components as their static
    /// instances; any later copy destroys its own GameObject.
    /// </summary>
    void Awake() {
        if (instance == null) {
            instance = this;
            currency = GetComponent<MetaGameCurrency>();
            onboarding = GetComponent<MetaGameOnboarding>();
            MetaGameCurrency.instance = currency;
            MetaGameOnboarding.instance = onboarding;
        } else {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    public IEnumerator InitiateMetaGame() {

        var loadAsset = AssetBundleManager.LoadAssetAsync("assets/prefabs", "e_doormat_1", typeof(GameObject), true);
        yield return loadAsset;

        // Onboarding is initiated before progress, because SetUpHouse's camera placement reads the
        // onboarding step.
        yield return InitiateMetaGameCurrency();
        yield return InitiateAllMetaGame();
        yield return onboarding.InitiateOnboarding();
        yield return InitiateMetaGameProgress(true);
        Loaded = true;

    }

    public IEnumerator InitiateMetaGameCurrency() {
        //Initiate MetaGameCurrency
        bool loading = true;
        WordMemoriesBackend.GetUserMetaGameCurrency((umgc) => {
            if (currency != null) {
                currency.Coins = umgc.Coins;
                currency.Stars = umgc.Stars;
                currency.TotalStars = umgc.TotalStars;
                currency.CurrentLevel = umgc.CurrentLevel;
            }

            loading = false;
        });

        // Polls once per frame until the callback clears the flag; if the callback never fires,
        // this coroutine never ends.
        while (loading) {
            yield return null;
        }

    }

    public IEnumerator SyncMetaGameProgress(Action onComplete) {

        var loadAsset = AssetBundleManager.LoadAssetAsync("assets/prefabs", "e_doormat_1", typeof(GameObject), true);
        yield return loadAsset;

        yield return InitiateMetaGameProgress(false);

        if(onComplete != null)
            onComplete();
    }

    IEnumerator InitiateMetaGameProgress(bool fromSplash) {

        UIHandler.Instance.DefaultHidePlayButtons();

        //Initiate GameProgress
        bool metaGamingLoading = true;
        bool todoLoading = true;
        IList<UserMetaGameProgress> metaGameprogress = null;
        WordMemoriesBackend.GetUserMetaGameProgress((progress) => {

            metaGamingLoading = false;
            metaGameprogress = progress;
        });

        GetTodoList((todoItems) => {
            todoLoading = false;
        });

        while (metaGamingLoading || todoLoading)
            yield return null;

        yield return SetUpHouse(metaGameprogress, fromSplash);
    }


    public IEnumerator LoadType(HouseRoomObject hro, UserMetaGameProgress p, Action loaded) {
        // loaded runs only after switchToType has finished, which lets SetUpHouse count how many
        // loads are still pending.
        yield return hro.switchToType(p.SelectedType, 0, fromManager: true);
        loaded();
    }

    public IEnumerator SetUpHouse(IList<UserMetaGameProgress> metaGameprogress, bool fromSplash) {

        CurrentHouseRoom = HouseHandler.instance.StartRoom;

        var lastRoomObject = (HouseRoomObject)null;

        // Starts as every house object in the scene. Objects that have progress are removed from
        // it, so only the rest get SetUpDefault.
        var hsrObjects = HouseHandler.FindObjectsOfType<HouseRoomObject>().ToList();


        if (metaGameprogress != null) {

            // If they have progress, we can set this to play the intro
            if (metaGameprogress.Count > 0) {
                UnityEngine.PlayerPrefs.SetInt("META_ONBOARDING_STEP", -1);
            }

            // Counts every progress entry; an entry with a found object counts down when its load
            // ends, one with no matching object at once, so the wait below ends.
            int amountToLoad = metaGameprogress.Count;
            foreach (UserMetaGameProgress progress in metaGameprogress) {
                var hsr = HouseHandler.instance.GetObject(progress.ItemId);

                if (hsrObjects.Contains(hsr)) {
                    hsrObjects.Remove(hsr);
                }

                if (hsr != null) {
                    StartCoroutine(LoadType(hsr, progress, () => {
                        amountToLoad--;
                    }));

                    // Type 0 counts as not having seen the first animation; any other type counts
                    // as seen.
                    hsr.seenFirstAnimation = (progress.SelectedType == 0 ? false : true);

                    // For item "chair" with type 2 the key is owns_chair_type_2; it is written
                    // only when not already set.
                    string tempString = "owns_" + progress.ItemId + "_type_" + progress.SelectedType;
                    if (UnityEngine.PlayerPrefs.GetInt(tempString, 0) == 0) {
                        UnityEngine.PlayerPrefs.SetInt(tempString, 1);
                    }

                    lastRoomObject = hsr;

                    // Each owned object that unlocks a room opens it, and CurrentHouseRoom follows
                    // the latest such room.
                    if (hsr.shouldUnlockRoom) {
                        hsr.roomToUnlock.UnlockRoom(false);
                        CurrentHouseRoom = hsr.roomToUnlock;
                    }

                } else {
                    amountToLoad--;
                }
            }

            while (amountToLoad > 0) {
                yield return null;
            }
        }
        foreach (var item in hsrObjects) {
            item.SetUpDefault();

        }

        // Runs only after every type load has finished and the defaults have been applied.
        IsoWorld.GetWorld(0).Reload();

        if (CurrentRoomObject == null && lastRoomObject != null) {
            CurrentRoomObject = lastRoomObject;
        }

        // Without a current object, the day state, room, roof and Emma's position are left
        // unchanged.
        if (CurrentRoomObject) {

            if (CurrentRoomObject.DayTimeWhenActive == DayOrNight.Evening) {
                NightAndDayController.Instance.SetDayState(DayOrNight.Evening);
            }

            if (CurrentRoomObject.shouldUnlockRoom) {
                CurrentHouseRoom = CurrentRoomObject.roomToUnlock;
            }

            if (CurrentRoomObject.showObjectsOnlyWhenActive) {
                CurrentRoomObject.ShowActiveObjects();
            }

            // This is the start room unless an owned object or the current object unlocked another
            // room.
            CurrentHouseRoom.UnlockRoom(false);
            print(CurrentHouseRoom.name);
            CurrentHouseRoom.ChangeRoof(false);

            CurrentRoomObject.MoveEmmaToObject();
        }

        // The navigation map is generated only after rooms and objects have been set up above.
        if (PolyNav2D.current != null)
            PolyNav2D.current.GenerateMap();

        SetCameraStartPosition();

        // From the splash screen only the start screen is shown; a sync hides it and starts
        // onboarding at once.
        if (!fromSplash) {
            StartOnboarding();
            UIHandler.Instance.startScreen.SetActive(false);
        } else {
            UIHandler.Instance.startScreen.SetActive(true);
        }

    }

    public void StartOnboarding() {
        float originalFocusZoomPercentage = HouseWorldCamera.instance.movement.focusZoomPercentage;

        bool testMode = false;
        if (MetaGameOnboarding.instance.testStartTask != null && testMode) {

            HouseWorldCamera.instance.movement.Zoom(HouseWorldCamera.instance.movement.focusZoomPercentage, () => {
                if (MetaGameOnboarding.instance.postTask) {
                    MetaGameOnboarding.instance.testStartTask.Execute(HouseHandler.instance.worldEmma, null, null);
                } else {
                    MetaGameOnboarding.instance.testStartTask.Execute();

                }
            }, 1f);
        } else {
            // Step 3 with no stars is sent back to step 2 before the step's scene object is looked
            // up.
            if (MetaGameOnboarding.instance.OnboardingStep == 3 && MetaGameCurrency.instance.Stars < 1)
                MetaGameOnboarding.instance.OnboardingStep = 2;
            // Each step is a scene object named after its number, such as OnboardingStep2. If no
            // such object is found, onboarding counts as finished.
            var obj = GameObject.Find("OnboardingStep" + MetaGameOnboarding.instance.OnboardingStep);
            if (obj != null) {

                // Step 0 runs its chain at once. Later steps first zoom to the focus level saved
                // at the start, and run the chain when the zoom completes.
                if (MetaGameOnboarding.instance.OnboardingStep != 0) {
                    HouseWorldCamera.instance.movement.Zoom(originalFocusZoomPercentage, () => {
                        obj.GetComponent<WorldEmmaTaskChain>().Execute();
                        if (!obj.GetComponent<WorldEmmaTaskChain>().HideTodo) {
                            UIHandler.Instance.EnableTodoButton(true);
                        }
                        if (!obj.GetComponent<WorldEmmaTaskChain>().HidePlay) {
                            UIHandler.Instance.EnablePlayButton(true);
                        }
                    }, 1f);
                } else {
                    obj.GetComponent<WorldEmmaTaskChain>().Execute();
                    if (!obj.GetComponent<WorldEmmaTaskChain>().HideTodo) {
                        UIHandler.Instance.EnableTodoButton(true);
                    }
                    if (!obj.GetComponent<WorldEmmaTaskChain>().HidePlay) {
                        UIHandler.Instance.EnablePlayButton(true);
                    }
                }

            } else {
                // Onboarding complete
                UIHandler.Instance.EnablePlayableButtons();

                if (HouseHandler.AUTO_OPEN_TODO) {
                    HouseHandler.AUTO_OPEN_TODO = false;
                    PopupHandler.Instance.ShowTodoPopup();
                } else if (
                        WordMemoriesBackend.CurrentTodoList != null &&
                        WordMemoriesBackend.CurrentTodoList.Items != null &&
                        WordMemoriesBackend.CurrentTodoList.Items.Count > 0) {


                    bool loadDailyReward = true;
                    foreach (UserMetaGameTodoItem item in WordMemoriesBackend.CurrentTodoList.Items) {

                        WorldEmmaTaskChain taskChain = WorldEmmaTaskChain.GetTaskChain(item.TaskId);

                        if (taskChain.PreTasks.Count > 0) {

                            bool seenTask = UnityEngine.PlayerPrefs.GetInt("SEEN_PRE_" + taskChain.TaskChainID, 0) == 1;



                            if (!seenTask && ShouldAutoStartPreTask) {
                                loadDailyReward = false;
                                taskChain.Execute(HouseHandler.instance.worldEmma, null, null, PreOrPostTask.Pre);
                                break;
                            } else {
                                UnityEngine.PlayerPrefs.SetInt("SEEN_PRE_" + taskChain.TaskChainID, 1);
                            }
                        }

                    }

                    ShouldAutoStartPreTask = true;
                    if (loadDailyReward) {
                        UIHandler.Instance.ShowDailyReward();
                    }

                } else {

                    UIHandler.Instance.ShowDailyReward();

                }
            }
        }

    }

    public void SetCameraStartPosition() {
        // Step 0 starts zoomed out at orthographic size 70 over the intro position; any other step
        // centres on Emma. Both keep the camera's z and go through CameraBounds.GetPosition.
        if (MetaGameOnboarding.instance.OnboardingStep == 0) {

            HouseWorldCamera.instance.cam.orthographicSize = 70;
            Vector3 startPosition = HouseHandler.instance.IntroStartPosition.transform.position;
            Vector3 cameraPosition = new Vector3(startPosition.x, startPosition.y, HouseWorldCamera.instance.transform.position.z);
            HouseWorldCamera.instance.transform.position = HouseWorldCamera.instance.movement.CameraBounds.GetPosition(cameraPosition);
        } else {
            Vector3 startPosition = HouseHandler.instance.worldEmma.transform.position;
            Vector3 cameraPosition = new Vector3(startPosition.x, startPosition.y, HouseWorldCamera.instance.transform.position.z);
            HouseWorldCamera.instance.transform.position = HouseWorldCamera.instance.movement.CameraBounds.GetPosition(cameraPosition);
        }

    }

    IEnumerator InitiateAllMetaGame() {

        bool loading = true;
        WordMemoriesBackend.GetMetaGameContent((MetaGameContentItems items) => {
            // Replaces the whole list with the backend's content; GetItem depends on this.
            this.items = items.Items;
            loading = false;
        });

        while (loading) {
            yield return null;
        }

    }

    public void GetTodoList(Action<UserMetaGameTodo> callback) {
        WordMemoriesBackend.GetUserMetaGameTodo((todo) => {

            // Always update the local meta gameitem which houses the right index, if this doesnt happen
            // We will open the wrong items
            if (todo != null && todo.Items.Count > 0) {
                CurrentRoomObject = HouseHandler.instance.GetObject(todo.Items[0].ItemId);
            }

            callback(todo);
        });
    }

    /// <summary>
    /// Linear search by ItemId: returns the first match, or null when nothing matches.
    /// </summary>
    public MetaGameContentItem GetItem(string id) {
        foreach (MetaGameContentItem c in items) {
            if (id == c.ItemId) {
                return c;
            }
        }

        return null;
    }

    public static void LogLevel(Dictionary<string, string> parameters) {
        LogEvent("level_completed", parameters);
    }
    public static void LogEvent(string name, Dictionary<string, string> parameters) {

        Jallano.LogEvent(name, parameters);
    }

    public T GetAsset<T>(string term) where T : UnityEngine.Object {
        // The term is translated first, so the resource key is the localized string for the
        // current language.
        var asset = ResourceManager.pInstance.GetAsset<T>(GetI2Term(term));
        return asset;
    }
    public static string GetI2Term(string Term) {
        // Passes the current right-to-left setting; the other arguments are fixed.
        return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left, 0, false, false, null, null);
    }
    public static List<string> Geti2Category(string category) {
        return LocalizationManager.GetTermsList(category);
    }

}
