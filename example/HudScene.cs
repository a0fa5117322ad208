// The host's level HUD: its booster buttons, popups and the booster windows' buttons, as the HUD prefab wires them.
using System;
using Match3Engine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
	public static class HudScene
	{
		/// <summary>
		/// Wires the HUD (still asleep) and the booster windows under windowsRoot; returns the HUD.
		/// </summary>
		public static GameObject Build(GameObject hud, Transform windowsRoot)
		{
			HUDController c = hud.GetComponent<HUDController>();
			Booster(c.HammerBoosterButton, "Hammer", () => c.HammerBoosterButton.OnButtonClickAction());
			Booster(c.SwapBoosterButton, "Swap", () => c.SwapBoosterButton.OnButtonClickAction());
			// The panels that ShowHUD and HideHUD slide hold their parts.
			c.HammerBoosterButton.transform.SetParent(c.BoosterPanelTrans.transform, false);
			c.SwapBoosterButton.transform.SetParent(c.BoosterPanelTrans.transform, false);
			c.ProgressPanel.transform.SetParent(c.ProgressPanelTrans.transform, false);
			c.EnergyBarSlider.transform.SetParent(c.EnergyPanelTrans.transform, false);
			c.PauseButton.transform.SetParent(c.SettingsPanelTrans.transform, false);
			c.PauseButton.gameObject.name = "Pause";
			c.PauseButton.onValueChanged.AddListener(c.OnSettingsPressed);
			c.ShufflePopup.GetComponent<TMP_Text>().text = "shuffle";
			c.ShufflePopup.SetActive(false);
			c.BlackCarpet.GetComponent<TMP_Text>().text = "board dimmed";
			c.BlackCarpet.SetActive(false);

			UnityEngine.Object.DestroyImmediate(c.ExplosionChainPopup);
			c.ExplosionChainPopup = Prefab("ExplosionChainPopup", typeof(UIExplosionChainPopupTween), typeof(TextMeshProUGUI));
			UIExplosionChainPopupTween chain = c.ExplosionChainPopup.GetComponent<UIExplosionChainPopupTween>();
			chain.scales = new[] { 1f, 1f, 1f, 1.1f, 1.2f, 1.3f };
			chain.colors = new[] { ScriptableObject.CreateInstance<TMP_ColorGradient>() };

			// The UI canvas renders through the main camera; the combo popup finds its place by it.
			UIMainController.Instance.GetUICanvas().worldCamera = Camera.main;

			// The "available from level N" notice is a window of its own over the level.
			c.availPopUp.transform.SetParent(windowsRoot, false);
			c.availPopUp.gameObject.name = "AvailPopUp";
			c.availPopUp.gameObject.SetActive(false);
			Button(c.availPopUp.transform, "Close", c.availPopUp.CloseWindow);

			UIBuyBoosterWindow buy = UIMainController.Instance.GetWindow<UIBuyBoosterWindow>("BuyBooster");
			buy.addB.gameObject.name = "Plus";
			buy.substractB.gameObject.name = "Minus";
			Button(buy.transform, "Buy", buy.ButtonBuyAction);
			Button(buy.transform, "Close", buy.ButtonCloseAction);
			UIBoosterUnlockedWindow unlocked = UIMainController.Instance.GetWindow<UIBoosterUnlockedWindow>("BoosterUnlocked");
			Button(unlocked.transform, "Continue", unlocked.OnContinueButtonClick);

			foreach (string type in Enum.GetNames(typeof(BoosterType)))
			{
				GameObject icon = Prefab(type + "Icon", typeof(RectTransform), typeof(TextMeshProUGUI));
				icon.GetComponent<TextMeshProUGUI>().text = type;
				Host.RegisterResource("UI/Match3/Boosters/" + type, icon);
			}
			string[] shapes = { "dot", "i", "I", "T", "cross", "L" };
			for (int i = 0; i < shapes.Length; i++)
			{
				GameObject mask = Prefab("SwapMask" + i, typeof(RectTransform), typeof(UIImageMaskController), typeof(Image), typeof(TextMeshProUGUI));
				mask.GetComponent<TextMeshProUGUI>().text = shapes[i];
				Host.RegisterResource("UI/Match3/SwapMask/SwapMask" + i, mask);
			}
			return hud;
		}

		/// <summary>
		/// The booster's button: the Button and the UIBoosterButton sit on the booster's own object,
		/// whose count badge and "+" icon are named after it.
		/// </summary>
		static void Booster(BoosterButton booster, string name, Action onClick)
		{
			GameObject go = booster.gameObject;
			go.name = name;
			UnityEngine.Object.DestroyImmediate(booster.uiButton.gameObject);
			Button button = go.AddComponent<Button>();
			button.onClick.AddListener(() => onClick());
			booster.uiButton = go.AddComponent<UIBoosterButton>();
			booster.uiButton.buttonRef = button;
			Wire(booster.uiButton, 0);
			booster.uiButton.counterIcon.name = name + "Count";
			booster.uiButton.plusIcon.name = name + "Plus";
			booster.uiButton.plusIcon.GetComponent<TMP_Text>().text = "+";
			booster.uiButton.highlight.name = name + "Selected";
			booster.uiButton.highlight.gameObject.AddComponent<TextMeshProUGUI>().text = "selected";
			booster.uiButton.highlight.gameObject.SetActive(false);
			booster.lockIcon.name = name + "Lock";
			booster.lockIcon.GetComponent<TMP_Text>().text = "locked";
		}
	}
}
