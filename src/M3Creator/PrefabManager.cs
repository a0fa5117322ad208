/*
 * Holds tile prefabs and a static Instance set in Awake; GetPrefabByType returns the first entry
 * whose exact runtime type is T, so subclasses don't match, or null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace M3Creator
{
    public class PrefabManager : MonoBehaviour
    {
        public List<BaseTile> prefs = new List<BaseTile>();

        public static PrefabManager Instance { get; private set; }
        void Awake()
        {
            Instance = this;
        }

        public T GetPrefabByType<T>() where T : BaseTile
        {
            var prefab = prefs.Find(x => x.GetType() == typeof(T));
            if (prefab != null)
            {
                return prefab as T;
            }
            else
            {
                return null;
            }
        }
    }
}
