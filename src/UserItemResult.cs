/// <summary>
/// Holds whether an item is owned, plus its room, position and image URL.
/// </summary>
public class UserItemResult
{
    public bool Owned;

    public RoomList Room;

    public int RoomPosition;

    public string ImageUrl;

    public UserItemResult()
    {
    }
}
