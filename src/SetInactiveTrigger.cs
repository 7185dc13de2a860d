/*
 * Deactivates its own game object whenever SetInactive is called.
 */
using UnityEngine;

public class SetInactiveTrigger : MonoBehaviour
{
	public void SetInactive()
	{
		base.gameObject.SetActive(value: false);
	}
}
