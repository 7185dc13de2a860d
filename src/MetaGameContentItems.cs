/*
 * Wraps the list of content items found under the JSON data key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class MetaGameContentItems
{
    public MetaGameContentItems()
    {
    }

    [JsonProperty(PropertyName = "data")]
    public List<MetaGameContentItem> Items;
}
