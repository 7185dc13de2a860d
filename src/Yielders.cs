using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cached yield instructions, so waiting the same time again makes no new object.
/// </summary>
public static class Yielders
{
    private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

    public static readonly WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();

    public static WaitForSeconds Get(float seconds)
    {
        WaitForSeconds wait;
        if (!waits.TryGetValue(seconds, out wait))
        {
            wait = new WaitForSeconds(seconds);
            waits.Add(seconds, wait);
        }
        return wait;
    }
}
