/*
 * Closes a popup by re-enabling raycast clicks, dropping its RectTransform from the PopupHandler
 * queue and firing the Animator's "TriggerClose" trigger, either at once or after a coroutine
 * delay; separate methods play close sounds and deactivate, then destroy, the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClosePopup : MonoBehaviour
{
    public bool reenableGlitter = true;

    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void Close(bool raycastClick = true)
    {
        // Passing false leaves RaycastHandler.CAN_CLICK unchanged.
        if(raycastClick == true)
            RaycastHandler.CAN_CLICK = true;

        PopupHandler.Instance.RemovePopupFromQueue(GetComponent<RectTransform>());

        anim.SetTrigger("TriggerClose");
    }

    private void Update()
    {
    }

    /// <summary>
    /// A plain Close() call resolves to this parameterless overload, so CloseDelayCo always
    /// re-enables clicking.
    /// </summary>
    public void Close()
    {
        RaycastHandler.CAN_CLICK = true;

        PopupHandler.Instance.RemovePopupFromQueue(GetComponent<RectTransform>());

        anim.SetTrigger("TriggerClose");
    }

    public void PlayCenterMenuClosed()
    {
        AudioHandler.Instance.PlayCenterMenuCloseSound();
    }

    public void PlayLetterBoxClosed()
    {
        AudioHandler.Instance.PlayLetterBoxClosed();
    }

    public void SetActiveFalse()
    {
        this.gameObject.SetActive(false);
        Destroy(gameObject);
    }

    public void CloseDelay(float delay)
    {
        StartCoroutine(CloseDelayCo(delay));
    }

    public IEnumerator CloseDelayCo(float delay)
    {
        yield return Yielders.Get(delay);

        Close();
    }
}
