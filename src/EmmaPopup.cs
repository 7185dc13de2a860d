/*
 * Shows a speaking character that reads a list of texts one by one through a TextMeshProWriter and
 * picks a pose from a bracketed mood tag in each text. SetSpeechText loads a free-standing list
 * and clears any task binding, so SetTaskProperties must come after it when the popup speaks for a
 * WorldEmmaTask. SlideIn and SlideOut animate the character and fade the dialogue, and Continue
 * advances on clicks once the slide-in ends. When the texts run out, IncreaseIndex completes the
 * bound task, slides out, hides the popup through PopupHandler and disables the button.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EmmaPopup : MonoBehaviour
{
    public TextMeshProUGUI speechText;
    public Button layoutButton;
    public GameObject layoutObj;
    public GameObject emmaObject;
    public GameObject dialogueObject;
    public Vector2 emmaMoveToPosition = new Vector2(-300, -727.7f);
    public Vector2 dialogueMoveToPosition = new Vector2(0, 0);

    public GameObject EmmaThinking, EmmaExplaining, EmmaNormal, EmmaExcited, EmmaDissapointed;

    private Vector3 eMoveToPos;
    private Vector3 dMoveToPos;

    private WorldEmmaTask task;
    private WorldEmmaTaskChain taskChain;

    public int index;
    public string[] texts = new string[0];
    private bool canClick = false;
    private bool active = false;

    public void SetSpeechText(params string[] texts)
    {
        task = null;
        taskChain = null;
        EnableInteractable();

        // A null array keeps the previous texts and index and only re-enables the button.
        if (texts != null)
        {
            this.texts = texts;
            index = 0;
            speechText.text = CheckMood(texts[index]);
            speechText.GetComponent<TextMeshProWriter>().Reset();
            speechText.GetComponent<TextMeshProWriter>().Init();
        }
    }
    void OnEnable()
    {
        speechText.GetComponent<AudioSource>().Play();
    }

    public void SetTaskProperties(WorldEmmaTaskChain chain, WorldEmmaTask task, bool rightSide, Vector3 emmaOffset, Vector3 dialogueOffset)
    {
        this.taskChain = chain;
        this.task = task;

        float xScale = emmaObject.transform.localScale.x;

        // The sign of the x scale mirrors the character: negative on the right side, positive on
        // the left, while y and z take the magnitude, e.g. (-0.8, 0.8, 0.8) with rightSide false
        // becomes (0.8, 0.8, 0.8).
        if (rightSide)
            xScale = -Mathf.Abs(xScale);
        else
            xScale = Mathf.Abs(xScale);

        emmaObject.transform.localScale = new Vector3(xScale, Mathf.Abs(xScale), Mathf.Abs(xScale));

        eMoveToPos = new Vector3(emmaMoveToPosition.x, emmaMoveToPosition.y, 0);
        dMoveToPos = new Vector3(dialogueMoveToPosition.x, dialogueMoveToPosition.y, 0);

        // Targets are the public base positions plus the offsets, e.g. a base of (-300, -727.7)
        // and an offset of (50, 0, 0) gives (-250, -727.7, 0).
        eMoveToPos += emmaOffset;
        dMoveToPos += dialogueOffset;
    }

    public void SlideIn()
    {
        active = true;
        canClick = false;

        // An unmirrored character starts off-screen at x -1037 and a mirrored one at 1037, and
        // SlideOut sends it back to the same side.
        float sx = emmaObject.transform.localScale.x > 0 ? -1037 : 1037;

        // Clicks stay ignored until the 0.5-second horizontal slide completes.
        LeanTween.moveLocalX(emmaObject, eMoveToPos.x, 0.5f).setFrom(sx).setEaseOutSine().setOnComplete(() =>
        {
            canClick = true;
        });
        LeanTween.alphaCanvas(dialogueObject.GetComponent<CanvasGroup>(), 1, 0.3f).setFrom(0);
        LeanTween.moveLocalY(emmaObject, eMoveToPos.y, 0.5f).setFrom(eMoveToPos.y).setEaseOutSine();
    }
    public void SlideOut()
    {
        if (!active)
            return;

        active = false;

        float sx = emmaObject.transform.localScale.x > 0 ? -1037 : 1037;

        LeanTween.moveLocalX(emmaObject, sx, 0.5f).setFrom(eMoveToPos.x).setEaseInSine();
        LeanTween.alphaCanvas(dialogueObject.GetComponent<CanvasGroup>(), 0, 0.3f).setFrom(1);
        LeanTween.moveLocalY(emmaObject, eMoveToPos.y, 0.5f).setFrom(eMoveToPos.y).setEaseInSine();
    }
    /// <summary>
    /// Unlike IncreaseIndex, this hides and slides out without completing the task or disabling the
    /// button.
    /// </summary>
    public void EnsureComplete()
    {
        if (!active)
            return;

        Debug.Log("hidear");
        PopupHandler.Instance.HideEmmaPopup();
        SlideOut();
    }

    /// <summary>
    /// Appends after the existing texts without touching index or the shown text, so the additions
    /// play once the current ones finish.
    /// </summary>
    public void AddSpeechText(params string[] addition)
    {
        System.Collections.Generic.List<string> t = new System.Collections.Generic.List<string>();
        for (int i = 0; i < texts.Length; ++i)
        {
            t.Add(texts[i]);
        }
        for (int i = 0; i < addition.Length; ++i)
        {
            t.Add(addition[i]);
        }
        texts = t.ToArray();
    }

    public void Continue()
    {
        if (!canClick)
            return;

        TextMeshProWriter writer = speechText.GetComponent<TextMeshProWriter>();

        // While the writer's loop flag is set, a click calls CompleteWriting instead of advancing.
        if (writer.loop)
            writer.CompleteWriting();
        else
            IncreaseIndex();
    }

    public void IncreaseIndex()
    {
        ++index;
        if (index < texts.Length)
        {
            speechText.text = CheckMood(texts[index]);
            speechText.GetComponent<TextMeshProWriter>().Reset();
            speechText.GetComponent<TextMeshProWriter>().Init();
            speechText.GetComponent<AudioSource>().Play();
        }
        else
        {
            if (task != null)
            {
                taskChain.IsWaitingOnText = false;
                taskChain.CompleteTask(task);
            }

            SlideOut();
            PopupHandler.Instance.HideEmmaPopup();
            DisableInteractable();
        }
    }

    public string CheckMood(string text)
    {
        // The lazy pattern takes the first bracketed tag, e.g. "[Excited] Great job!" yields
        // "excited" and returns "Great job!"; any later, different tags stay in the text.
        Regex moodMatchRegex = new Regex(@"\[(.+?)\]");
        MatchCollection moodMatches = moodMatchRegex.Matches(text);

        // Hiding all poses first leaves exactly one active after each call.
        SetAllMoodsInactive();

        if (moodMatches.Count > 0)
        {
            string found = moodMatches[0].Groups[1].Value;
            // The tag is matched in lower case and removed as written. An unknown tag shows the
            // normal pose.
            found = found.ToLower();

            if (found == "excited")
                EmmaExcited.SetActive(true);
            else if (found == "dissapointed")
                EmmaDissapointed.SetActive(true);
            else if (found == "explaining")
                EmmaExplaining.SetActive(true);
            else if (found == "thinking")
                EmmaThinking.SetActive(true);
            else
                EmmaNormal.SetActive(true);

            // Replace removes every occurrence of the first tag's exact text, then Trim drops
            // leading and trailing whitespace.
            return text.Replace(moodMatches[0].Value, string.Empty).Trim();
        }
        // Text without a tag shows the normal pose and is returned untrimmed.
        EmmaNormal.SetActive(true);
        return text;
    }

    public void SetAllMoodsInactive()
    {
        EmmaThinking.SetActive(false);
        EmmaExplaining.SetActive(false);
        EmmaNormal.SetActive(false);
        EmmaExcited.SetActive(false);
        EmmaDissapointed.SetActive(false);
    }

    public void DisableInteractable()
    {
        layoutButton.interactable = false;
    }

    public void EnableInteractable()
    {
        layoutButton.interactable = true;
    }
}
