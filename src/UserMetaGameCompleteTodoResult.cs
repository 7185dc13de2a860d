/// <summary>
/// Holds the success flag and result type from completing a to-do item.
/// </summary>
public class UserMetaGameCompleteTodoResult
{
    public bool Success;

    public UserMetaGameCompleteTodoResultType Result;

    public UserMetaGameCompleteTodoResult()
    {
    }
}
