/*
 * Pulses a CanvasGroup's alpha at 1 + alphaAmp·sin(time·speed), so with the defaults it swings
 * between 0 and 2.
 */
using UnityEngine;

public class AlphaAnim : MonoBehaviour
{
	public float alphaAmp = 1f;
	public float speed = 1f;
	CanvasGroup cg;
	void Start ()
	{
		cg = GetComponent<CanvasGroup> ();
	}
	
	void Update ()
	{
		cg.alpha = (alphaAmp * Mathf.Sin(Time.time * speed)) + 1f;
	}
}
