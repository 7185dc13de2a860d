/// <summary>
/// Purchase extra: NONE is zero and the default; X2 is one.
/// </summary>
public enum IapExtra
{
    NONE,
    X2
}
