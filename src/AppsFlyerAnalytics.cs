/*
 * A Unity component wrapping the AppsFlyer SDK. StartAppsFlyer configures and initialises the SDK,
 * and the tracking methods report events through trackRichEvent. A single _disabled flag, set in
 * the inspector or forced on outside the Production environment, makes each tracking method return
 * early. Because that forcing happens only in StartAppsFlyer, it should run before any tracking
 * call. A purchase is reported only when it has a parsable Google receipt that is not a test
 * purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerAnalytics : MonoBehaviour
{
	[SerializeField]
	private bool _disabled;
	[SerializeField]
	private string _appsFlyerDevKey;
	[SerializeField]
	private string _appleAppId;
	[SerializeField]
	private string _androidPackageName;
	[SerializeField]
	private bool _debugMode;

	public void StartAppsFlyer()
	{
		// The OR-assignment keeps an inspector-set flag set, and adds the case of any
		// non-production environment.
		_disabled |= (ResourceManager.GetGeneralSettings().environment != GeneralSettings.Environment.Production);
		if (_disabled)
		{
			return;
		}
		AppsFlyer.setAppsFlyerKey(_appsFlyerDevKey);
		AppsFlyer.setIsDebug(_debugMode);
		AppsFlyer.setAppID(_androidPackageName);
		AppsFlyer.init(_appsFlyerDevKey);
		if (Application.platform == RuntimePlatform.Android)
		{
			string androidId = GetAndroidId();
			Debug.Log("APPS FLYER ANDROID ID = " + androidId);
			AppsFlyer.setAndroidIdData(androidId);
		}
	}

	public void TrackLevelAchieved(int level)
	{
		if (_disabled)
		{
			return;
		}
		if (!ShouldTrackLevel(level))
		{
			return;
		}
		Dictionary<string, string> eventValues = new Dictionary<string, string>();
		eventValues.Add("af_level", level.ToString());
		AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
	}

	public void TrackPurchase(Product product)
	{
		if (_disabled)
		{
			return;
		}
		// Revenue is the store's localized price converted to float and formatted with the current
		// culture's ToString. Quantity is always one.
		Dictionary<string, string> eventValues = new Dictionary<string, string>
		{
			{
				"af_revenue",
				Convert.ToSingle(product.metadata.localizedPrice).ToString()
			},
			{
				"af_content_id",
				product.definition.id
			},
			{
				"af_currency",
				product.metadata.isoCurrencyCode
			},
			{
				"af_quantity",
				"1"
			}
		};
		GoogleReceipt googleReceipt = GetGoogleReceipt(product);
		// A null receipt (from a parse failure) or a test purchase returns before trackRichEvent,
		// so only validated, non-test purchases are sent.
		if (googleReceipt != null && !googleReceipt.IsTestPurchase())
		{
			eventValues.Add("af_validated", "true");
			eventValues.Add("af_receipt_id", googleReceipt.TransactionId);
			eventValues.Add("af_order_id", googleReceipt.OrderId);
		}
		else
		{
			return;
		}
		AppsFlyer.trackRichEvent("af_purchase", eventValues);
	}

	public void TrackCustomEvent(string eventName, string eventValue)
	{
		if (_disabled)
		{
			return;
		}
		AppsFlyer.trackRichEvent(eventName, new Dictionary<string, string>());
	}

	private GoogleReceipt GetGoogleReceipt(Product product)
	{
		string receipt = product.receipt;
		GoogleReceipt result = null;
		// A parse failure is logged and becomes null, which TrackPurchase treats as not
		// reportable.
		try
		{
			result = new GoogleReceipt(receipt);
		}
		catch (Exception ex)
		{
			Debug.LogError("TrackAndroidPurchase parse receipt error: " + ex);
		}
		return result;
	}

	private string GetAndroidId()
	{
		// Reads the android_id secure setting through the Java bridge, using the current
		// activity's content resolver. StartAppsFlyer calls this only on Android.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver", new object[0]);
		AndroidJavaClass settingsSecure = new AndroidJavaClass("android.provider.Settings$Secure");
		return settingsSecure.CallStatic<string>("getString", new object[2]
		{
			contentResolver,
			"android_id"
		});
	}

	private bool ShouldTrackLevel(int level)
	{
		return false;
	}
}
