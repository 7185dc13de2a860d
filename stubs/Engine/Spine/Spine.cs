// Stand-in for the Spine runtime for Unity (Spine.AnimationState, TrackEntry; Spine.Unity.SkeletonAnimation),
// not the runtime: no skeleton is animated, so no animation runs and none of the state's events fire.
using UnityEngine;

namespace Spine
{
    public class TrackEntry { }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, Interrupt, End, Dispose, Complete;
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        readonly Spine.AnimationState state = new Spine.AnimationState();
        public Spine.AnimationState AnimationState { get { return state; } }
    }
}
