/*
 * Offers a rewarded video that leads to the wheel. The AdsAvailable setter keeps the button, the
 * overlay, the BoosterButton on the same object and the visibility in step. CanUse is true only
 * when ads are available and at least one active answer letter has no brick letter.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RewardedAdsButton : MonoBehaviour {

	public BrickSpawner brickSpawner;
	public Button button;
	public GameObject interactableImage;
	private bool adsAvailable = false;

	public bool AdsAvailable {
		set {
			adsAvailable = value;
			button.interactable = value;
			interactableImage.SetActive (!adsAvailable);
			// RefreshInteractable reads CanUse, so adsAvailable has to be assigned first, as it is
			// above.
			GetComponent<BoosterButton> ().RefreshInteractable();
			// The whole button is hidden while ads are unavailable.
			GetComponent<CanvasGroup>().alpha = value == true ? 1 : 0;
		}
	}

	public void Clicked() {
		PuzzleUIHandler.Instance.MoveUIOut ();
		IxsavelSupersonicManager.Instance.ShowRewardedVideo (RewardType.wheel);

	}

	public void EditorClicked() {
			SceneManager.LoadSceneAsync ("WheelScene", LoadSceneMode.Additive);

	}

	public bool CanUse() {
		if (adsAvailable == false) {
			return false;
		}
		bool one = false;
		// All letters are checked with no early exit. A pool of five with one empty slot returns
		// true.
		foreach (GameObject go in brickSpawner.handler.answerSpawner.activePool) {

			AnswerLetter letter = go.GetComponent<AnswerLetter> ();

			if ((letter.brickLetter == null)) {
				one = true;
			}
		}
		
		return one;
	}
}
