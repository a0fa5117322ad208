using UnityEngine;

namespace Match3Engine
{
	/// <summary>
	/// An effect made of particle systems: Spawn plays them all, and it lasts as long as the longest
	/// one (a looping system keeps it until Despawn) unless lifeTime says otherwise.
	/// </summary>
	public class ParticleEffectBase : EffectBase
	{
		public new ParticleEffectBase Spawn(Transform parent, Vector3 pos)
		{
			return (ParticleEffectBase)base.Spawn(parent, pos);
		}

		protected override void OnSpawn()
		{
			foreach (var ps in GetComponentsInChildren<ParticleSystem>())
				ps.Play();
		}

		public override void OnPoolEnter()
		{
			base.OnPoolEnter();
			foreach (var ps in GetComponentsInChildren<ParticleSystem>(true))
				ps.Stop();
		}

		public override float GetActualDuration()
		{
			if (lifeTime > 0f)
				return lifeTime;
			var duration = 0f;
			foreach (var ps in GetComponentsInChildren<ParticleSystem>())
			{
				if (ps.main.loop)
					return 0f;
				duration = Mathf.Max(duration, ps.main.duration);
			}
			return duration;
		}
	}//EndOfclass
}//EndOfnamespace
