/// <summary>
/// Campaign actions where None is zero, so the default takes no action.
/// </summary>
public enum JallanoSalesCampaignAction
{
    None,
    IncreaseAds
}
