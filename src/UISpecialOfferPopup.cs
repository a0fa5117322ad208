using TMPro;

/// <summary>
/// A special offer: its old and new price and its discount; buying uses the offer, closes the popup and refreshes the main screen.
/// </summary>
public class UISpecialOfferPopup : UIPopupWindow
{
	public TMP_Text oldPriceText;
	public TMP_Text newPriceText;
	public TMP_Text percentText;

	public SpecialOffer Offer { get; private set; }

	public void Show(SpecialOffer offer)
	{
		Offer = offer;
		oldPriceText.text = offer.GetLocalizedOldPriceText();
		newPriceText.text = offer.GetLocalizedNewPriceText();
		percentText.text = offer.GetPercentText();
		OpenPopup(null);
	}

	public void OnBuyButtonClick()
	{
		CloseWindow();
		Offer.Use();
		// The offer is paid and granted without a refresh of the screen: the main screen shows the new amounts.
		UIMainController.Instance.GetWindow<UIGameWindow>("GameUI").UpdateElements();
	}
}//EndOfclass
