/*
 * Places one clue letter per use, walking through the unsolved words in turn. Show raises the
 * shared isShowingBooster flag and starts Spawn. Spawn picks the next word whose row isn't full of
 * clues, takes that row's first empty slot, and flies a brick there from the clue button. When the
 * scale tween finishes, it clears the flag, saves progress and brings the UI back. CanUseBooster
 * reports whether any answer slot is still empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class ClueBooster : Booster
{
    /// <summary>
    /// Index of the last word used; -1 makes the first search start at word 0.
    /// </summary>
    private int lastIndex = -1;

    public override void Show()
    {
        base.Show();
        isShowingBooster = true;
        StartCoroutine(Spawn());
    }

    public IEnumerator Spawn()
    {

        string[] wordArray = (string[])handler.activeWords.Clone();


        for (int i = 0; i < handler.completedWords.Length; i++)
        {
            if (wordArray[i] == handler.completedWords[i])
            {
                wordArray[i] = "";
            }

        }

        string wordString = "";
        int potentialIndex = lastIndex + 1;
        if (potentialIndex >= wordArray.Length)
        {
            potentialIndex = 0;
        }
        wordString = wordArray[potentialIndex];
        // The search budget is five passes over the word list, so 4 words allow 20 further
        // lookups.
        int tries = wordArray.Length * 5;

        AnswerWord aw = handler.answerSpawner.GetRowFromLength(wordString.Length, wordString);

        if (aw != null)
        {
            if (aw.FullWithClues)
            {
                aw = null;
            }
        }

        while (aw == null)
        {
            potentialIndex++;
            if (potentialIndex >= wordArray.Length)
            {
                potentialIndex = 0;
            }
            wordString = wordArray[potentialIndex];
            tries--;
            aw = handler.answerSpawner.GetRowFromLength(wordString.Length, wordString);

            if (aw != null)
            {
                if (aw.FullWithClues)
                {
                    aw = null;
                }
            }

            if (tries <= 0)
            {
                break;
            }

        }

        // Stored even when the search fails, so the next use starts after the last word tried.
        lastIndex = potentialIndex;

        int index = 0;
        AnswerLetter letter = null;
        AnswerWord chosenWord = aw;
        if (aw == null)
        {
            isShowingBooster = false;
            yield break;
        }

        // Picks the first slot without a brick, from left to right.
        for (int i = 0; i < aw.answerLetters.Count; i++)
        {
            AnswerLetter potentialLetter = aw.answerLetters[i];
            if (potentialLetter.brickLetter == null)
            {
                letter = potentialLetter;
                index = i;
                break;
            }
        }

        if (chosenWord == null)
        {
            isShowingBooster = false;
            yield break;
        }

        PuzzleUIHandler.Instance.MoveUIOut();

        JallanoLog("clue");

        GameObject brick = brickSpawner.GetAvailableBrick();
        BrickLetter bl = brick.GetComponent<BrickLetter>();
        bl.isClue = true;
        bl.canCollideWithLine = false;

        bl.SetParticlesActive(false);
        // The letter comes from the row's own word, at the chosen slot's index.
        bl.Letter = chosenWord.Word.ToCharArray()[index];
        brickSpawner.activePool.Add(brick);
        brick.transform.localPosition = Vector3.zero;

        GameObject clueButton = PuzzleUIHandler.Instance.ClueButtonObject;

        brick.transform.localPosition = new Vector3(0, 0, -1);

        brick.transform.position = new Vector3(clueButton.transform.position.x, clueButton.transform.position.y, brick.transform.position.z);
        brick.transform.localScale = Vector3.zero;


        brick.SetActive(true);
        bl.Alpha = 1.0f;

        letter.brickLetter = bl;
        // Other slots at exactly the same local position as the chosen slot get the same brick, so
        // they count as filled too.
        List<GameObject> activeObjects = handler.answerSpawner.activePool;
        foreach (GameObject go in activeObjects)
        {
            if (go == letter.gameObject)
            {
                continue;
            }
            if (go.transform.localPosition.Equals(letter.transform.localPosition))
            {
                go.GetComponent<AnswerLetter>().brickLetter = bl;
            }
        }
        float originalScale = 0.7f;
        // The target size follows the slot's world scale: a lossy scale of 1.5 gives 1.05, which
        // overshoots to 1.26 before settling.
        float newScale = originalScale * letter.transform.lossyScale.x;
        Vector3 sc = new Vector3(newScale, newScale, newScale);

        LeanTween.rotateLocal(brick, new Vector3(0, 0, 0), 0.4f).setEase(LeanTweenType.easeOutQuad);
        bl.SetParticlesActive(true);
        bl.meshRenderer.material.color = bl.clueColor;

        // The move keeps the brick's z; when it completes, the particles stop and local z is set
        // to -0.01.
        LeanTween.move(brick, new Vector3(letter.transform.position.x, letter.transform.position.y, brick.transform.position.z), 1.4f)
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(delegate ()
            {

                bl.SetParticlesActive(false);
                brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -0.01f);

            });

        // The flag is cleared, progress saved and the UI returned at 1.3 s, when the elastic scale
        // ends, slightly before the 1.4 s move finishes.
        LeanTween.scale(brick, sc * 1.2f, 1.3f).setEase(LeanTweenType.easeOutElastic).setOnComplete(delegate ()
        {
            LeanTween.scale(brick, sc, 0.1f).setEase(LeanTweenType.easeOutQuad).setOnComplete(delegate ()
            {
                
            });
            isShowingBooster = false;

            handler.SaveProgress();

            PuzzleUIHandler.Instance.MoveUIIn();

        });

    }

    public override bool CanUseBooster()
    {
        List<GameObject> activeObjects = handler.answerSpawner.activePool;
        bool hasOne = false;
        // Any slot without a brick makes the result true.
        foreach (GameObject go in activeObjects)
        {
            AnswerLetter letter = go.GetComponent<AnswerLetter>();

            if (letter.brickLetter == null)
            {
                hasOne = true;
            }

        }

        return hasOne;

    }
}
