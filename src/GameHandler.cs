using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The puzzle scene's owner, and the game's lookup of localised texts.
/// </summary>
public class GameHandler : MonoBehaviour
{
    public static GameHandler Instance;

    public BrickSpawner brickSpawner;
    public BasePuzzleHandler puzzleHandler;

    /// <summary>
    /// A level not from the player's level chain (its picture uses the custom camera).
    /// </summary>
    public bool customLevel;

    /// <summary>
    /// A device that never synced its balances (the puzzle opened first) starts from none and
    /// takes them from the server.
    /// </summary>
    void Awake()
    {
        Instance = this;
        if (!PlayerPrefs.HasKey("COINS") && MetaGameCurrency.instance != null)
        {
            PlayerPrefs.SetString("COINS", "0");
            PlayerPrefs.SetString("STARS", "0");
            MetaGameCurrency.instance.Sync(null, true);
        }
    }

    /// <summary>
    /// The term's text in the current language.
    /// </summary>
    public static string Get(string term)
    {
        return MetaGameManager.GetI2Term(term);
    }

    public static List<string> Geti2Category(string category)
    {
        return MetaGameManager.Geti2Category(category);
    }

    /// <summary>
    /// The level being played.
    /// </summary>
    public ImageInformation activeImageInformation
    {
        get
        {
            return puzzleHandler != null ? puzzleHandler.imageInformation : null;
        }
    }

    public long Coins
    {
        get
        {
            return MetaGameCurrency.instance != null ? MetaGameCurrency.instance.Coins : long.Parse(PlayerPrefs.GetString("COINS", "0"));
        }
        set
        {
            if (MetaGameCurrency.instance != null)
            {
                MetaGameCurrency.instance.Coins = value;
            }
            else
            {
                PlayerPrefs.SetString("COINS", value + string.Empty);
            }
        }
    }

    public long Score
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("SCORE", "0"));
        }
        set
        {
            PlayerPrefs.SetString("SCORE", value + string.Empty);
        }
    }

    /// <summary>
    /// The puzzle tutorial's step; -1 once it is done or skipped.
    /// </summary>
    public int onboardingStep
    {
        get
        {
            return PlayerPrefs.GetInt("ONBOARDING_STEP", 0);
        }
        set
        {
            PlayerPrefs.SetInt("ONBOARDING_STEP", value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Fades the level's answer rows and letter bricks in, once the picture has been shown.
    /// </summary>
    public void ShowAnswersAndBricks()
    {
        if (puzzleHandler == null)
        {
            return;
        }
        puzzleHandler.answerSpawner.FadeInActive(0.5f, null);
        brickSpawner.FadeInActive(0.5f, null);
    }

    public void AddCoins(int amount)
    {
        AddCoins(amount, 1f, 1.2f);
    }

    /// <summary>
    /// Counts the coin display of whichever scene is open up by the amount.
    /// </summary>
    public void AddCoins(long amount, float addTime, float delay)
    {
        if (PuzzleUIHandler.Instance != null)
        {
            PuzzleUIHandler.Instance.AddCoins(amount, addTime, delay);
        }
        else if (UIHandler.Instance != null)
        {
            UIHandler.Instance.AddCoins(amount, addTime, delay);
        }
    }
}
