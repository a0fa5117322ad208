using System;
using SimpleJSON;

/// <summary>
/// A Google Play receipt as the store hands it: {"Store":"GooglePlay","TransactionID":..,"Payload":..}, where the payload
/// holds the purchase's JSON ("json") and its signature. Anything else throws.
/// </summary>
public class GoogleReceipt
{
	private readonly JSONNode _purchase;

	public string TransactionId { get; private set; }

	public string OrderId { get; private set; }

	public GoogleReceipt(string receipt)
	{
		JSONNode root = JSONNode.Parse(receipt);
		if ((string)root["Store"] != "GooglePlay")
		{
			throw new FormatException("Not a Google Play receipt: " + receipt);
		}
		_purchase = JSONNode.Parse(JSONNode.Parse(root["Payload"])["json"]);
		TransactionId = root["TransactionID"];
		OrderId = _purchase["orderId"];
	}

	/// <summary>
	/// Google marks a tester's purchase with purchaseType 0.
	/// </summary>
	public bool IsTestPurchase()
	{
		return _purchase["purchaseType"] != null && _purchase["purchaseType"].AsInt == 0;
	}
}//EndOfclass
