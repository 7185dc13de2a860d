/*
 * Shows one coin pack or the ad-free product in the shop and runs its purchase. ShopPopup passes
 * in a ShopItemResult and the shared loading overlay through UpdateParameters, and ItemClicked
 * does nothing until a result has been stored.
 */
using WordMemories;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class ShopItem : MonoBehaviour
{
	public long amount = 240;
	public TextMeshProUGUI AmountText;
	public TextMeshProUGUI PriceText;

	public RectTransform MostPopular;
	public RectTransform MostValuable;
	public RectTransform MostPosition;

	public TextMeshProUGUI MostPopularText;
	public TextMeshProUGUI MostValuableText;

	public Button Button;
	public Sprite[] AlternativeButtonSprites;
	public Color[] AlternativeTextColors;

	public bool isAdFree;
	
	private CanvasGroup loadingCG;

	private ShopItemResult shopItemResult;

	public void UpdateParameters(ShopItemResult sir, CanvasGroup loadingCG)
	{
		// A null result keeps the previously stored one, but the overlay is replaced either way.
		if(sir != null)
			shopItemResult = sir;
		this.loadingCG = loadingCG;

		if(sir == null && shopItemResult == null)
			return;

		if (shopItemResult.MostPopular)
		{
			MostPopular.position = MostPosition.position;
			if (shopItemResult.TagText != null && shopItemResult.TagText != string.Empty)
				MostPopularText.text = shopItemResult.TagText;
			// If both tags are set, the valuable branch runs last and its button style wins.
			ChangeButtonProperties(true);
		}

		if (shopItemResult.MostValueable)
		{
			MostValuable.position = MostPosition.position;
			if (shopItemResult.TagText != null && shopItemResult.TagText != string.Empty)
				MostValuableText.text = shopItemResult.TagText;
			ChangeButtonProperties(false);
		}

		// The ad-free item keeps its inspector amount and text, and its purchase grants no coins.
		if(!isAdFree)
		{
			AmountText.text = shopItemResult.CoinsText;
			amount = shopItemResult.Coins;
		}

		if (shopItemResult.Product != null)
        {
        	PriceText.text = shopItemResult.Product.PriceText + string.Empty;
        }
        else
        {
        	PriceText.text = "N/A";

        }
    }

    public void ChangeButtonProperties(bool popular)
    {
    	// Needs at least four sprites and two colors: sprite indexes 0 and 1 with color 0 style
    	// the popular item, and 2 and 3 with color 1 style the valuable one.
    	Sprite buttonSprite = AlternativeButtonSprites[popular ? 0 : 2];
    	Sprite buttonOverSprite = AlternativeButtonSprites[popular ? 1 : 3];

    	Button.image.sprite = buttonSprite;

    	SpriteState ss = Button.spriteState;
		ss.pressedSprite = buttonOverSprite;
		Button.spriteState = ss;

		PriceText.color = AlternativeTextColors[popular ? 0 : 1];
    }

    public void ItemClicked()
    {
    	if(shopItemResult == null)
    		return;

    	LeanTween.alphaCanvas(loadingCG, 1, 0.2f).setFrom(0);
    	// Blocking raycasts stops further taps while the purchase is pending, and the callback
    	// releases them whether or not it succeeded.
    	loadingCG.blocksRaycasts = true;

        shopItemResult.Purchase((bool success) => {

        	LeanTween.alphaCanvas(loadingCG, 0, 0.2f).setFrom(0);
    		loadingCG.blocksRaycasts = false;

			if (success)
			{
				if (!isAdFree)
				{
					if (PuzzleUIHandler.Instance != null)
					{
                        // Purchases is counted only when the puzzle UI is present.
                        Data.Purchases++;
                        PuzzleUIHandler.Instance.AddCoins(amount, 1f, 1.2f);
                    }
					else if (UIHandler.Instance != null)
                    {
                        UIHandler.Instance.AddCoins(amount, 1f, 1.2f);
                    }

					AddCoinVisual.instance.AddCoins((int)amount, 8);
				}

			}

		});
    }
}
