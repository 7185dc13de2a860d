// Stand-in for the IronSource ads SDK for Unity (IronSource.Agent, IronSourceEvents, IronSourceAdUnits,
// IronSourceError, IronSourcePlacement), not the SDK: no ads are shown. Rewarded video is always
// available and showing one fires opened, rewarded (amount 1) and closed; a loaded interstitial is
// ready, and showing it fires show-succeeded and closed; the offerwall credits nothing. Each call
// prints one line; events fire at the start of the next frame, in order.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string OFFERWALL = "offerwall";
    public const string BANNER = "banner";
}

public class IronSourceError
{
    readonly int code;
    readonly string description;
    public IronSourceError(int errorCode, string errorDescription) { code = errorCode; description = errorDescription; }
    public int getCode() { return code; }
    public string getDescription() { return description; }
    public override string ToString() { return code + " : " + description; }
}

public class IronSourcePlacement
{
    readonly string placementName, rewardName;
    readonly int rewardAmount;
    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        this.placementName = placementName; this.rewardName = rewardName; this.rewardAmount = rewardAmount;
    }
    public string getPlacementName() { return placementName; }
    public string getRewardName() { return rewardName; }
    public int getRewardAmount() { return rewardAmount; }
}

/// <summary>The SDK's event hub: the game adds it as a component and subscribes to its static events.</summary>
public class IronSourceEvents : MonoBehaviour
{
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onInterstitialAdReadyEvent;
    public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static event Action onInterstitialAdShowSucceededEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;

    internal static void RewardedOpened() { onRewardedVideoAdOpenedEvent?.Invoke(); }
    internal static void Rewarded(IronSourcePlacement p) { onRewardedVideoAdRewardedEvent?.Invoke(p); }
    internal static void RewardedClosed() { onRewardedVideoAdClosedEvent?.Invoke(); }
    internal static void RewardedAvailability(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }
    internal static void InterstitialReady() { onInterstitialAdReadyEvent?.Invoke(); }
    internal static void InterstitialShowSucceeded() { onInterstitialAdShowSucceededEvent?.Invoke(); }
    internal static void InterstitialClosed() { onInterstitialAdClosedEvent?.Invoke(); }
    internal static void InterstitialShowFailed(IronSourceError e) { onInterstitialAdShowFailedEvent?.Invoke(e); }
}

public class IronSource
{
    static readonly IronSource agent = new IronSource();
    public static IronSource Agent { get { return agent; } }

    bool interstitialReady;
    IronSource() { }

    // Events wait for the next frame, as the SDK's callbacks come after the call that caused them.
    static readonly Queue<Action> queued = new Queue<Action>();
    static readonly Action drain = Drain;
    static readonly Func<bool> busy = () => queued.Count > 0;
    static void Post(Action a)
    {
        queued.Enqueue(a);
        if (!EnginePlayer.frameStartActions.Contains(drain)) EnginePlayer.frameStartActions.Add(drain);
        if (!EnginePlayer.pendingWork.Contains(busy)) EnginePlayer.pendingWork.Add(busy);
    }
    static void Drain()
    {
        for (int n = queued.Count; n > 0 && queued.Count > 0; n--) queued.Dequeue()();
    }

    static void Print(string line) { Debug.Log("IronSource: " + line); }

    /// <summary>
    /// Does nothing in this stub; the SDK uses it to follow network changes when it loads ads.
    /// </summary>
    public void shouldTrackNetworkState(bool track) { }
    public void setUserId(string userId) { Print("user id " + userId); }

    public void init(string appKey, params string[] adUnits)
    {
        Print("init " + appKey + " [" + string.Join(",", adUnits) + "]");
        if (Array.IndexOf(adUnits, IronSourceAdUnits.REWARDED_VIDEO) >= 0) Post(() => IronSourceEvents.RewardedAvailability(true));
    }

    public void loadInterstitial()
    {
        Print("interstitial loaded");
        Post(() => { interstitialReady = true; IronSourceEvents.InterstitialReady(); });
    }

    public bool isInterstitialReady() { return interstitialReady; }

    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            Print("no interstitial to show");
            Post(() => IronSourceEvents.InterstitialShowFailed(new IronSourceError(509, "No ads to show")));
            return;
        }
        interstitialReady = false;
        Print("interstitial shown and closed");
        Post(IronSourceEvents.InterstitialShowSucceeded);
        Post(IronSourceEvents.InterstitialClosed);
    }

    /// <summary>
    /// Fixed at true in this stub, while the SDK returns true only when a rewarded video is loaded
    /// and can be shown.
    /// </summary>
    public bool isRewardedVideoAvailable() { return true; }
    /// <summary>
    /// Fixed at false in this stub; the SDK reports true once a placement has reached its capping
    /// or pacing limit.
    /// </summary>
    public bool isRewardedVideoPlacementCapped(string placementName) { return false; }

    public void showRewardedVideo()
    {
        Print("rewarded video shown, rewarded 1 and closed");
        Post(IronSourceEvents.RewardedOpened);
        Post(() => IronSourceEvents.Rewarded(new IronSourcePlacement("DefaultRewardedVideo", "Virtual Item", 1)));
        Post(IronSourceEvents.RewardedClosed);
    }

    /// <summary>
    /// Shows nothing and fires no events here, unlike the SDK, which opens the offerwall.
    /// </summary>
    public void showOfferwall() { Print("offerwall shown (credits nothing)"); }
    public void getOfferwallCredits() { Print("offerwall credits: none"); }
    /// <summary>
    /// Only prints here; the SDK passes the pause state on to its native layer.
    /// </summary>
    public void onApplicationPause(bool isPaused) { Print(isPaused ? "paused" : "resumed"); }
}
