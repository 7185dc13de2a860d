/*
 * Reads main menu state from a dictionary: the last news publication time and, when an event
 * object is present, a summary of the running event. The publication time is a Unix timestamp
 * converted to local time. Event fields keep their defaults when no event is given.
 */
using System;
using System.Collections;

public class MainMenuResult
{
    public DateTime LastNewsPublished;

    public bool EventActive;

    public long EventId;

    public float EventPercentCompleted;

    public bool EventClaimed;

    public string IconImageUrl;

    public DateTime EventEnds;

    public MainMenuResult()
    {
    }

    public static MainMenuResult Parse(IDictionary json)
    {
        MainMenuResult mainMenuResult = new MainMenuResult();
        // Unix epoch in UTC, so ToLocalTime below shifts the result by the device's offset. A
        // missing timestamp gives the epoch itself.
        DateTime localTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        long lastNewsPublish = 0L;
        long.TryParse(json["last_news_publish"] + string.Empty, out lastNewsPublish);
        localTime = localTime.AddSeconds(lastNewsPublish);
        mainMenuResult.LastNewsPublished = localTime.ToLocalTime();
        // A missing key and a null value both mean no active event.
        if (json.Contains("event") && json["event"] != null)
        {
            IDictionary dictionary = (IDictionary)json["event"];
            mainMenuResult.EventActive = true;
            mainMenuResult.IconImageUrl = dictionary["icon_image_url"] + string.Empty;
            long.TryParse(dictionary["id"] + string.Empty, out mainMenuResult.EventId);
            long secondsLeft = 0L;
            long.TryParse(dictionary["seconds_left"] + string.Empty, out secondsLeft);
            // complete_percent stays 0 if it is missing or not a float.
            float.TryParse(dictionary["complete_percent"] + string.Empty, out mainMenuResult.EventPercentCompleted);
            // Throws if event_claimed is missing or not an integer. Only 1 counts as claimed.
            mainMenuResult.EventClaimed = int.Parse(dictionary["event_claimed"] + string.Empty) == 1;
            // Local end time counted from the moment of parsing.
            mainMenuResult.EventEnds = DateTime.Now.AddSeconds(secondsLeft);
        }
        else
        {
            mainMenuResult.EventActive = false;
        }
        return mainMenuResult;
    }
}
