// Stand-in for the Facebook SDK for Unity (Facebook.Unity: FB, app events, graph results) and its
// Facebook.MiniJSON.Json, not the SDK: login always succeeds as one local test user (FacebookStandIn),
// the graph calls the game makes answer for that user, app events print one line, callbacks run at once.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>The local test user the stand-in signs in as (a setting; tests may change it).</summary>
    public static class FacebookStandIn
    {
        /// <summary>Facebook id of the test user; the environment variable FB_TEST_USER_ID overrides the default.</summary>
        public static string UserId = Environment.GetEnvironmentVariable("FB_TEST_USER_ID") is string id && id.Length > 0 ? id : "10001";
        public static string FirstName = "Test";
        public static string LastName = "User";
        public static string Email = "test.user@example.com";
        /// <summary>Facebook ids of the test user's friends who play (the server stand-in knows their progress).</summary>
        public static string[] FriendIds = { "10002", "10003", "10004", "10005", "10006", "10007" };

        /// <summary>Forgets initialisation and login (a fresh app start, for tests).</summary>
        public static void Reset() { FB.initialized = false; FB.loggedIn = false; }
    }

    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }
    public interface IGraphResult : IResult { }
    public interface ILoginResult : IResult { }
    public interface IAccessTokenRefreshResult : IResult { }

    class Result : IGraphResult, ILoginResult, IAccessTokenRefreshResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get { return ResultDictionary == null ? null : MiniJSON.Json.Serialize(ResultDictionary); } }
    }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
        public const string ViewedContent = "fb_mobile_content_view";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
        public const string ContentType = "fb_content_type";
        public const string ContentID = "fb_content_id";
    }

    public static class FB
    {
        internal static bool initialized, loggedIn;

        public static bool IsInitialized { get { return initialized; } }
        public static bool IsLoggedIn { get { return loggedIn; } }

        public static void Init(InitDelegate onInitComplete = null)
        {
            initialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// An empty body here, whereas the SDK reports an app activation event to Facebook.
        /// </summary>
        public static void ActivateApp() { }

        /// <summary>
        /// The permissions argument is ignored, whereas the SDK asks the player for those
        /// permissions in a login dialog.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            loggedIn = true;
            Debug.Log("Facebook: logged in as " + FacebookStandIn.FirstName + " " + FacebookStandIn.LastName + " (" + FacebookStandIn.UserId + ")");
            callback?.Invoke(new Result { ResultDictionary = new Dictionary<string, object> { { "user_id", FacebookStandIn.UserId } } });
        }

        public static void LogOut()
        {
            loggedIn = false;
            Debug.Log("Facebook: logged out");
        }

        /// <summary>Answers "me?fields=...", "me/friends..." (FacebookStandIn.FriendIds) and "me/permissions" DELETE (logs out) for the test user.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            var result = new Result();
            string path = query.Split('?')[0].Trim('/');
            if (!loggedIn) result.Error = "An active access token must be used to query information about the current user.";
            else if (path == "me" && method == HttpMethod.GET)
            {
                var user = new Dictionary<string, object>
                {
                    { "id", FacebookStandIn.UserId }, { "first_name", FacebookStandIn.FirstName },
                    { "last_name", FacebookStandIn.LastName }, { "email", FacebookStandIn.Email }
                };
                var fields = FieldsOf(query);
                result.ResultDictionary = fields == null ? user : user.Where(p => p.Key == "id" || fields.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            }
            else if (path == "me/friends" && method == HttpMethod.GET)
                result.ResultDictionary = new Dictionary<string, object> { { "data", FacebookStandIn.FriendIds.Select(id => (object)new Dictionary<string, object> { { "id", id } }).ToList() } };
            else if (path == "me/permissions" && method == HttpMethod.DELETE)
                result.ResultDictionary = new Dictionary<string, object> { { "success", true } };
            else result.Error = "Unsupported graph request: " + method + " " + query;
            callback?.Invoke(result);
        }

        static string[] FieldsOf(string query)
        {
            int q = query.IndexOf('?');
            if (q < 0) return null;
            foreach (var part in query.Substring(q + 1).Split('&'))
                if (part.StartsWith("fields=")) return Uri.UnescapeDataString(part.Substring(7)).Split(',');
            return null;
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string args = parameters == null ? "" : " {" + string.Join(",", parameters.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("Facebook app event: " + logEvent + (valueToSum.HasValue ? " " + valueToSum.Value : "") + args);
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                // No request is sent: the result only mirrors loggedIn, whereas the SDK asks
                // Facebook to refresh the current access token.
                callback?.Invoke(new Result { Error = loggedIn ? null : "No access token", ResultDictionary = new Dictionary<string, object>() });
            }
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>The Facebook SDK's MiniJSON copy: the same as MiniJSON.Json.</summary>
    public static class Json
    {
        public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
        public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
    }
}
