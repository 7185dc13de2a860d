/*
 * Builds the shop item list from a list of dictionaries, one ShopItemResult per entry, in order.
 */
using System.Collections;
using System.Collections.Generic;

public class ShopResults
{
    public IList<ShopItemResult> Items;

    public void ParseJson(IList dataObject)
    {
        // Each call replaces the list rather than adding to it.
        this.Items = new List<ShopItemResult>();
        for (int i = 0; i < dataObject.Count; i++)
        {
            ShopItemResult shopItemResult = new ShopItemResult();
            shopItemResult.ParseJson((IDictionary)dataObject[i]);
            this.Items.Add(shopItemResult);
        }
    }
}
