using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Posts form requests to the game server. Every request carries the player's uid once it is known.
/// </summary>
public static class IxsavelWWW
{
    /// <summary>
    /// Base address of the game server, ending in a slash; endpoints are appended to it.
    /// </summary>
    public static string API_URL = "http://127.0.0.1:8080/";

    /// <summary>
    /// onResult gets the answer's body, or null when the request fails (no connection or an HTTP error).
    /// </summary>
    public static void DoPost(string url, Dictionary<string, string> parms, Action<string> onResult, bool logRequest, bool logResult)
    {
        var fields = parms == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parms);
        if (!fields.ContainsKey("uid") && PlayerPrefs.HasKey("uid"))
        {
            fields.Add("uid", PlayerPrefs.GetString("uid"));
        }
        if (logRequest)
        {
            Debug.Log("POST " + url);
        }

        var request = UnityWebRequest.Post(url, fields);
        request.SendWebRequest().completed += (op) =>
        {
            string body = null;
            if (request.result == UnityWebRequest.Result.Success)
            {
                body = request.downloadHandler.text;
            }
            else
            {
                Debug.LogWarning("Request " + url + " failed: " + request.error);
            }
            if (logResult)
            {
                Debug.Log(url + ": " + body);
            }
            request.Dispose();
            if (onResult != null)
            {
                onResult(body);
            }
        };
    }

    public static string CalculateSHA1(string text, Encoding encoding)
    {
        using (var sha1 = SHA1.Create())
        {
            return BitConverter.ToString(sha1.ComputeHash(encoding.GetBytes(text))).Replace("-", string.Empty);
        }
    }
}
