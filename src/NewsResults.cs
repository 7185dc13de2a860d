/*
 * Collects news entries. News stays null until the first AddNews call.
 */
using System.Collections.Generic;

public class NewsResults
{
    public IList<NewsResult> News;

    public NewsResults()
    {
    }

    public void AddNews(NewsResult n)
    {
        if (News == null)
        {
            News = new List<NewsResult>();
        }
        News.Add(n);
    }
}
