/*
 * Keeps named long counters in PlayerPrefs, each stored as a decimal string under its own key and
 * parsed back with long.Parse, reading 0 when the key is absent. Every setter calls
 * PlayerPrefs.Save, so each assignment is persisted at once. Reset zeroes every counter except
 * EventClues, which only EventReset clears.
 */
using UnityEngine;

public class Data : MonoBehaviour
{
    public static long LevelOpens
    {
        get
        {
            // A string keeps the full long range, which PlayerPrefs.SetInt's 32-bit int cannot
            // hold; a stored string that is not an integer makes long.Parse throw FormatException.
            return long.Parse(PlayerPrefs.GetString("DATA_LEVEL_OPENS", "0"));
        }
        set
        {
            // value + "" turns the long into its decimal text, e.g. 42 becomes "42"; an increment
            // such as LevelOpens++ therefore parses, writes and saves once.
            PlayerPrefs.SetString("DATA_LEVEL_OPENS", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long StartCoins
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_START_COINS", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_START_COINS", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long Shuffles
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_SHUFFLES", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_SHUFFLES", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long Purchases
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_PURCHASES", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_PURCHASES", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long Moves
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_MOVES", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_MOVES", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long EventClues
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_EVENT_CLUES", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_EVENT_CLUES", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long Clues
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_CLUES", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_CLUES", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long StartedLevelFirstTime
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_SLFT", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_SLFT", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long StartedActiveLevelSession
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_SALS", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_SALS", value + "");
            PlayerPrefs.Save();
        }
    }
    public static long CompletedLevel
    {
        get
        {
            return long.Parse(PlayerPrefs.GetString("DATA_CL", "0"));
        }
        set
        {
            PlayerPrefs.SetString("DATA_CL", value + "");
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Clears the event counter alone, leaving every other counter as it is.
    /// </summary>
    public static void EventReset()
    {
        EventClues = 0;
    }

    /// <summary>
    /// Each of the nine assignments saves on its own, so a reset makes nine PlayerPrefs.Save calls.
    /// </summary>
    public static void Reset()
    {
        LevelOpens = 0;
        StartCoins = 0;
        Shuffles = 0;
        Purchases = 0;
        Moves = 0;
        Clues = 0;
        StartedLevelFirstTime = 0;
        StartedActiveLevelSession = 0;
        CompletedLevel = 0;
    }
}
