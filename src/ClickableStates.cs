/// <summary>
/// Three states for when something can be clicked; the default, zero, is WhenRoofOff.
/// </summary>
public enum ClickableStates
{
    WhenRoofOff,
    WhenRoofOn,
    Anytime
}
