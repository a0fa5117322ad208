using UnityEngine;

namespace Match3Engine.FUE
{
	/// <summary>
	/// A tutorial step.
	/// </summary>
	public class FUEAction : ScriptableObject
	{
		public virtual object GetActionData()
		{
			return null;
		}
	}

	/// <summary>
	/// The step that charges the energy bar; the rainbow lands on centerSlot.
	/// </summary>
	public class FUEChargeEnergyAction : FUEAction
	{
		public Vector2 centerSlot;
	}

	/// <summary>
	/// The step that spends the energy; its data names the slot the rainbow lands on.
	/// </summary>
	public class FUEUseEnergyAction : FUEAction
	{
		public FUESlotStepData stepData = new FUESlotStepData();

		public override object GetActionData()
		{
			return stepData;
		}
	}

	[System.Serializable]
	public class FUESlotStepData
	{
		public Vector2 centerSlot;
	}
}
