/*
 * Generates the best crossword for coinWord and activeWords, then spawns their bricks;
 * CrosswordList stores a score, random state and kept CrossedWords.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrosswordHandler : BasePuzzleHandler
{
    public override void OnSpawn()
    {
        answerSpawner.GenerateBestCrossword(coinWord, activeWords);
        brickSpawner.SpawnBricks(activeWords);
    }
}

[System.Serializable]
public class CrosswordList
{
    public float score;
    public List<CrossedWord> CrossWordsToKeep;
    public int randomState;
}
