// The host's garden location and store: the location's objects (a building, its shadow, a scene variant), the IAP service's
// object and the special offer popup's buttons, as the scene and the popup's prefab hold them.
using UnityEngine;
using static Example.Wiring;

namespace Example
{
	public static class MetaScene
	{
		public static void Build(Transform windowsRoot)
		{
			Make("Store", null, typeof(IapController)).SetActive(true);
			UISpecialOfferPopup offer = windowsRoot.Find("SpecialOfferPopup").GetComponent<UISpecialOfferPopup>();
			Button(offer.transform, "Buy", offer.OnBuyButtonClick);
			Button(offer.transform, "Close", offer.CloseWindow);

			GameObject garden = Make("Garden", null, typeof(LocationShadows), typeof(SceneVariantComponent));
			garden.GetComponent<LocationShadows>().locationName = "garden";
			GameObject house = Make("House", garden.transform, typeof(BuildingGameObject), typeof(SpriteRenderer));
			house.GetComponent<BuildingGameObject>().buildingName = "house";
			house.SetActive(true);
			garden.SetActive(true);
		}
	}
}
