using System;
using System.Collections.Generic;
using Happy.EffectSystem.Internal;
using UnityEngine;

namespace Happy.EffectSystem
{
	/// <summary>
	/// Base of the effects an IEffectProvider hands out: activated by the provider, played and stopped, and released
	/// back to the provider once done (a released effect can not be played again until the provider hands it out anew).
	/// </summary>
	public class Effect : MonoBehaviour
	{
		// the editor layer of the properties about the effect's life time
		protected const int LifeTimeLayer = 1;

		private IEffectProvider Provider;

		public EffectId Name { get; set; }

		public bool IsPlaying { get; private set; }

		public bool IsReleased { get; private set; }

		// handed out by a provider and not released
		public bool IsActive
		{
			get { return Provider != null && !IsReleased; }
		}

		// the effect releases itself once it has played through
		public bool WillAutoRelease { get; set; }

		private List<int> pedIds;

		// per child of the effect (one beam each, e.g. the pedestrian repulse effect): the id of the pedestrian it is
		// aimed at, -1 while free
		public List<int> PedIds
		{
			get
			{
				if (pedIds == null)
				{
					pedIds = new List<int>();
					for (int i = 0; i < transform.childCount; i++)
					{
						pedIds.Add(-1);
					}
				}
				return pedIds;
			}
		}

		public virtual void ActivateEffect(IEffectProvider effectProvider)
		{
			Provider = effectProvider;
			IsReleased = false;
			WillAutoRelease = false;
			SetDefaultVaules();
		}

		public void SetupWithReference(EffectReference reference)
		{
			WillAutoRelease = reference.ShouldAutoRelease;
		}

		// takes the effect's settings from what it is made of (e.g. its particle system)
		public virtual void SetDefaultVaules()
		{
		}

		public virtual void Play()
		{
			if (IsReleased)
			{
				throw new InvalidOperationException("Effect " + Name + " is released and can not be played");
			}
			IsPlaying = true;
		}

		public virtual void Stop()
		{
			IsPlaying = false;
		}

		public void Release()
		{
			if (IsReleased)
			{
				return;
			}
			IsReleased = true;
			if (Provider != null)
			{
				Provider.ReleaseEffect(this);
			}
			else
			{
				Stop();
			}
		}
	}
}
