/// <summary>
/// Object kinds compared with HouseRoomObject.SelectedType. A home item is a fixed part of the
/// house with no variant to choose; HouseRoomObject.Type has no value for it (its values are
/// variant child indices), so HOMEITEM lies outside them and matches no object.
/// </summary>
public static class HouseRoomObjectType
{
    public const HouseRoomObject.Type HOMEITEM = (HouseRoomObject.Type) (-1);
}
