using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial hand: each enable places it on the first letter brick of answer word wordIndex and
/// glides it over the word's other letters, then hides it until PuzzleOnboarding shows it again.
/// </summary>
public class HelpHandOnboarding : MonoBehaviour
{
    public int wordIndex;
    public BasePuzzleHandler handler;
    public float moveTime = 0.5f;

    private List<Vector3> path = new List<Vector3>();

    private void OnEnable()
    {
        if (handler == null && PuzzleOnboarding.instance != null)
        {
            handler = PuzzleOnboarding.instance.basePuzzleHandler;
        }
        LeanTween.cancel(gameObject);
        path.Clear();
        if (handler == null || handler.activeWords == null || wordIndex < 0 || wordIndex >= handler.activeWords.Length)
        {
            return;
        }

        // The tutorial blocks a word with a leading "5"; the hand shows the plain word.
        string word = handler.activeWords[wordIndex].TrimStart('5');
        List<GameObject> used = new List<GameObject>();
        foreach (char c in word)
        {
            foreach (GameObject brick in handler.brickSpawner.activePool)
            {
                BrickLetter bl = brick.GetComponent<BrickLetter>();
                if (bl.canCollideWithLine && bl.Letter == c && !used.Contains(brick))
                {
                    used.Add(brick);
                    path.Add(brick.transform.position);
                    break;
                }
            }
        }
        if (path.Count == 0)
        {
            return;
        }
        transform.position = path[0];
        StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        yield return Yielders.Get(0.5f);
        for (int i = 1; i < path.Count; i++)
        {
            LeanTween.move(gameObject, path[i], moveTime).setEaseInOutCubic();
            yield return Yielders.Get(moveTime);
        }
        yield return Yielders.Get(0.5f);
        gameObject.SetActive(false);
    }
}
