using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The puzzle scene's owner, and the game's lookup of localised texts.
/// </summary>
public class GameHandler : MonoBehaviour
{
    public static GameHandler Instance;

    void Awake()
    {
        Instance = this;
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
