// The host's special events: the event window and icon prefabs where the settings name them, the icon anchors of the
// main screen, the reminders' popups' buttons, and the server's schedule from GAME_SPECIAL_EVENTS (a JSON file).
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
	public static class SpecialEventsScene
	{
		/// <summary>
		/// Holds the path of a JSON file whose text becomes the server's schedule.
		/// </summary>
		public const string ScheduleVariable = "GAME_SPECIAL_EVENTS";

		/// <summary>
		/// Wires the scene (still asleep) under windowsRoot.
		/// </summary>
		public static void Build(Transform windowsRoot)
		{
			GameObject window = Prefab("SpecialEventWindow", typeof(UISpecialEventWindow));
			foreach (string name in new[] { "Take", "Play", "Close" })
				Field<Button>(window.GetComponent<UISpecialEventWindow>(), "_" + name.ToLowerInvariant() + "Button").name = name;
			Host.RegisterResource("SpecialEvents/SpecialEventWindow", window);

			GameObject icon = Prefab("SpecialEventIcon", typeof(UISpecialEventIcon), typeof(TextMeshProUGUI));
			UISpecialEventIcon iconPart = icon.GetComponent<UISpecialEventIcon>();
			// The child text the wiring made is destroyed, and the icon's own TextMeshProUGUI
			// takes its place in _text.
			UnityEngine.Object.DestroyImmediate(Field<TMP_Text>(iconPart, "_text").gameObject);
			typeof(UISpecialEventIcon).GetField("_text", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(iconPart, icon.GetComponent<TextMeshProUGUI>());
			Field<Button>(iconPart, "_button").name = "Open";
			Host.RegisterResource("SpecialEvents/SpecialEventIcon", icon);

			UISpecialEventIconPlacements placements = Field<UISpecialEventIconPlacements>(windowsRoot.Find("GameUI").GetComponent<UIGameWindow>(), "_specialEventPlacements");
			string[] anchors = Enum.GetNames(typeof(UISpecialEventIconAnchor));
			// One placement per anchor name, in enum order, under the placements object, replacing
			// its _placements array.
			Transform[] places = Array.ConvertAll(anchors, a => new GameObject("SpecialEvents" + a).transform);
			foreach (Transform place in places) place.SetParent(placements.transform, false);
			typeof(UISpecialEventIconPlacements).GetField("_placements", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(placements, places);

			// Each of the four popups gets a Close button that runs its CloseWindow.
			foreach (string name in new[] { "FacebookSignIn", "FollowUs", "AskForPushes", "RateUs" })
				Button(windowsRoot.Find(name), "Close", windowsRoot.Find(name).GetComponent<UIBaseWindow>().CloseWindow);
			Button(windowsRoot.Find("AskForPushes"), "Yes", windowsRoot.Find("AskForPushes").GetComponent<UISimplePopupWindow>().OnAcceptButtonClick);
			Button(windowsRoot.Find("RateUs"), "Rate", windowsRoot.Find("RateUs").GetComponent<UIRateUsPopUp>().OnRateButtonClick);

			Make("RemoteNotifications", null, typeof(RemoteNotifications)).SetActive(true);

			string schedule = Environment.GetEnvironmentVariable(ScheduleVariable);
			// With the variable unset or empty, no schedule is loaded and the server's online
			// state is left unchanged.
			if (!string.IsNullOrEmpty(schedule))
			{
				GameServer.Instance.SpecialEvents.Schedule = File.ReadAllText(schedule);
				GameServer.Instance.SetOnline(true);
			}
		}

		static T Field<T>(object o, string name)
		{
			// Reads instance non-public fields declared on the runtime type only.
			return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}
	}
}
