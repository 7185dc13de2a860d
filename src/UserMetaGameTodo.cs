using System.Collections;
using System.Collections.Generic;

public class UserMetaGameTodo
{
    public IList<UserMetaGameTodoItem> Items;

    public UserMetaGameTodo()
    {
        Items = new List<UserMetaGameTodoItem>();
    }

    public static UserMetaGameTodo Parse(IDictionary json)
    {
        UserMetaGameTodo userMetaGameTodo = new UserMetaGameTodo();

        // Each element must be a dictionary for the cast inside the loop.
        IList list = (IList)json["todos"];

        for (int i = 0; i < list.Count; i++)
        {
            userMetaGameTodo.Items.Add(UserMetaGameTodoItem.Parse((IDictionary)list[i]));
        }

        return userMetaGameTodo;
    }
}
