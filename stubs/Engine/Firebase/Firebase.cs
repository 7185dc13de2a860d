// Stand-in for the Firebase SDK for Unity (Firebase.Analytics, Firebase.Messaging), not the SDK:
// analytics prints one line a screen; messaging only declares the message event arguments.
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
}
