// Stand-in for the Firebase SDK for Unity (Firebase.Analytics, Firebase.Messaging), not the SDK:
// analytics prints one line a screen; messaging hands each new token handler this install's token at
// once (as the SDK does once registered), hands a refreshed token to every handler when RefreshToken is called
// and raises messages only when Deliver is called.
using UnityEngine;

namespace Firebase
{
    /// <summary>Makes the namespace Firebase exist for the game's `using Firebase;`.</summary>
    internal static class NamespaceMarker { }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("Firebase screen: " + screenName + (screenClass == null ? "" : " (" + screenClass + ")"));
        }
    }
}

namespace Firebase.Messaging
{
    public sealed class FirebaseMessage
    {
        public string From { get; set; }
    }

    public sealed class MessageReceivedEventArgs : System.EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class TokenReceivedEventArgs : System.EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>This install's registration token (a setting; one per run of the process).</summary>
        public static string StandInToken = "fcm-" + System.Guid.NewGuid().ToString("N").Substring(0, 16);

        static System.EventHandler<TokenReceivedEventArgs> tokenReceived;

        /// <summary>A handler added gets the current token at once.</summary>
        public static event System.EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add { tokenReceived += value; Debug.Log("Firebase messaging: token " + StandInToken); value(null, new TokenReceivedEventArgs(StandInToken)); }
            remove { tokenReceived -= value; }
        }

        public static event System.EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>A push message arriving from the sender (the host or a test sends it).</summary>
        public static void Deliver(string from)
        {
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs(new FirebaseMessage { From = from }));
        }

        /// <summary>The SDK refreshes this install's token and hands it to every handler (a test refreshes it).</summary>
        public static void RefreshToken(string token)
        {
            StandInToken = token;
            tokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        }

        /// <summary>Forgets the handlers (a fresh app start, for tests).</summary>
        public static void Reset() { tokenReceived = null; MessageReceived = null; }
    }
}
