using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The real-money store (Unity IAP), set up with the products on sale. A sale the store confirms counts as a deposit
/// for the level reports and goes to analytics.
/// </summary>
public class IapController : MonoSingleton<IapController>, IStoreListener
{
	private IStoreController _store;

	private readonly Dictionary<string, Action<bool>> _purchases = new Dictionary<string, Action<bool>>();

	/// <summary>
	/// Each product is bought once (non-consumable), so the store keeps its receipt.
	/// </summary>
	public void Initialize(IEnumerable<string> productIds)
	{
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var id in productIds)
		{
			builder.AddProduct(id, ProductType.NonConsumable);
		}
		UnityPurchasing.Initialize(this, builder);
	}

	public bool IsInitialized()
	{
		return _store != null;
	}

	/// <summary>
	/// The store's product, null until the store is initialised or when it does not sell the product.
	/// </summary>
	public Product GetProduct(string productId)
	{
		return _store == null ? null : _store.products.WithID(productId);
	}

	/// <summary>
	/// onResult hears whether the store sold the product.
	/// </summary>
	public void BuyProduct(string productId, Action<bool> onResult)
	{
		if (GetProduct(productId) == null)
		{
			onResult(false);
			return;
		}
		_purchases[productId] = onResult;
		_store.InitiatePurchase(productId);
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		_store = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("IAP is not available: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		var history = StorageController.Instance.IAPHistory;
		history.NewDepositBeforeLevel |= !history.IsDepositor();
		history.DepositsBeforeLevel++;
		history.TotalDeposits++;
		history.GrossBeforeLevel += (float)e.purchasedProduct.metadata.localizedPrice;
		StorageController.Instance.SaveAll();
		if (AnalyticsController.HasInstance)
		{
			AnalyticsController.Instance.TrackPurchase(e.purchasedProduct);
		}
		EndPurchase(e.purchasedProduct.definition.id, true);
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("IAP purchase failed: " + reason);
		if (product != null)
		{
			EndPurchase(product.definition.id, false);
		}
	}

	private void EndPurchase(string productId, bool sold)
	{
		Action<bool> onResult;
		if (_purchases.TryGetValue(productId, out onResult))
		{
			_purchases.Remove(productId);
			onResult(sold);
		}
	}
}//EndOfclass
