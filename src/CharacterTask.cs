using System;

namespace Flow
{
    /// <summary>
    /// Inspector data of a WorldEmmaTask's character task (shown when EnableCharacterTask is set);
    /// nothing reads its contents.
    /// </summary>
    [Serializable]
    public class CharacterTask
    {
    }
}
