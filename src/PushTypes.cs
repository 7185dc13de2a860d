/// <summary>
/// Push categories with explicit codes 1 to 3, so zero matches no member.
/// </summary>
public enum PushTypes
{
    Chests = 1,
    DailyReminder = 2,
    Other = 3
}
