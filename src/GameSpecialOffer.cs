/*
 * Special offer bought with in-game coins at a price read from JSON. Use tries to spend the coins.
 * On success it grants all rewards, saves and tracks the purchase; otherwise it opens the bank
 * popup, whose callback shows this offer again.
 */
using System;

using Assets.Scripts.Core;

using SimpleJSON;

public class GameSpecialOffer : SpecialOffer
{
    public int PreviousPrice { get; set; }
    public int Price { get; set; }

    protected override void InitByJSON(JSONNode json)
    {
        base.InitByJSON(json);

        // Both prices arrive as strings, and Convert.ToInt32 throws on a non-numeric string.
        PreviousPrice = Convert.ToInt32((string)json["previousPrice"]);
        Price = Convert.ToInt32((string)json["price"]);
    }

    public override string GetLocalizedOldPriceText()
    {
        return PreviousPrice.ToString();
    }

    public override string GetLocalizedNewPriceText()
    {
        return Price.ToString();
    }

    public override void Use()
    {
        if (GameController.Instance.TrySpendCoins(Price, false))
        {
            RewardsList.ReceiveAllRewards(RewardSourceType.Default);
            StorageController.Instance.SaveAll(false);

            //track analythics purchase 
            if (AnalyticsController.HasInstance)
                AnalyticsController.Instance.TrackSpecialOfferPurchase(this);
        }
        else
        {
            var bankPopup = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            bankPopup.OpenPopup(OnBankPopupCallback);
            bankPopup.HideHUDAndShowOnClose();
        }
    }

    private void OnBankPopupCallback(PopupCallbackParameters parameters)
    {
        // Called whatever the popup result, so the offer appears again after the bank popup
        // closes.
        GameController.Instance.SpecialOffers.ShowSpecialOffer(this, default(SourceParameters), true);
    }
}
