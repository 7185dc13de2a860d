/*
 * Runs a booster button that is either free or paid in coins, with canClick blocking re-entry
 * while tweens or backend calls run. When Cost is 0 or less, one tap invokes onClick. When it is
 * positive, the first tap moves the button to the world origin, scales it up, turns on the filler
 * button, blocks raycasts and then flashes it. The second tap either opens the shop when coins are
 * short, or restores the button, charges the coins through the backend and invokes onClick if the
 * charge succeeds. CancelClick backs out of the enlarged step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class BoosterButton : MonoBehaviour {

    private Animator animator;
	public Button fillerButton;
	public GameObject coinImage;
	public TextMeshProUGUI coinText;
	public GameObject CloseButton;
	public GameObject PopupText;
	public GameObject interactableImage;
	public Booster booster;
	private long cost;

	/// <summary>
	/// The anchored position is captured in Awake, before any tween, so it can be restored after
	/// the enlarged step.
	/// </summary>
	private Vector3 savedAnchoredPos = Vector3.zero;

	[HideInInspector]
	public bool canClick = true;

	public UnityEngine.Events.UnityEvent onClick;
	/// <summary>
	/// This is 0 before the confirm step and 1 once the enlarge tween has finished. The backend
	/// callback and CancelClick reset it.
	/// </summary>
	private int clicks;

	public void Awake () {
		savedAnchoredPos = GetComponent<RectTransform> ().anchoredPosition;
		if (CloseButton != null) {
			
			CloseButton.SetActive (false);
		}
		if (PopupText != null) {
			PopupText.SetActive (false);
		}
	}

	void Start () {
		animator = GetComponent<Animator>();
		// Through the Cost setter this hides the coin icon and text, so the button stays free
		// until Cost is set again.
		Cost = 0;
	}

	public void Clicked() {

		if (!canClick) {
			return;
		}

		if (booster != null) {
			if (booster.CanUseBooster () == false) {
				return;
			}
		}

		// Every early return below sets canClick back to true, or the button would stay locked.
		canClick = false;
		if (Cost <= 0) {

			if (Booster.isShowingBooster) {

				canClick = true;
				return;
			}

			// An enabled filler means the enlarged confirm state is open, so a free click is
			// ignored.
			if (fillerButton.enabled) {

				canClick = true;
				return;
			}

			onClick.Invoke ();
			canClick = true;

		} else {

			if (Booster.isShowingBooster) {

				canClick = true;
				return;
			}

			// Second tap: the button is restored before coins are charged, and onClick only fires
			// after the backend has charged them.
			if (clicks == 1) {
				// When coins are short, clicks stays 1 and the button stays enlarged, so the next
				// tap checks the balance again.
				if (MetaGameCurrency.instance.Coins < cost) {
					PopupHandler.Instance.ShowShopPopup ();
					canClick = true;
				} else {
					
					GetComponent<RectTransform> ().anchoredPosition = savedAnchoredPos;
					this.transform.localScale = Vector3.one;
					fillerButton.enabled = false;
					fillerButton.targetGraphic.enabled = false;
					if (CloseButton != null) {
						CloseButton.SetActive (false);
					}
					if (PopupText != null) {

						PopupText.SetActive (false);
					}
					// Whatever the result, the callback unlocks the button, resets clicks and lets
					// raycasts through again. Only success shows the coin deduction and fires
					// onClick.
					WordMemoriesBackend.AddCoins (-cost, (success, ucr) => {
						
						if (success) {
							PuzzleUIHandler.Instance.AddCoins(-cost, 1f, 0f);
						}
						canClick = true;
						clicks = 0;
						if (success) {
							onClick.Invoke ();
						}
						RaycastHandler.CAN_CLICK = true;
					});

				}


			} else {

				if (fillerButton.enabled) {

					canClick = true;
					return;
				}

				// Raycasts stay blocked until the backend callback or CancelClick restores them.
				RaycastHandler.CAN_CLICK = false;
				fillerButton.enabled = true;
				fillerButton.targetGraphic.enabled = true;
				LeanTween.move (this.gameObject, new Vector3 (0f, 0f, 0f), .15f).setEase(LeanTweenType.easeInOutSine);
				// canClick is set back only when the 0.15 s scale tween finishes, so taps during
				// the tween are ignored.
				LeanTween.scale (this.gameObject, new Vector3 (2.4f, 2.4f, 1), .15f).setEase (LeanTweenType.easeInOutSine).setOnComplete (() => {

					if (CloseButton != null) {
						CloseButton.SetActive (true);
					}
					if (PopupText != null) {

						PopupText.SetActive (true);
					}
					Flash(0f);
					canClick = true;
					clicks++;
				});
			}

		}
	}

	public void Flash(float delay) {
		StartCoroutine (flash (delay));
	}

	public IEnumerator flash(float delay) {
		yield return Yielders.Get (delay);
		// No flash happens while the overlay that marks the button as unusable is showing.
		if (interactableImage != null) {

			if (interactableImage.activeInHierarchy) {

				yield break;
			}
			animator.SetTrigger ("flash");
		} else {

			animator.SetTrigger ("flash");
		}

	}

	public void CancelClick() {
		if (CloseButton != null) {
			CloseButton.SetActive (false);
		}
		if (PopupText != null) {

			PopupText.SetActive (false);
		}
		clicks = 0;
		fillerButton.enabled = false;
		fillerButton.targetGraphic.enabled = false;

		GetComponent<RectTransform> ().anchoredPosition = savedAnchoredPos;
		this.transform.localScale = Vector3.one;
		RaycastHandler.CAN_CLICK = true;
	}

	/// <summary>
	/// Shows interactableImage when the button can't be used. A RewardedAdsButton on the same
	/// object decides this through CanUse; otherwise it depends on the coin balance and
	/// booster.CanUseBooster.
	/// </summary>
	public void RefreshInteractable() {

		RewardedAdsButton rewardedAdsButton = GetComponent<RewardedAdsButton> ();
		if(rewardedAdsButton != null){

			interactableImage.SetActive(!rewardedAdsButton.CanUse());
		} else {

			if (interactableImage == null) {
				return;
			}

			if (booster == null) {
				return;
			}

			// This local hides the canClick field, so the field is left as it is.
			bool canClick = false;
			// A balance equal to the cost is enough, as Clicked accepts it.
			if (MetaGameCurrency.instance.Coins >= Cost && booster.CanUseBooster() == true) {

				canClick = true;
			}

			interactableImage.SetActive(!canClick);
		}

	}

	public long Cost {
		get {
			return cost;
		}
		set {
			cost = value;
			coinText.text = value + "";

			coinImage.SetActive(value > 0);
			coinText.gameObject.SetActive (value > 0);
		}
	}




}
