/*
 * Supplies a skin's localized name and description, keyed by its Id, plus a shared unavailable
 * name, all from the Journal table.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class CharacterSkin : BaseLockedObject
{
	public string LocalizedName
	{
		get { return Language.Get($"WardropeSkin.{Id}.Name", "Journal"); }
	}

	public string UnavailableName
	{
		get { return Language.Get("WardropeSkin.Unavailable.Name", "Journal"); }
	}

	public string LocalizedDescription
	{
		get { return Language.Get($"WardropeSkin.{Id}.Desc", "Journal"); }
	}
}
