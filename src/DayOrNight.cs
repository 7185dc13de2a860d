/// <summary>
/// Four time-of-day phases numbered 0 to 3 in declaration order, with NightToDay last.
/// </summary>
public enum DayOrNight
{
    Day,
    Evening,
    Night,
    NightToDay
}
