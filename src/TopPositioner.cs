/*
 * Holds a single iOSPosition value, -51 by default, settable in the inspector.
 */
using UnityEngine;

public class TopPositioner : MonoBehaviour
{
    public float iOSPosition = -51;

    void Awake()
    {
    }
}
