/*
 * Holds seven serializable animation curves, one for each face control from jaw to smile, so they
 * can be stored and edited wherever the class is used as a field. Each curve starts as a straight
 * line from 0 at time 0 to 100 at time 1.
 */
using UnityEngine;

[System.Serializable]
public class EmmaExpression
{
    public AnimationCurve jawDownCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve openMouthCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve closedMouthCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve shrugCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve blinkCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve gazeCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
    public AnimationCurve smileCurve = new AnimationCurve (new Keyframe(0, 0), new Keyframe(1, 100));
}
