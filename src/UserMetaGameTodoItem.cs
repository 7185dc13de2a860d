/*
 * Represents one meta game to-do item. Parse reads it from a dictionary and SpeechText picks a
 * line based on completion. Complete asks WordMemoriesBackend to finish the item and reduces the
 * backend's answer to a single result type for the caller.
 */
using System;
using System.Collections;

public class UserMetaGameTodoItem
{
    public long Id;

    public int OrderNo;

    public int StarsPrice;

    public bool NewDay;

    public bool Completed;

    public string ItemId;

    public string TaskId;

    public string Name;

    public UserMetaGameTodoItem()
    {
    }

    public string SpeechText
    {
        get
        {
            // The speech line depends only on the Completed flag.
            if (Completed)
            {
                return "Wow, this is awesome!";
            }
            return "Wow, this really need to be taken care of!";
        }
    }

    public static UserMetaGameTodoItem Parse(IDictionary json)
    {
        UserMetaGameTodoItem userMetaGameTodoItem = new UserMetaGameTodoItem();
        long.TryParse(json["id"] + string.Empty, out userMetaGameTodoItem.Id);
        int.TryParse(json["order_no"] + string.Empty, out userMetaGameTodoItem.OrderNo);
        int.TryParse(json["stars_price"] + string.Empty, out userMetaGameTodoItem.StarsPrice);
        // int.Parse throws if new_day or completed is missing or not an integer. Only 1 counts as
        // true.
        userMetaGameTodoItem.NewDay = (int.Parse(json["new_day"] + string.Empty) == 1);
        userMetaGameTodoItem.Completed = (int.Parse(json["completed"] + string.Empty) == 1);
        userMetaGameTodoItem.Name = (json["name"] + string.Empty);
        userMetaGameTodoItem.ItemId = (json["item_id"] + string.Empty);
        // TaskId stays null, not empty, when post_task_id is absent or null, unlike ItemId.
        if (json.Contains("post_task_id") && json["post_task_id"] != null)
        {
            userMetaGameTodoItem.TaskId = (json["post_task_id"] + string.Empty);
        }
        return userMetaGameTodoItem;
    }

    public void Complete(int selectedType, long priceCoins, Action<UserMetaGameCompleteTodoResultType> callback)
    {
        // The callback gets the backend's result type on success and UnknownError otherwise, so
        // callers check just one value.
        WordMemoriesBackend.CompleteUserMetaGameTodoItem(this, selectedType, priceCoins, delegate (UserMetaGameCompleteTodoResult results)
        {
            if (results.Success)
            {
                callback(results.Result);
            }
            else
            {
                callback(UserMetaGameCompleteTodoResultType.UnknownError);
            }
        });
    }
}
