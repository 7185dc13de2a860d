/// <summary>
/// Carries a claim's outcome: whether it succeeded, Coins and CoinsGranted.
/// </summary>
public class ClaimAchievementResults
{
    public bool Success;

    public long Coins;

    public long CoinsGranted;
}
