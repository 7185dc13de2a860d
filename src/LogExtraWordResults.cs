/// <summary>
/// Holds the outcome, reward and word counts from logging an extra word.
/// </summary>
public class LogExtraWordResults
{
    public LogExtraWordResults()
    {
    }

    public bool Success;
    public int ReceivedReward;
    public int Words;
    public int ProgressWords;
}
