/*
 * Holds user items in a list that is created empty at construction.
 */
using System.Collections.Generic;

public class UserItemsResult
{
    public IList<UserItemResult> Items;

    public UserItemsResult()
    {
        Items = new List<UserItemResult>();
    }
}
