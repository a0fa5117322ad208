using System;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Named prefab factory: the prefabs are listed in cItems (as the inspector fills it) and found by
	/// their object name; GetItem instantiates one and returns its component.
	/// </summary>
	public class ContentAssistant : MonoSingleton<ContentAssistant>
	{
		[Serializable]
		public class ContentAssistantItem
		{
			public GameObject item;
			public string category;
		}

		public List<ContentAssistantItem> cItems = new List<ContentAssistantItem>();

		public T GetItem<T>(string key) where T : Component
		{
			return Instantiate(GetPrefab(key)).GetComponent<T>();
		}

		public T GetItem<T>(string key, Vector3 position) where T : Component
		{
			return Instantiate(GetPrefab(key), position, Quaternion.identity).GetComponent<T>();
		}

		private GameObject GetPrefab(string key)
		{
			var entry = cItems.Find(c => c.item != null && c.item.name == key);
			if (entry == null)
				throw new KeyNotFoundException("ContentAssistant has no item named " + key);
			return entry.item;
		}
	}//EndOfclass
}//EndOfnamespace
