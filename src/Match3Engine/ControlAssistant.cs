/*
 * Each frame turns the left mouse button and the pointer's world position into down, move and up
 * calls on the adapter. The lock flags and the visitor are read only when an adapter event fires,
 * so a lock set between frames applies to the next event. SetVisitor deactivates the old visitor
 * before activating the new one.
 */
using Core.InputModule;
using Core.InputModule.GameHandlers;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Feeds the pointer to the input adapter every frame and hands the adapter's events to the hit
	/// handler together with the current visitor (the input mode). Locked input drops every event; a
	/// locked swap drops swaps only.
	/// </summary>
	public class ControlAssistant : MonoSingleton<ControlAssistant>
	{
		private DeviceToGameInputAdapter _adapter;
		private IHandlerVisitor _currentVisitor;
		private bool _inputLocked;
		private bool _swapLocked;

		protected override void Init()
		{
			base.Init();
			_adapter = new DeviceToGameInputAdapter();
			// The handlers read _inputLocked and _currentVisitor when they fire, so later locks
			// and SetVisitor calls also apply to these subscriptions.
			_adapter.OnGameHandlerDown += h => { if (!_inputLocked) h.HandleDown(_currentVisitor); };
			_adapter.OnGameHandlerUp += h => { if (!_inputLocked) h.HandleUp(_currentVisitor); };
			_adapter.OnGameHandlerClick += h => { if (!_inputLocked) h.HandleClick(_currentVisitor); };
			_adapter.OnGameHandlerSwap += (h, side) => { if (!_inputLocked && !_swapLocked) h.HandleSwap(_currentVisitor, side); };
			_adapter.OnGameHandlerMove += (h, pos, side) => { if (!_inputLocked) h.HandleMove(_currentVisitor, pos, side); };
			_currentVisitor = DefaultHandlerVisitor.GetInstance();
			_currentVisitor.OnActivate();
		}

		private void Update()
		{
			// Without a camera the pointer cannot be converted to world space, so the frame is
			// skipped.
			if (!FieldCamera.HasInstance || !FieldCamera.Instance.camera)
				return;
			var position = FieldCamera.Instance.camera.ScreenToWorldPoint(Input.mousePosition);
			// The press frame sends only PointerDown, not a move. Up is checked on its own, so a
			// press and release in one frame send both down and up.
			if (Input.GetMouseButtonDown(0))
				_adapter.PointerDown(position);
			else if (Input.GetMouseButton(0))
				_adapter.PointerMove(position);
			if (Input.GetMouseButtonUp(0))
				_adapter.PointerUp(position);
		}

		public void LockInput()
		{
			_inputLocked = true;
		}

		public void UnlockInput()
		{
			_inputLocked = false;
		}

		public void LockSwap()
		{
			_swapLocked = true;
		}

		public void UnlockSwap()
		{
			_swapLocked = false;
		}

		public void SetVisitor(IHandlerVisitor visitor)
		{
			if (_currentVisitor != null)
				_currentVisitor.OnDeactivate();
			_currentVisitor = visitor;
			_currentVisitor.OnActivate();
		}

		public bool IsCurrentHandlerDefault()
		{
			return _currentVisitor is DefaultHandlerVisitor;
		}

		public T GetCurrentVisitor<T>() where T : class, IHandlerVisitor
		{
			// Null when the current visitor is not a T.
			return _currentVisitor as T;
		}
	}//EndOfclass
}//EndOfnamespace
