using System;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// The liquid of a bottle. FillIn moves the level it heads for (FillingProgressLimit); the level
	/// (FillingProgress) follows at ProccesSpeed units per second, reporting each step, and reports when it
	/// reaches full capacity or runs empty.
	/// </summary>
	public class LiquidBottle : MonoBehaviour, ILiquidBottle
	{
		public Action<LiquidBottle> OnFilled;
		public Action<LiquidBottle> OnEmptied;
		public Action<LiquidBottle> OnProccesing;

		public float ProccesSpeed = 5f;

		[SerializeField] private float _capacity;
		private float _reserved;
		private float _progress;
		private float _limit;

		public float Capacity
		{
			get { return _capacity; }
			set { _capacity = Mathf.Max(0f, value); }
		}

		public float ReservedCapacity { get { return _reserved; } }
		public float FillingProgress { get { return _progress; } }
		public float FillingProgressLimit { get { return _limit; } }
		public bool Filled { get { return _capacity > 0f && _progress >= _capacity; } }
		public bool Emptied { get { return _progress <= 0f; } }
		public bool FullReserve { get { return _reserved >= _capacity; } }
		public bool EmptyReserve { get { return _reserved <= 0f; } }
		public bool Processing { get { return _progress != _limit; } }

		public void ReserveCapacity(float amount)
		{
			_reserved = Mathf.Clamp(_reserved + amount, 0f, _capacity);
		}

		/// <summary>
		/// Adds amount (negative drains) to the level the liquid heads for, within 0..Capacity.
		/// </summary>
		public void FillIn(float amount)
		{
			_limit = Mathf.Clamp(_limit + amount, 0f, _capacity);
		}

		private void Update()
		{
			if (!Processing)
				return;
			bool rising = _limit > _progress;
			_progress = Mathf.MoveTowards(_progress, _limit, ProccesSpeed * Time.deltaTime);
			if (OnProccesing != null)
				OnProccesing(this);
			if (_progress != _limit)
				return;
			if (rising && Filled && OnFilled != null)
				OnFilled(this);
			else if (!rising && Emptied && OnEmptied != null)
				OnEmptied(this);
		}
	}//EndOfclass
}//EndOfnamespace
