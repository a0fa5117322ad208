using UnityEngine;

namespace Assets.Scripts.Cutscene
{
	/// <summary>
	/// An asset node of the game's graphs: special events, their parts and their conditions are nodes.
	/// </summary>
	public abstract class Node : ScriptableObject
	{
	}//EndOfclass
}
