/*
 * Reads one news entry from a dictionary. Text fields become strings and the Unix publication time
 * is converted to local time.
 */
using System;
using System.Collections;

public class NewsResult
{
    public long Id;

    public string Headline;

    public string Body;

    public string ImageUrl;

    public string LinkUrl;

    public DateTime Published;

    public NewsResult()
    {
    }

    public static NewsResult Parse(IDictionary json)
    {
        NewsResult newsResult = new NewsResult();
        long.TryParse(json["id"] + string.Empty, out newsResult.Id);
        newsResult.Headline = json["headline"] + string.Empty;
        newsResult.Body = json["body"] + string.Empty;
        // Image and link stay null, not empty, when the server sends none.
        if (json["image_url"] != null)
        {
            newsResult.ImageUrl = json["image_url"] + string.Empty;
        }
        if (json["link_url"] != null)
        {
            newsResult.LinkUrl = json["link_url"] + string.Empty;
        }
        DateTime localTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // long.Parse throws if published is missing or not an integer, unlike the id, which falls
        // back to 0.
        localTime = localTime.AddSeconds(long.Parse(json["published"] + string.Empty));
        newsResult.Published = localTime.ToLocalTime();
        return newsResult;
    }
}
