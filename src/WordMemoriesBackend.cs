using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using MiniJSON;
using Firebase;
using Firebase.Messaging;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.InteropServices;
using Facebook.Unity;

public class WordMemoriesBackend : MonoBehaviour
{
    //INSTANCE
    public static WordMemoriesBackend Instance;
    //BACKEND INFO
    public static long USER_ID;
    //FACEBOOK
    public static IList<string> permissions = new List<string>() { "public_profile", "email" };
    /// <summary>
    /// Filled by ConnectToFacebook from the Graph "me" reply and sent by RequestDataInfo and
    /// RequestDataRemoval; it stays empty until a connect succeeds.
    /// </summary>
    public static string FacebookId = string.Empty;
    /// <summary>
    /// Set only when the Graph reply contains first_name, so an earlier value survives a reply that
    /// lacks the field.
    /// </summary>
    public static string FirstName = string.Empty;
    public static string LastName = string.Empty;
    /// <summary>
    /// Set only when the Graph reply contains email, which the user may decline to share.
    /// </summary>
    public static string Email = string.Empty;
    /// <summary>
    /// Cache for GetFacebookFriends: null means not fetched yet. It is written only after a
    /// successful Graph call, so a failed fetch is retried next time.
    /// </summary>
    public static string[] facebookFriends = null;
    /// <summary>
    /// Becomes true only after a read-permission login succeeds in this process; it is not
    /// persisted, so the first LoginFacebook after a restart always goes through the login dialog
    /// path.
    /// </summary>
    public static bool ReadSessionOpen = false;
    /// <summary>
    /// Set by GetUniqueIdentifier once an identifier is known, whether it came from PlayerPrefs or
    /// from the server.
    /// </summary>
    public static bool Initiated = false;

    /// <summary>
    /// Support text sent with data-info and data-removal requests.
    /// </summary>
    public static string SettingsSupportString
    {
        get {
            string s = "Game version: " + Application.version;
            // The user part is added only after registration has set a positive id; for example,
            // with USER_ID 0 the result is just the version text.
            if (USER_ID > 0) s += " - User: " + USER_ID;
            return s;
        }
    }

    /// <summary>
    /// Returns a fresh dictionary on each call, so a caller can add its own keys without affecting
    /// other callers.
    /// </summary>
    public static Dictionary<string, string> GetDefaultEventParameters()
    {
        var p = new Dictionary<string, string>();
        p.Add("language_code", LocalizationManager.CurrentLanguageCode);
        p.Add("version", Application.version);

        return p;
    }

