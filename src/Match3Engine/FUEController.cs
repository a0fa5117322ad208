using Match3Engine.FUE;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Runs one match-3 tutorial: fueInProgress while it runs, its current step in action. A step is
	/// done when the player makes a move on the board; the last one ends the tutorial. The player's
	/// input stays open while it runs, and each step seen and done goes to the level's analytics.
	/// </summary>
	public class FUEController : MonoBehaviour
	{
		public static FUEController fueInProgress;

		private string _key;
		private FUEMechanic _mechanic;
		private int _stepIndex;
		private int? _stepMovesCount;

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
			_stepMovesCount = null;
			SessionAssistant.logic.AnalyticsCollector.OnTutorStepSeen(_mechanic, index);
		}

		private void Update()
		{
			// The moves are counted from the step's first frame on (a tutorial started inside a move
			// waits for the next one); bought moves raise the count without ending the step.
			int moves = SessionAssistant.Instance.MovesCount;
			if (fueInProgress != this || !(moves < _stepMovesCount))
			{
				_stepMovesCount = moves;
				return;
			}
			SessionAssistant.logic.AnalyticsCollector.OnTutorStepDone(_mechanic, _stepIndex);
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
				if (SessionAssistant.logic != null)
				{
					SessionAssistant.logic.AnalyticsCollector.OnTutorCompleted(_key);
				}
			}
			action = null;
			Destroy(this);
		}
	}//EndOfclass
}
