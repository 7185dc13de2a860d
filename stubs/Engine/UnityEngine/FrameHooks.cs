// Stand-in plumbing (no Unity counterpart): keeps the stand-ins' per-frame steps in EnginePlayer.frameStartActions.
using System;

namespace UnityEngine
{
    internal static class FrameHooks
    {
        /// Adds the step once; called again whenever a user of it is made, since EnginePlayer.Reset clears the list.
        internal static void Ensure(Action step)
        {
            if (!EnginePlayer.frameStartActions.Contains(step)) EnginePlayer.frameStartActions.Add(step);
        }
    }
}
