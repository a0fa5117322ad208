using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A scene singleton: the first instance registers itself in Awake and calls Init; Instance finds
	/// it in the scene when it has not woken yet, and is null when there is none.
	/// </summary>
	public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		public static bool HasInstance { get { return Instance != null; } }

		protected virtual void Awake()
		{
			if (_instance == null || _instance == this)
			{
				_instance = (T)this;
				Init();
			}
		}

		protected virtual void Init()
		{
		}
	}//EndOfclass
}//EndOfnamespace
