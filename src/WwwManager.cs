using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Fetches the player's current level and its picture, keeping the levels fetched so far so a level
/// fetched again reuses its picture.
/// </summary>
public class WwwManager : MonoBehaviour
{
    public static WwwManager Instance;

    public List<ImageInformation> levelBuffer = new List<ImageInformation>();

    /// <summary>
    /// A level to serve once instead of the player's current one (an event's level).
    /// </summary>
    public CurrentLevelResults customLevel;

    /// <summary>
    /// The language levels are fetched in, kept in PlayerPrefs.
    /// </summary>
    public static string LANGUAGE
    {
        get
        {
            return PlayerPrefs.GetString("LANGUAGE", "en");
        }
        set
        {
            PlayerPrefs.SetString("LANGUAGE", value);
        }
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void GetLevel(Action<ImageInformation> callback)
    {
        StartCoroutine(getLevel(callback));
    }

    /// <summary>
    /// No answer from the server counts as no level, so the player is offered the way back.
    /// </summary>
    IEnumerator getLevel(Action<ImageInformation> callback)
    {
        bool loading = true;
        CurrentLevelResults level = null;
        WordMemoriesBackend.GetCurrentLevel((CurrentLevelResults clr) =>
        {
            level = clr;
            loading = false;
        });

        while (loading)
            yield return null;

        if (customLevel != null)
        {
            level = customLevel;
            customLevel = null;
        }

        ImageInformation imageInformation = new ImageInformation();

        if (level == null || level.NoLevel)
        {
            if (level == null)
                Debug.LogError("WwwManager: the current level could not be fetched");
            imageInformation.NoLevel = true;
            callback(imageInformation);
            yield break;
        }

        imageInformation.clr = level;

        ImageInformation buffered = levelBuffer.Find(i => i.clr.LevelId == level.LevelId);
        if (buffered != null && buffered.sprite != null)
        {
            imageInformation.sprite = buffered.sprite;
        }
        else if (!string.IsNullOrEmpty(level.ImageUrl))
        {
            yield return GetSpriteFromURL(level.ImageUrl, (Sprite sprite) => imageInformation.sprite = sprite);
        }

        levelBuffer.Remove(buffered);
        levelBuffer.Add(imageInformation);

        callback(imageInformation);
    }

    /// <summary>
    /// Calls back with null when the download fails.
    /// </summary>
    public IEnumerator GetSpriteFromURL(string url, Action<Sprite> callback)
    {
        if (string.IsNullOrEmpty(url))
        {
            callback(null);
            yield break;
        }

        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();

            Sprite sprite = null;
            if (!uwr.isNetworkError && !uwr.isHttpError)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
                if (texture != null)
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
            else
            {
                Debug.LogWarning("WwwManager: could not download " + url + ": " + uwr.error);
            }

            callback(sprite);
        }
    }
}
