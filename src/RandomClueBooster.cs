/*
 * Places a clue letter in a random unfilled slot of a random unsolved word, after a joker
 * animation. Spawn picks a starting word and a starting letter at random. GetAnswerWord and
 * GetAnswerLetter then cycle forward to a usable row and an empty slot. Spawn waits for
 * JokerRoutine to fly the joker to that slot, then pops the brick in place at 0.7 alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RandomClueBooster : Booster
{
    public GameObject jokerObject;
    private bool isShowingClue = false;

    public override void Show()
    {
        base.Show();

        if (!isShowingClue)
        {
            StartCoroutine(Spawn());
        }
    }

    public IEnumerator Spawn()
    {
        string[] wordArray = GetWordArray();


        string wordString = "";
        // The integer Random.Range excludes the upper bound, so the index always falls within the
        // array.
        int wordIndex = UnityEngine.Random.Range(0, wordArray.Length);


        if (wordIndex >= wordArray.Length)
        {
            wordIndex = 0;
        }
        wordString = wordArray[wordIndex];

        // With skipClue false, rows already full of clues are passed over.
        AnswerWord aw = GetAnswerWord(wordArray, wordString, wordIndex, false);

        AnswerLetter chosenLetter = null;
        AnswerWord chosenWord = aw;
        if (chosenWord == null)
        {
            isShowingClue = false;
            yield break;
        }

        int index = UnityEngine.Random.Range(0, chosenWord.answerLetters.Count);
        // The slot search starts at a random index and wraps. With 5 slots, a start at 3 and slots
        // 3 and 4 filled, it lands on 0. index follows the chosen slot, so the letter below
        // matches it.
        AnswerLetter letter = GetAnswerLetter(chosenWord, ref index, false);

        chosenLetter = letter;

        if (chosenWord == null)
        {
            isShowingClue = false;
            yield break;
        }


        JallanoLog("random");

        GameObject brick = brickSpawner.GetAvailableBrick();
        BrickLetter bl = brick.GetComponent<BrickLetter>();
        bl.isClue = true;
        bl.canCollideWithLine = false;

        bl.SetParticlesActive(false);
        bl.Letter = chosenWord.Word.ToCharArray()[index];
        brickSpawner.activePool.Add(brick);
        brick.transform.localPosition = Vector3.zero;

        GameObject clueButton = PuzzleUIHandler.Instance.ClueButtonObject;

        brick.transform.localPosition = new Vector3(0, 0, -1);

        brick.transform.position = new Vector3(clueButton.transform.position.x, clueButton.transform.position.y, brick.transform.position.z);
        // The brick stays inactive at zero scale while the joker plays; yielding the nested
        // coroutine waits for it to finish.
        brick.transform.localScale = Vector3.zero;

        yield return StartCoroutine(JokerRoutine(chosenLetter.transform.position));

        brick.SetActive(true);
        bl.Alpha = 0.7f;

        chosenLetter.brickLetter = bl;
        List<GameObject> activeObjects = handler.answerSpawner.activePool;
        foreach (GameObject go in activeObjects)
        {
            if (go == chosenLetter.gameObject)
            {
                continue;
            }
            // Slots at exactly the chosen slot's local position are linked to the same brick.
            if (go.transform.localPosition.Equals(chosenLetter.transform.localPosition))
            {
                go.GetComponent<AnswerLetter>().brickLetter = bl;
            }
        }
        float originalScale = 0.7f;
        float newScale = originalScale * chosenLetter.transform.lossyScale.x;
        Vector3 sc = new Vector3(newScale, newScale, newScale);
        // The brick is placed directly on the slot rather than flown there. It takes the slot's
        // world x and y, then local z -0.01, zero x and y scale and no rotation, and finally
        // scales up over 0.3 s.
        brick.transform.position = new Vector3(chosenLetter.transform.position.x, chosenLetter.transform.position.y, brick.transform.position.z);

        brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -0.01f);
        brick.transform.localScale = new Vector3(0, 0, 1);
        brick.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        LeanTween.scale(brick, sc, 0.3f);
    }

    IEnumerator JokerRoutine(Vector3 letterPosition)
    {

        GameObject joker = CreateJoker();

        joker.SetActive(true);

        Vector3 pos = new Vector3(letterPosition.x, letterPosition.y, joker.transform.position.z);

        LeanTween.scale(joker, new Vector3(1.0f, 1.0f, 0.001f), 0.15f);

        yield return Yielders.Get(0.15f);

        LeanTween.move(joker, pos, 1.0f);
        yield return Yielders.Get(0.5f);

        // The shrink starts halfway through the 1 s move, so both end together and the joker
        // vanishes as it reaches the slot.
        LeanTween.scale(joker, new Vector3(0.00f, 0.00f, 0.001f), 0.5f);

        yield return Yielders.Get(0.5f);

        Destroy(joker);
    }

    GameObject CreateJoker()
    {
        // The joker is parented to the booster and set at local z -1 with zero x and y scale, so
        // it stays invisible until JokerRoutine scales it.
        GameObject joker = Instantiate(jokerObject);
        joker.transform.parent = this.transform;

        joker.transform.localPosition = new Vector3(0, 0, -1);
        joker.transform.localScale = new Vector3(0, 0, 0.001f);

        return joker;
    }
}
