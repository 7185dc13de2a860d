/// <summary>
/// Result codes: Success is zero, NotEnoughStars one, NotEnoughCoins two, despite declaration
/// order.
/// </summary>
public enum UserMetaGameCompleteTodoResultType
{
    UnknownError = -1,
    Success = 0,
    NotEnoughCoins = 2,
    NotEnoughStars = 1
}
