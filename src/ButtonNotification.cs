/*
 * Shows a notification badge and pulses the glow image. Its grey level ping-pongs between 1 and
 * 0.75 each second, and after a 1 s delay its scale ping-pongs up to 1.1. StopNotification cancels
 * both tweens by id and resets colour and scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonNotification : MonoBehaviour {

	public Image glowImage;
	public GameObject notification;

	/// <summary>
	/// Tween ids are stored so that only these two tweens are cancelled.
	/// </summary>
	private int id;
	private int id0;

	public void ShowNotification() {
		notification.SetActive (true);
		id = LeanTween.value (1f, .75f, 1f).setLoopPingPong().setOnUpdate ((float val) => {

			glowImage.color = new Color (val, val, val, 1);

		}).id;

		id0 = LeanTween.scale (glowImage.gameObject, new Vector3(1.1f,1.1f,1.1f), 1f).setDelay(1f).setLoopPingPong().id;

	}

	void OnDestroy() {
		// Only this button's glow tweens are cancelled, not every tween in the scene.
		LeanTween.cancel (glowImage.gameObject);
		StopNotification ();
	}

	public void StopNotification() {

		notification.SetActive (false);
		LeanTween.cancel (id);
		LeanTween.cancel (id0);
		glowImage.color = new Color (1, 1, 1, 1);
		glowImage.transform.localScale = Vector3.one;
	}
}
