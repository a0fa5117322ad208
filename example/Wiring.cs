// The host's stand-in for Unity's inspector: fills the serialized object references that the scene and prefabs carry,
// and makes their buttons.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Example
{
	public static class Wiring
	{
		static Transform _prefabs;

		/// <summary>
		/// A new GameObject, not yet woken: its components are added and wired before it is activated.
		/// </summary>
		public static GameObject Make(string name, Transform parent, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (Type t in components) go.AddComponent(t);
			foreach (Component c in go.GetComponents<Component>()) Wire(c, 2);
			return go;
		}

		/// <summary>
		/// A prefab: kept under an inactive holder, so it never wakes; clones of it do.
		/// </summary>
		public static GameObject Prefab(string name, params Type[] components)
		{
			if (_prefabs == null)
			{
				GameObject holder = new GameObject("Prefabs");
				holder.SetActive(false);
				_prefabs = holder.transform;
			}
			GameObject go = Make(name, _prefabs, components);
			go.SetActive(true);
			return go;
		}

		/// <summary>
		/// A Button under the parent that runs onClick, holding the given texts and images as a prefab groups them.
		/// </summary>
		public static Transform Button(Transform parent, string name, Action onClick, params object[] contents)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent, false);
			foreach (object c in contents) (c is GameObject g ? g.transform : ((Component)c).transform).SetParent(go.transform, false);
			return AsButton(go, name, onClick);
		}

		/// <summary>
		/// The object, under the given name, made a Button that runs onClick.
		/// </summary>
		public static Transform AsButton(GameObject go, string name, Action onClick)
		{
			go.name = name;
			go.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => onClick());
			return go.transform;
		}

		public static void Reset()
		{
			_prefabs = null;
		}

		/// <summary>
		/// Every empty serialized reference of the component gets a child object of its type, as a
		/// scene made in the editor would have; sprites and clips are blank placeholders.
		/// </summary>
		public static void Wire(Component c, int depth)
		{
			if (depth < 0) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					object current = f.GetValue(c);
					if (current is UnityEngine.Object o ? o != null : current != null) continue;
					object value = Create(f.FieldType, f.Name, c.transform, depth);
					if (value != null) f.SetValue(c, value);
				}
			}
		}

		static bool IsSingleton(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Match3Engine.MonoSingleton<>)) return true;
			}
			return false;
		}

		static object Create(Type type, string name, Transform parent, int depth)
		{
			if (type == typeof(GameObject))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent, false);
				go.AddComponent<TMPro.TextMeshProUGUI>();
				string lower = name.ToLowerInvariant();
				if (lower.Contains("part") || lower.Contains("effect")) go.AddComponent<ParticleSystem>();
				return go;
			}
			if (type == typeof(TMPro.TMP_Text)) type = typeof(TMPro.TextMeshProUGUI);
			if (type == typeof(UnityEngine.UI.Graphic) || type == typeof(UnityEngine.UI.MaskableGraphic)) type = typeof(UnityEngine.UI.Image);
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent, false);
				return type == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
			}
			if (type.IsAbstract && typeof(Component).IsAssignableFrom(type))
			{
				Type[] concrete = Array.FindAll(type.Assembly.GetTypes(), t => !t.IsAbstract && type.IsAssignableFrom(t));
				if (concrete.Length == 1) type = concrete[0];
			}
			if (typeof(Match3Engine.Core.Ability.AbilityRoot).IsAssignableFrom(type) || typeof(Match3Engine.Core.Ability.Ability).IsAssignableFrom(type)
				|| typeof(Substrate).IsAssignableFrom(type) || IsSingleton(type))
			{
				return null;
			}
			if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(parent, false);
				if (type == typeof(Canvas)) go.AddComponent<RectTransform>();
				Component comp = go.AddComponent(type);
				Wire(comp, depth - 1);
				return comp;
			}
			if (type == typeof(Sprite)) return new Sprite(name);
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}
	}
}
