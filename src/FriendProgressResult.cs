/*
 * Reads one friend's progress from a dictionary and builds profile picture URLs from the friend's
 * Facebook id. Parse turns missing text into empty strings and numbers that fail to parse into 0.
 */
using System.Collections;

public class FriendProgressResult
{
    public string FacebookId;

    public string Name;

    public long Score;

    public long CompletedLevels;

    public long PackageId;

    public FriendProgressResult()
    {
    }

    public string ImageUrl
    {
        get
        {
            // Delegates to WordMemoriesBackend.GetPictureURL at 50 by 50 rather than to the static
            // helper below.
            return WordMemoriesBackend.GetPictureURL(FacebookId, 50, 50, null);
        }
    }

    /// <summary>
    /// Builds the Graph picture URL for the id and adds width, height, an optional type and
    /// redirect=true as query parameters. With the defaults the query ends in
    /// &amp;width=250&amp;height=250&amp;redirect=true.
    /// </summary>
    public static string GetPictureURL(string facebookID, int width = 250, int height = 250, string type = null)
    {
        string url = string.Format("https://graph.facebook.com/{0}/picture", facebookID);
        string query = "&width=" + width.ToString();
        query += "&height=" + height.ToString();
        query += (type != null) ? ("&type=" + type) : string.Empty;
        query += "&redirect=true";
        if (query != string.Empty)
        {
            url = url + "?g" + query;
        }
        return url;
    }

    public static FriendProgressResult Parse(IDictionary json)
    {
        FriendProgressResult friendProgressResult = new FriendProgressResult();
        friendProgressResult.FacebookId = json["facebook_id"] + string.Empty;
        friendProgressResult.Name = json["name"] + string.Empty;
        // Any number that fails to parse stays 0.
        long.TryParse(json["score"] + string.Empty, out friendProgressResult.Score);
        long.TryParse(json["package_id"] + string.Empty, out friendProgressResult.PackageId);
        long.TryParse(json["completed_levels"] + string.Empty, out friendProgressResult.CompletedLevels);
        return friendProgressResult;
    }
}
