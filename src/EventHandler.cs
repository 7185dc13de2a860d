/*
 * Drives the event popup. It loads the event's sprites and fills a progress view, a complete view
 * and an in-game view from an EventResult, then lets the player play the event's next level, visit
 * its link or claim its reward. SetEvent starts either the full Init sequence or just UpdateEvent,
 * and Update closes the popup once the event's end time passes. Playing a level leaves the scene,
 * so the level is kept in a static field. Static callbacks then record the win through
 * WordMemoriesBackend and return to the main menu. Link and completion rewards are claimed from
 * the backend, and local flags block a second claim after success.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;
using System.Collections.Generic;
using System;

public class EventHandler : MonoBehaviour
{
    /// <summary>
    /// Set by SetEvent. Update does nothing until it is set, and every other member reads it
    /// without a null check.
    /// </summary>
    private EventResult eventResult;
    /// <summary>
    /// Refreshed from TargetLink on each UpdateEvent and opened by ClickedVisit.
    /// </summary>
    private string linkURL = string.Empty;

    public EventView progressView;
    public EventView completeView;
    public EventView gameView;

    public CanvasGroup fadeImage;
    public GameObject colliderImage;

    /// <summary>
    /// Not read anywhere.
    /// </summary>
    private System.DateTime end = System.DateTime.Now.AddSeconds(20);

    /// <summary>
    /// Set only after a successful claim, so a later tap skips the request even though eventResult
    /// still reports the reward as unclaimed.
    /// </summary>
    private bool claimedURL = false;
    private bool claimedChest = false;

    /// <summary>
    /// Passing updateEvent as true refreshes the open popup's contents in place, without Init's
    /// entry animations, sounds or tracking.
    /// </summary>
    public void SetEvent(EventResult er, bool updateEvent = false)
    {
        eventResult = er;
        if (!updateEvent)
        {
            StartCoroutine(Init());
            return;
        }
        //Evet guncellemek icin eventi kapatmadan once
        StartCoroutine(UpdateEvent());
    }

    public IEnumerator Init()
    {
        // The views are filled before any of them becomes visible.
        yield return UpdateEvent();

        yield return Yielders.Get(0.5f);

        LoadingHandler.instance.Hide();
        // The flag key includes the event id, so each event is marked as seen separately.
        string PlayerPrefsKey = "SEEN_EVENT_" + eventResult.Id;
        PlayerPrefs.SetInt(PlayerPrefsKey, 1);
        PlayerPrefs.Save();
        const string eventName = AppEventName.ViewedContent;
        var events = new Dictionary<string, object>() { { AppEventParameterName.ContentType, "event" }, { AppEventParameterName.ContentID, eventResult.Id } };
        FB.LogAppEvent(eventName, null, events);

        yield return Yielders.Get(0.5f);
        AudioHandler.Instance.PlayCenterMenuOpenSound();

        // Only one of the two menu views is shown, and the complete view is chosen once progress
        // reaches 100%.
        if (Completed)
        {
            completeView.transform.localScale = Vector3.zero;
            completeView.gameObject.SetActive(true);
            LeanTween.scale(completeView.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        }
        else
        {
            progressView.transform.localScale = Vector3.zero;
            progressView.gameObject.SetActive(true);
            LeanTween.scale(progressView.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        }

        // The Emma explanation appears once per install, because the flag is set right after it is
        // shown.
        bool firstTimeEvent = PlayerPrefs.GetInt("FIRST_TIME_EVENT", 0) == 0;
        if (!firstTimeEvent) yield break; //Not first time.

        yield return Yielders.Get(0.5f);

        PopupHandler.Instance.ShowEmmaPopup();
        var emmaPopup = PopupHandler.Instance.EmmaPopup.GetComponent<EmmaPopup>();
        emmaPopup.SetSpeechText(GameHandler.Get("EmmaEventMessage"));

        PlayerPrefs.SetInt("FIRST_TIME_EVENT", 1);
        PlayerPrefs.Save();
    }

    public IEnumerator UpdateEvent()
    {
        linkURL = eventResult.TargetLink;
        var next = eventResult.NextLevel;
        Sprite eventIconSprite = null;
        Sprite nextLevelSprite = null;
        // The downloads run one after the other. If one yields no sprite, its variable stays null,
        // and EventView's sprite setters then leave the old image in place.
        yield return WwwManager.Instance.GetSpriteFromURL(eventResult.IconImageURL, (sprite) =>
        {
            eventIconSprite = sprite;
        });
        // Only an unfinished event fetches the next level's image, which only the progress view
        // uses.
        if (!Completed)
        {
            yield return WwwManager.Instance.GetSpriteFromURL(next.ImageUrl, (sprite) =>
            {
                nextLevelSprite = sprite;
            });
        }

        InitProgressView(eventIconSprite, nextLevelSprite);
        InitCompleteView(eventIconSprite, nextLevelSprite);
        InitGameView(eventIconSprite, nextLevelSprite);
    }

    public CurrentLevelResults NextLevel
    {
        get
        {
            return eventResult.NextLevel;
        }
    }

    private void Update()
    {
        if (eventResult == null) return;
        if (Completed) return;
        // The check runs on every 30th frame rather than every frame, which is twice a second at
        // 60 fps.
        if (Time.frameCount % 30 == 0)
        {
            progressView.SetTimeLeft(eventResult.TimeLeftString);
            // Once EventEnds is in the past the popup closes itself; the Completed check above
            // keeps a finished event from closing this way.
            if (eventResult.EventEnds.Subtract(System.DateTime.Now).TotalSeconds < 0)
            {
                ClickedClose();
            }
        }
    }

    public void InitProgressView(Sprite eventIcon, Sprite nextLevelSprite)
    {
        progressView.SetTimeLeft(eventResult.TimeLeftString);
        progressView.SetProgress(eventResult.PercentCompleted);
        progressView.SetEventText(eventResult.EventDescription);
        progressView.SetEventHandlerText(eventResult.EventName);
        progressView.SetEventIconSprite(eventIcon);
        progressView.SetLevelSprite(nextLevelSprite);
    }
    public void InitCompleteView(Sprite eventIcon, Sprite nextLevelSprite)
    {
        completeView.SetEventText(eventResult.PostText);
        completeView.SetEventHandlerText(eventResult.EventName);
        completeView.SetEventIconSprite(eventIcon);
        completeView.SetLinkText(eventResult.TargetLinkText);
        // The link's coin badge stays visible until the link reward has been claimed.
        bool urlActive = !eventResult.EventLinkRewardClaimed;
        completeView.SetURLCoinsActive(urlActive);
        bool claimed = eventResult.EventRewardClaimed;
        if (claimed)
        {
            completeView.HideClaimButton();
            return;
        }
        // The attention loops start only for an event that is complete and whose reward is still
        // unclaimed.
        if (!Completed) return;
        // An update of the open popup keeps the loops already running.
        if (shouldAnimate) return;

        // shouldAnimate keeps both loops running. ClaimEventReward sets it to false, and each loop
        // then ends at its next check.
        shouldAnimate = true;
        StartCoroutine(chestAnimatorRoutine());
        StartCoroutine(ShowHand(completeView.hand));
        // The event is complete, so its reminder push is cancelled.
        PushManager.CancelPush("PushEventReminder");
    }

    IEnumerator chestAnimatorRoutine()
    {
        while (shouldAnimate)
        {
            AudioHandler.Instance.PlayNewSound(completeView.chestJumpClip);
            completeView.chestAnimator.SetTrigger("ChestToOpen");
            // The int overload of Random.Range returns 5 or 6, so the chest jumps every 5 or 6
            // seconds.
            yield return Yielders.Get(UnityEngine.Random.Range(5, 7));
        }
    }

    public IEnumerator ShowHand(CanvasGroup cg)
    {
        LeanTween.cancel(cg.gameObject);
        // Each pass fades the hand in, pulses its scale to half and back, then fades it out,
        // taking about 1.6 seconds before it repeats.
        while (shouldAnimate)
        {
            cg.gameObject.transform.localScale = Vector3.one;
            LeanTween.alphaCanvas(cg, 1f, 0.25f);
            yield return Yielders.Get(0.1f);
            LeanTween.scale(cg.gameObject, new Vector3(0.5f, 0.5f, 1), 0.5f).setLoopPingPong(1);
            yield return Yielders.Get(1f);
            LeanTween.alphaCanvas(cg, 0f, 0.1f);
            yield return Yielders.Get(0.5f);
        }
    }

    public void InitGameView(Sprite eventIcon, Sprite nextLevelSprite)
    {
        gameView.SetProgress(eventResult.PercentCompleted);
        gameView.SetEventHandlerText(eventResult.EventName);
        gameView.SetEventIconSprite(eventIcon);
    }

    public void ShowGameView()
    {
        // Both menu views shrink away, whichever one is showing, and the fade overlay clears. The
        // global RaycastHandler.CAN_CLICK flag lets clicks through again.
        LeanTween.scale(progressView.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        LeanTween.scale(completeView.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        LeanTween.alphaCanvas(fadeImage, 0f, 0.3f);
        RaycastHandler.CAN_CLICK = true;
        gameView.gameObject.SetActive(true);
        LeanTween.alphaCanvas(gameView.GetComponent<CanvasGroup>(), 1f, 0.7f);
        colliderImage.SetActive(false);
    }
    /// <summary>
    /// This parameterless overload can be wired to a UI button and returns to the menu without
    /// closing.
    /// </summary>
    public void ShowMenuView()
    {
        ShowMenuView(false);
    }

    public void ShowMenuView(bool close = false)
    {
        LeanTween.alphaCanvas(gameView.GetComponent<CanvasGroup>(), 0f, 0.3f).setOnComplete(() =>
        {
            gameView.gameObject.SetActive(false);
        });
        // When closing, the menu does not reappear, though the game view still fades out.
        if (close)
        {
            GetComponent<ClosePopup>().Close();
            return;
        }
        colliderImage.SetActive(true);
        AudioHandler.Instance.PlayCenterMenuOpenSound();
        LeanTween.alphaCanvas(fadeImage, 1f, 0.3f);
        RaycastHandler.CAN_CLICK = false;
        if (Completed)
        {
            completeView.transform.localScale = Vector3.zero;
            completeView.gameObject.SetActive(true);
            LeanTween.scale(completeView.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            return;
        }
        progressView.transform.localScale = Vector3.zero;
        progressView.gameObject.SetActive(true);
        LeanTween.scale(progressView.gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
    }

    /// <summary>
    /// PercentCompleted is a fraction, since EventView shows it multiplied by 100, so a value of 1
    /// means finished.
    /// </summary>
    public bool Completed
    {
        get
        {
            return eventResult.PercentCompleted >= 1f;
        }
    }

    bool shouldAnimate = false;

    public void ClickedPlay()
    {
        ShowGameView();
        Invoke("LoadGame", 0.5f); //Scale ani yaklasik olarak ne zaman bitiyorsa onu giriyoruz.
    }

    /// <summary>
    /// The event level being played in the puzzle scene, whose win is recorded for the event.
    /// </summary>
    private static CurrentLevelResults playingLevel;

    /// <summary>
    /// Plays the event's next level in the puzzle scene (WwwManager serves it, as a custom level);
    /// the win is recorded for the event and the main menu opens the event again.
    /// </summary>
    void LoadGame()
    {
        // Kept in a static field because the scene change destroys this popup before the win is
        // reported.
        playingLevel = NextLevel;
        WwwManager.Instance.customLevel = playingLevel;
        // Subscribed before the load so that the handler runs once the puzzle scene is ready.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += PuzzleLoaded;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Scenes/Puzzles/Crossword");
    }

    static void PuzzleLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        // The handler unsubscribes on its first call, so later scene loads do not rewire the
        // puzzle.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= PuzzleLoaded;
        GameHandler.Instance.customLevel = true;
        GameHandler.Instance.puzzleHandler.AfterWonDelegate = EventLevelWon;
    }

    /// <summary>
    /// The event's win takes over from the puzzle, which would go on to the player's next level.
    /// </summary>
    static void EventLevelWon()
    {
        // The puzzle's own coroutines are stopped before the save request starts.
        GameHandler.Instance.puzzleHandler.StopAllCoroutines();
        WordMemoriesBackend.SaveEventLevelResults(playingLevel, Data.EventClues, (bool success) =>
        {
            // Runs whether or not the save succeeded: the event clues are reset and the main menu
            // loads.
            Data.EventReset();
            GameHandler.AUTO_OPEN_EVENT = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
        });
    }

    public void ClickedClose()
    {
        GetComponent<ClosePopup>().Close();
        GetComponent<ClosePopup>().PlayCenterMenuClosed();
    }

    public void ClickedVisit()
    {
        // The link opens on every tap; only the reward claim depends on the stored and local
        // flags.
        Application.OpenURL(linkURL);
        bool eventLinkRewardClaimed = eventResult.EventLinkRewardClaimed;
        if (eventLinkRewardClaimed)
        {
            return;
        }
        ClaimURLVisit();
    }

    public void ClickedClaim()
    {
        var claimed = eventResult.EventRewardClaimed;
        if (claimed) return;
        ClaimEventReward();
    }



    private void ClaimURLVisit()
    {
        if (claimedURL) return;
        // The loading overlay blocks the popup until the backend replies, and it hides on failure
        // too.
        LoadingHandler.instance.Show(false, false, true);
        WordMemoriesBackend.ClaimEventLinkReward(eventResult.Id, (success, coinsGained) =>
        {
            LoadingHandler.instance.Hide();
            if (success)
            {
                claimedURL = true;
                // The coins credited are the event's TargetLinkReward, not the coinsGained value
                // from the reply.
                AddCoinVisual.instance.AddCoins(eventResult.TargetLinkReward);
                GameHandler.Instance.AddCoins(eventResult.TargetLinkReward);
                AudioHandler.Instance.PlayRewardSound();
                completeView.SetURLCoinsActive(false);
            }
        });
    }
    private void ClaimEventReward()
    {
        if (claimedChest) return;
        LoadingHandler.instance.Show(false, false, true);
        WordMemoriesBackend.ClaimEventReward(eventResult.Id, (success, coinsGained) =>
        {
            LoadingHandler.instance.Hide();
            if (success)
            {
                claimedChest = true;
                AudioHandler.Instance.PlayRewardSound();
                var goldItemObject = Instantiate(Resources.Load("Prefabs/ChestItems/ChestGold")) as GameObject;
                ChestItem chestGoldItem = goldItemObject.GetComponent<ChestItem>();
                // The chest likewise shows CompleteReward from the event data, not the amount in
                // the reply.
                chestGoldItem.amount = eventResult.CompleteReward;
                ChestHandler.instance.SetItems(new ChestItem[] { chestGoldItem });
                ChestHandler.instance.ShowChestPopup();
                // Stops both attention loops started by InitCompleteView.
                shouldAnimate = false;
                completeView.HideClaimButton();
            }
        });
    }
}
