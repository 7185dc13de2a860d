/*
 * Maps one onboarding step from JSON by attribute. Its texts are read through
 * StringSingleOrArrayConverter into a list of strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class OnboardingItem
{
    public OnboardingItem()
    {
    }

    [JsonProperty(PropertyName = "name")]
    public string Name;
    [JsonProperty(PropertyName = "order_no")]
    public int OrderNo;
    [JsonProperty(PropertyName = "onboarding_id")]
    public string OnboardingId;
    [JsonConverter(typeof(StringSingleOrArrayConverter))]
    [JsonProperty(PropertyName = "texts")]
    public List<string> Texts;
}
