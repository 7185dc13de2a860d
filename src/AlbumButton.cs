/*
 * Drives a three-state sprite button through the "Pressed" and "Released" messages that
 * AlbumCamera sends by raycast. Pressed shows the down sprite and fires onPressed, Released fires
 * onReleased only after a press on this same button, and LateUpdate restores the sprites on
 * mouse-up.
 */
using System.Net.Mime;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AlbumButton : MonoBehaviour
{
	public GameObject up;
	public GameObject down;
	public GameObject inactive;

	public UnityEngine.Events.UnityEvent onPressed;
	public UnityEngine.Events.UnityEvent onReleased;

	private bool clicked = false;
	private bool disabled = false;

    /// <summary>
    /// LateUpdate runs after every Update, so AlbumCamera's Released message arrives while clicked
    /// is still true.
    /// </summary>
    void LateUpdate()
    {
		if (clicked && Input.GetMouseButtonUp(0))
        {
			clicked = false;
			up.SetActive(!disabled);
			down.SetActive(false);
        }
    }

	public void Pressed()
    {
		if (disabled)
			return;

		clicked = true;
		up.SetActive(false);
		down.SetActive(true);

		onPressed.Invoke();
	}
	public void Released()
    {
		if(clicked)
			onReleased.Invoke();
	}

	public bool Disabled
    {
        get
        {
			return disabled;
        }
        set
        {
			disabled = value;
			up.SetActive(!value);
			down.SetActive(false);
			inactive.SetActive(value);
		}
    }
}
