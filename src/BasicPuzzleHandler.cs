/*
 * Basic layout: OnSpawn spawns answers with the coin word and bricks from the active words.
 */
using UnityEngine;

public class BasicPuzzleHandler : BasePuzzleHandler
{
    public override void OnSpawn()
    {
        answerSpawner.SpawnBasicAnswers(coinWord, activeWords);
        brickSpawner.SpawnBricks(activeWords);
    }
}
