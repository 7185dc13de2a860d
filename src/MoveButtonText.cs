/*
 * Pushes a button's label down by moveDistance while it is pressed and puts it back on release.
 * While the pointer is held, leaving the button lifts the label and coming back presses it again.
 * All moves are relative to the local position captured in Start. With moveFirstChild set, the
 * first child replaces objectToMove, so that child must exist.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoveButtonText : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
{

	public Transform objectToMove;
	public float moveDistance = 7f;
	public bool moveFirstChild = true;

	Vector3 startPos;
	Button button;
	/// <summary>
	/// This is true from a press until its release, and it lets enter and exit tell a held press
	/// from a hover.
	/// </summary>
	bool down = false;
	void Start ()
	{
		button = GetComponent<Button> ();
		if (moveFirstChild == true)
			objectToMove = transform.GetChild (0);
		// Moving objectToMove elsewhere after Start is overwritten by the next pointer event.
		startPos = objectToMove.transform.localPosition;
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// Non-interactable buttons skip the handlers, except the release of a press that is down,
		// so disabling a button while it is pressed still puts the label back.
		if(!button.IsInteractable())
			return;
		
		objectToMove.transform.localPosition = new Vector3 (startPos.x, startPos.y - moveDistance, startPos.z);
		down = true;
	}

	public void OnPointerUp (PointerEventData eventData)
	{	
		if(!button.IsInteractable() && !down)
			return;
		objectToMove.transform.localPosition = new Vector3 (startPos.x, startPos.y, startPos.z);
		down = false;
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		if(!button.IsInteractable())
			return;
		// Re-entering presses the label again only while the press is still held.
		if (down == true)
			objectToMove.transform.localPosition = new Vector3 (startPos.x, startPos.y - moveDistance, startPos.z);
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		if(!button.IsInteractable())
			return;
		if (down == true)
			objectToMove.transform.localPosition = new Vector3 (startPos.x, startPos.y, startPos.z);
	}
}
