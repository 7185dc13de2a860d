/// <summary>
/// Story sound effects where NoSound is zero and the default for unset values.
/// </summary>
public enum StorySound
{
    NoSound,
    CreakingFloor,
    ScaryNight,
    Hammer,
    CleaningWithBroom,
    Rubbing
}
