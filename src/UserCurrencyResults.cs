/// <summary>
/// Holds the user's coin and score totals.
/// </summary>
public class UserCurrencyResults
{
    public long Coins;

    public long Score;

    public UserCurrencyResults()
    {
    }
}
