/*
 * Offers the ad-free purchase. Start fetches the product, shows its price on the button and
 * enables clicking only if the product was found. A click shows a loading overlay and starts the
 * purchase. On success it tracks the event, counts the purchase and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NoAdsPopup : MonoBehaviour {
    public CanvasGroup loadingCG;
    public ShopItemResult sir;
    public TextMeshProUGUI buttonText;
    private bool canClick;

    void Start() {
        sir = WordMemoriesBackend.GetAdFreeProduct();
        if (sir != null) {
            SetButtonProperties();
            canClick = true;
        }
    }

    void SetButtonProperties() {
        buttonText.text = sir.Product.PriceText + "";
    }

    public void ClickedPurchase() {

        if (!canClick) {
            return;
        }

        // Prevent spamming while loading.
        canClick = false;

        if (sir == null) {
            return;
        }

        LeanTween.alphaCanvas(loadingCG, 1, 0.2f).setFrom(0);
        loadingCG.blocksRaycasts = true;
        sir.Purchase((bool success) => {
            LeanTween.alphaCanvas(loadingCG, 0, 0.2f).setFrom(0);
            loadingCG.blocksRaycasts = false;
            if (success) {
                Jallano.TrackEvent("bought_adfree_popup", false, false);
                if(PuzzleUIHandler.Instance != null) {
                    Data.Purchases++;
                }

                GetComponent<ClosePopup>().Close();
                GetComponent<ClosePopup>().PlayCenterMenuClosed();
            } else {
                // Within a click, a failed purchase is the only path that re-arms the button. A
                // success leaves it disabled while the popup closes.
                canClick = true;
            }
        });
    }
}
