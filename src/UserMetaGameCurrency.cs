/*
 * Reads the user's coins, stars and total stars from a dictionary and leaves unparsable values at
 * 0. It derives the current level from total stars.
 */
using System.Collections;

public class UserMetaGameCurrency
{
    public long Coins;

    public long Stars;

    public long TotalStars;

    public UserMetaGameCurrency()
    {
    }

    public long CurrentLevel
    {
        get
        {
            // One above total stars. For example, 0 total gives level 1 and 4 gives level 5.
            return TotalStars + 1L;
        }
    }

    public static UserMetaGameCurrency Parse(IDictionary json)
    {
        UserMetaGameCurrency userMetaGameCurrency = new UserMetaGameCurrency();

        long.TryParse(json["coins"] + string.Empty, out userMetaGameCurrency.Coins);
        long.TryParse(json["stars"] + string.Empty, out userMetaGameCurrency.Stars);
        long.TryParse(json["total_stars"] + string.Empty, out userMetaGameCurrency.TotalStars);

        return userMetaGameCurrency;
    }
}
