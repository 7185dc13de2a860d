using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The start-up behind the splash: checks in with the server, keeps the daily reward for the house,
/// asks for consent once, then loads the house. Any step the server cannot answer shows the
/// no-internet popup instead.
/// </summary>
public class SplashScript : MonoBehaviour
{
    /// <summary>
    /// UIHandler.Start reads this flag, and while it is true the house loads the player's content
    /// and progress from scratch instead of syncing.
    /// </summary>
    public static bool ComingFromSplash = false;

    public GDPRPopup gdprPopup;
    public GameObject internetPopup;
    public ForceUpdatePopup forceUpdatePopup;

    public bool allowContinue = false;

    public void Begin()
    {
        WordMemoriesBackend.Initialize();

        WordMemoriesBackend.GetUniqueIdentifier((success, uid) =>
        {
            Debug.Log("Splash: unique identifier " + uid + ", " + success);
            if (!success)
            {
                ShowNoInternet();
                return;
            }

            WordMemoriesBackend.CheckRegistration(registered =>
            {
                Debug.Log("Splash: registration " + registered + ", user " + WordMemoriesBackend.USER_ID);
                if (!registered)
                {
                    ShowNoInternet();
                    return;
                }
                // Removing each handler before adding it keeps it subscribed once when this
                // callback runs again, since removing a handler that is not subscribed does
                // nothing.
                Firebase.Messaging.FirebaseMessaging.TokenReceived -= WordMemoriesBackend.OnTokenReceived;
                Firebase.Messaging.FirebaseMessaging.TokenReceived += WordMemoriesBackend.OnTokenReceived;
                Firebase.Messaging.FirebaseMessaging.MessageReceived -= WordMemoriesBackend.OnMessageReceived;
                Firebase.Messaging.FirebaseMessaging.MessageReceived += WordMemoriesBackend.OnMessageReceived;

                WordMemoriesBackend.LogActivity((rewarded, day, reward, rewards) =>
                {
                    Debug.Log("Splash: daily activity " + (rewarded ? "day " + day + ", reward " + reward : "already reported"));
                    if (rewarded)
                    {
                        TodoListDailyRewardTab.CurrentDay = day;
                        TodoListDailyRewardTab.CurrentReward = (int)reward;
                        TodoListDailyRewardTab.CurrentRewards = rewards;
                        // Only the day's first report brings the week, so a later start the same day reads it here.
                        PlayerPrefs.SetInt("DAILY_REWARD_DAY", day);
                        PlayerPrefs.SetString("DAILY_REWARD_WEEK", MiniJSON.Json.Serialize(rewards));
                    }
                    else if (PlayerPrefs.HasKey("DAILY_REWARD_WEEK"))
                    {
                        // That first report gave the day's reward, so it shows as claimed.
                        TodoListDailyRewardTab.CurrentDay = PlayerPrefs.GetInt("DAILY_REWARD_DAY");
                        // MiniJSON gives back a JSON array as a list, so the cast to IList holds
                        // for the week stored above; CurrentReward is left as it was.
                        TodoListDailyRewardTab.CurrentRewards = (IList)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("DAILY_REWARD_WEEK"));
                    }
                });

                // The settings are requested without waiting for the activity report, so the two
                // callbacks may run in either order.
                WordMemoriesBackend.GetAppSettings(settings =>
                {
                    // A null settings answer skips the update check and goes on to consent, not to
                    // the no-internet popup.
                    if (settings != null && MustUpdate(settings))
                    {
                        Debug.Log("Splash: this version must be updated");
                        // Every platform other than iPhone, the editor included, gets the Android
                        // store link.
                        forceUpdatePopup.StoreUrl = Application.platform == RuntimePlatform.IPhonePlayer ? settings.IosUrl : settings.AndroidUrl;
                        forceUpdatePopup.gameObject.SetActive(true);
                        // Returning here ends the chain, so neither consent nor the scene load
                        // happens while the update popup is up.
                        return;
                    }
                    StartCoroutine(askConsentAndContinue());
                });
            });
        });
    }

    /// <summary>
    /// True when the server forces this platform's store version and it is newer than the game's.
    /// </summary>
    private static bool MustUpdate(AppSettingsResults settings)
    {
        bool ios = Application.platform == RuntimePlatform.IPhonePlayer;
        Version storeVersion, gameVersion;
        return (ios ? settings.ForceIos : settings.ForceAndroid)
            && Version.TryParse(ios ? settings.IosVersion : settings.AndroidVersion, out storeVersion)
            && Version.TryParse(Application.version, out gameVersion)
            && Full(storeVersion) > Full(gameVersion);
    }

    /// <summary>
    /// The version with its missing parts as zero, so "1.0" and "1.0.0" compare equal.
    /// </summary>
    private static Version Full(Version v)
    {
        return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
    }

    private IEnumerator askConsentAndContinue()
    {
        // A missing key reads as 0, so only a stored 1 skips the consent step.
        if (PlayerPrefs.GetInt("ACCEPTED_GDPR", 0) != 1)
        {
            bool answered = false;
            UserDataTextResult texts = null;
            WordMemoriesBackend.GetUserDataText(result =>
            {
                texts = result;
                answered = true;
            });
            // The server call finishes through a callback, so the coroutine checks the flag again
            // each frame until the answer arrives.
            while (!answered)
            {
                yield return null;
            }
            // No consent texts counts as no server, and the house is not loaded.
            if (texts == null)
            {
                ShowNoInternet();
                yield break;
            }

            Debug.Log("Splash: asking for consent");
            gdprPopup.gameObject.SetActive(true);
            gdprPopup.SetTexts(texts);
            // Stops new swipes in RaycastHandler while the consent popup is open.
            RaycastHandler.CAN_CLICK = false;
            // This class only reads allowContinue, so it needs something outside it to set the
            // flag before the house loads.
            while (!allowContinue)
            {
                yield return null;
            }
        }

        Debug.Log("Splash: loading the house");
        ComingFromSplash = true;
        LoadAssetBundle.LoadScene("WorkWithHouseScene", false, null, null);
    }

    private void ShowNoInternet()
    {
        Debug.Log("Splash: the server cannot be reached");
        internetPopup.SetActive(true);
    }
}
