// Stand-in for UnityEngine.AudioClip (Unity engine replacement, audio, animation and particles): a clip
// with a name and a length and no sound data; the host makes placeholders with AudioClip.Create.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		int m_Samples;
		int m_Frequency = 44100;

		// The length in seconds: samples / frequency.
		public float length
		{
			get { return m_Frequency > 0 ? (float)m_Samples / m_Frequency : 0f; }
		}

		// Every clip here is loaded.
		public bool isReadyToPlay
		{
			get { return true; }
		}

		// A blank clip of lengthSamples samples at frequency samples per second, as Unity creates one.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			if (lengthSamples <= 0 || channels <= 0 || frequency <= 0)
			{
				throw new ArgumentException("An audio clip needs a positive length, channel count and frequency.");
			}
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_Samples = lengthSamples;
			clip.m_Frequency = frequency;
			return clip;
		}
	}
}
