/*
 * Destroys its GameObject on the count-th Update, or on the first when count is at most 1.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public int count = 0;

    void Update()
    {
        count--;
        if (count < 1)
        {
            Object.Destroy(gameObject);
        }
    }
}
