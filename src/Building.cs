using System;
using System.Collections.Generic;
using System.Xml;
using Assets.Scripts.Core;

/// <summary>
/// A building of the garden that the player can customize. Its config names the skins it reaches step by
/// step and the steps each takes; the steps done are saved under its save id.
/// </summary>
public class Building
{
	public string buildingName;

	public int saveId;

	private readonly Dictionary<string, int> _skinSteps = new Dictionary<string, int>();

	public BuildingGameObject GameObject { get; private set; }

	/// <summary>
	/// Reads the building's &lt;skin name=".." steps=".."/&gt; entries.
	/// </summary>
	public void ReadXml(XmlReader reader)
	{
		while (reader.ReadToFollowing("skin"))
		{
			_skinSteps[reader.GetAttribute("name")] = Convert.ToInt32(reader.GetAttribute("steps"));
			var option = new BuildingSkinOption { Id = buildingName + "." + reader.GetAttribute("name"), SkinId = reader.GetAttribute("name") };
			(_skinSteps[option.SkinId] > 0 ? SkinProgress : SkinOptions)[option.SkinId] = option;
		}
	}

	/// <summary>
	/// Looks the player gets whole (bought or given): the skins with no steps.
	/// </summary>
	public readonly Dictionary<string, BuildingSkinOption> SkinOptions = new Dictionary<string, BuildingSkinOption>();

	/// <summary>
	/// Looks reached step by step.
	/// </summary>
	public readonly Dictionary<string, BuildingSkinOption> SkinProgress = new Dictionary<string, BuildingSkinOption>();

	/// <summary>
	/// True until a look is put on the building.
	/// </summary>
	public bool IsDefaultState()
	{
		return !StorageController.Instance.SavesData.BuildingSkins.ContainsKey(saveId);
	}

	public bool IsCustomizable()
	{
		return SkinOptions.Count > 0;
	}

	/// <summary>
	/// Puts the look on the building (saved) when the player owns it.
	/// </summary>
	public bool TryUpdateCustomization(BuildingSkinOption option)
	{
		if (!option.Purchased)
		{
			return false;
		}
		StorageController.Instance.SavesData.BuildingSkins[saveId] = option.SkinId;
		return true;
	}

	public void SetGameObject(BuildingGameObject go)
	{
		GameObject = go;
	}

	/// <summary>
	/// One more step toward the skin, up to the steps it takes; a skin the building does not have is ignored.
	/// </summary>
	public void StepProgress(string skin)
	{
		int steps;
		if (skin == null || !_skinSteps.TryGetValue(skin, out steps))
		{
			return;
		}
		var saved = StorageController.Instance.SavesData.Buildings;
		Dictionary<string, int> progress;
		if (!saved.TryGetValue(saveId, out progress))
		{
			saved[saveId] = progress = new Dictionary<string, int>();
		}
		int done;
		progress.TryGetValue(skin, out done);
		progress[skin] = Math.Min(steps, done + 1);
	}
}//EndOfclass
