/*
 * Runs a tutorial as a chain of dialogues shown over a CanvasGroup. ShowOnboarding makes the group
 * visible and clickable, prefixes the first two active words with '5' and shows currentDialogue.
 * Each NextDialogue call slides the current dialogue out, then shows its nextDialogue or, at the
 * end of the chain, hides the group. A pointing hand can be shown for a word index and is
 * reactivated until HideHand. Dialogue events can toggle world clicks through the static
 * RaycastHandler flag and the group's interactivity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzleOnboarding : MonoBehaviour
{
    public static PuzzleOnboarding instance = null;

    public BasePuzzleHandler basePuzzleHandler;

    public PuzzleOnboardingDialogue currentDialogue;

    public HelpHandOnboarding helpHandOnboarding;

    public CanvasGroup cg;

    public int index;

    private bool showingHands;

    private void Awake()
    {
        instance = this;
    }

    public void ShowOnboarding()
    {
        print("ShowOnboarding");

        index = 0;
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;
        DisableFirstWord();
        DisableSecondWord();
        currentDialogue.gameObject.SetActive(true);
        currentDialogue.ShowDialogue(this);
    }

    public void ShowHand(int word)
    {
        showingHands = true;
        helpHandOnboarding.wordIndex = word;
        StartCoroutine("handLoop");
    }

    /// <summary>
    /// Reactivates the hand every 4 seconds while showingHands is set; started by name, so HideHand
    /// stops it at once.
    /// </summary>
    IEnumerator handLoop()
    {
        while (showingHands)
        {
            helpHandOnboarding.gameObject.SetActive(true);
            yield return Yielders.Get(4f);
        }
    }

    public void HideHand()
    {
        StopCoroutine("handLoop");
        showingHands = false;
        helpHandOnboarding.gameObject.SetActive(false);
    }

    public void CompleteOnboarding()
    {
        cg.alpha = 0;
        cg.interactable = false;
        cg.blocksRaycasts = false;
    }


    public void EnableWorldClick()
    {
        RaycastHandler.CAN_CLICK = true;
    }

    public void DisableWorldClick()
    {
        RaycastHandler.CAN_CLICK = false;
    }

    public void DisableClick()
    {
        cg.interactable = false;
    }

    public void EnableClick()
    {
        cg.interactable = true;
    }

    /// <summary>
    /// Prefixes the word with '5'; EnableFirstWord trims all leading '5' characters, so one enable
    /// undoes any number of disables.
    /// </summary>
    public void DisableFirstWord()
    {
        basePuzzleHandler.activeWords[0] = basePuzzleHandler.activeWords[0].Insert(0, "5");
    }

    public void EnableFirstWord()
    {
        basePuzzleHandler.activeWords[0] = basePuzzleHandler.activeWords[0].TrimStart('5');
    }

    public void EnableSecondWord()
    {
        basePuzzleHandler.activeWords[1] = basePuzzleHandler.activeWords[1].TrimStart('5');
    }

    public void DisableSecondWord()
    {
        basePuzzleHandler.activeWords[1] = basePuzzleHandler.activeWords[1].Insert(0, "5");
    }

    public void NextDialogue()
    {
        StartCoroutine(nextDialogueRoutine(currentDialogue));
    }

    IEnumerator nextDialogueRoutine(PuzzleOnboardingDialogue dialog)
    {
        HideHand();
        // Slides the dialogue from x 0 to -2000 over 0.5 s; the matching 0.5 s wait lets it leave
        // the screen before the next one appears.
        LeanTween.moveLocalX(dialog.DialogueBG, -2000, 0.5f).setEase(LeanTweenType.easeInBack).setFrom(0);

        yield return Yielders.Get(0.5f);
        if (dialog.nextDialogue == null)
        {
            CompleteOnboarding();
            yield break;
        }
        dialog.nextDialogue.gameObject.SetActive(true);
        dialog.nextDialogue.ShowDialogue(this);
        dialog.gameObject.SetActive(false);
        // Only reached when a next dialogue exists; after CompleteOnboarding the last dialogue
        // stays current.
        currentDialogue = currentDialogue.nextDialogue;
    }
}
