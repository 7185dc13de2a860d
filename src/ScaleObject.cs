/*
 * Gives its own GameObject a pop feedback with LeanTween. Shrink eases it to 85% of the scale
 * captured in Start, and Expand eases it to 115% and then back to that scale, each leg taking 0.1
 * seconds.
 */
using UnityEngine;
using TMPro;
using DanielLochner.Assets;

public class ScaleObject : MonoBehaviour
{
	public Vector3 originalSize;

	private void Start() 
	{
		// Captured only once, so later scale changes do not become the rest size.
		originalSize = new Vector3(gameObject.transform.localScale.x, gameObject.transform.localScale.y, gameObject.transform.localScale.z);
	}

	public void Shrink()
	{
		LeanTween.scale(gameObject, new Vector3(originalSize.x *.85f, originalSize.y *.85f, originalSize.z*.85f), .1f).setEase(LeanTweenType.easeOutSine);
	}

	public void Expand()
	{
		LeanTween.scale(gameObject, new Vector3(originalSize.x * 1.15f, originalSize.y * 1.15f, originalSize.z * 1.15f), .1f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
			LeanTween.scale(gameObject, new Vector3(originalSize.x, originalSize.y, originalSize.z), .1f).setEase(LeanTweenType.easeInSine);
		});
	}
}
