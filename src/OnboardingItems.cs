/*
 * Wraps the onboarding items found under the JSON data key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class OnboardingItems
{
    public OnboardingItems()
    {
    }

    [JsonProperty(PropertyName = "data")]
    public List<OnboardingItem> Items;
}
