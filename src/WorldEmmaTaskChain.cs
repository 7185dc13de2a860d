/*
 * A chain runs one list of tasks inside a single coroutine. Execute picks the list, executeJobs
 * steps through it, and runTask performs each task's enabled parts in a fixed order. runTask then
 * waits until the task is marked completed. Completion comes from CompleteTask, which is called at
 * once, after a timer, or by the player through the speech popup, the pointing hand or the to-do
 * list. endTask undoes per-task state (camera follow, sound, shown item) whether the task finished
 * or was cut short. The finishing steps of release and the callbacks run only when the whole list
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tasks Emma performs one after another: PreTasks (Execute(), a to-do item's story before it is
/// bought), PostTasks (the 3-argument Execute, after it is bought) or IdleTasks (when its object
/// is tapped). The running chain is ActiveTaskChain; a chain started while another runs hands
/// that role back when it ends.
/// </summary>
public class WorldEmmaTaskChain : MonoBehaviour
{
    /// <summary>
    /// ActiveTaskChain is shared by every chain. A chain started while another is active remembers
    /// that one in previousChain.
    /// </summary>
    public static WorldEmmaTaskChain ActiveTaskChain;

    public string TaskChainID;
    public bool HideTodo;
    public bool HidePlay;
    public List<WorldEmmaTask> PreTasks = new List<WorldEmmaTask>();
    public List<WorldEmmaTask> PostTasks = new List<WorldEmmaTask>();
    public List<WorldEmmaTask> IdleTasks = new List<WorldEmmaTask>();

    [HideInInspector] public bool IsRunning;
    /// <summary>
    /// This is set while the on-screen speech popup waits for the player. endTask and release clear
    /// it.
    /// </summary>
    [HideInInspector] public bool IsWaitingOnText;
    [HideInInspector] public WorldEmmaTask ActiveTask;

    protected WorldEmma emma;
    protected Action onComplete;
    protected Action<WorldEmmaTask> onCompletedTask;

    /// <summary>
    /// runningType records which list the current run uses; IsIdleChain reads it.
    /// </summary>
    private PreOrPostTask runningType;
    private WorldEmmaTaskChain previousChain;
    /// <summary>
    /// followingEmma is set only when this chain started the camera follow, so endTask stops only a
    /// follow it owns.
    /// </summary>
    private bool followingEmma;
    private AudioSource taskSound;
    private Coroutine taskSoundRoutine;
    /// <summary>
    /// completeRoutine is the timer used by completeTaskAfterTime. endTask stops it so it cannot
    /// outlive its task.
    /// </summary>
    private Coroutine completeRoutine;

    public bool IsIdleChain
    {
        get { return runningType == PreOrPostTask.Idle; }
    }

    public static bool IsRunningTaskchain()
    {
        return ActiveTaskChain != null && ActiveTaskChain.IsRunning;
    }

    /// <summary>
    /// Terminates every running idle chain, then calls back.
    /// </summary>
    public static void CheckAndStopIdleChains(Action callback)
    {
        foreach (WorldEmmaTaskChain chain in FindObjectsOfType<WorldEmmaTaskChain>())
        {
            // The callback runs synchronously after the loop, even when no chain was stopped.
            if (chain.IsRunning && chain.IsIdleChain)
                chain.TerminateChain(null);
        }
        if (callback != null)
            callback();
    }

    public static WorldEmmaTaskChain GetTaskChain(string taskId)
    {
        return GetTaskChain(taskId, null);
    }

    /// <summary>
    /// Chains on prioObject are checked before all chains in the scene; null when none matches.
    /// </summary>
    public static WorldEmmaTaskChain GetTaskChain(string taskId, GameObject prioObject)
    {
        // A null or empty id returns null without searching.
        if (string.IsNullOrEmpty(taskId))
            return null;
        if (prioObject != null)
        {
            // Only components on prioObject itself are searched, not its children. When several
            // chains share an id, the first one found wins.
            foreach (WorldEmmaTaskChain chain in prioObject.GetComponents<WorldEmmaTaskChain>())
            {
                if (chain.TaskChainID == taskId)
                    return chain;
            }
        }
        foreach (WorldEmmaTaskChain chain in FindObjectsOfType<WorldEmmaTaskChain>())
        {
            if (chain.TaskChainID == taskId)
                return chain;
        }
        return null;
    }

    public void Execute()
    {
        // The parameterless form runs the pre-purchase list with the house's character and no
        // callbacks.
        Execute(HouseHandler.instance.worldEmma, null, null, PreOrPostTask.Pre);
    }

    public virtual void Execute(WorldEmma emma, Action onComplete, Action<WorldEmmaTask> onCompletedTask)
    {
        Execute(emma, onComplete, onCompletedTask, PreOrPostTask.Post);
    }

    /// <summary>
    /// A chain already running restarts without calling its earlier callbacks.
    /// </summary>
    public virtual void Execute(WorldEmma emma, Action onComplete, Action<WorldEmmaTask> onCompletedTask, PreOrPostTask type)
    {
        // A restart stops every coroutine of this chain, which includes the sound and the
        // completion timer, and force-ends the current task. It does not call release, so
        // ActiveTaskChain and previousChain survive the restart.
        if (IsRunning)
        {
            StopAllCoroutines();
            if (ActiveTask != null)
                endTask(ActiveTask, true);
        }
        this.emma = emma;
        this.onComplete = onComplete;
        this.onCompletedTask = onCompletedTask;
        StartCoroutine(executeJobs(type));
    }

    /// <summary>
    /// Marks the task done; the chain moves on to the next task.
    /// </summary>
    public void CompleteTask(WorldEmmaTask task)
    {
        // A null task is ignored. runTask's wait loop sees the flag on its next frame.
        if (task != null)
            task.completed = true;
    }

    /// <summary>
    /// Stops the chain where it is, leaves Emma standing idle, and calls back; onComplete is not
    /// called.
    /// </summary>
    public void TerminateChain(Action onTerminated)
    {
        // Coroutines stop first so executeJobs cannot reach onComplete. The task is then ended
        // with its sound forced off.
        StopAllCoroutines();
        if (ActiveTask != null)
            endTask(ActiveTask, true);
        if (emma != null)
        {
            emma.StopEmma();
            emma.SetSingleTrigger("Idle2");
        }
        release();
        if (onTerminated != null)
            onTerminated();
    }

    protected IEnumerator executeJobs(PreOrPostTask type)
    {
        if (emma == null)
            emma = HouseHandler.instance.worldEmma;
        runningType = type;
        IsRunning = true;
        // The guard keeps a restarted chain from recording itself as its own previous chain.
        if (ActiveTaskChain != this)
            previousChain = ActiveTaskChain;
        ActiveTaskChain = this;

        List<WorldEmmaTask> tasks = type == PreOrPostTask.Pre ? PreTasks : type == PreOrPostTask.Post ? PostTasks : IdleTasks;
        // The loop works on a copy, so changes to the list during a run do not break it. A null or
        // empty list releases at once, and onComplete then runs inside the Execute call.
        foreach (WorldEmmaTask task in new List<WorldEmmaTask>(tasks ?? new List<WorldEmmaTask>()))
        {
            ActiveTask = task;
            // The flag is reset so a task that completed in an earlier run waits again.
            task.completed = false;
            if (task.startDelay > 0f)
                yield return Yielders.Get(task.startDelay);
            yield return runTask(task);
            // A task that ends normally keeps its sound unless StopWhenTaskStops is set.
            endTask(task, false);
            if (task.completeDelay > 0f)
                yield return Yielders.Get(task.completeDelay);
            if (onCompletedTask != null)
                onCompletedTask(task);
        }

        release();
        if (onComplete != null)
            onComplete();
    }

    private void release()
    {
        IsRunning = false;
        IsWaitingOnText = false;
        ActiveTask = null;
        if (ActiveTaskChain == this)
            ActiveTaskChain = previousChain != null && previousChain.IsRunning ? previousChain : null;
        previousChain = null;
    }

    /// <summary>
    /// Day change and time pass first, then camera moves alongside Emma's actions, then the
    /// bubbles, then whatever waits for the player (dialogue, finger, highlighted to-do task).
    /// </summary>
    private IEnumerator runTask(WorldEmmaTask task)
    {
        // waitsForPlayer is set by the steps that are completed by the player. If none sets it,
        // the task completes itself at the end.
        bool waitsForPlayer = false;
        // cameraJobs counts moves and zooms still in flight; each one's callback decrements it.
        // The character's actions run alongside them, and the count is only awaited near the end.
        int cameraJobs = 0;

        if (task.EnableSetPlayerPref)
            setPlayerPref(task);
        if (task.ActivateEmmaItem && task.EmmaItem != null)
            task.EmmaItem.SetActive(true);
        if (task.EnableSoundEffect)
            startSound(task);

        if (task.changeDayTime && NightAndDayController.Instance != null)
        {
            // Changing to day uses MakeDay; any other status goes through SetDayState.
            if (task.ChangeToTimeStatus == DayOrNight.Day)
                yield return waitFor(done => NightAndDayController.Instance.MakeDay(done));
            else
                yield return waitFor(done => NightAndDayController.Instance.SetDayState(task.ChangeToTimeStatus, done));
        }
        if (task.ShowTimePassEffect)
        {
            TimePasser passer = UIHandler.Instance.GetComponentInChildren<TimePasser>(true);
            if (passer != null)
                yield return waitFor(done => passer.RunTimePass(done));
        }

        // When AffectCameraSpeed is set, CameraSpeed applies to both the move and the zoom;
        // otherwise they use 1.
        float cameraSpeed = task.AffectCameraSpeed ? task.CameraSpeed : 1f;
        if (task.EnableCameraMotions)
        {
            if (task.CameraMotionFollowEmma)
            {
                // Following is not counted in cameraJobs. It runs until endTask stops it.
                HouseWorldCamera.instance.movement.FollowEmma();
                followingEmma = true;
            }
            else if (task.CameraMotionMoveToTransform != null)
            {
                cameraJobs++;
                HouseWorldCamera.instance.movement.MoveToPoint(task.CameraMotionMoveToTransform.position, () => cameraJobs--, cameraSpeed);
            }
        }
        if (task.CameraShouldZoom)
        {
            HouseCameraMovement movement = HouseWorldCamera.instance.movement;
            // The zoom is picked in order: default zoom first, then focus zoom, then ZoomAmount.
            float percent = task.GoToDefaultZoom ? movement.defaultZoomPercentage : task.GoToFocusZoom ? movement.focusZoomPercentage : task.ZoomAmount;
            cameraJobs++;
            movement.Zoom(percent, () => cameraJobs--, cameraSpeed);
        }

        if (task.EnableStand)
        {
            emma.SetSingleTrigger(task.standTrigger);
            emma.transform.rotation = Quaternion.identity;
            yield return Yielders.Get(task.standAnimationTime);
        }
        if (task.WalkToThisObject)
        {
            // If the chain sits under a house object, that object's walk is used. Otherwise the
            // character walks to the chain's own position.
            HouseRoomObject hro = GetComponentInParent<HouseRoomObject>();
            if (hro != null)
                yield return waitFor(done => hro.WalkToThisObject(done));
            else
                yield return walkTo(transform.position, "Walk");
        }
        if (task.EnableWalking)
        {
            foreach (Vector3 point in walkPoints(task))
            {
                // With SetPositionDirectly, the character is placed on each point in turn without
                // waiting, so it ends on the last one.
                if (task.SetPositionDirectly)
                    emma.SetEmmaPosition(point);
                else
                    yield return walkTo(point, task.walkTrigger);
            }
        }
        if (task.EnableRotation && task.RotateToObject != null)
        {
            Vector3 target = task.RotateToObject.transform.position;
            // The target is mirrored through the character. With the character at (0,0,0) and the
            // object at (2,0,1), it looks at (-2,0,-1).
            if (task.RotateAwayFrom)
                target = emma.transform.position * 2f - target;
            emma.SmoothLookAt(target);
        }
        if (task.EnablePickup && task.objectToPickup != null)
        {
            emma.SetSingleTrigger(task.pickupTrigger);
            yield return Yielders.Get(task.pickupAttachObjectDelay);
            // The object is attached to the hand, or to the character's root when there is no
            // hand. Passing false keeps the offsets below in local space.
            task.objectToPickup.SetParent(emma.hand != null ? emma.hand : emma.transform, false);
            task.objectToPickup.localPosition = task.pickupPositionOffset;
            task.objectToPickup.localEulerAngles = task.pickupRotationOffset;
            yield return Yielders.Get(task.pickupAnimationTime);
        }
        if (task.EnableSit && task.objectToSitOn != null)
        {
            emma.StopEmma();
            emma.SetEmmaPosition(task.objectToSitOn.position + task.sitPositionOffset);
            // The sitting rotation is the seat's rotation followed by sitRotationOffset.
            emma.transform.rotation = task.objectToSitOn.rotation * Quaternion.Euler(task.sitRotationOffset);
            emma.SetSingleTrigger(task.sitTrigger);
            yield return Yielders.Get(task.sitAnimationTime);
        }
        if (task.EnableCheckList)
        {
            emma.SetSingleTrigger("CheckList");
            yield return Yielders.Get(task.checkListTime);
            emma.SetSingleTrigger("Idle2");
        }
        if (task.EnableSimpleAnimation)
        {
            // An animationLoops of 0 or less plays nothing.
            for (int i = 0; i < task.animationLoops; i++)
            {
                emma.SetSingleTrigger(task.simpleAnimationTrigger);
                yield return Yielders.Get(task.TimeBetweenAnimations);
            }
        }

        // taskEvent fires after the character's actions and before any bubble.
        if (task.taskEvent != null)
            task.taskEvent.Invoke();

        if (task.EnableSpeechBubble)
        {
            // Bubbles are shown one after another, each one waited out before the next.
            foreach (string text in bubbleTexts(task))
                yield return showBubble(text, task.speechBubbleTime);
        }
        if (task.EnableExecuteTaskChain)
        {
            WorldEmmaTaskChain chain = GetTaskChain(task.taskChainID, task.taskChainPrioObject);
            // A chain never nests itself. The wait ends when the nested chain completes, or when
            // it stops running without calling back, as TerminateChain does.
            if (chain != null && chain != this)
            {
                bool chainDone = false;
                chain.Execute(emma, () => chainDone = true, null, PreOrPostTask.Pre);
                while (!chainDone && chain.IsRunning)
                    yield return null;
            }
        }
        if (task.EnableCompleteTodoListItem)
            yield return waitFor(done => completeTodoItem(task.completeTodoListItemID, task.completeTodoListItemType, done));
        // The rate popup appears only when the CAN_SEE_RATE pref is 1 and a prefab is set.
        if (task.ShowRatePopup && PlayerPrefs.GetInt("CAN_SEE_RATE", 0) == 1 && MetaGameManager.instance.ratePrefab != null)
            Instantiate(MetaGameManager.instance.ratePrefab, PopupHandler.Instance.transform);

        if (task.EnableOnscreenSpeech)
        {
            List<string> texts = onscreenTexts(task);
            // An empty text list skips the popup, and the task does not wait for the player.
            if (texts.Count > 0)
            {
                // Texts and side are set first, as ShowEmmaPopup slides the popup in.
                EmmaPopup popup = PopupHandler.Instance.EmmaPopup.GetComponent<EmmaPopup>();
                popup.SetSpeechText(texts.ToArray());
                popup.SetTaskProperties(this, task, task.onscreenRightSide, task.onscreenEmmaOffset, task.onscreenDialogueOffset);
                PopupHandler.Instance.ShowEmmaPopup();
                // The popup receives this chain and the task, so completion comes back through
                // CompleteTask.
                IsWaitingOnText = true;
                waitsForPlayer = true;
            }
        }
        if (task.EnableClickFinger && task.clickFingerTarget != null)
        {
            // The hand covers the target, so a tap on the hand also presses the target's button.
            Transform target = task.clickFingerTarget;
            HandPopup.instance.Show(target, () =>
            {
                Button button = target.GetComponent<Button>();
                if (button != null)
                    button.onClick.Invoke();
                // Tapping the hand also completes the task.
                CompleteTask(task);
            }, task.FingerDelay);
            waitsForPlayer = true;
        }
        if (task.openTodoList)
        {
            // The highlighted first to-do task marks ActiveTask completed when its hand is tapped.
            if (task.ShouldHighlightTask)
            {
                TodoListTaskTab.ShouldHighlightFirstTask = true;
                waitsForPlayer = true;
            }
            PopupHandler.Instance.ShowTodoPopup();
        }

        // Completion is held back until every camera move and zoom has called back.
        while (cameraJobs > 0)
            yield return null;

        // The timer is started even when the task waits for the player. Whichever calls
        // CompleteTask first ends the wait.
        if (task.completeTaskAfterTime)
            completeRoutine = StartCoroutine(completeAfter(task, task.completeTaskAfterTimeValue));
        else if (!waitsForPlayer)
            task.completed = true;
        while (!task.completed)
            yield return null;
    }

    private void endTask(WorldEmmaTask task, bool stopSound)
    {
        // The timer is stopped so it cannot complete a task that has already ended.
        if (completeRoutine != null)
            StopCoroutine(completeRoutine);
        completeRoutine = null;
        if (followingEmma)
        {
            HouseWorldCamera.instance.movement.StopFollowingEmma();
            followingEmma = false;
        }
        // Outside a forced stop, the sound keeps playing unless StopWhenTaskStops is set, and the
        // chain stops tracking it.
        if (taskSound != null && (stopSound || task.StopWhenTaskStops))
        {
            if (taskSoundRoutine != null)
                StopCoroutine(taskSoundRoutine);
            taskSound.Stop();
        }
        taskSound = null;
        taskSoundRoutine = null;
        // The item is hidden again unless KeepEmmaItemActiveAfterTask is set.
        if (task.ActivateEmmaItem && task.EmmaItem != null && !task.KeepEmmaItemActiveAfterTask)
            task.EmmaItem.SetActive(false);
        IsWaitingOnText = false;
    }

    private IEnumerator completeAfter(WorldEmmaTask task, float seconds)
    {
        yield return Yielders.Get(seconds);
        CompleteTask(task);
    }

    /// <summary>
    /// waitFor turns a callback-style call into a coroutine step. If start calls its callback
    /// synchronously, the loop never yields.
    /// </summary>
    private static IEnumerator waitFor(Action<Action> start)
    {
        bool done = false;
        start(() => done = true);
        while (!done)
            yield return null;
    }

    private IEnumerator walkTo(Vector3 point, string trigger)
    {
        emma.SetSingleTrigger(trigger);
        yield return waitFor(done => emma.MoveToPoint(point, done));
        emma.SetSingleTrigger("Idle2");
    }

    private List<Vector3> walkPoints(WorldEmmaTask task)
    {
        List<Vector3> points = new List<Vector3>();
        if (task.walkToRandom || task.walkToRandomInSameRoom)
        {
            bool sameRoom = task.walkToRandomInSameRoom && MetaGameManager.instance.CurrentRoomObject != null;
            List<HouseRoomWaypoint> waypoints = HouseHandler.instance.AllWaypoints(sameRoom);
            if (waypoints.Count > 0)
                points.Add(waypoints[UnityEngine.Random.Range(0, waypoints.Count)].transform.position);
        }
        else if (task.walkToTransforms != null)
        {
            foreach (Transform t in task.walkToTransforms)
            {
                if (t != null)
                    points.Add(t.position);
            }
        }
        return points;
    }

    private IEnumerator showBubble(string text, float seconds)
    {
        bool removed = false;
        // The bubble starts at zero scale before Show. A speechBubbleTime of 0 or less falls back
        // to 7 seconds.
        GameObject bubble = (GameObject) Instantiate(Resources.Load("Prefabs/Emma/EmmaSpeechBubble"));
        bubble.transform.localScale = Vector3.zero;
        WorldSpeechBubble bubbleScript = bubble.GetComponent<WorldSpeechBubble>();
        bubbleScript.SetProperties(text, emma.gameObject, seconds > 0f ? seconds : 7f, () => removed = true);
        bubble.SetActive(true);
        bubbleScript.Show();
        // A newer bubble may replace this one before its time is up.
        while (!removed && bubble != null)
            yield return null;
    }

    /// <summary>
    /// Localised term, a random term of a category, a random pre/post click line of the house
    /// object (pre while it shows Default), or else all texts of the onboarding item.
    /// </summary>
    private List<string> bubbleTexts(WorldEmmaTask task)
    {
        string id = task.speechBubbleTextsID;
        List<string> texts = new List<string>();
        if (task.isLocalization)
        {
            texts.Add(MetaGameManager.GetI2Term(id));
        }
        else if (task.isLocalizationCategory)
        {
            List<string> terms = MetaGameManager.Geti2Category(id);
            if (terms != null && terms.Count > 0)
                texts.Add(MetaGameManager.GetI2Term(terms[UnityEngine.Random.Range(0, terms.Count)]));
        }
        else if (task.houseRoomObjectSpeech)
        {
            MetaGameContentItem item = MetaGameManager.instance.GetItem(id);
            HouseRoomObject hro = HouseHandler.instance.GetObject(id);
            if (item != null)
            {
                // A SelectedType other than 0 picks the post lines. A type of 0, or a missing
                // object, picks the pre lines.
                List<string> lines = hro != null && (int) hro.SelectedType != 0 ? item.PostTexts : item.PreTexts;
                if (lines != null && lines.Count > 0)
                    texts.Add(lines[UnityEngine.Random.Range(0, lines.Count)]);
            }
        }
        else
        {
            OnboardingItem item = MetaGameOnboarding.instance.GetOnboardingItem(id);
            if (item != null && item.Texts != null)
                texts.AddRange(item.Texts);
        }
        return texts;
    }

    /// <summary>
    /// The content item's pre/post story or pre/post texts when one of those flags is set, else
    /// the onboarding item's texts; optionally only indices from..to (inclusive).
    /// </summary>
    private List<string> onscreenTexts(WorldEmmaTask task)
    {
        string id = task.onscreenSpeechTextsID;
        List<string> texts = null;
        if (task.onscreenPreStory || task.onscreenPostStory || task.onscreenPreText || task.onscreenPostText)
        {
            MetaGameContentItem item = MetaGameManager.instance.GetItem(id);
            if (item != null)
                texts = task.onscreenPreStory ? item.PreStoryTexts : task.onscreenPostStory ? item.PostStoryTexts : task.onscreenPreText ? item.PreTexts : item.PostTexts;
        }
        else
        {
            OnboardingItem item = MetaGameOnboarding.instance.GetOnboardingItem(id);
            if (item != null)
                texts = item.Texts;
        }
        // The list is copied so trimming never alters the item's own list, and null becomes an
        // empty list.
        texts = texts == null ? new List<string>() : new List<string>(texts);
        if (task.onscreenOnlySelectedIndex)
        {
            // Both bounds are clamped. With 5 texts, from 1 and to 3 give indexes 1..3. from 7
            // clamps to 5 and to clamps to 4, giving an empty list. With from 2 and to 0, to
            // becomes 1, which also gives an empty list.
            int from = Mathf.Clamp(task.onscreenFromIndex, 0, texts.Count);
            int to = Mathf.Clamp(task.onscreenToIndex, from - 1, texts.Count - 1);
            texts = texts.GetRange(from, to - from + 1);
        }
        return texts;
    }

    private void startSound(WorldEmmaTask task)
    {
        AudioClip clip = null;
        // An Emma sound wins over a story sound. The enum value is the array index, and a null
        // array or an index past its end gives no clip.
        if (task.UseEmmaSound != EmmaSound.NoSound)
            clip = clipAt(emma.emmaSounds, (int) task.UseEmmaSound);
        else if (task.UseStorySound != StorySound.NoSound)
            clip = clipAt(emma.storySounds, (int) task.UseStorySound);
        // The task's own source is used first, then the character's voice. Without either, no
        // sound is played.
        AudioSource source = task.SoundEffectSource != null ? task.SoundEffectSource : emma.voice;
        if (source == null)
            return;
        taskSound = source;
        taskSoundRoutine = StartCoroutine(playSound(task, source, clip));
    }

    private static AudioClip clipAt(AudioClip[] clips, int index)
    {
        return clips != null && index < clips.Length ? clips[index] : null;
    }

    private IEnumerator playSound(WorldEmmaTask task, AudioSource source, AudioClip clip)
    {
        yield return Yielders.Get(task.SoundEffectDelay);
        if (clip != null)
            source.clip = clip;
        // The sound plays at least once even when SoundEffectLoops is 0. Each play waits
        // ClipPlayTime if set, otherwise the clip's length.
        for (int i = 0; i < Mathf.Max(1, task.SoundEffectLoops); i++)
        {
            source.Play();
            float length = task.ClipPlayTime > 0f ? task.ClipPlayTime : (source.clip != null ? source.clip.length : 0f);
            yield return Yielders.Get(length);
        }
        // A set ClipPlayTime cuts the last play short.
        if (task.ClipPlayTime > 0f)
            source.Stop();
    }

    private static void setPlayerPref(WorldEmmaTask task)
    {
        int intValue;
        float floatValue;
        // The type flags are not exclusive. Each flagged type whose parse succeeds writes the same
        // key, and a failed parse writes nothing for that type.
        if (task.playerPrefIsInteger && int.TryParse(task.playerPrefValue, out intValue))
            PlayerPrefs.SetInt(task.playerPrefName, intValue);
        // The float is parsed with the invariant culture, so "1.5" reads the same on every device.
        if (task.playerPrefIsFloat && float.TryParse(task.playerPrefValue, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
            PlayerPrefs.SetFloat(task.playerPrefName, floatValue);
        // A string is written when it is flagged, or when neither number type is flagged.
        if (task.playerPrefIsString || (!task.playerPrefIsInteger && !task.playerPrefIsFloat))
            PlayerPrefs.SetString(task.playerPrefName, task.playerPrefValue);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Completes the to-do item whose item id (or task id) is id on the server, and switches its
    /// object to the type when the object switches from the to-do list by itself.
    /// </summary>
    private void completeTodoItem(string id, int type, Action done)
    {
        WordMemoriesBackend.GetUserMetaGameTodo((UserMetaGameTodo todo) =>
        {
            UserMetaGameTodoItem item = null;
            if (todo != null)
            {
                foreach (UserMetaGameTodoItem i in todo.Items)
                {
                    // The first item whose item id or task id matches is used.
                    if (i.ItemId == id || i.TaskId == id)
                    {
                        item = i;
                        break;
                    }
                }
            }
            if (item == null)
            {
                // With no matching item, the chain is released at once and moves on.
                done();
                return;
            }
            item.Complete(type, 0, (UserMetaGameCompleteTodoResultType result) =>
            {
                HouseRoomObject hro = HouseHandler.instance.GetObject(item.ItemId);
                if (hro != null && hro.autoSwitchTypeFromTodo)
                    hro.SwitchToTypeThroughTaskChain(type);
                // done runs after the server call returns, whatever result it reports.
                done();
            });
        });
    }
}
