using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Holds the floor layers (substrates) and the walls of one slot.
	/// </summary>
	public class SubstrateRoot : MonoBehaviour
	{
		readonly List<Substrate> _substrates = new List<Substrate>();
		readonly List<Wall> _walls = new List<Wall>();

		public void AddWall(Wall wall)
		{
			_walls.Add(wall);
		}

		/// <summary>
		/// The wall on side s of the slot, or null. Destroyed walls are not returned.
		/// </summary>
		public Wall GetWall(Side s)
		{
			_walls.RemoveAll(w => w == null);
			return _walls.Find(w => w.wallSide == s);
		}

		public void AddSubstrate(Substrate substrate)
		{
			_substrates.Add(substrate);
		}

		/// <summary>
		/// The first live substrate of type T, or null.
		/// </summary>
		public T GetSubstrate<T>() where T : Substrate
		{
			for (int i = 0; i < _substrates.Count; i++)
			{
				var s = _substrates[i] as T;
				if (s != null)
					return s;
			}
			return null;
		}

		/// <summary>
		/// Takes the first substrate of type T off the slot; the object itself is left as it is.
		/// </summary>
		public void RemoveSubstrate<T>() where T : Substrate
		{
			int i = _substrates.FindIndex(s => s is T);
			if (i >= 0)
				_substrates.RemoveAt(i);
		}
	}//EndOfclass
}//EndOfnamespace
