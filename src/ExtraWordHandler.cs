/*
 * Holds extra-word counters shared with the popups; SetValues loads them from ewpr.
 */
using UnityEngine;

public class ExtraWordHandler : MonoBehaviour
{
    public ExtraWordProgressResults ewpr;

    public int progressWords;
    public int maxWords = 10;
    public int reward;

    public void SetValues()
    {
        progressWords = ewpr.ProgressWords;

        // This check uses the old maxWords, which is refreshed only afterwards.
        if (progressWords >= maxWords)
        {
            progressWords = 0;
        }

        maxWords = ewpr.MaxWords;
    }
}
