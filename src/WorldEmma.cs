using System;
using System.Collections.Generic;
using IsoTools;
using UnityEngine;

/// <summary>
/// The heroine in the house: she is placed on points or walks to them over time, turns to face
/// what she looks at (a positive x scale faces right), and plays one animator trigger at a time.
/// </summary>
public class WorldEmma : MonoBehaviour
{
    public Animator bodyAnimator;
    public IsoObject isoObject;
    [Tooltip("Picked up objects are parented here")]
    public Transform hand;
    public AudioSource voice;
    [Tooltip("Clips indexed by EmmaSound")]
    public AudioClip[] emmaSounds = new AudioClip[0];
    [Tooltip("Clips indexed by StorySound")]
    public AudioClip[] storySounds = new AudioClip[0];
    public float walkSpeed = 10f;
    public float turnTime = 0.2f;

    private bool walking;
    private Vector3 walkTarget;
    private Action onArrived;
    private bool turning;
    private float turnScaleX;
    private float faceScale = 1f;
    private readonly HashSet<string> triggers = new HashSet<string>();

    void Awake()
    {
        if (bodyAnimator == null)
            bodyAnimator = GetComponentInChildren<Animator>();
        if (isoObject == null)
            isoObject = GetComponent<IsoObject>();
        if (voice == null)
            voice = GetComponent<AudioSource>();
        faceScale = Mathf.Abs(Body.localScale.x);
    }

    Transform Body
    {
        get { return bodyAnimator != null ? bodyAnimator.transform : transform; }
    }

    void Update()
    {
        if (walking)
        {
            Vector3 position = transform.position;
            Vector3 target = new Vector3(walkTarget.x, walkTarget.y, position.z);
            Vector3 next = Vector3.MoveTowards(position, target, walkSpeed * Time.deltaTime);
            transform.position = next;
            if (next == target)
            {
                walking = false;
                Action arrived = onArrived;
                onArrived = null;
                if (arrived != null)
                    arrived();
            }
        }

        if (turning)
        {
            Vector3 scale = Body.localScale;
            scale.x = Mathf.MoveTowards(scale.x, turnScaleX, 2f * faceScale / turnTime * Time.deltaTime);
            Body.localScale = scale;
            turning = scale.x != turnScaleX;
        }
    }

    /// <summary>
    /// Stops walking where she is; the pending arrival callback is dropped.
    /// </summary>
    public void StopEmma()
    {
        walking = false;
        onArrived = null;
    }

    /// <summary>
    /// Keeps her own z, which is her sorting depth.
    /// </summary>
    public void SetEmmaPosition(Vector3 position)
    {
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }

    /// <summary>
    /// A new walk replaces the current one and its callback.
    /// </summary>
    public void MoveToPoint(Vector3 point, Action onArrived)
    {
        SmoothLookAt(point);
        walkTarget = point;
        this.onArrived = onArrived;
        walking = true;
    }

    public void LookAt(Vector3 point)
    {
        turning = false;
        Vector3 scale = Body.localScale;
        scale.x = FacingScaleX(point);
        Body.localScale = scale;
    }

    public void SmoothLookAt(Vector3 point)
    {
        turnScaleX = FacingScaleX(point);
        turning = true;
    }

    float FacingScaleX(Vector3 point)
    {
        float dx = point.x - transform.position.x;
        if (dx > 0f)
            return faceScale;
        if (dx < 0f)
            return -faceScale;
        if (turning)
            return turnScaleX;
        return Body.localScale.x < 0f ? -faceScale : faceScale;
    }

    /// <summary>
    /// Resets every trigger set through here before, so only this one is pending.
    /// </summary>
    public void SetSingleTrigger(string trigger)
    {
        if (string.IsNullOrEmpty(trigger))
            return;
        foreach (string other in triggers)
        {
            if (other != trigger)
                bodyAnimator.ResetTrigger(other);
        }
        triggers.Add(trigger);
        bodyAnimator.SetTrigger(trigger);
    }
}
