using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// Blast maps of the bombs and the combos made by swapping two powerups together. A bomb's size is
	/// Radius + 1 (a line bomb is 1): two bombs of sizes A >= B mix into "RAxB", kept by the bigger bomb.
	/// </summary>
	public class BoostManager : MonoSingleton<BoostManager>
	{
		public enum ExplosionMixType
		{
			None,
			R1x1,
			R2x1_hor, R2x1_vert,
			R3x1_hor, R3x1_vert,
			R4x1_hor, R4x1_vert,
			R2x2, R3x3, R4x4,
			R3x2_rad, R4x2_rad, R4x3_rad
		}

		public enum ExplosionType
		{
			Radial,
			HorLine,
			VerLine,
			Diagonal
		}

		public class SlotDistance
		{
			public Slot slot;
			public float distance;
			public ExplosionType explosionType;
		}

		//! Tournament points of a plain bomb blast, by radius: 10 a size (a leftover move's worth).
		public int[] radiusPoints = { 10, 20, 30, 40, 50 };
		//! Tournament points of a mixed blast, by (int)ExplosionMixType: the points of its two bombs.
		public int[] mixPoints = { 0, 20, 30, 30, 40, 40, 50, 50, 40, 60, 80, 50, 60, 70 };
		//! Seconds a cell of distance adds to the board-wide blast of two rainbows.
		public float rainbowMixWavePerCell = 0.05f;

		#region explosion maps

		public void GetExplosionMapForBombR0(int sx, int sy, bool isHor, List<SlotDistance> list)
		{
			AddLine(sx, sy, isHor, 0, list);
		}

		/// <summary>
		/// Round blast: the cells with dx*dx + dy*dy &lt;= r*(r+1), so radius 1 is the 3x3 square.
		/// </summary>
		public void GetExplosionMapForBomb(int sx, int sy, int radius, List<SlotDistance> list)
		{
			foreach (var slot in FieldAssistant.Instance.allSlots)
			{
				int dx = slot.x - sx, dy = slot.y - sy;
				if (dx * dx + dy * dy <= radius * (radius + 1))
					Add(list, slot, Mathf.Sqrt(dx * dx + dy * dy), ExplosionType.Radial);
			}
		}

		public void GetExplosionMapForMix(ExplosionMixType mix, int sx, int sy, List<SlotDistance> list)
		{
			switch (mix)
			{
				case ExplosionMixType.R1x1:
					AddCross(sx, sy, 0, list);
					break;
				case ExplosionMixType.R2x1_hor:
				case ExplosionMixType.R2x1_vert:
					GetExplosionMapForBomb(sx, sy, 1, list);
					AddCross(sx, sy, 0, list);
					break;
				case ExplosionMixType.R3x1_hor:
				case ExplosionMixType.R3x1_vert:
					AddCross(sx, sy, 1, list);
					break;
				case ExplosionMixType.R4x1_hor:
				case ExplosionMixType.R4x1_vert:
					AddCross(sx, sy, 1, list);
					foreach (var slot in FieldAssistant.Instance.allSlots)
					{
						int dx = slot.x - sx, dy = slot.y - sy;
						if (dx != 0 && Mathf.Abs(dx) == Mathf.Abs(dy))
							Add(list, slot, Mathf.Abs(dx), ExplosionType.Diagonal);
					}
					break;
				default:
					// Radial mixes blast one radius beyond the bigger bomb: R2x2 is radius 2, R4x4 and the
					// other mixes with a size-4 bomb are radius 4.
					GetExplosionMapForBomb(sx, sy, GetMixBigSize(mix), list);
					break;
			}
		}

		//! Bigger bomb size of a radial mix.
		static int GetMixBigSize(ExplosionMixType mix)
		{
			switch (mix)
			{
				case ExplosionMixType.R2x2: return 2;
				case ExplosionMixType.R3x3:
				case ExplosionMixType.R3x2_rad: return 3;
				default: return 4;
			}
		}

		//! Rows and columns through the centre, "half" more on each side.
		void AddCross(int sx, int sy, int half, List<SlotDistance> list)
		{
			for (int i = -half; i <= half; i++)
			{
				AddLine(sx, sy + i, true, Mathf.Abs(i), list);
				AddLine(sx + i, sy, false, Mathf.Abs(i), list);
			}
		}

		void AddLine(int sx, int sy, bool isHor, float offset, List<SlotDistance> list)
		{
			foreach (var slot in FieldAssistant.Instance.allSlots)
			{
				if (isHor ? slot.y == sy : slot.x == sx)
					Add(list, slot, offset + Mathf.Abs(isHor ? slot.x - sx : slot.y - sy), isHor ? ExplosionType.HorLine : ExplosionType.VerLine);
			}
		}

		//! A slot is blasted once, by the first part of the map that reaches it.
		static void Add(List<SlotDistance> list, Slot slot, float distance, ExplosionType type)
		{
			if (list.Exists(s => s.slot == slot))
				return;
			list.Add(new SlotDistance { slot = slot, distance = distance, explosionType = type });
		}

		public int GetExplosionPoints(ExplosionMixType mix, int radius, float multiplier)
		{
			var table = mix == ExplosionMixType.None ? radiusPoints : mixPoints;
			int index = mix == ExplosionMixType.None ? radius : (int)mix;
			if (table == null || index < 0 || index >= table.Length)
				return 0;
			return (int)(table[index] * multiplier);
		}

		#endregion

		#region powerup mixes

		/// <summary>
		/// Two rainbows, two rocket bombs, or two plain bombs up to radius 3 mix; a rainbow with a bomb
		/// or a chip is left to the swap itself.
		/// </summary>
		public bool CanMixPowerups(Chip a, Chip b)
		{
			if (!a || !b || a.destroing || b.destroing || a.matching || b.matching)
				return false;
			if (a is Rainbow && b is Rainbow)
				return true;
			var ba = a as Bomb;
			var bb = b as Bomb;
			if (ba == null || bb == null || (ba is BombRocket) != (bb is BombRocket))
				return false;
			if (ba is BombRocket)
				return true;
			return ba.ExplosionMix == ExplosionMixType.None && bb.ExplosionMix == ExplosionMixType.None
				&& ba.Radius <= 3 && bb.Radius <= 3;
		}

		public bool MixPowerups(Chip a, Chip b)
		{
			if (!CanMixPowerups(a, b))
				return false;
			if (a is Rainbow)
			{
				StartCoroutine(RainbowMixRoutine(a, b));
				return true;
			}
			var ba = (Bomb)a;
			var bb = (Bomb)b;
			var big = ba.Radius >= bb.Radius ? ba : bb;
			var small = big == ba ? bb : ba;
			if (big is BombRocket)
				((BombRocket)big).Initialize(((BombRocket)big).rocketCount + ((BombRocket)small).rocketCount);
			else
				big.ExplosionMix = GetMixType(big.Radius + 1, small.Radius + 1, small.isHorExplosion);
			small.HideChip();
			big.ActivatePowerupNow();
			return true;
		}

		static ExplosionMixType GetMixType(int bigSize, int smallSize, bool lineIsHor)
		{
			if (smallSize == 1)
			{
				switch (bigSize)
				{
					case 1: return ExplosionMixType.R1x1;
					case 2: return lineIsHor ? ExplosionMixType.R2x1_hor : ExplosionMixType.R2x1_vert;
					case 3: return lineIsHor ? ExplosionMixType.R3x1_hor : ExplosionMixType.R3x1_vert;
					default: return lineIsHor ? ExplosionMixType.R4x1_hor : ExplosionMixType.R4x1_vert;
				}
			}
			if (bigSize == smallSize)
				return bigSize == 2 ? ExplosionMixType.R2x2 : bigSize == 3 ? ExplosionMixType.R3x3 : ExplosionMixType.R4x4;
			if (bigSize == 3)
				return ExplosionMixType.R3x2_rad;
			return smallSize == 2 ? ExplosionMixType.R4x2_rad : ExplosionMixType.R4x3_rad;
		}

		/// <summary>
		/// Two rainbows blast the whole board in a wave from the first one.
		/// </summary>
		IEnumerator RainbowMixRoutine(Chip a, Chip b)
		{
			var session = SessionAssistant.Instance;
			session.Animate(1);
			session.Matching(1);
			var center = a.parentSlot;
			PoolManager.Instance.RainbowMixCrushEffect_Pool.GetObject().Spawn(null, center.transform.position);
			a.HideChip();
			b.HideChip();
			session.EventCount++;

			float maxDelay = 0;
			var slots = new List<Slot>(FieldAssistant.Instance.allSlots);
			foreach (var slot in slots)
			{
				float delay = Vector2.Distance(new Vector2(slot.x, slot.y), new Vector2(center.x, center.y)) * rainbowMixWavePerCell;
				maxDelay = Mathf.Max(maxDelay, delay);
				slot.waitChip = true;
				slot.Invoke("OnExplode", delay);
			}
			yield return new WaitForSeconds(maxDelay);
			foreach (var slot in slots)
			{
				if (slot)
					slot.waitChip = false;
			}
			session.Animate(-1);
			session.Matching(-1);
		}

		#endregion
	}//EndOfclass
}//EndOfnamespace
