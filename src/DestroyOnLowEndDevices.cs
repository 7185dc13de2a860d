/*
 * Awake destroys the object when LowEnd is true; LowEnd returns a constant false.
 */
using UnityEngine;

public class DestroyOnLowEndDevices : MonoBehaviour
{
    public static bool LowEnd
    {
        get
        {
            return false;
        }
    }

    void Awake()
    {
        if (LowEnd)
        {
            Destroy(gameObject);
        }
    }
}
