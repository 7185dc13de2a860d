/*
 * Holds inspector test settings and a coroutine that waits a tenth of a second, logs a banner when
 * levels is 0, then requests the current level with an empty callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MetaGameTesting : MonoBehaviour
{
    [ConditionalHide("EnableTesting", true)]
    [Tooltip("Enables test funktions")]
    public int Stars;
    public bool EnableTesting;
    public string StartOnLevel;

    private IEnumerator levelTest(int levels = 0, int maxLevels = 5)
    {
        yield return Yielders.Get(0.1f);
        if (levels == 0)
        {
            Debug.Log("\n\nStarting level test, will complete " + maxLevels + " levels");
            Debug.Log("=============================");
        }
            WordMemoriesBackend.GetCurrentLevel((CurrentLevelResults level) =>
            {
            });
        }

}
