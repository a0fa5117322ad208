using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The garden's characters, hidden while the match-3 game is on.
/// </summary>
public class CharactersController
{
	public List<GameObject> characters = new List<GameObject>();

	/// <summary>
	/// The character of that name, or null when the player has no such character.
	/// </summary>
	public Character GetCharacterByName(string name)
	{
		var saved = Assets.Scripts.Core.StorageController.Instance.SavesData.Characters;
		return name != null && saved.ContainsKey(name) ? new Character(name) : null;
	}

	/// <summary>
	/// Gives the player the character, wearing no skin yet; one already held is kept as it is.
	/// </summary>
	public Character CreateCharacter(string name)
	{
		var saved = Assets.Scripts.Core.StorageController.Instance.SavesData.Characters;
		if (!saved.ContainsKey(name))
		{
			saved[name] = string.Empty;
		}
		return new Character(name);
	}

	public void DisableCharacters()
	{
		SetActive(false);
	}

	public void EnableCharacters()
	{
		SetActive(true);
	}

	private void SetActive(bool active)
	{
		foreach (var character in characters)
		{
			if (character != null)
			{
				character.SetActive(active);
			}
		}
	}
}
