/// <summary>
/// Rooms numbered in declaration order; Error is zero, so an unset value reads Error.
/// </summary>
public enum RoomList
{
    Error,
    Entrance,
    Hallway,
    LivingRoom,
    Kitchen,
    Bathroom,
    LaundryRoom,
    Staircase,
    ParentsBedroom,
    ChildrensBedroom,
    Library,
    Office,
    Attic
}
