/*
 * Spins the object around local z at speed degrees per second and pulses its x and y scale with
 * time.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{

	public float speed = 1f;
	public float scaleAmp = 1f;
	void Update ()
	{
		Vector3 rotation = transform.localRotation.eulerAngles;
		rotation.z += speed * Time.deltaTime;
		transform.localRotation = Quaternion.Euler (rotation);
		Vector3 scale = transform.localScale;
		// With scaleAmp 1 the scale swings between 0 and 2, and z is left unchanged.
		scale.x = scaleAmp * Mathf.Sin (Time.time) + 1f;
		scale.y = scaleAmp * Mathf.Sin (Time.time) + 1f;
		transform.localScale = scale;

	}
}
