using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// A level mechanic that runs beside the level logic, on the same object: it keeps its own pieces
	/// on the field and tells whether its part of the level is done.
	/// </summary>
	public abstract class LevelMiniLogic : MonoBehaviour
	{
		protected bool _complete;
		protected Match3Level.FieldData _fieldData;

		public bool IsComplete
		{
			get { return _complete; }
		}

		public virtual void Initialize(Match3Level.FieldData fd)
		{
			_fieldData = fd;
			_complete = false;
		}

		public virtual void ResetAll()
		{
			_complete = false;
		}
	}//EndOfclass
}//EndOfnamespace
