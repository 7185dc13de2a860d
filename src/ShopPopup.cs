/*
 * Loads the shop from the backend each time the popup is enabled, fills the ShopItem components
 * and fades them in. Until the shop arrives the items stay transparent and non-interactive, and if
 * the request fails they stay that way.
 */
using UnityEngine;
using UnityEngine.UI;
using WordMemories;

public class ShopPopup : MonoBehaviour 
{
    public Button adVideoButton;

    public CanvasGroup shopItemsCG;
   
    public CanvasGroup loadingIconCG;

    public GameObject ShopBestValue;
    public GameObject ShopMostPopular;

    public ShopItem[] shopItems;

    public ShopItem adFreeItem;

    public Image fadeImage;

    private void OnEnable()
    {
        shopItemsCG.alpha = 0;
        shopItemsCG.interactable = false;
        ShopBestValue.SetActive(false);
        ShopMostPopular.SetActive(false);

        WordMemoriesBackend.GetShop((bool success, ShopResults sr) =>
        {
            if (success)
            {
                UpdateShopItems(sr);
            }
        });
    }

    public void SetAdAvailability(bool available)
    {
        adVideoButton.interactable = available;
        fadeImage.enabled = !available;
    }

    public void UpdateShopItems(ShopResults sr)
    {
        // sr.Items must hold at least as many entries as shopItems, which are paired with them by
        // index.
        for (int i = 0; i < shopItems.Length; i++)
        {
            shopItems[i].UpdateParameters(sr.Items[i], loadingIconCG);
        }

        adFreeItem.UpdateParameters(WordMemoriesBackend.GetAdFreeProduct(), loadingIconCG);

        shopItemsCG.interactable = true;

        LeanTween.alphaCanvas(shopItemsCG, 1, 1f);

        // The Best Value and Most Popular tags appear only after the loading icon has faded out.
        LeanTween.alphaCanvas(loadingIconCG, 0, 0.3f).setOnComplete(()=>{
            ShopBestValue.SetActive(true);
            ShopMostPopular.SetActive(true);
        });
        loadingIconCG.blocksRaycasts = false;
    }
}
