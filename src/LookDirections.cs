/// <summary>
/// Look directions: Normal is zero and the default, then LookUp and LookDown.
/// </summary>
public enum LookDirections
{
    Normal,
    LookUp,
    LookDown
}
