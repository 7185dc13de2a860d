using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ParseJson replaces Achievements on each call, keeping the server's order.
/// </summary>
public class AchievementsResults
{
    public IList<AchievementResult> Achievements;

    public void ParseJson(IList dataObject)
    {
        this.Achievements = new List<AchievementResult>();
        for (int i = 0; i < dataObject.Count; i++)
        {
            this.Achievements.Add(AchievementResult.Parse((IDictionary)dataObject[i]));
        }
    }
}
