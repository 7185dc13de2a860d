/// <summary>
/// Reward kinds with lowercase names; coins is zero and the default value.
/// </summary>
public enum RewardType
{
    coins,
    wheel
}
