/*
 * Holds one event and its levels, built by Parse from a dictionary whose "event" object carries
 * the event's own fields and whose "levels" list fills one CurrentLevelResults per entry through
 * ParseEventLevelJson. The end time is fixed at parse time from the server's seconds left and the
 * device clock. NextLevel, EventCompleted and PercentCompleted are computed from Levels on each
 * read, so they follow any later change to the levels' EventCompleted flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EventResult
{
    public long Id;

    public DateTime EventEnds;

    public string EventName;

    public string EventDescription;

    public string EmmaPreText;

    public string EmmaPostText;

    public string PostText;

    public string TargetLink;

    public string TargetLinkText;

    public string IconImageURL;

    public int CompleteReward;

    public int TargetLinkReward;

    public bool EventRewardClaimed;

    public bool EventLinkRewardClaimed;

    /// <summary>
    /// Filled by Parse in server order, and NextLevel depends on that order.
    /// </summary>
    public IList<CurrentLevelResults> Levels;

    /// <summary>
    /// Starts with an empty list so Parse can add to it and the LINQ properties never read null.
    /// </summary>
    public EventResult()
    {
        this.Levels = new List<CurrentLevelResults>();
    }

    public static EventResult Parse(IDictionary json)
    {
        EventResult result = new EventResult();
        IDictionary dictionary = (IDictionary)json["event"];
        // Appending string.Empty turns a null value into an empty string, so a missing id fails
        // TryParse and leaves Id at 0. The same pattern guards every field below.
        long.TryParse(dictionary["id"] + string.Empty, out result.Id);
        result.EventName = dictionary["event_name"] + string.Empty;
        result.EventDescription = dictionary["event_description"] + string.Empty;
        result.EmmaPreText = dictionary["emma_pre_text"] + string.Empty;
        result.EmmaPostText = dictionary["emma_post_text"] + string.Empty;
        result.PostText = dictionary["post_text"] + string.Empty;
        result.TargetLink = dictionary["target_link"] + string.Empty;
        result.TargetLinkText = dictionary["target_link_text"] + string.Empty;
        result.IconImageURL = dictionary["icon_image_url"] + string.Empty;
        long secondsLeft = 0L;
        long.TryParse(dictionary["seconds_left"] + string.Empty, out secondsLeft);
        int.TryParse(dictionary["complete_reward"] + string.Empty, out result.CompleteReward);
        int.TryParse(dictionary["link_reward"] + string.Empty, out result.TargetLinkReward);
        // Unlike the TryParse fields, int.Parse throws if the flag is missing or not an integer.
        // Only the value 1 counts as claimed.
        result.EventRewardClaimed = int.Parse(dictionary["event_claimed"] + string.Empty) == 1;
        result.EventLinkRewardClaimed = int.Parse(dictionary["event_link_claimed"] + string.Empty) == 1;
        // Local end time counted from the moment of parsing. For example, 3600 seconds left read
        // at noon gives 13:00.
        result.EventEnds = DateTime.Now.AddSeconds(secondsLeft);
        IList list = (IList)json["levels"];
        for (int i = 0; i < list.Count; i++)
        {
            CurrentLevelResults currentLevelResults = new CurrentLevelResults();
            // Each entry is cast to IDictionary before the level parses itself from it.
            currentLevelResults.ParseEventLevelJson((IDictionary)list[i]);
            result.Levels.Add(currentLevelResults);
        }
        return result;
    }

    public string TimeLeftString
    {
        get
        {
            return WordMemoriesBackend.GetTimeLeftString(EventEnds);
        }
    }

    public CurrentLevelResults NextLevel
    {
        get
        {
            // Returns the first level not yet completed in list order, or null once every level is
            // done.
            return this.Levels.FirstOrDefault((CurrentLevelResults x) => !x.EventCompleted);
        }
    }

    public bool EventCompleted
    {
        get
        {
            // Also true for an empty level list, because All holds when there is nothing to check.
            return this.Levels.All((CurrentLevelResults x) => x.EventCompleted);
        }
    }

    public float PercentCompleted
    {
        get
        {
            // Gives a fraction, not a percent. For example, 3 of 4 levels done gives 0.75.
            return (float)this.Levels.Count((CurrentLevelResults x) => x.EventCompleted) / (float)this.Levels.Count;
        }
    }
}
