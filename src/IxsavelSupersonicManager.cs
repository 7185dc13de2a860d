/*
 * Runs IronSource ads (rewarded video, interstitials and offerwall) through one persistent object
 * that Init creates, and turns their callbacks into coin grants, audio muting and UI updates.
 * Start initializes the SDK with a hashed user ID. OnEnable subscribes the handlers to the static
 * IronSourceEvents, and OnDisable removes the same handlers. For rewarded video, hasReturned and
 * pendingCoins let the reward be granted whether the reward callback arrives before or after the
 * ad closes. What a reward grants comes from VideoRewardType, which ShowRewardedVideo stores
 * before showing the ad.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine;

public class IxsavelSupersonicManager : MonoBehaviour
{
    public static IxsavelSupersonicManager Instance;
    public static string REWARDED_VIDEO_PLACEMENT = "DefaultRewardedVideo";
    public static bool InterstitialShowing = false;

    public RewardType VideoRewardType;

    public bool RewardedVideoAvailability = false;
    
    public static void Init()
    {
        // Repeated calls do nothing once a manager exists, so only one object and one set of event
        // subscriptions is created.
        if (Instance != null) return;
        var go = new GameObject (); go.name = "IxsavelSupersonicManager";
        var manager =  go.AddComponent<IxsavelSupersonicManager>();
        // IronSourceEvents is added to the same object as the manager, so it shares the manager's
        // lifetime.
        go.AddComponent<IronSourceEvents>();
        Instance = manager;
    }
    
    private void Awake() {
        // Keeps the manager and its IronSourceEvents component alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        IronSource.Agent.shouldTrackNetworkState(true);

        // The user ID sent to IronSource is the lowercase SHA1 of the stored "uid" preference, not
        // the raw value.
        var uid = IxsavelWWW.CalculateSHA1(PlayerPrefs.GetString("uid"), Encoding.UTF8).ToLower();
        var appKey = string.Empty;

        //Android Key
        appKey = "YOUR_IRONSOURCE_APP_KEY";

        IronSource.Agent.setUserId(uid);
        IronSource.Agent.init (appKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.OFFERWALL);
        // Low-end devices skip the initial interstitial preload. The first ShowInterstitial call
        // that finds no ready ad starts a load instead.
        if (!DestroyOnLowEndDevices.LowEnd) {
            IronSource.Agent.loadInterstitial ();
        }
    }

    private void OnEnable()
    {
        //Add Ad Credited Event
        IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += VideoAvailabilityChangedEvent;

        IronSourceEvents.onInterstitialAdReadyEvent += OnInterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += OnInterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += OnInterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += OnInterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowFailedEvent += OnInterstitialAdShowFailed;

        // Asks for pending offerwall credits. Any credits that are found come back through
        // OfferwallAdRewardedEvent.
        IronSource.Agent.getOfferwallCredits();
    }

    private void OnDisable()
    {
        // Removes exactly the handlers added in OnEnable, so disabling and re-enabling does not
        // attach them twice.
        IronSourceEvents.onOfferwallAdCreditedEvent -= OfferwallAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdOpenedEvent -= RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= VideoAvailabilityChangedEvent;

        IronSourceEvents.onInterstitialAdReadyEvent -= OnInterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent -= OnInterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent -= OnInterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdClosedEvent -= OnInterstitialAdClosed;
        IronSourceEvents.onInterstitialAdShowFailedEvent -= OnInterstitialAdShowFailed;
    }

	void OnInterstitialAdShowSucceededEvent()
	{
        // Mutes game audio while the interstitial is on screen. OnInterstitialAdClosed restores
        // it.
        AudioListener.volume = 0f;
		InterstitialShowing = true;
	}

	void OnInterstitialAdClosed()
	{
        PopupHandler.Instance.ShowNoAdsPopup();
        AudioListener.volume = 1f;
		Debug.Log("OnInterstitialAdClosed");
		InterstitialShowing = false;
		// Loads the next interstitial as soon as one closes, so WillShowInterstitial can return
		// true again.
		IronSource.Agent.loadInterstitial();
	}

	void OnInterstitialAdReadyEvent()
	{
    	Debug.Log("OnInterstitialAdReadyEvent");
	}

	void OnInterstitialAdLoadFailedEvent(IronSourceError error)
	{
    	Debug.Log("OnInterstitialAdLoadFailedEvent: " + error.getDescription ());
	}

	void OnInterstitialAdShowFailed(IronSourceError error)
	{
    Debug.Log("OnInterstitialAdShowFailed");
		// No reload is requested here. The next ShowInterstitial call that finds no ready ad
		// starts one.
		InterstitialShowing = false;
	}

	private void OnApplicationPause(bool isPaused) {
		// Re-queries offerwall credits on both pause and resume, then forwards the pause state to
		// the SDK.
		IronSource.Agent.getOfferwallCredits();				
		IronSource.Agent.onApplicationPause(isPaused);
	}

    private void OfferwallAdRewardedEvent(Dictionary<string, object> result)
    {
        if (result.ContainsKey("credits"))
        {
            int coins = 0;
            // The credits value is turned into text by concatenation before parsing, so a boxed
            // int or a string both work (15 becomes "15" and then 15). Non-numeric values and
            // amounts of zero or less grant nothing.
            if (int.TryParse(result["credits"] + string.Empty, out coins))
            {
                if (coins > 0)
                {
                    // The coin animation and the GameHandler update run inside the backend
                    // callback, which does not check success here.
                    WordMemoriesBackend.AddCoins(coins, delegate (bool success, UserCurrencyResults ucr)
                    {
                        Debug.Log("Rewarded with " + coins + " coins from offerwall.");
                        AddCoinVisual.instance.AddCoins(coins);
                        GameHandler.Instance.AddCoins(coins, 1f, 1.2f);
                    });
                    Jallano.TrackEvent("offerwall_rewarded");
                }
            }
        }
    }

    public bool WillShowInterstitial()
    {
        if (IronSource.Agent != null && IronSource.Agent.isInterstitialReady())
        {
            return true;
        }
        return false;
    }

    public bool ShowInterstitial()
    {
        if (IronSource.Agent != null && IronSource.Agent.isInterstitialReady())
        {
            Jallano.TrackEvent("intersitital_seen");
            // The flag is set before the show call. OnInterstitialAdClosed or
            // OnInterstitialAdShowFailed clears it.
            InterstitialShowing = true;
            IronSource.Agent.showInterstitial();
            return true;
        }
        else if (IronSource.Agent != null)
        {
            // When no ad is ready, the method returns false but starts a load for the next
            // attempt.
            IronSource.Agent.loadInterstitial();
        }

        return false;
    }

    public bool IsRewardedVideoAvailable()
    {
        // A capped placement or no available video both make this false.
        if (IronSource.Agent != null && IronSource.Agent.isRewardedVideoPlacementCapped(REWARDED_VIDEO_PLACEMENT) == false && IronSource.Agent.isRewardedVideoAvailable())
        {
            return true;
        }
        return false;
    }

    public bool ShowRewardedVideo(RewardType typeOfReward)
    {
        // The type is stored even when no video is shown, so the last requested type decides what
        // the next reward grants.
        VideoRewardType = typeOfReward;
        if (IronSource.Agent != null && IronSource.Agent.isRewardedVideoPlacementCapped(REWARDED_VIDEO_PLACEMENT) == false && IronSource.Agent.isRewardedVideoAvailable())
        {
            IronSource.Agent.showRewardedVideo();
            return true;
        }
        return false;
    }

    public void ShowOfferwall()
    {
        IronSource.Agent.showOfferwall();
    }

    private void VideoAvailabilityChangedEvent( bool available )
    {
        this.RewardedVideoAvailability = available;
        if(PuzzleUIHandler.Instance != null)
        {
            // BroadcastMessage passes the new availability to every component on the UI object and
            // its children that has a RewardedVideoAvailabilityChanged method.
            PuzzleUIHandler.Instance.BroadcastMessage("RewardedVideoAvailabilityChanged", RewardedVideoAvailability);
        }
    }

    /// <summary>
    /// hasReturned becomes true once the rewarded ad has closed. pendingCoins holds a reward that
    /// arrived while the ad was still open.
    /// </summary>
    bool hasReturned = false;
    int pendingCoins = 0;
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        int reward = placement.getRewardAmount();
        if (reward > 0)
        {
            // If the ad has already closed, the reward is granted now. Otherwise it is deferred to
            // RewardedVideoAdClosedEvent through pendingCoins.
            if (hasReturned)
            {
                if (VideoRewardType == RewardType.wheel)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("WheelScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
                }
                else if (VideoRewardType == RewardType.coins)
                {
                    FindObjectOfType<BasePuzzleHandler>().justWatchedAd = true;
                    // The coin grant is a fixed 20, whatever the placement's amount. That amount
                    // only decides whether anything is granted, so an amount of 5 still yields 20
                    // coins.
                    int coins = 20;
                    WordMemoriesBackend.AddCoins(coins, delegate (bool success, UserCurrencyResults ucr)
                    {
                        if (success)
                        {
                            AddCoinVisual.instance.AddCoins(coins);
                            PuzzleUIHandler.Instance.AddCoins(coins, 1f, 1.2f);
                        }
                    });
                }
            }
            else
            {
                pendingCoins = reward;
            }
            Jallano.TrackEvent("rewarded_video");
        }
        else if (PuzzleUIHandler.Instance != null)
        {
            // A zero reward grants nothing and only brings the puzzle UI back.
            PuzzleUIHandler.Instance.MoveUIIn();
        }
    }

    void RewardedVideoAdOpenedEvent()
    {
        AudioListener.volume = 0f;
        // Reset for each new ad, so a reward that arrives before the ad closes is deferred.
        hasReturned = false;
    }

    void RewardedVideoAdClosedEvent()
    {
        AudioListener.volume = 1f;
        hasReturned = true;
        // pendingCoins acts only as a flag here. The wheel scene or the fixed 20 coins are granted
        // the same way as in RewardedVideoAdRewardedEvent.
        if (pendingCoins > 0)
        {
            if (VideoRewardType == RewardType.wheel)
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("WheelScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
            }
            else if (VideoRewardType == RewardType.coins)
            {
                int coins = 20;
                FindObjectOfType<BasePuzzleHandler>().justWatchedAd = true;
                WordMemoriesBackend.AddCoins(coins, delegate (bool success, UserCurrencyResults ucr)
                {
                    if (success)
                    {
                        AddCoinVisual.instance.AddCoins(coins);
                        PuzzleUIHandler.Instance.AddCoins(coins, 1f, 1.2f);
                    }
                });
            }
        }
        else if (VideoRewardType == RewardType.wheel)
        {
            // The ad closed with nothing pending and the wheel type was requested, so the puzzle
            // UI is restored.
            if (PuzzleUIHandler.Instance != null)
            {
                PuzzleUIHandler.Instance.MoveUIIn();
            }
        }
        // Cleared on every close, so a deferred reward is granted at most once.
        pendingCoins = 0;
    }
}