    /// <summary>
    /// Repeated calls do nothing, because the whole body is guarded by the Instance check.
    /// </summary>
    public static void Initialize()
    {
        if (Instance == null)
        {
            // A dedicated GameObject carries the component so it can run coroutines and receive
            // OnApplicationPause.
            var go = new GameObject();
            go.name = "WordMemoriesBackend";
            Instance = go.AddComponent<WordMemoriesBackend>();
            // Keeps the object alive across scene loads; without this the coroutine and pause
            // tracking would stop on the next scene change.
            DontDestroyOnLoad(go);

            // In-app purchase setup runs once, on the same first call as the rest of this setup.
            IAPManager.Init();

            // ActivateApp must run after the SDK is initialized, so it runs at once when FB is
            // ready and otherwise inside the FB.Init completion callback.
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    public static void ResetAppBadgeIcon()
    {
    }

    /// <summary>
    /// Set by OnApplicationPause when the app goes to the background; openMobileUrl reads it to
    /// tell whether the native app link actually opened.
    /// </summary>
    private bool _leftApp = false;
    /// <summary>
    /// Opens url directly, or first tries alternativeMobileUrl (an app link) and falls back to url
    /// if the app was not left.
    /// </summary>
    public void OpenAppUrl(string url, string alternativeMobileUrl = null)
    {
        // The flag is cleared before the attempt, so an earlier pause cannot be taken as proof
        // that this link opened.
        _leftApp = false;

        if (!string.IsNullOrEmpty(alternativeMobileUrl))
        {
            StartCoroutine(openMobileUrl(alternativeMobileUrl, url));
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Unity calls this on background (pause true) and foreground (pause false) transitions.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Any move to the background after OpenAppUrl counts as proof that the app link was
            // handled by another app.
            _leftApp = true;
        }
        else
        {
            ResetAppBadgeIcon();
        }
    }

    /// <summary>
    /// Tries the app link, waits, then checks whether the game was paused in the meantime.
    /// </summary>
    IEnumerator openMobileUrl(string alternativeMobileUrl, string url)
    {
        Application.OpenURL(alternativeMobileUrl);
        // The wait gives the operating system time to switch apps and trigger OnApplicationPause
        // before the flag is checked.
        yield return Yielders.Get(1);

        // When the app was left, the flag is consumed and no fallback is opened; otherwise the web
        // url is opened so the user still reaches the page.
        if (_leftApp)
        {
            _leftApp = false;
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    /// <summary>
    /// Formats the time remaining until ends as two units (or one, when under a minute), wrapped in
    /// size tags for rich text.
    /// </summary>
    public static string GetTimeLeftString(DateTime ends)
    {
        // Local DateTime.Now is used, so ends is expected to be a local time.
        TimeSpan span = ends.Subtract(DateTime.Now);
        // Clamping keeps negative parts at 0; for example, a deadline that has already passed
        // gives 0 seconds.
        int daysLeft = Mathf.Clamp(span.Days, 0, 31);
        int hoursLeft = Mathf.Clamp(span.Hours, 0, 24);
        int minutesLeft = Mathf.Clamp(span.Minutes, 0, 60);
        int secondsLeft = Mathf.Clamp(span.Seconds, 0, 60);

        // The largest non-zero unit picks the format. For example, 2 days 5 hours 10 minutes left
        // gives "2D 5H", and 45 minutes 7 seconds left gives "45M 07S" (minutes and seconds are
        // zero-padded to two digits).
        if (span.Days > 0)
        {
            return string.Format("{0:D1}<size=80%>D</size> {1:D1}<size=80%>H</size>", daysLeft, hoursLeft);
        }
        else if (span.Hours > 0)
        {
            return string.Format("{0:D1}<size=80%>H</size> {1:D2}<size=80%>M</size>", hoursLeft, minutesLeft);
        }
        else if (span.Minutes > 0)
        {
            return string.Format("{0:D2}<size=80%>M</size> {1:D2}<size=80%>S</size>", minutesLeft, secondsLeft);
        }
        else
        {
            // Reached with under a minute left, or when the span is negative, in which case the
            // clamped value gives "0S".
            return string.Format("{0:D1}<size=80%>S</size>", secondsLeft);
        }
    }

    // Facebook
    public static void GetFacebookFriends(Action<string[]> callback)
    {
        if (FB.IsLoggedIn)
        {
            if (facebookFriends == null)
            {
                // One request with limit=1000 is made and no further pages are fetched, so at most
                // the first page of friends is returned.
                FB.API("me/friends?fields=id&limit=1000", HttpMethod.GET, delegate (IGraphResult apiResult)
                {
                    if (string.IsNullOrEmpty(apiResult.Error))
                    {
                        // The Graph reply's data array holds one dictionary per friend; only the
                        // id is kept.
                        IList<object> friends = (IList<object>)apiResult.ResultDictionary["data"];
                        string[] result = new string[friends.Count];
                        for (int i = 0; i < friends.Count; i++)
                        {
                            IDictionary friend = (IDictionary)friends[i];
                            // Appending string.Empty turns the id object into a string, or into an
                            // empty string if it is null.
                            result[i] = friend["id"] + string.Empty;
                        }
                        // The cache is filled before the callback runs, so later calls in the same
                        // session skip the request.
                        facebookFriends = result;
                        callback(result);
                    }
                    else {
                        callback(null);
                    }
                });
            }
            else {
                // A cached list is returned as is, including a cached empty array.
                callback(facebookFriends);
            }
        }
        else {
            callback(null);
        }
    }

    /// <summary>
    /// Gets friend ids and then posts them to the server to fetch each friend's progress; every
    /// failure step ends in callback(null).
    /// </summary>
    public static void GetFriendsProgress(Action<FriendsProgressResults> callback)
    {
        GetFacebookFriends((string[] friends) =>
        {
            if (friends != null)
            {
                // An empty friend list calls back null without a server request.
                if (friends.Length > 0)
                {
                    var parms = new Dictionary<string, string>();
                    // Ids are sent as one comma-joined value; for example, ids "11" and "22"
                    // become "11,22".
                    parms.Add("f", string.Join(",", friends));
                    IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_friends_progress.php", parms, (results) =>
                    {
                        if (results != null)
                        {
                            IDictionary dict = (IDictionary)Json.Deserialize(results);
                            // Only the presence of the success key is tested here; its value is
                            // not read.
                            if (dict != null && dict.Contains("success"))
                            {
                                FriendsProgressResults friendsProgress = new FriendsProgressResults();

                                IList data = (IList)dict["data"];
                                for (int i = 0; i < data.Count; i++)
                                {
                                    IDictionary f = (IDictionary)data[i];

                                    // Entries that FriendProgressResult.Parse rejects (returns
                                    // null) are skipped rather than failing the whole result.
                                    var result = FriendProgressResult.Parse(f);
                                    if (result != null)
                                    {
                                        friendsProgress.AddFriend(result);
                                    }
                                }

                                callback(friendsProgress);
                            }
                            else
                            {
                                callback(null);
                            }
                        }
                        else
                        {
                            callback(null);
                        }
                    }, false, false);
                }
                else {
                    callback(null);
                }
            }
            else {
                callback(null);
            }
        });
    }

    /// <summary>
    /// Builds a Graph picture address for facebookID; with defaults and no type the query is
    /// &amp;width=250&amp;height=250&amp;redirect=true, added after a "?g" prefix.
    /// </summary>
    public static string GetPictureURL(string facebookID, int width = 250, int height = 250, string type = null)
    {
        string url = string.Format("https://graph.facebook.com/{0}/picture", facebookID);
        string query = "&width=" + width.ToString() + "&height=" + height.ToString() + (type == null ? string.Empty : "&type=" + type);
        query += "&redirect=true";
        if (query != string.Empty)
            url += ("?g" + query);
        return url;
    }

    /// <summary>
    /// Sends the current user's profile and ids to Jallano.RequestDataInfo and forwards its boolean
    /// result unchanged.
    /// </summary>
    public static void RequestDataInfo(Action<bool> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("settings_support_string", SettingsSupportString);
        parms.Add("facebook_id", FacebookId);
        parms.Add("firstname", FirstName);
        parms.Add("lastname", LastName);
        parms.Add("email", Email);
        // USER_ID goes both as a parameter of the call and as the uid text field; it is "0" before
        // registration.
        parms.Add("uid", USER_ID + string.Empty);

        Jallano.RequestDataInfo(USER_ID, parms, (success) =>
        {
            callback(success);
        });
    }

    /// <summary>
    /// Same parameter set as RequestDataInfo, passed to Jallano.RequestDataRemoval, with the result
    /// forwarded unchanged.
    /// </summary>
    public static void RequestDataRemoval(Action<bool> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("settings_support_string", SettingsSupportString);
        parms.Add("facebook_id", FacebookId);
        parms.Add("firstname", FirstName);
        parms.Add("lastname", LastName);
        parms.Add("email", Email);
        parms.Add("uid", USER_ID + string.Empty);

        Jallano.RequestDataRemoval(USER_ID, parms, (success) =>
        {
            callback(success);
        });
    }

    /// <summary>
    /// Fetches the localized user-data consent texts for the locale stored under LocaleID.
    /// </summary>
    public static void GetUserDataText(Action<UserDataTextResult> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("l", GameHandler.Get("LocaleID"));

        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "user_data_texts.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                // Here the success value itself must be true, not just present, before data is
                // read.
                if (dict != null && dict.Contains("success") && (bool)dict["success"])
                {
                    IDictionary data = (IDictionary)dict["data"];

                    UserDataTextResult res = new UserDataTextResult();

                    // Each text field is read by key and appended to string.Empty, so a null value
                    // becomes an empty string.
                    res.Title = data["title"] + string.Empty;
                    res.Text = data["text"] + string.Empty;
                    res.AgePermissionText = data["age_permission_text"] + string.Empty;

                    res.DataPermissionText = data["data_permission_text"] + string.Empty;
                    res.AcceptText = data["button_text"] + string.Empty;

                    res.ReadMoreLink = data["link"] + string.Empty;
                    res.ReadMoreLinkText = data["link_text"] + string.Empty;

                    callback(res);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches the package list; an empty parameter dictionary is posted.
    /// </summary>
    public static void GetPackages(Action<PackagesResults> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_packages.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    PackagesResults packagesResults = new PackagesResults();

                    IList data = (IList)dict["data"];
                    for (int i = 0; i < data.Count; i++)
                    {
                        IDictionary dataItem = (IDictionary)data[i];

                        // Packages that PackageResult.Parse rejects are dropped; the result may
                        // end up empty but is still returned.
                        var result = PackageResult.Parse(dataItem);
                        if (result != null)
                        {
                            packagesResults.AddPackage(result);
                        }
                    }

                    callback(packagesResults);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches news items with the same parse-and-skip pattern as GetPackages.
    /// </summary>
    public static void GetNews(Action<NewsResults> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_news.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    NewsResults newsResults = new NewsResults();

                    IList news = (IList)dict["data"];
                    for (int i = 0; i < news.Count; i++)
                    {
                        IDictionary n = (IDictionary)news[i];

                        var result = NewsResult.Parse(n);
                        if (result != null)
                        {
                            newsResults.AddNews(result);
                        }
                    }

                    callback(newsResults);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches main menu data and hands the whole data object to MainMenuResult.Parse.
    /// </summary>
    public static void GetMainMenuInfo(Action<MainMenuResult> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_main_menu.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];

                    var menu = MainMenuResult.Parse(data);

                    callback(menu);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches one event's details; the id is sent as text under the key "e".
    /// </summary>
    public static void GetEventDetails(long eventId, Action<EventResult> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("e", eventId + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_event.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    var result = EventResult.Parse(data);
                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Reports a finished event level; on a reply with the success key the passed level object is
    /// marked EventCompleted before the callback.
    /// </summary>
    public static void SaveEventLevelResults(CurrentLevelResults level, long usedClues, Action<bool> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("l", level.LevelId + string.Empty);
        parms.Add("c", usedClues + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "save_event_level_results.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    // This mutates the caller's CurrentLevelResults, so the flag is visible to
                    // anyone holding that object.
                    level.EventCompleted = true;
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                callback(false);
            }
        }, false, false);
    }

    /// <summary>
    /// Claims an event reward and reports the coin count from the reply.
    /// </summary>
    public static void ClaimEventReward(long eventId, Action<bool, long> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("e", eventId + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "claim_event_reward.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    long coins = 0;
                    // If the coins field is missing or not a number, TryParse leaves 0, and the
                    // call still reports true.
                    long.TryParse(data["coins"] + string.Empty, out coins);
                    callback(true, coins);
                }
                else
                {
                    callback(false, 0);
                }
            }
            else
            {
                callback(false, 0);
            }
        }, false, false);
    }

    /// <summary>
    /// Same flow as ClaimEventReward, against the link-reward script.
    /// </summary>
    public static void ClaimEventLinkReward(long eventId, Action<bool, long> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("e", eventId + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "claim_event_link_reward.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    long coins = 0;
                    long.TryParse(data["coins"] + string.Empty, out coins);
                    callback(true, coins);
                }
                else
                {
                    callback(false, 0);
                }
            }
            else
            {
                callback(false, 0);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches store versions, update-forcing flags and store addresses; only reply code 0 produces
    /// a result.
    /// </summary>
    public static void GetAppSettings(Action<AppSettingsResults> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_app_settings.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    int code = -1;
                    // The code must parse as an integer and equal 0; any other code or a
                    // non-numeric code gives null.
                    if (int.TryParse(dict["code"] + string.Empty, out code))
                    {
                        if (code == 0)
                        {
                            IDictionary data = (IDictionary)dict["data"];
                            AppSettingsResults result = new AppSettingsResults();
                            result.IosVersion = data["ios_version"] + string.Empty;
                            result.AndroidVersion = data["android_version"] + string.Empty;
                            // A value of 1 means forced. Unlike the TryParse calls elsewhere,
                            // int.Parse throws on a missing or non-numeric value.
                            result.ForceIos = int.Parse(data["force_ios"] + string.Empty) == 1;
                            result.ForceAndroid = int.Parse(data["force_android"] + string.Empty) == 1;
                            result.IosUrl = data["ios_url"] + string.Empty;
                            result.AndroidUrl = data["android_url"] + string.Empty;

                            callback(result);
                        }
                        else
                        {
                            callback(null);
                        }
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches the user's current level, distinguishing "no level left" from failure.
    /// </summary>
    public static void GetCurrentLevel(Action<CurrentLevelResults> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_metagame_user_level.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    int code = -1;
                    if (int.TryParse(dict["code"] + string.Empty, out code))
                    {
                        if (code == 0)
                        {
                            IDictionary data = (IDictionary)dict["data"];
                            CurrentLevelResults level = new CurrentLevelResults();
                            // The level object fills itself from the data dictionary.
                            level.ParseJson(data);
                            callback(level);
                        }
                        else if (code == 1)
                        {
                            //No level found, user probably solved all of them.
                            Debug.LogError("No level found, user probably solved all of them.");
                            // Code 1 returns a non-null result with NoLevel set, so callers must
                            // check that flag rather than just test for null.
                            var level = new CurrentLevelResults();
                            level.NoLevel = true;
                            callback(level);
                        }
                        else
                        {
                            callback(null);
                        }
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Saves a completed level and returns updated totals, gains and the next level if the server
    /// supplied one.
    /// </summary>
    public static void SaveLevelResults(long levelId, long usedCoins, Action<bool, LevelCompletedResults> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("l", levelId + string.Empty);
        parms.Add("c", usedCoins + string.Empty);

        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "save_metagame_level_results.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                // This method keys on the presence of data rather than success.
                if (dict != null && dict.Contains("data"))
                {
                    IDictionary data = (IDictionary)dict["data"];

                    long coins = 0;
                    // Each number defaults to 0 when missing or unparsable; for example, a reply
                    // without score_gained reports ScoreGained 0.
                    long.TryParse(data["coins"] + string.Empty, out coins);
                    long score = 0;
                    long.TryParse(data["score"] + string.Empty, out score);

                    long coinsGained = 0;
                    long.TryParse(data["coins_gained"] + string.Empty, out coinsGained);
                    long scoreGained = 0;
                    long.TryParse(data["score_gained"] + string.Empty, out scoreGained);

                    CurrentLevelResults nextLevel = null;
                    // A null next_level leaves NextLevel null, which callers can take as "no next
                    // level".
                    if (data["next_level"] != null)
                    {
                        nextLevel = new CurrentLevelResults();
                        nextLevel.ParseJson((IDictionary)data["next_level"]);
                    }

                    LevelCompletedResults levelCompletedResults = new LevelCompletedResults();
                    levelCompletedResults.Coins = coins;
                    levelCompletedResults.CoinsGained = coinsGained;
                    levelCompletedResults.Score = score;
                    levelCompletedResults.ScoreGained = scoreGained;
                    levelCompletedResults.NextLevel = nextLevel;

                    callback(true, levelCompletedResults);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }

    /// <summary>
    /// Adds coins on the server and returns the balance the server reports.
    /// </summary>
    public static void AddCoins(long coins, Action<bool, UserCurrencyResults> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("c", coins + string.Empty);

        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "add_coins.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("data"))
                {

                    int code = -1;
                    // The result object is built for any parseable code, but the boolean passed
                    // back is true only for code 0, so callers can show the balance even on a
                    // refused add.
                    if (int.TryParse(dict["code"] + string.Empty, out code))
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        long jsonCoins = 0;
                        long.TryParse(data["coins"] + string.Empty, out jsonCoins);
                        long score = 0;
                        long.TryParse(data["score"] + string.Empty, out score);

                        UserCurrencyResults result = new UserCurrencyResults();
                        result.Coins = jsonCoins;
                        result.Score = score;

                        callback(code == 0, result);
                    }
                    else
                    {
                        callback(false, null);
                    }

                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }


    /// <summary>
    /// Stores the chosen locale id on the server; the reply body is not read beyond the success
    /// key.
    /// </summary>
    public static void SetLocale(long localeId, Action<bool> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("l", localeId + string.Empty);

        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "set_locale.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                callback(false);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches coins and score; a null parameter dictionary is posted.
    /// </summary>
    public static void GetUserCurrency(Action<bool, UserCurrencyResults> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_user_currency.php", null, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("data"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    long coins = 0;
                    long.TryParse(data["coins"] + string.Empty, out coins);
                    long score = 0;
                    long.TryParse(data["score"] + string.Empty, out score);

                    UserCurrencyResults result = new UserCurrencyResults();
                    result.Coins = coins;
                    result.Score = score;

                    callback(true, result);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }

    /// <summary>
    /// Returns a persistent identifier, asking the server for one only when none is stored locally.
    /// </summary>
    public static void GetUniqueIdentifier(Action<bool, string> callback)
    {
        // The first successful reply is saved under uid in PlayerPrefs, so later calls and later
        // sessions answer from storage without a request.
        if (!PlayerPrefs.HasKey("uid"))
        {
            var parms = new Dictionary<string, string>();
            // The device identifier is sent so the server can map the device to an identifier.
            parms.Add("uid", SystemInfo.deviceUniqueIdentifier);

            IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_unique_identifier.php", parms, (results) =>
            {
                if (results != null)
                {
                    IDictionary dict = (IDictionary)Json.Deserialize(results);
                    if (dict != null && dict.Contains("data"))
                    {
                        string uid = dict["data"] + string.Empty;
                        PlayerPrefs.SetString("uid", uid);
                        // Saving at once writes the preference to disk, so the identifier survives
                        // an abrupt exit.
                        PlayerPrefs.Save();
                        Initiated = true;
                        callback(true, uid);
                    }
                    else
                    {
                        callback(false, null);
                    }
                }
                else
                {
                    callback(false, null);
                }
            }, false, false);
        }
        else {
            Initiated = true;
            // The stored value is returned as is; it is never refreshed from the server once
            // present.
            callback(true, PlayerPrefs.GetString("uid"));
        }
    }

    /// <summary>
    /// Posts device, platform, locale and version details to the startup script and records the
    /// user id from the reply.
    /// </summary>
    public static void CheckRegistration(Action<bool> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("d", GetPlatform());
        parms.Add("dt", SystemInfo.deviceModel);
        parms.Add("dl", JallanoUtils.GetPhoneLocale());
        // Device id and advertising id are joined with an underscore into a single value.
        parms.Add("ruid", JallanoUtils.GetDeviceId() + "_" + JallanoUtils.GetAdvertisingIdentifier());
        parms.Add("av", Application.version + string.Empty);
        parms.Add("l", GameHandler.Get("LocaleID"));
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "startup.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);

                if (dict != null && dict.Contains("data"))
                {
                    IDictionary data = (IDictionary)dict["data"];

                    if (data.Contains("user_id"))
                    {
                        // TryParse writes straight into USER_ID, so a reply with a non-numeric
                        // user_id sets it to 0.
                        long.TryParse(data["user_id"] + string.Empty, out USER_ID);
                    }
                }

                // Success means only that the reply parsed as JSON; a reply without data or
                // user_id still reports true and leaves USER_ID unchanged.
                callback(dict != null);
            }
            else
            {
                callback(false);
            }
        }, false, false);
    }

    /// <summary>
    /// Reports activity at most once per calendar hour and returns daily-reward data: a success
    /// flag, consecutive day count, reward amount and the rewards list.
    /// </summary>
    public static void LogActivity(Action<bool, int, long, IList> callback)
    {
        DateTime d = DateTime.Now;
        // Parts are unpadded and joined with dashes down to the hour, so two calls in the same
        // local hour build the same string and the second one skips the request.
        string dateString = d.Year + "-" + d.Month + "-" + d.Day + "-" + d.Hour;
        // The key is written only after a successful reply, so a failed report is retried on the
        // next call.
        if (!PlayerPrefs.GetString("LastActivityReported", null).Equals(dateString))
        {
            var parms = new Dictionary<string, string>();
            IxsavelWWW.DoPost(IxsavelWWW.API_URL + "activity.php", parms, (results) =>
            {
                if (results != null)
                {
                    IDictionary dict = (IDictionary)Json.Deserialize(results);

                    // The success value must be true here; a present but false value takes the
                    // failure path.
                    bool hasSuccess = dict != null && dict.Contains("success") && (bool)dict["success"];
                    if (hasSuccess)
                    {
                        PlayerPrefs.SetString("LastActivityReported", dateString);

                        int code = -1;
                        if (int.TryParse(dict["code"] + string.Empty, out code))
                        {
                            // Only code 1 carries reward data; any other code calls back with the
                            // failure tuple (false, -1, 0, null).
                            if (code == 1)
                            {
                                int isWelcomeBack = 0;
                                if (int.TryParse(dict["welcome_back"] + string.Empty, out isWelcomeBack)
                                && isWelcomeBack == 1
                                )
                                {
                                    // The parsed reward is held in a local only and not passed to
                                    // the callback.
                                    long reward = long.Parse(dict["welcome_back_reward"] + string.Empty);
                                }

                                int daysInARow = -1;
                                // The callback fires here when the consecutive day count parses;
                                // reward amount and rewards list are read only in that case.
                                if (int.TryParse(dict["user_consecutive_days"] + string.Empty, out daysInARow))
                                {
                                    long rewardAmount = long.Parse(dict["daily_reward_amount"] + string.Empty);
                                    IList rewardListItems = (IList)dict["rewards"];
                                    callback(true, daysInARow, rewardAmount, rewardListItems);
                                }
                                else
                                {
                                    callback(false, -1, 0, null);
                                }

                                // The analytics event is logged after the callback has already
                                // run, and only when real_days parses.
                                int realDays = 0;
                                if (int.TryParse(dict["real_days"] + string.Empty, out realDays))
                                {
                                    Dictionary<string, string> eventParameters = new Dictionary<string, string>();
                                    eventParameters.Add("day", realDays + string.Empty);
                                    Jallano.LogEvent("daily_reward", eventParameters);
                                }
                            }
                            else
                            {
                                //Nothing to do
                                callback(false, -1, 0, null);
                            }
                        }
                        else
                        {
                            callback(false, -1, 0, null);
                        }
                    }
                    else
                    {
                        callback(false, -1, 0, null);
                    }
                }
                else
                {
                    callback(false, -1, 0, null);
                }
            }, false, false);
        }
        else
        {
            callback(false, -1, 0, null);
        }
    }

    /// <summary>
    /// Fetches the user's room items and whether each is owned.
    /// </summary>
    public static void GetUserItems(Action<bool, UserItemsResult> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_user_items.php", null, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IList items = (IList)dict["data"];

                    UserItemsResult res = new UserItemsResult();

                    for (int i = 0; i < items.Count; i++)
                    {
                        IDictionary item = (IDictionary)items[i];
                        UserItemResult resItem = new UserItemResult();
                        resItem.ImageUrl = item["image_url"] + string.Empty;
                        int roomId = 0;
                        int.TryParse(item["room_id"] + string.Empty, out roomId);
                        // The numeric room_id is cast to RoomList; an unparsable value becomes 0
                        // before the cast.
                        resItem.Room = (RoomList)roomId;
                        int.TryParse(item["room_position"] + string.Empty, out resItem.RoomPosition);
                        // Owned is true only for the value 1; int.Parse throws if the field is
                        // missing or not numeric.
                        resItem.Owned = int.Parse(item["owned"] + string.Empty) == 1;

                        res.Items.Add(resItem);
                    }
                    callback(true, res);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches the coin shop; only the coin_items list inside data is handed to
    /// ShopResults.ParseJson.
    /// </summary>
    public static void GetShop(Action<bool, ShopResults> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_shop.php", null, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    IList jsonShopItems = (IList)data["coin_items"];

                    ShopResults res = new ShopResults();
                    res.ParseJson(jsonShopItems);

                    callback(true, res);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }

    /// <summary>
    /// Builds the ad-free product locally without a server call; the SKU differs by store.
    /// </summary>
    public static ShopItemResult GetAdFreeProduct()
    {
        return new ShopItemResult()
        {
            AndroidSku = "wordington_adfree",
            IosSku = "WordingtonAdfree",
            Sale = false
        };
    }

    /// <summary>
    /// Unlinks Facebook on the server; the local FBConnected flag is cleared only when the reply
    /// has the success key.
    /// </summary>
    public static void DisconnectFromFacebook(Action<bool> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "disconnect_from_facebook.php", null, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    PlayerPrefs.SetInt("FBConnected", 0);
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }
            else
            {
                callback(false);
            }
        }, false, false);
    }

    /// <summary>
    /// Full connect flow: LoginFacebook, then a Graph "me" request, then posting the profile to the
    /// server. The callback reports Success, SelectSession with the server's session choices, or
    /// Fail.
    /// </summary>
    public static void ConnectToFacebook(Action<FbConnectResult, ServerSessionResults> callback, FbConnectType connectType = FbConnectType.Unknown)
    {
        LoginFacebook((bool connected) =>
        {
            if (connected)
            {
                FB.API("me?fields=id,first_name,last_name,email", HttpMethod.GET, delegate (IGraphResult apiResult)
                {
                    if (string.IsNullOrEmpty(apiResult.Error))
                    {
                        IDictionary<string, object> data = apiResult.ResultDictionary;
                        Dictionary<string, string> parms = new Dictionary<string, string>();
                        // The Facebook id is always sent and stored, both here and on Jallano;
                        // names and email are added only when the Graph reply includes them.
                        parms.Add("fbid", data["id"] + string.Empty);
                        FacebookId = data["id"] + string.Empty;
                        Jallano.FacebookId = data["id"] + string.Empty;
                        if (data.ContainsKey("first_name"))
                        {
                            parms.Add("fn", data["first_name"] + string.Empty);
                            FirstName = data["first_name"] + string.Empty;
                        }
                        if (data.ContainsKey("last_name"))
                        {
                            parms.Add("ln", data["last_name"] + string.Empty);
                            LastName = data["last_name"] + string.Empty;
                        }
                        if (data.ContainsKey("email"))
                        {
                            parms.Add("e", data["email"] + string.Empty);
                            Email = data["email"] + string.Empty;
                        }

                        // The connect type enum is sent as its integer value under fb_device.
                        parms.Add("fb_device", (int)connectType + string.Empty);

                        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "save_facebook_user.php", parms, (results) =>
                        {
                            if (results != null)
                            {
                                Debug.Log("5: " + results);

                                // This reply is parsed with the Facebook SDK's MiniJSON rather
                                // than the one used elsewhere in the class.
                                IDictionary dict = (IDictionary)Facebook.MiniJSON.Json.Deserialize(results);
                                // The success value must be true; a false or missing value clears
                                // FBConnected in the else branch below.
                                bool hasSuccess = dict != null && dict.Contains("success") && (bool)dict["success"];
                                if (hasSuccess)
                                {
                                    int code = -1;
                                    if (int.TryParse(dict["code"] + string.Empty, out code))
                                    {
                                        if (code == 0)
                                        {
                                            // The stored LEVEL_ORDER (0 if unset) is attached to
                                            // the connect analytics event.
                                            int levelOrder = PlayerPrefs.GetInt("LEVEL_ORDER", 0);
                                            Dictionary<string, string> eventParams = new Dictionary<string, string>();
                                            eventParams.Add("order", levelOrder + string.Empty);
                                            Jallano.LogEvent("facebook_connected", eventParams);
                                            PlayerPrefs.SetInt("FBConnected", 1);
                                            if (connectType == FbConnectType.Server)
                                            {
                                                callback(FbConnectResult.Success, null);
                                            }
                                            else {
                                                callback(FbConnectResult.Success, null);
                                            }
                                        }
                                        else if (code == 1)
                                        {
                                            // Code 1 carries session data, parsed into
                                            // ServerSessionResults so the caller can choose which
                                            // session to keep.
                                            IDictionary jsonData = (IDictionary)dict["data"];
                                            callback(FbConnectResult.SelectSession, ServerSessionResults.Parse(jsonData));
                                        }
                                        else
                                        {
                                            callback(FbConnectResult.Fail, null);
                                        }
                                    }
                                    else
                                    {
                                        callback(FbConnectResult.Fail, null);
                                    }
                                }
                                else {
                                    PlayerPrefs.SetInt("FBConnected", 0);
                                    callback(FbConnectResult.Fail, null);
                                }
                            }
                            else {
                                callback(FbConnectResult.Fail, null);
                            }
                        }, false, false);
                    }
                    else {
                        callback(FbConnectResult.Fail, null);
                    }
                });
            }
            else {
                callback(FbConnectResult.Fail, null);
            }
        });
    }

    /// <summary>
    /// Ensures a Facebook read-permission login and reports whether the user ends up logged in.
    /// </summary>
    public static void LoginFacebook(Action<bool> callback)
    {
        // The quick path needs both an SDK login and a read login completed earlier in this
        // process.
        if (FB.IsLoggedIn && ReadSessionOpen)
        {
            if (callback != null)
            {
                if (FB.IsLoggedIn)
                {
                    // The current access token is refreshed without waiting for the result; the
                    // callback reports true right away.
                    FB.Mobile.RefreshCurrentAccessToken(null);
                }

                callback(true);
                // The flag is set after the callback runs, and only on the path where a callback
                // was given.
                PlayerPrefs.SetInt("FBConnected", 1);
            }
        }
        else
        {
            // Log in if maybe was session exits, but app has been reinstalled
            FB.LogInWithReadPermissions(
                    permissions, 
                    delegate (ILoginResult response)
                    {
                        // A cancelled or failed login returns false at once and leaves
                        // ReadSessionOpen and FBConnected unchanged.
                        if (response.Cancelled || !string.IsNullOrEmpty(response.Error))
                        {
                            callback(false);
                            return;
                        }
                        if (FB.IsLoggedIn)
                        {
                            ReadSessionOpen = true;
                            PlayerPrefs.SetInt("FBConnected", 1);
                        }
                        if (callback != null)
                        {
                            // The final answer is the SDK's logged-in state after the dialog, not
                            // just the absence of an error.
                            callback(FB.IsLoggedIn);
                        }
                    }
                );
        }
    }

    /// <summary>
    /// Fetches achievements; count, 3 by default, is sent under "c" to limit how many are returned.
    /// </summary>
    public static void GetAchievements(Action<bool, AchievementsResults> callback, int count = 3)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("c", count + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_achievements.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    IDictionary data = (IDictionary)dict["data"];
                    IList achievements = (IList)data["achievements"];

                    AchievementsResults res = new AchievementsResults();
                    res.ParseJson(achievements);

                    callback(true, res);
                }
                else
                {
                    callback(false, null);
                }
            }
            else
            {
                callback(false, null);
            }
        }, false, false);
    }

