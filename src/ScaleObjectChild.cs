/*
 * Applies the same shrink and expand tweens to a separate child object, still sized from the
 * originalSize this object records in the inherited Start. The property keeps
 * extendedButton.objectToScale pointing at the same child.
 */
using UnityEngine;
using TMPro;
using DanielLochner.Assets;

public class ScaleObjectChild : ScaleObject
{
	public GameObject childToScale;
	public ExtendedButton extendedButton;

	/// <summary>
	/// The base methods are not virtual, so this version runs only when it is called through a
	/// ScaleObjectChild reference.
	/// </summary>
	public void Shrink()
	{
		LeanTween.scale(childToScale, new Vector3(originalSize.x *.85f, originalSize.y *.85f, originalSize.z*.85f), .1f).setEase(LeanTweenType.easeOutSine);
	}

	public void Expand()
	{
		LeanTween.scale(childToScale, new Vector3(originalSize.x * 1.15f, originalSize.y * 1.15f, originalSize.z * 1.15f), .1f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
			LeanTween.scale(childToScale, new Vector3(originalSize.x, originalSize.y, originalSize.z), .1f).setEase(LeanTweenType.easeInSine);
		});
	}

    public GameObject ChildToScale {
        get {
            return childToScale;
        }
        // extendedButton must be assigned before this setter runs, since the setter writes to it.
        set {
			childToScale = value;
			extendedButton.objectToScale = value;
        }
    }
}
