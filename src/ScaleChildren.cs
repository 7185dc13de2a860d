/*
 * Start and Update have empty bodies, so this component does nothing at runtime.
 */
using UnityEngine;

public class ScaleChildren : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
