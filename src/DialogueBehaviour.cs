/*
 * Steps through an array of dialogue GameObjects, sliding this object out to the left and back in
 * from the right at each change. The flags read are those of each entry's own DialogueBehaviour,
 * not this one's. early fires earlyEvent as an entry appears, Event fires as the entry is left,
 * delay pauses after that, and last ends the advance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class DialogueBehaviour : MonoBehaviour
{
    public bool delay;
    public bool last;
    public bool early;
    public bool ignoreSecondEarly;
    public UnityEvent earlyEvent;
    public UnityEvent Event;
    public GameObject [] dialogue;
    private int i;
    public void ShowDialogue(float showDelay)
    {
         StartCoroutine(SDCoroutine(showDelay));
    }
    public void HideDialogue()
    {
        LeanTween.moveLocalX(gameObject, -2000, 0.25f);
    }
    public IEnumerator SDCoroutine(float showDelay)
    {
        yield return Yielders.Get(showDelay);
        if (dialogue[i].gameObject.GetComponent<DialogueBehaviour>().early)
        {
            dialogue[i].gameObject.GetComponent<DialogueBehaviour>().earlyEvent.Invoke();
        }
        // The slide starts at x 2000 with the object's own y and z, so it enters from the right at
        // its current height.
        LeanTween.moveLocalX(gameObject, 0, 0.25f).setFrom(new Vector3(2000, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z));
        AudioHandler.Instance.PlayTalkSlideInSound();
    }
    public void NextDialogue(float delay = 0)
    {
        StartCoroutine(NextDialogueCoroutine(delay));
    }

    public void ChangeY(float NewY)
    {
        this.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x, NewY, this.gameObject.transform.localPosition.z);
    }

    public IEnumerator NextDialogueCoroutine(float delay)
    {
        LeanTween.moveLocalX(gameObject, -2000, 0.25f);
        // Waiting 0.2 seconds lets most of the 0.25-second slide-out play before the current entry
        // is hidden.
        yield return Yielders.Get(0.2f);
        if (dialogue[i].gameObject.GetComponent<DialogueBehaviour>() != null)
        {
            dialogue[i].gameObject.GetComponent<DialogueBehaviour>().Event.Invoke();
            if (dialogue[i].gameObject.GetComponent<DialogueBehaviour>().delay)
            {
                // The delay argument is used only when the entry being left has its delay flag
                // set.
                yield return Yielders.Get(delay);
            }
        }
        dialogue[i].gameObject.SetActive(false);
        if (!dialogue[i].gameObject.GetComponent<DialogueBehaviour>().last)
        {
            // With last false, the array must hold an entry at i + 1.
            dialogue[i + 1].gameObject.SetActive(true);
            // ignoreSecondEarly skips the early event on this advance only; SDCoroutine still
            // fires it if the entry is current when it runs.
            if (dialogue[i + 1].gameObject.GetComponent<DialogueBehaviour>().early && !dialogue[i + 1].gameObject.GetComponent<DialogueBehaviour>().ignoreSecondEarly)
            {
                dialogue[i + 1].gameObject.GetComponent<DialogueBehaviour>().earlyEvent.Invoke();
            }
         
            i++;
            LeanTween.moveLocalX(gameObject, 0, 0.25f).setFrom(new Vector3 (2000, gameObject.transform.localPosition.y, gameObject.transform.localPosition.z));
        }
    }
}
