/*
 * Clicked disables the button, shrinks its container to nothing over 0.2 s and requests a coin
 * video. EditorClicked instead grants 20 coins through the backend and plays the coin visuals only
 * on success.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RewardedAdsCoinsButton : MonoBehaviour
{
	public GameObject ButtonContainer;
	public Button button;
	public GameObject interactableImage;

	public void Clicked ()
	{
		button.interactable=false;
		LeanTween.scale (ButtonContainer, Vector3.zero, 0.2f);
		IxsavelSupersonicManager.Instance.ShowRewardedVideo(RewardType.coins);

	}

	public void EditorClicked() {

		int amount = 20;
		WordMemoriesBackend.AddCoins (amount, (success, ucr) => {
			
			if(success){
				AddCoinVisual.instance.AddCoins(amount);
				PuzzleUIHandler.Instance.AddCoins(amount, 1f, 1.2f);
				
			}
			
		});

	}
}
