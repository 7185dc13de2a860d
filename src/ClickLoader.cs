/*
 * Shows a loader at the pointer that fills over a given time, reached through the static instance
 * assigned in Awake, so Show and Remove need an awakened ClickLoader. animate fills fg from 0 to 1
 * while cg's alpha rises quadratically, then clears the alpha. Hide stops it early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClickLoader : MonoBehaviour
{
	Coroutine animationRoutine;
	public Canvas canvas;
	public CanvasGroup cg;
	public Image fg;
	public bool animating = false;

	public static void Show(float time) {
		instance.Animate (time);
	}

	public static void Remove() {
		instance.Hide ();
	}

	public static ClickLoader instance = null;

	public void Awake ()
	{
		instance = this;
	}

	public void Hide ()
	{
		animating = false;
		if(animationRoutine !=null)
			StopCoroutine (animationRoutine);
		cg.alpha=0f;
	}
	public void Animate (float time)
	{
		animationRoutine = StartCoroutine (animate (time));
	}

	public IEnumerator animate (float time)
	{
		animating=true;
		Vector2 pos;
		// The mouse screen point becomes canvas-local coordinates and then world space, and the
		// loader sits 1 unit above it.
		RectTransformUtility.ScreenPointToLocalPointInRectangle (canvas.transform as RectTransform, Input.mousePosition, canvas.worldCamera, out pos);
		float offset = 1f;
		transform.position = canvas.transform.TransformPoint (pos);
		this.transform.position += new Vector3 (0f, offset, 0f);
		float lerpTime = time;
		float currentLerpTime = 0f;
		while (animating) {
			currentLerpTime += Time.deltaTime;

			if (currentLerpTime > lerpTime) {

				currentLerpTime = lerpTime;
			}

			float perc = currentLerpTime / lerpTime;
			// Alpha reaches 1 at 0.2 s before the end. With time 1, at 0.4 s the fill is 0.4 and
			// the alpha is (0.4/0.8)² = 0.25.
			float percCg = currentLerpTime / (lerpTime - 0.2f);
			fg.fillAmount = perc;
			percCg *= percCg;
			cg.alpha = percCg;

			if (perc >= 1f) {
				animating = false;
			}
			yield return null;
		}
		cg.alpha = 0f;

	}
}
