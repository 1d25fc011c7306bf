// Stand-in for UnityEngine.AudioSource (Unity engine replacement, audio, animation and particles): plays
// nothing but keeps time: a clip plays for its length / |pitch| seconds of frame time (unscaled, as audio
// ignores Time.timeScale), forever while looping; one-shots count as playing too, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		const int OneShotRecordSize = 16;

		AudioClip m_Clip;
		float m_Volume = 1f;
		float m_Pitch = 1f;
		bool m_Loop;
		bool m_PlayOnAwake = true;
		float m_SpatialBlend;
		bool m_Mute;

		// Playback of the main clip: position (clip seconds) at markTime (unscaled time); not copied by Instantiate.
		[NonSerialized] bool mainPlaying;
		[NonSerialized] float markPosition;
		[NonSerialized] float markTime;
		[NonSerialized] readonly List<float> oneShotEnds = new List<float>();
		[NonSerialized] readonly List<AudioClip> oneShots = new List<AudioClip>();

		/// <summary>Stand-in only: the clips this source played with PlayOneShot, oldest first (the last 16).</summary>
		public IReadOnlyList<AudioClip> playedOneShots
		{
			get { return oneShots; }
		}

		// Assigning another clip stops the one playing, as in Unity.
		public AudioClip clip
		{
			get { return m_Clip; }
			set
			{
				if (!ReferenceEquals(m_Clip, value))
				{
					mainPlaying = false;
				}
				m_Clip = value;
			}
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set
			{
				Settle();
				m_Pitch = Mathf.Clamp(value, -3f, 3f);
			}
		}

		public bool loop
		{
			get { return m_Loop; }
			set
			{
				Settle();
				m_Loop = value;
			}
		}

		public bool playOnAwake
		{
			get { return m_PlayOnAwake; }
			set { m_PlayOnAwake = value; }
		}

		public float spatialBlend
		{
			get { return m_SpatialBlend; }
			set { m_SpatialBlend = Mathf.Clamp01(value); }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		// The playback position in seconds of the clip.
		public float time
		{
			get
			{
				Settle();
				return mainPlaying ? markPosition : 0f;
			}
			set
			{
				Settle();
				markPosition = m_Clip == null ? 0f : Mathf.Clamp(value, 0f, m_Clip.length);
			}
		}

		public bool isPlaying
		{
			get
			{
				Settle();
				return mainPlaying || oneShotEnds.Count > 0;
			}
		}

		public void Play()
		{
			if (!CanPlay())
			{
				return;
			}
			mainPlaying = m_Clip != null && m_Clip.length > 0f;
			markPosition = 0f;
			markTime = Time.unscaledTime;
		}

		public void Stop()
		{
			mainPlaying = false;
			markPosition = 0f;
			oneShotEnds.Clear();
		}

		// Plays the clip once over whatever plays; the source's clip is left as it is.
		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null)
			{
				Debug.LogError("PlayOneShot was called with a null AudioClip.");
				return;
			}
			if (!CanPlay())
			{
				return;
			}
			Settle();
			float speed = Mathf.Abs(m_Pitch);
			oneShotEnds.Add(speed > 0f ? Time.unscaledTime + clip.length / speed : float.PositiveInfinity);
			oneShots.Add(clip);
			if (oneShots.Count > OneShotRecordSize)
			{
				oneShots.RemoveAt(0);
			}
		}

		// A temporary "One shot audio" object at position plays the clip and is destroyed after its length.
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			PlayClipAtPoint(clip, position, 1f);
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null)
			{
				throw new NullReferenceException("PlayClipAtPoint was called with a null AudioClip.");
			}
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.clip = clip;
			source.spatialBlend = 1f;
			source.volume = volume;
			source.Play();
			// Destroy counts scaled time; the clip plays in real time.
			Destroy(go, clip.length * Mathf.Max(Time.timeScale, 0.01f));
		}

		bool CanPlay()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return false;
			}
			return true;
		}

		// Brings the playback state up to now and sets a new mark, so pitch and loop changes apply from here.
		void Settle()
		{
			float now = Time.unscaledTime;
			oneShotEnds.RemoveAll(end => end <= now);
			if (!mainPlaying)
			{
				markTime = now;
				return;
			}
			float length = m_Clip == null ? 0f : m_Clip.length;
			float position = markPosition + Mathf.Max(0f, now - markTime) * Mathf.Abs(m_Pitch);
			if (length <= 0f || (!m_Loop && position >= length))
			{
				mainPlaying = false;
				position = 0f;
			}
			else if (m_Loop)
			{
				position %= length;
			}
			markPosition = position;
			markTime = now;
		}

		internal override void EngineEnabled(bool enabled)
		{
			if (!enabled)
			{
				Stop();
			}
			else if (m_PlayOnAwake && m_Clip != null)
			{
				Play();
			}
		}
	}
}
