// Stand-in for UnityEngine.ParticleSystem (Unity engine replacement, audio, animation and particles):
// no particles, only the playing state: a looping system plays until Stop, a non-looping one until
// duration + startLifetime seconds of frame time (Time.time) have passed. Unity's defaults: looping,
// 5 s duration and lifetime, white, play on awake; a ParticleSystemRenderer comes with it.
using System;

namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		bool m_Looping = true;
		bool m_PlayOnAwake = true;
		float m_Duration = 5f;
		float m_StartLifetime = 5f;
		Color m_StartColor = Color.white;

		[NonSerialized] bool playing;
		[NonSerialized] float startTime;

		public bool loop
		{
			get { return m_Looping; }
			set
			{
				Settle();
				// Turning looping off lets the cycle under way finish.
				if (playing && m_Looping && !value && m_Duration > 0f)
				{
					startTime += Mathf.Floor((Time.time - startTime) / m_Duration) * m_Duration;
				}
				m_Looping = value;
			}
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		/// <summary>The length of one cycle in seconds. The setter is stand-in only (set in the editor in Unity).</summary>
		public float duration
		{
			get { return m_Duration; }
			set { m_Duration = Mathf.Max(0.05f, value); }
		}

		public float startLifetime
		{
			get { return m_StartLifetime; }
			set { m_StartLifetime = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public bool isPlaying
		{
			get
			{
				Settle();
				return playing;
			}
		}

		public bool isStopped
		{
			get { return !isPlaying; }
		}

		// A system already playing carries on; one on an inactive object does not start.
		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.Settle();
				if (!system.playing && system.gameObject.activeInHierarchy)
				{
					system.playing = true;
					system.startTime = Time.time;
				}
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		void Settle()
		{
			if (playing && !m_Looping && Time.time >= startTime + m_Duration + Mathf.Max(0f, m_StartLifetime))
			{
				playing = false;
			}
		}

		internal override void EngineEnabled(bool enabled)
		{
			if (!enabled)
			{
				playing = false;
			}
			else if (m_PlayOnAwake)
			{
				Play(false);
			}
		}
	}
}
