/*
 * Holds the server's coin and score totals and the time of the last change. They are read from a
 * user info dictionary in which any value that fails to parse becomes 0.
 */
using System;
using System.Collections;

public class ServerSessionResults
{
    public long Coins;

    public long Score;

    public DateTime LastChange;

    public ServerSessionResults(long coins, long score, long unixTimestamp)
    {
        Coins = coins;
        Score = score;
        // Seconds after the Unix epoch, not converted to local time and with an unspecified kind.
        // A value of 0 gives the epoch itself.
        LastChange = new DateTime(1970, 1, 1).AddSeconds(unixTimestamp);
    }

    public static ServerSessionResults Parse(IDictionary userInfo)
    {
        long coins = 0L;
        long score = 0L;
        long unixTimestamp = 0L;
        long.TryParse(userInfo["coins"] + string.Empty, out coins);
        long.TryParse(userInfo["score"] + string.Empty, out score);
        long.TryParse(userInfo["last_change_date"] + string.Empty, out unixTimestamp);
        return new ServerSessionResults(coins, score, unixTimestamp);
    }
}
