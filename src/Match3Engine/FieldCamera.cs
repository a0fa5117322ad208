using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// The camera that shows the board, and the board's entrance: a hidden field is parked at y=10
	/// above the view and slides down to y=0 when shown.
	/// </summary>
	public class FieldCamera : MonoSingleton<FieldCamera>
	{
		public const float HIDDEN_Y = 10f;

		enum FieldState { Hidden, Showing, Shown, Hiding }

		public new Camera camera;
		public float moveDuration = 0.5f;
		//! World units kept free around the field.
		public float border = 0.5f;

		private FieldState _state = FieldState.Hidden;
		private Tween _tween;

		public bool IsFieldHided { get { return _state == FieldState.Hidden; } }
		public bool IsFieldShown { get { return _state == FieldState.Shown; } }

		public bool IsFieldMoving()
		{
			return _state == FieldState.Showing || _state == FieldState.Hiding;
		}

		public static Vector3 WorldToScreenPoint(Vector3 position)
		{
			return Instance.camera.WorldToScreenPoint(position);
		}

		/// <summary>
		/// Fits the orthographic size to the field, so all of it and the border are in view.
		/// </summary>
		public void SetSize()
		{
			var fa = FieldAssistant.Instance;
			float halfWidth = fa.FieldWidth * fa.slotOffset * 0.5f + border;
			float halfHeight = fa.FieldHeight * fa.slotOffset * 0.5f + border;
			camera.orthographicSize = Mathf.Max(halfHeight, halfWidth / camera.aspect);
		}

		//! Parks the field at once.
		public void HideField()
		{
			_tween?.Kill();
			SetFieldY(HIDDEN_Y);
			_state = FieldState.Hidden;
		}

		public void ShowField()
		{
			if (_state == FieldState.Shown || _state == FieldState.Showing)
				return;
			MoveField(0f, FieldState.Showing, FieldState.Shown);
		}

		public IEnumerator HideFieldRoutine()
		{
			if (_state != FieldState.Hidden)
				MoveField(HIDDEN_Y, FieldState.Hiding, FieldState.Hidden);
			while (_state == FieldState.Hiding)
				yield return null;
		}

		private void MoveField(float y, FieldState moving, FieldState done)
		{
			_tween?.Kill();
			var folder = FieldAssistant.Instance.slotFolder;
			if (!folder)
			{
				_state = done;
				return;
			}
			_state = moving;
			_tween = folder.transform.DOMoveY(y, moveDuration).OnComplete(() => _state = done);
		}

		private void SetFieldY(float y)
		{
			var folder = FieldAssistant.Instance.slotFolder;
			if (folder)
				folder.transform.position = new Vector3(folder.transform.position.x, y, folder.transform.position.z);
		}
	}//EndOfclass
}//EndOfnamespace
