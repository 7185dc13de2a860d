using System.Collections;
using UnityEngine;

/// <summary>
/// The sale popup's clock: its hand turns while the countdown runs (SalePopup starts and stops the
/// coroutine).
/// </summary>
public class ClockRotate : MonoBehaviour
{
    public Transform hand;
    public float degreesPerSecond = 360f;

    public IEnumerator RotateCoroutine()
    {
        Transform target = hand != null ? hand : transform;
        while (true)
        {
            target.Rotate(0f, 0f, -degreesPerSecond * Time.deltaTime);
            yield return null;
        }
    }
}
