/*
 * Reads a meta game progress record from a dictionary: the item, the task and the selected type.
 */
using System.Collections;

public class UserMetaGameProgress
{
    public string ItemId;

    public string TaskId;

    public int SelectedType;

    public UserMetaGameProgress()
    {
    }

    public static UserMetaGameProgress Parse(IDictionary json)
    {
        UserMetaGameProgress userMetaGameProgress = new UserMetaGameProgress();
        userMetaGameProgress.ItemId = (json["item_id"] + string.Empty);
        // TaskId comes from post_task_id. A missing value becomes an empty string.
        userMetaGameProgress.TaskId = (json["post_task_id"] + string.Empty);
        // The selected type stays 0 if it does not parse.
        int.TryParse(json["selected_type"] + string.Empty, out userMetaGameProgress.SelectedType);
        return userMetaGameProgress;
    }
}
