/// <summary>
/// Holds a success flag plus word, progress and maximum word counts.
/// </summary>
public class ExtraWordProgressResults
{
    public bool Success;

    public ExtraWordProgressResults()
    {
    }

    public int Words;
    public int ProgressWords;
    public int MaxWords;
}
