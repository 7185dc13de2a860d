/*
 * The bomb booster plays its sound, turns off every active brick's clue flag and unlinks every
 * answer letter from its brick. It then starts one staggered coroutine per unanswered letter.
 * Duplicate letters just hide their brick; the others launch a flower toward the answer slot, and
 * when that flower is destroyed the brick pops into the slot with particles. Every finished letter
 * bumps a shared counter, and once the counter reaches the unanswered count, slowFinish marks all
 * words complete, saves, and triggers the win check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombBooster : Booster
{
    public GameObject flowerObject;
    public GameObject particleObject;
    public Camera cam;
    AudioSource source;
    /// <summary>
    /// Incremented by Spawn (duplicates) and by each flower's destroyed callback, and compared
    /// against flowersToComplete.
    /// </summary>
    int completedFlowers;
    int flowersToComplete;

    void Start()
    {
        source = GetComponent<AudioSource>();
    }

    public override void Show()
    {
        base.Show();
        Booster.isShowingBooster = true;

        source.Play();

        JallanoLog("bomb");

        foreach (GameObject brickObject in brickSpawner.activePool)
        {
            BrickLetter brickLetter = brickObject.GetComponent<BrickLetter>();
            brickLetter.isClue = false;
        }

        foreach (GameObject answerObject in answerSpawner.activePool)
        {
            AnswerLetter answerLetter = answerObject.GetComponent<AnswerLetter>();
            answerLetter.brickLetter = null;
        }

        int totalLetters = 0;
        foreach (string word in GetWordArray())
        {
            foreach (char letter in word)
            {
                totalLetters++;
            }
        }
        flowersToComplete = totalLetters;

        completedFlowers = 0;

        List<AnswerLetterInfo> unansweredLetters = GetUnansweredLetters();
        flowersToComplete = unansweredLetters.Count;
        // With no unanswered letters no Spawn coroutine runs, so the counter could never reach the
        // target; finishing is started here instead.
        if (flowersToComplete == 0)
        {
            StartCoroutine(slowFinish());
        }

        PuzzleUIHandler.Instance.MoveUIOut();

        int count = 0;
        float delay = 0;
        foreach (AnswerLetterInfo ali in unansweredLetters)
        {
            // Stagger is 0.15 s per letter, capped at 0.9 s: letters 0 to 6 start at 0, 0.15 and
            // so on up to 0.9, and the seventh letter onward all start at 0.9 s.
            delay = count * 0.15f;
            delay = Mathf.Clamp(delay, 0f, 0.9f);
            StartCoroutine(Spawn(ali, delay));

            count++;
        }
    }

    public GameObject SpawnFlower()
    {
        GameObject flower = Instantiate(flowerObject);
        flower.transform.parent = transform;
        flower.transform.localPosition = new Vector3(0, 0, -1);
        flower.transform.localScale = new Vector3(0, 0, 0.001f);
        return flower;
    }

    public GameObject SpawnParticles()
    {
        GameObject pObj = Instantiate(particleObject);
        pObj.transform.parent = transform;
        pObj.transform.localPosition = Vector3.zero;
        pObj.transform.localScale = Vector3.one;
        return pObj;
    }

    public IEnumerator Spawn(AnswerLetterInfo ali, float delay)
    {
        yield return Yielders.Get(delay);

        AnswerLetter chosenLetter = ali.AnswerLetter;
        GameObject brick = ali.bl.gameObject;
        BrickLetter bl = ali.bl;

        // Duplicate letters get no flower, but they still count toward flowersToComplete, so they
        // are counted here immediately.
        if (chosenLetter.duplicateLetter)
        {
            completedFlowers++;
            brick.SetActive(false);

            if (completedFlowers >= flowersToComplete)
            {
                StartCoroutine(slowFinish());
            }
            yield break;
        }

        brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -1);
        brick.SetActive(true);
        bl.Alpha = 1f;

        GameObject flower = SpawnFlower();
        flower.GetComponent<BombFlower>().target = chosenLetter.transform;
        flower.SetActive(true);

        // The brick is only moved into the answer slot once the flower reports its destruction, so
        // completion is counted after the animation and not at spawn time.
        flower.GetComponent<BombFlower>().destroyedCallback = () =>
        {
            float animScale = 0.7f;
            // Target size follows the slot's world scale, for example a lossyScale.x of 1.5 gives
            // 0.7 × 1.5 = 1.05 on every axis.
            float animS = animScale * chosenLetter.transform.lossyScale.x;
            Vector3 scaleTarget = new Vector3(animS, animS, animS);

            brick.transform.position = new Vector3(chosenLetter.transform.position.x, chosenLetter.transform.position.y, brick.transform.position.z);
            brick.transform.localPosition = new Vector3(brick.transform.localPosition.x, brick.transform.localPosition.y, -0.7f);
            // Starting at zero x/y scale lets the LeanTween call grow the brick to scaleTarget
            // over 0.3 s.
            brick.transform.localScale = new Vector3(0, 0, 1);
            brick.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            brick.SetActive(true);

            LeanTween.scale(brick, scaleTarget, 0.3f);

            GameObject pObj = SpawnParticles();
            pObj.transform.position = brick.transform.position + new Vector3(0, 0, -0.7f);
            pObj.transform.localScale = scaleTarget;
            pObj.SetActive(true);

            completedFlowers++;

            // Whichever completion arrives last starts the finish, whether it comes from a flower
            // callback or a duplicate.
            if (completedFlowers >= flowersToComplete)
            {
                StartCoroutine(slowFinish());
            }
        };
    }

    /// <summary>
    /// The bomb booster is always usable.
    /// </summary>
    public override bool CanUseBooster()
    {
        return true;
    }

    IEnumerator slowFinish()
    {
        // Progress is saved before the 3-second wait. The showing flag is cleared only after it,
        // just before the win check.
        handler.completedWords = handler.activeWords;
        handler.SaveProgress();
        yield return Yielders.Get(3f);
        Booster.isShowingBooster = false;
        brickSpawner.CheckIfWon(false);
    }
}
