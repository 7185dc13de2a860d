/*
 * Turns left-mouse presses and releases into "Pressed" and "Released" messages on the object whose
 * collider the cursor ray hits. Presses only reach AlbumPopupLayer within 100 units, while
 * releases hit any layer at any distance. The static CAN_CLICK flag, set true again in Start, lets
 * other code pause both.
 */
using System.Net.Mime;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AlbumCamera : MonoBehaviour
{
	private Camera cam;
	public static bool CAN_CLICK = true;
	private int layerMask;

	void Start()
	{
		cam = GetComponent<Camera>();
		layerMask = LayerMask.GetMask("AlbumPopupLayer");
		CAN_CLICK = true;
	}

	void Update()
	{
		if (!CAN_CLICK)
			return;
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 100, layerMask))
			{
				Transform t = hit.transform;
				if (t != null)
				{
					t.SendMessage("Pressed", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		if (Input.GetMouseButtonUp(0))
		{
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit))
			{
				Transform t = hit.transform;
				if (t != null)
				{
					t.SendMessage("Released", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
}
