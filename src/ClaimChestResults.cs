/// <summary>
/// Carries a chest claim's outcome: success, coins, and any gained item's details.
/// </summary>
public class ClaimChestResults
{
    public bool Success;

    public long Coins;

    public long CoinsGranted;

    public bool ItemGained;

    public string ItemImageUrl;

    public RoomList ItemRoom;

    public int ItemRoomPosition;
}
