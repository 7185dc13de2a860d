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

    /// <summary>
    /// A completed achievement waits to be claimed.
    /// </summary>
    public bool AchievementClaimable
    {
        get { return Achievements.Any(a => a.Completed && !a.Claimed); }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The scene's achievements load once when it starts.
    /// </summary>
    void Start()
    {
        Refresh();
    }

    /// <summary>
    /// Claims the bonus for the three claimed achievements of the current group; on success the
    /// next group is loaded by the caller's Refresh.
    /// </summary>
    public void ClaimAchievementGroup(Action<ClaimAchievementResults> onDone)
    {
        WordMemoriesBackend.ClaimAchievementGroup((result) =>
        {
            if (result == null)
            {
                result = new ClaimAchievementResults();
            }
            onDone(result);
        });
    }

    // The callbacks are static, so a handler destroyed with its scene stays assigned to them; only
    // a live one is called.
    static bool Alive(Delegate callback)
    {
        return callback != null && (!(callback.Target is UnityEngine.Object) || (UnityEngine.Object)callback.Target != null);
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
                if (Alive(RefreshCallback))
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
                if (Alive(ProgressCallback))
                {
                    ProgressCallback(achievement);
                }
            });
        }
    }
}
