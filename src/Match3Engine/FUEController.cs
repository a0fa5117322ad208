using Match3Engine.FUE;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Runs one match-3 tutorial: fueInProgress while it runs, its current step in action.
	/// </summary>
	public class FUEController : MonoBehaviour
	{
		public static FUEController fueInProgress;

		private string _key;
		private FUEMechanic _mechanic;
		private int _stepIndex;

		public FUEAction action { get; private set; }

		public void StartTutor(string key, FUEMechanic mechanic)
		{
			if (fueInProgress != null && fueInProgress != this)
			{
				fueInProgress.StopTutor();
			}
			fueInProgress = this;
			_key = key;
			_mechanic = mechanic;
			StartStep(0);
		}

		private void StartStep(int index)
		{
			_stepIndex = index;
			action = _mechanic.actions != null && index < _mechanic.actions.Length ? _mechanic.actions[index] : null;
		}

		public void StopTutor()
		{
			if (fueInProgress == this)
			{
				fueInProgress = null;
			}
			action = null;
			Destroy(this);
		}
	}//EndOfclass
}
