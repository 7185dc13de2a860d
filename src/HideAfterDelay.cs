/*
 * Deactivates the GameObject delay seconds after each enable; a non-positive delay skips this, and
 * disabling cancels the pending hide.
 */
using UnityEngine;

public class HideAfterDelay : MonoBehaviour
{
    public float delay;

    private void OnEnable()
    {
        if (delay > 0)
        {
            Invoke("Hide", delay);
        }
    }

    private void OnDisable()
    {
        CancelInvoke();
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
