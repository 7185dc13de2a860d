/*
 * Shows its GameObject during a time pass, then hides it and runs the stored callback.
 */
using UnityEngine;
using System;

public class TimePasser : MonoBehaviour
{
    Action latestCallback = null;

    public void RunTimePass(Action callback)
    {
        gameObject.SetActive(true);
        // Only the latest callback is kept; it is never cleared.
        latestCallback = callback;
    }

    public void DoneWithTimePass()
    {
        gameObject.SetActive(false);
        if (latestCallback != null)
        {
            latestCallback();
        }
    }
}
