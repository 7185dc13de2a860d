/*
 * Deactivates its own GameObject on wake, so it starts hidden.
 */
using UnityEngine;

public class InactivateSelf : MonoBehaviour {
    void Awake() {
        gameObject.SetActive(false);
    }
}
