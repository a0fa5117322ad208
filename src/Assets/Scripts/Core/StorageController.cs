using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Assets.Scripts.Core
{
	/// <summary>
	/// Keeps the player's SavesData as a JSON file in Application.persistentDataPath: loaded when the
	/// controller starts, written by SaveAll and when the application quits or goes to the background.
	/// </summary>
	public class StorageController : MonoSingleton<StorageController>
	{
		public const string SaveFileName = "SavesData.json";

		private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		public SavesData SavesData { get; private set; }

		public bool isReady { get; private set; }

		public ProgressData Progress { get { return SavesData.Progress; } }

		public IAPHistory IAPHistory { get { return SavesData.IAPHistory; } }

		public DCHistory DCHistory { get { return SavesData.DCHistory; } }

		public InvitationHistory InvitationHistory { get { return SavesData.InvitationHistory; } }

		private static string SavePath { get { return Path.Combine(Application.persistentDataPath, SaveFileName); } }

		protected override void Init()
		{
			base.Init();
			Load();
		}

		public void Load()
		{
			SavesData data = null;
			if (File.Exists(SavePath))
			{
				try
				{
					data = JsonSerializer.Deserialize<SavesData>(File.ReadAllText(SavePath), _jsonOptions);
				}
				catch (Exception e)
				{
					Debug.LogError("[StorageController] Save file is damaged: " + e.Message);
				}
			}
			if (data == null)
			{
				data = new SavesData();
				data.Progress.Hearts = ResourceManager.GetGameSettings().maxHearts;
			}
			SavesData = data;
			SavesData.FixNullElements();
			isReady = true;
		}

		/// <summary>
		/// Writes the whole save file; the flag asks for it at once (the game saves everything at once either way).
		/// </summary>
		public void SaveAll(bool immediately = false)
		{
			if (!isReady)
			{
				return;
			}
			// The game's parts write their state into the save first.
			if (GameController.HasInstance)
			{
				GameController.Instance.RaiseEvent(new GameEventArgs { eventType = GameEventType.SaveProgress });
			}
			File.WriteAllText(SavePath, JsonSerializer.Serialize(SavesData, _jsonOptions));
		}

		private void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				SaveAll(true);
			}
		}

		private void OnApplicationQuit()
		{
			SaveAll(true);
		}
	}//EndOfclass
}
