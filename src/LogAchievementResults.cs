/// <summary>
/// Holds the success flag, completion flag and user value from logging an achievement.
/// </summary>
public class LogAchievementResults
{
    public LogAchievementResults()
    {
    }

    public bool Success;
    public bool Completed;

    public long UserValue;
}
