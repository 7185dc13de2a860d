/*
 * One step of the onboarding chain: ShowDialogue fires OnActiveEvent, slides the panel in from x
 * 2000 and, once the slide ends, may show the hand. Word-dependent steps poll completedWords each
 * frame and advance when their word appears there.
 */
using UnityEngine;
using UnityEngine.Events;

public class PuzzleOnboardingDialogue : MonoBehaviour
{
    public PuzzleOnboardingDialogue nextDialogue;

    public GameObject DialogueBG;

    public UnityEvent OnActiveEvent;

    public bool IsWordDependent;
    public int ThisWordIndex;

    public int handWordIndex;

    public bool showHand;

    PuzzleOnboarding onboarding;

    /// <summary>
    /// Set by FinishStep so Update stops polling once the step has advanced.
    /// </summary>
    bool finished;

    public void ShowDialogue(PuzzleOnboarding onboarding)
    {
        gameObject.SetActive(true);
        this.onboarding = onboarding;
        OnActiveEvent.Invoke();

        LeanTween.moveLocalX(DialogueBG, 0, 0.5f).setEase(LeanTweenType.easeInBack).setFrom(2000).setOnComplete(() =>
         {
             if (showHand)
             {
                 onboarding.ShowHand(handWordIndex);
             }
         });
    }


    void Update()
    {
        if (IsWordDependent && finished == false)
        {
            // Compared by exact string, so the word must appear in completedWords in the same form
            // it has in activeWords.
            string thisWord = onboarding.basePuzzleHandler.activeWords[ThisWordIndex];

            foreach (var item in onboarding.basePuzzleHandler.completedWords)
            {
                if (item == thisWord)
                {
                    FinishStep();
                }
            }
        }
    }

    public void FinishStep()
    {
        onboarding.NextDialogue();
        finished = true;
    }
}
