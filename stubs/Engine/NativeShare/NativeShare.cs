// Stand-in for the NativeShare device plugin (the 5-argument static Share), not the plugin:
// there is no share sheet here, so sharing prints one line.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("NativeShare: \"" + subject + "\" - " + body + " (" + mimeType + (chooser ? ", chooser \"" + chooserText + "\"" : "") + ")");
    }
}
