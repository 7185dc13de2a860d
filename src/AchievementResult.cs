using System.Collections;

/// <summary>
/// One achievement goal and the user's progress on it. Type says which solved words count
/// ("word", "coin_word", "long_word").
/// </summary>
public class AchievementResult
{
    public long Id;

    public string Name;

    public string Type;

    public long AchievementCount;

    public long UserCount;

    public bool Completed;

    public bool Claimed;

    public static AchievementResult Parse(IDictionary json)
    {
        AchievementResult result = new AchievementResult();
        long.TryParse(json["id"] + string.Empty, out result.Id);
        result.Name = json["name"] + string.Empty;
        result.Type = json["type"] + string.Empty;
        long.TryParse(json["count"] + string.Empty, out result.AchievementCount);
        long.TryParse(json["user_count"] + string.Empty, out result.UserCount);
        result.Completed = int.Parse(json["completed"] + string.Empty) == 1;
        result.Claimed = int.Parse(json["claimed"] + string.Empty) == 1;
        return result;
    }
}
