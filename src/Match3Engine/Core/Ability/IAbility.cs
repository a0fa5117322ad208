using Core.InputModule.GameHandlers;
using UnityEngine;

namespace Match3Engine.Core.Ability
{
	/// <summary>
	/// Shared by an ability root (chip, slot) and the abilities stacked on it: the lock flags and the
	/// events that the top of the stack receives.
	/// </summary>
	public interface IAbility
	{
		bool LockSwap { get; }
		bool LockDestroy { get; }
		bool LockGravity { get; }
		bool LockMatch { get; }
		bool LockReplace { get; }
		bool LockMatchNear { get; }

		void OnFocused();
		void OnUnfocused();
		int GetLayer();
		void SetLayer(int layer);
		void SetRoot(AbilityRoot root);

		bool OnMatch();
		bool OnExplode();
		bool OnMatchNear(int nearId);
		bool OnClear();

		void OnPressDown(IHandlerVisitor visitor);
		void OnPressUp(IHandlerVisitor visitor);
		void OnClick(IHandlerVisitor visitor);
		void OnSwap(IHandlerVisitor visitor, Side swapSide);
		void OnHighlight(bool status);
	}//EndOfinterface
}//EndOfnamespace
