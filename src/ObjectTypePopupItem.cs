/*
 * One selectable option in an object-type popup. Selecting it highlights its frame, clears every
 * other item in popup.items and switches the popup's room object to this item's type. It then
 * enables or dims the popup's buy button, depending on whether SetAffordable found enough coins.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ObjectTypePopupItem : MonoBehaviour {

	public Image image;
	public ObjectTypePopup popup;
	public Image frameImage;
    public GameObject coinsFrame;
    public Image coinsImage;
    public GameObject ownsFrame;
    public Color unaffordableColor = Color.white;
    public Color affordableColor = Color.white;

    public int changeCost;
	public bool alreadyOwns;
	private bool selected;

    public int type;

    private bool canBuy = true;

    void Awake() {
		Selected = false;
	}

    /// <summary>
    /// This only ever lowers affordability: canBuy starts true, is set false when coins fall short,
    /// and is not restored here.
    /// </summary>
    public void SetAffordable(long currentCoins) {
        if (currentCoins < changeCost) {
            Color color = coinsImage.color;
            color.a = 0.5f;
            coinsImage.color = color;
            coinsFrame.GetComponentInChildren<TextMeshProUGUI>().color = unaffordableColor;
            canBuy = false;
        }
    }

    public void OnClick () {
        Selected = true;
    }

    public bool Selected {
		get {
            return selected;
		}
		set {
			selected = value;
			frameImage.enabled = value;
            if (selected) {
				foreach (ObjectTypePopupItem item in popup.items) {
					if (!item.Equals(this)) {
						// Setting another item to false does not spread any further, because the
						// selection branch runs only for true.
						item.Selected = false;
					}
				}
                // Change item type here
                StartCoroutine(popup.roomObject.switchToType(type, 0, true, false, false));

                if (canBuy) {
                    popup.buttonCG.alpha = 1;
                    popup.buttonCG.interactable = true;
                } else {
                    popup.buttonCG.alpha = 0.5f;
                    popup.buttonCG.interactable = false;
                }

                popup.clicked = true;
            }
        }
	}
}