    /// <summary>
    /// Reports an achievement update, sending both an absolute value and an increment, and returns
    /// the server's current user value.
    /// </summary>
    public static void LogAchievement(long achievementId, string newValue, long incValue, Action<LogAchievementResults> callback)
    {
        Dictionary<string, string> parms = new Dictionary<string, string>();
        parms.Add("a", achievementId + string.Empty);
        parms.Add("v", newValue + string.Empty);
        parms.Add("iv", incValue + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "log_achievement.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    LogAchievementResults res = new LogAchievementResults();

                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    // Codes 0 and 1 both count as accepted, and code 1 also means the achievement
                    // was completed; an unparsable code becomes -1 and counts as neither.
                    res.Success = code == 0 || code == 1;
                    res.Completed = code == 1;

                    IDictionary data = (IDictionary)dict["data"];

                    // UserValue stays at its default when user_value is missing or not numeric.
                    long.TryParse(data["user_value"] + string.Empty, out res.UserValue);

                    callback(res);

                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Claims a reward chest for the given chest number and room, and returns coins and an optional
    /// room item.
    /// </summary>
    public static void ClaimRewardChest(int chestNo, RoomList currentRoom, Action<ClaimChestResults> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("c", chestNo + string.Empty);
        parms.Add("r", (int)currentRoom + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "claim_reward_chest.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    var result = new ClaimChestResults();
                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    // Success needs code 0, but coins and item data are still read whenever data
                    // is present, so callers should check Success before granting anything.
                    result.Success = code == 0;

                    if (dict.Contains("data") && dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        long.TryParse(data["coins"] + string.Empty, out result.Coins);
                        long.TryParse(data["coins_gained"] + string.Empty, out result.CoinsGranted);

                        // A non-null item_gained marks ItemGained and fills image, room and
                        // position; the room id is read with int.Parse and throws if not numeric.
                        if (data["item_gained"] != null)
                        {
                            var item = (IDictionary)data["item_gained"];
                            result.ItemGained = true;
                            //Parse room item
                            result.ItemImageUrl = item["image_url"] + string.Empty;
                            result.ItemRoom = (RoomList)int.Parse(item["room_id"] + string.Empty);
                            int.TryParse(item["room_position"] + string.Empty, out result.ItemRoomPosition);
                        }
                    }

                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Claims a single achievement's reward; Success needs code 0 and coin fields default to 0 when
    /// absent.
    /// </summary>
    public static void ClaimAchievement(long achievementId, Action<ClaimAchievementResults> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("a", achievementId + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "claim_achievement.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    var result = new ClaimAchievementResults();
                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    result.Success = code == 0;

                    if (dict.Contains("data") && dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        long.TryParse(data["coins"] + string.Empty, out result.Coins);
                        long.TryParse(data["coins_gained"] + string.Empty, out result.CoinsGranted);
                    }

                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Claims the reward for an achievement group with no parameters, using the same reply handling
    /// as ClaimAchievement.
    /// </summary>
    public static void ClaimAchievementGroup(Action<ClaimAchievementResults> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "claim_achievement_group.php", null, (results) =>
        {
            // The raw reply, or an empty string when it is null, is written to the log before
            // parsing.
            Debug.Log(results + string.Empty);
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    var result = new ClaimAchievementResults();
                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    result.Success = code == 0;

                    if (dict.Contains("data") && dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        long.TryParse(data["coins"] + string.Empty, out result.Coins);
                        long.TryParse(data["coins_gained"] + string.Empty, out result.CoinsGranted);
                    }

                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches progress toward the extra-word reward: words found, the maximum and the progress
    /// count.
    /// </summary>
    public static void GetExtraWordProgress(Action<ExtraWordProgressResults> callback)
    {
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_extra_word_progress.php", null, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    var result = new ExtraWordProgressResults();
                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    result.Success = code == 0;

                    if (dict.Contains("data") && dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        int.TryParse(data["words"] + string.Empty, out result.Words);
                        int.TryParse(data["max_words"] + string.Empty, out result.MaxWords);
                        int.TryParse(data["progress_words"] + string.Empty, out result.ProgressWords);
                    }

                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Reports one extra word found and returns the updated counts and whether a reward was
    /// received.
    /// </summary>
    public static void LogExtraWord(string word, Action<LogExtraWordResults> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("w", word + string.Empty);
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "log_extra_word.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    var result = new LogExtraWordResults();
                    int code = -1;
                    int.TryParse(dict["code"] + string.Empty, out code);

                    result.Success = code == 0;

                    if (dict.Contains("data") && dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];

                        int.TryParse(data["words"] + string.Empty, out result.Words);
                        // received_reward is kept as an integer, 0 when absent.
                        int.TryParse(data["received_reward"] + string.Empty, out result.ReceivedReward);
                        int.TryParse(data["progress_words"] + string.Empty, out result.ProgressWords);
                    }

                    callback(result);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches the list of metagame progress entries; success must be true.
    /// </summary>
    public static void GetUserMetaGameProgress(Action<IList<UserMetaGameProgress>> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_metagame_progress.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success") && (bool)dict["success"])
                {
                    IList<UserMetaGameProgress> progress = new List<UserMetaGameProgress>();
                    // A null data value gives an empty list rather than null, so an empty list
                    // means no progress and null means the request failed.
                    if (dict["data"] != null)
                    {
                        IList data = (IList)dict["data"];
                        for (int i = 0; i < data.Count; i++)
                        {
                            var item = (IDictionary)data[i];
                            var uitem = UserMetaGameProgress.Parse(item);
                            // Each parsed item is added even if Parse returns null, so the list
                            // may contain null entries.
                            progress.Add(uitem);
                        }
                    }
                    callback(progress);
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Fetches metagame currency; a null data value is treated as failure.
    /// </summary>
    public static void GetUserMetaGameCurrency(Action<UserMetaGameCurrency> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_metagame_currency.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success") && (bool)dict["success"])
                {
                    if (dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];
                        var res = UserMetaGameCurrency.Parse(data);
                        callback(res);
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Deserializes the whole reply with Newtonsoft into OnboardingItems; no success check is made
    /// here, so the reply's top-level shape must match that type.
    /// </summary>
    public static void GetMetaGameOnboarding(Action<OnboardingItems> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_metagame_onboarding.php", parms, (results) =>
        {
            if (results != null)
            {
                var res = Newtonsoft.Json.JsonConvert.DeserializeObject<OnboardingItems>(results);
                callback(res);
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    /// <summary>
    /// Same whole-reply Newtonsoft deserialization as onboarding, into MetaGameContentItems.
    /// </summary>
    public static void GetMetaGameContent(Action<MetaGameContentItems> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_metagame_content.php", parms, (results) =>
        {
            if (results != null)
            {
                var res = Newtonsoft.Json.JsonConvert.DeserializeObject<MetaGameContentItems>(results);
                callback(res);
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    public static UserMetaGameTodo CurrentTodoList = null;

    public static void GetUserMetaGameTodo(Action<UserMetaGameTodo> callback)
    {
        var parms = new Dictionary<string, string>();
        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "get_todo_list.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success") && (bool)dict["success"])
                {
                    if (dict["data"] != null)
                    {
                        IDictionary data = (IDictionary)dict["data"];
                        var res = UserMetaGameTodo.Parse(data);
                        CurrentTodoList = res;

                        callback(res);
                    }
                    else
                    {
                        callback(null);
                    }
                }
                else
                {
                    callback(null);
                }
            }
            else
            {
                callback(null);
            }
        }, false, false);
    }

    public static void ChangeUserMetaGameTodoItem(long todoItemId, long selectedType, long priceCoins, Action<UserMetaGameCompleteTodoResult> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("i", todoItemId + string.Empty);

        // selectedType and priceCoins travel as iv and ivc, the same keys
        // CompleteUserMetaGameTodoItem uses.
        parms.Add("iv", selectedType + string.Empty);
        parms.Add("ivc", priceCoins + string.Empty);

        var eventParams = new Dictionary<string, string>();
        eventParams.Add("id", todoItemId + string.Empty);
        eventParams.Add("coins_price", priceCoins + string.Empty);
        eventParams.Add("selected_type", selectedType + string.Empty);
        // MetaGameCurrency.instance must exist before this call, because its star totals are read
        // for the analytics event.
        eventParams.Add("total_stars", MetaGameCurrency.instance.TotalStars + string.Empty);
        eventParams.Add("current_stars", MetaGameCurrency.instance.Stars + string.Empty);
        // The analytics event is logged before the request, so it is recorded even if the change
        // later fails.
        Jallano.LogEvent("changed_item_type", eventParams);

        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "change_todo_item.php", parms, (results) =>
        {
            // The result starts with its default values; Success becomes true only when the
            // reply's success value is true.
            var res = new UserMetaGameCompleteTodoResult();

            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null
                        && dict.Contains("success") && (bool)dict["success"])
                {
                    res.Success = true;
                    // UnknownError is the fallback if reading the code throws; otherwise the
                    // numeric code is cast to the result enum, with an unparsable code becoming
                    // -1.
                    res.Result = UserMetaGameCompleteTodoResultType.UnknownError;

                    try
                    {
                        int resultCode = -1;
                        int.TryParse(dict["code"] + string.Empty, out resultCode);
                        res.Result = (UserMetaGameCompleteTodoResultType)resultCode;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }

            callback(res);
        }, false, false);
    }

    public static void CompleteUserMetaGameTodoItem(UserMetaGameTodoItem ti, long selectedType, long priceCoins, Action<UserMetaGameCompleteTodoResult> callback)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("i", ti.Id + string.Empty);

        parms.Add("iv", selectedType + string.Empty);
        parms.Add("ivc", priceCoins + string.Empty);

        var eventParams = new Dictionary<string, string>();
        eventParams.Add("id", ti.Id + string.Empty);
        // Task id, star price and name come from the passed item, so ti must not be null.
        eventParams.Add("task_id", ti.TaskId + string.Empty);
        eventParams.Add("stars_price", ti.StarsPrice + string.Empty);
        eventParams.Add("coins_price", priceCoins + string.Empty);
        eventParams.Add("name", ti.Name + string.Empty);
        eventParams.Add("selected_type", selectedType + string.Empty);
        eventParams.Add("total_stars", MetaGameCurrency.instance.TotalStars + string.Empty);
        eventParams.Add("current_stars", MetaGameCurrency.instance.Stars + string.Empty);
        // As in ChangeUserMetaGameTodoItem, the event is logged before the server confirms
        // anything.
        Jallano.LogEvent("completed_task", eventParams);


        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "complete_todo.php", parms, (results) =>
        {
            var res = new UserMetaGameCompleteTodoResult();

            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null
                        && dict.Contains("success") && (bool)dict["success"])
                {
                    res.Success = true;
                    res.Result = UserMetaGameCompleteTodoResultType.UnknownError;

                    try
                    {
                        int resultCode = -1;
                        int.TryParse(dict["code"] + string.Empty, out resultCode);
                        // The reply code maps straight onto UserMetaGameCompleteTodoResultType by
                        // its numeric value.
                        res.Result = (UserMetaGameCompleteTodoResultType)resultCode;
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }

            callback(res);
        }, false, false);
    }

    /// <summary>
    /// Opens the Android store listing on every platform.
    /// </summary>
    public static void RateApp()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.ixsavel.wordington");
    }


    #region SOCIALS

    /// <summary>
    /// Sends a push token to the server; the outcome is only logged, with no callback.
    /// </summary>
    public static void SaveFirebaseToken(string token)
    {
        var parms = new Dictionary<string, string>();
        parms.Add("t", token + string.Empty);



        IxsavelWWW.DoPost(IxsavelWWW.API_URL + "save_firebase_token.php", parms, (results) =>
        {
            if (results != null)
            {
                IDictionary dict = (IDictionary)Json.Deserialize(results);
                if (dict != null && dict.Contains("success"))
                {
                    Debug.Log("Successfully saved token");
                }
                else
                {
                    Debug.Log("Failed to save token");
                }
            }
            else
            {
                Debug.Log("Failed to save token");
            }
        }, false, false);
    }

    /// <summary>
    /// Its signature matches the Firebase Messaging token event; every new token is forwarded to
    /// SaveFirebaseToken.
    /// </summary>
    public static void OnTokenReceived(object sender, Firebase.Messaging.TokenReceivedEventArgs e)
    {
        SaveFirebaseToken(e.Token);
    }

    /// <summary>
    /// Only logs the sender of an incoming push message.
    /// </summary>
    public static void OnMessageReceived(object sender, Firebase.Messaging.MessageReceivedEventArgs e)
    {
        UnityEngine.Debug.Log("Received a new message from: " + e.Message.From);
    }

    /// <summary>
    /// Message and url are joined with a single space into one plain-text share.
    /// </summary>
    private static void doShare(string title, string message, string url)
    {
        NativeShare.Share(message + " " + url, title, "text/plain", true, "Share using");
    }

    /// <summary>
    /// Shares a fixed English invite text with the game's link through the native share sheet.
    /// </summary>
    public static void ShareApp(Action<bool> callback)
    {
        string title = "Play Word Memories";
        string message = "Try the new word puzzle game Word Memories!";
        string url = "http://get.puzzle-app.example";
        doShare(title, message, url);
    }

    public static void LikeFacebook()
    {
        if (Instance != null)
        {
            // No app link is given, so the web page is opened directly.
            Instance.OpenAppUrl("https://www.facebook.com/puzzleappgame/", null);
        }
    }

    public static void FollowInstagram()
    {
        if (Instance != null)
        {
            // Tries the Instagram app link first; OpenAppUrl falls back to the web profile if the
            // app was not left.
            Instance.OpenAppUrl("https://www.instagram.com/puzzleappgame", "instagram://user?username=puzzleappgame");
        }
    }

	/// <summary>
	/// Shares a localized help request that includes the level's letters.
	/// </summary>
	public static void ShareLevelHelp(string letters, Action<bool> callback)
	{
		string title = LocalizationManager.GetTranslation("LevelHelpTitle");
		// The [0] placeholder in the translated message is replaced with letters.
		string message = LocalizationManager.GetTranslation("LevelHelpMessage").Replace("[0]", letters);
		string url = "http://get.puzzle-app.example";
		doShare(title, message, url);
	}

    #endregion SOCIALS

    /// <summary>
    /// Sets the current screen name for Firebase Analytics.
    /// </summary>
    public static void LogScreen(string screen)
    {
        FirebaseAnalytics.SetCurrentScreen(screen, null);
    }

    /// <summary>
    /// Maps the runtime platform to the platform code sent by CheckRegistration; for example,
    /// Android gives "ANDROID" and WebGL gives "FACEBOOK".
    /// </summary>
    public static string GetPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return "IOS";

            case RuntimePlatform.Android:
                return "ANDROID";

            case RuntimePlatform.WebGLPlayer:
                return "FACEBOOK";

            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.LinuxEditor:
            case RuntimePlatform.OSXEditor:
                return "EDITOR";

            // Any platform not listed, including desktop players, reports STANDALONE.
            default:
                return "STANDALONE";
        }
    }

    /// <summary>
    /// Reads a local purchase flag whose key is built from IAPTypes.AdFree plus "_Purchased"; only
    /// the value 1 counts as purchased.
    /// </summary>
    public static bool HasAdFree()
    {
        return PlayerPrefs.GetInt(IAPTypes.AdFree + "_Purchased", 0) == 1;
    }

    /// <summary>
    /// Removes the app's Facebook permissions and then logs out; nothing happens when not logged
    /// in.
    /// </summary>
    public static void CompleteLogout() {
        if (FB.IsLoggedIn)
        {
            // LogOut runs inside the DELETE callback, after the request completes, whatever its
            // result.
            FB.API("me/permissions", Facebook.Unity.HttpMethod.DELETE, (apiResult) =>
              {
                  FB.LogOut();
              });
        }
    }
}
