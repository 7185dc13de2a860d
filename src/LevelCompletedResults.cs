/// <summary>
/// Holds coin and score totals, their gains, and the next level.
/// </summary>
public class LevelCompletedResults
{
    public long Coins;

    public long CoinsGained;

    public long Score;

    public long ScoreGained;

    public CurrentLevelResults NextLevel;

    public LevelCompletedResults()
    {
    }
}
