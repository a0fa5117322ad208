using Assets.Scripts.Core;
using SimpleJSON;

/// <summary>
/// An offer sold for real money as the store's product "productId"; it is sold once, so the product's receipt means
/// it is sold out.
/// </summary>
public class StoreSpecialOffer : SpecialOffer
{
	public string ProductId { get; private set; }

	protected override void InitByJSON(JSONNode json)
	{
		base.InitByJSON(json);
		ProductId = json["productId"];
	}

	public bool IsInitialized()
	{
		return IapController.Instance.GetProduct(ProductId) != null;
	}

	public bool IsSoldOut()
	{
		return IsInitialized() && IapController.Instance.GetProduct(ProductId).hasReceipt;
	}

	public override bool IsAvailableOnLocation(SpecialOfferLocation location)
	{
		return base.IsAvailableOnLocation(location) && IsInitialized() && !IsSoldOut();
	}

	public override string GetLocalizedNewPriceText()
	{
		var product = IapController.Instance.GetProduct(ProductId);
		return product != null ? product.metadata.localizedPrice + " " + product.metadata.isoCurrencyCode : string.Empty;
	}

	/// <summary>
	/// The rewards are given once the store has sold the product.
	/// </summary>
	public override void Use()
	{
		IapController.Instance.BuyProduct(ProductId, sold =>
		{
			if (sold)
			{
				RewardsList.ReceiveAllRewards(RewardSourceType.Purchase);
				StorageController.Instance.SaveAll(false);
			}
		});
	}
}//EndOfclass
