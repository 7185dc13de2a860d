using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// This class manages how The Hand Popup will behave when showing up.
/// Such as where it should appear, and what interactivity it should have.
/// To use, Call the Show method when you want the popup to Show. Simple.
/// </summary>
public class HandPopup : MonoBehaviour
{
    public static HandPopup instance = null;

    private CanvasGroup cg;
    private Animator animator;
    private Transform targetTransform;
    private Action onClick;
    private bool active;

    void Awake() {
        instance = this;
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        cg = GetComponent<CanvasGroup>();
    }

    public void Show(Transform target, Action onClick, float showDelay=0) {

        targetTransform = target;

        this.onClick = onClick;

        cg.interactable = true;
        cg.blocksRaycasts = true;

        active = true;

        // A positive delay defers placement and the Show trigger, but the popup is already
        // interactive and active at once.
        if (showDelay > 0) {
            StartCoroutine(ShowWithDelay(showDelay));
        } else {
            Place();
            animator.SetTrigger("Show");
        }
    }

    public IEnumerator ShowWithDelay(float showDelay) {

        yield return Yielders.Get(showDelay);

        // The popup may have been clicked or hidden during the wait; without this check a stale
        // Show trigger would fire after it was dismissed.
        if (!active) {
            yield break;
        }

        Place();
        animator.SetTrigger("Show");
    }

    public void Show(Transform target, float time, Action onTime, Action onClick) {
        targetTransform = target;

        this.onClick = onClick;

        cg.interactable = true;
        cg.blocksRaycasts = true;
    }

    /// <summary>
    /// Runs the pending click action only if the popup is still active, so calling it twice never
    /// fires onClick twice.
    /// </summary>
    public void EnsureComplete() {

        if (!active) {
            return;
        }

        OnClick();
    }

    public void Place() {
        // Z is forced to 0 so the hand follows the target's x and y without taking its depth.
        this.transform.position = new Vector3(targetTransform.position.x, targetTransform.position.y, 0);
    }

    public void Hide() {
        print("borde hidea");
        animator.SetTrigger("Hide");
        active = false;
    }

    public void OnClick() {
        print("nu");
        // Guards against a second click while the Hide animation plays; raycasts are turned off
        // first so the callback runs once.
        if (!active) return;
        cg.interactable = false;
        cg.blocksRaycasts = false;
        if (onClick != null)
            onClick();

        Hide();
    }
}
