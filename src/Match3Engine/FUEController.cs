using Match3Engine.FUE;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Runs one match-3 tutorial: fueInProgress while it runs, its current step in action. A step is
	/// done when the player makes a move on the board; the last one ends the tutorial.
	/// </summary>
	public class FUEController : MonoBehaviour
	{
		public static FUEController fueInProgress;

		private string _key;
		private FUEMechanic _mechanic;
		private int _stepIndex;
		private int _stepEventCount;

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
			ControlAssistant.Instance.UnlockInput();
		}

		private void StartStep(int index)
		{
			_stepIndex = index;
			action = _mechanic.actions != null && index < _mechanic.actions.Length ? _mechanic.actions[index] : null;
			_stepEventCount = SessionAssistant.Instance.EventCount;
		}

		private void Update()
		{
			if (fueInProgress != this || SessionAssistant.Instance.EventCount == _stepEventCount)
			{
				return;
			}
			if (_mechanic.actions != null && _stepIndex + 1 < _mechanic.actions.Length)
			{
				StartStep(_stepIndex + 1);
			}
			else
			{
				StopTutor();
			}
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
