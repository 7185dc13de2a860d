/*
 * When enabled without stuckHelp, picks three different random bricks from the spawner's active
 * pool whose canCollideWithLine is set, stores their positions and places this hand on the first.
 * A coroutine then waits half a second, tweens the hand to the second brick and, once that
 * finishes, to the third, each move taking one second with cubic easing.
 */
using System.Collections;
using UnityEngine;

public class HelpHandNew : MonoBehaviour
{
	public bool stuckHelp;

	private int i;

	private int j;

	private int k;

	public Vector3 pos1;

	public Vector3 pos2;

	public Vector3 pos3;

	private void OnEnable()
	{
		if (!stuckHelp)
		{
			// Stops tweens still running on this hand before a new round of moves starts.
			LeanTween.cancel(GetComponent<RectTransform>());
			i = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			GameObject brick1 = GameHandler.Instance.brickSpawner.activePool[i];
			// Keeps drawing random indices until the brick at i can collide with the line.
			for (; !brick1.GetComponent<BrickLetter>().canCollideWithLine; brick1 = GameHandler.Instance.brickSpawner.activePool[i])
			{
				i = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			}
			j = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			GameObject brick2 = GameHandler.Instance.brickSpawner.activePool[j];
			// Re-draws until the brick is eligible and is not the first pick.
			for (; !brick2.GetComponent<BrickLetter>().canCollideWithLine || j == i; brick2 = GameHandler.Instance.brickSpawner.activePool[j])
			{
				j = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			}
			k = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			GameObject brick3 = GameHandler.Instance.brickSpawner.activePool[k];
			for (; !brick3.GetComponent<BrickLetter>().canCollideWithLine || k == i || k == j; brick3 = GameHandler.Instance.brickSpawner.activePool[k])
			{
				k = Random.Range(0, GameHandler.Instance.brickSpawner.activePool.Count);
			}
			pos1 = new Vector3(brick1.transform.position.x, brick1.transform.position.y, brick1.transform.position.z);
			pos2 = new Vector3(brick2.transform.position.x, brick2.transform.position.y, brick2.transform.position.z);
			pos3 = new Vector3(brick3.transform.position.x, brick3.transform.position.y, brick3.transform.position.z);
			base.transform.position = pos1;
			StartCoroutine(Move());
		}
	}

	private IEnumerator Move()
	{
		yield return Yielders.Get(0.5f);
		// The move to pos3 is chained in the completion callback so it starts only after pos2 is
		// reached.
		LeanTween.move(base.gameObject, pos2, 1f).setEaseInOutCubic().setOnComplete((System.Action)delegate
		{
			LeanTween.move(base.gameObject, pos3, 1f).setEaseInOutCubic();
		});
	}

	private void Disable()
	{
		base.gameObject.SetActive(value: false);
	}
}
