/*
 * Maps one meta game content entry from JSON through Newtonsoft.Json attributes, binding each
 * member to a snake_case key. The four text members go through StringSingleOrArrayConverter into
 * string lists. The ids, order numbers, price and new_day value map directly.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class MetaGameContentItem
{
    public MetaGameContentItem()
    {
    }

    [JsonProperty(PropertyName = "id")]
    public long Id;
    [JsonProperty(PropertyName = "item_id")]
    public string ItemId;
    /// <summary>
    /// Bound to the post_task_id key despite the member's name.
    /// </summary>
    [JsonProperty(PropertyName = "post_task_id")]
    public string TaskId;
    [JsonConverter(typeof(StringSingleOrArrayConverter))]
    [JsonProperty(PropertyName = "pre_text")]
    public List<string> PreTexts { get; set; }
    [JsonConverter(typeof(StringSingleOrArrayConverter))]
    [JsonProperty(PropertyName = "post_text")]
    public List<string> PostTexts { get; set; }
    [JsonConverter(typeof(StringSingleOrArrayConverter))]
    [JsonProperty(PropertyName = "pre_story_text")]
    public List<string> PreStoryTexts { get; set; }
    [JsonConverter(typeof(StringSingleOrArrayConverter))]
    [JsonProperty(PropertyName = "post_story_text")]
    public List<string> PostStoryTexts { get; set; }
    [JsonProperty(PropertyName = "group_order_no")]
    public int GroupOrderNo;
    [JsonProperty(PropertyName = "order_no")]
    public int OrderNo;
    [JsonProperty(PropertyName = "stars_price")]
    public int StarsPrice;
    /// <summary>
    /// Kept as the raw integer from JSON, not turned into a bool.
    /// </summary>
    [JsonProperty(PropertyName = "new_day")]
    public int NewDay;
}
