/*
 * After waiting its delay, flies StarImage along a Bezier curve to targetTransform while fading in
 * and spinning once. On arrival it plays starsClip, grows to 1.75 scale while fading out over 0.75
 * s, calls onComplete and destroys itself. StarEffect sets delay, target and callbacks right after
 * instantiating, before this Start runs.
 */
using UnityEngine;
using System.Collections;
using System;

public class StarEffectObject : MonoBehaviour
{
    public Transform StarImage;
    public Transform targetTransform;
    public Transform controlPointTransform;
    public CanvasGroup cg;
    public float delay;
    public AudioClip starsClip;

    public Action onComplete;
    public Action onCreated;

    public IEnumerator Start()
    {
        yield return Yielders.Get(delay);

        // The control point is jittered by up to 1 unit left and 0.1 up or down, so stars in one
        // burst take slightly different arcs.
        Vector3 randomControl = controlPointTransform.position + new Vector3(UnityEngine.Random.Range(-1f, 0f), UnityEngine.Random.Range(-0.1f, 0.1f), 0);
        Vector3[] path = { StarImage.position, randomControl, randomControl, targetTransform.position };

        float totalTime = 1;

        LTBezierPath bezier = new LTBezierPath(path);

        if (onCreated != null)
            onCreated();

        LeanTween.alphaCanvas(cg, 1, 0.15f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.move(StarImage.gameObject, bezier, totalTime).setEase(LeanTweenType.easeInOutSine)
        .setOnComplete(delegate {
            AudioHandler.Instance.PlayNewSound(starsClip, 1f, 0f);
            LeanTween.scale(StarImage.gameObject, new Vector3(1.75f, 1.75f, 1.75f), 0.75f).setOnComplete(delegate
            {
                if (onComplete != null)
                    onComplete();

                Destroy(gameObject);
            });

            LeanTween.alphaCanvas(cg, 0, 0.75f);
        });

        LeanTween.rotateAroundLocal(StarImage.gameObject, Vector3.forward, 360, totalTime).setEase(LeanTweenType.easeOutSine);
    }
}
