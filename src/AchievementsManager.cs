using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the user's current achievements and reports solved words to the server as progress on
/// them.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
    public static AchievementsManager Instance;

    public static Action RefreshCallback;
    public static Action<AchievementResult> ProgressCallback;

    private IList<AchievementResult> achievements;
    private bool refreshing;
    private readonly List<KeyValuePair<string, bool>> wordsToLog = new List<KeyValuePair<string, bool>>();

    public IEnumerable<AchievementResult> Achievements
    {
        get { return achievements ?? new List<AchievementResult>(); }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Fetches the current achievements; words solved while they load are logged afterwards.
    /// </summary>
    public void Refresh()
    {
        if (refreshing)
        {
            return;
        }
        refreshing = true;
        WordMemoriesBackend.GetAchievements((success, results) =>
        {
            refreshing = false;
            if (success)
            {
                achievements = results.Achievements;
                if (RefreshCallback != null)
                {
                    RefreshCallback();
                }
            }
            var words = wordsToLog.ToList();
            wordsToLog.Clear();
            if (achievements != null)
            {
                foreach (var word in words)
                {
                    SolvedWord(word.Key, word.Value);
                }
            }
        });
    }

    /// <summary>
    /// Counts one solved word on every open achievement it belongs to; a coin-word achievement only
    /// counts the level's bonus word.
    /// </summary>
    public void SolvedWord(string word, bool isCoinWord)
    {
        if (achievements == null)
        {
            wordsToLog.Add(new KeyValuePair<string, bool>(word, isCoinWord));
            Refresh();
            return;
        }

        foreach (var achievement in achievements.Where(a => !a.Completed && (a.Type != "coin_word" || isCoinWord)).ToList())
        {
            WordMemoriesBackend.LogAchievement(achievement.Id, word, 1, (result) =>
            {
                if (result == null || !result.Success)
                {
                    return;
                }
                achievement.UserCount = result.UserValue;
                achievement.Completed = result.Completed;
                if (ProgressCallback != null)
                {
                    ProgressCallback(achievement);
                }
            });
        }
    }
}
