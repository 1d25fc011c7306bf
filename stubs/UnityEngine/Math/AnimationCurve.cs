// Stand-in for UnityEngine.AnimationCurve (Unity engine replacement): keys joined by cubic Hermite segments, clamped outside the keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		// Keys sorted by time. Named after Unity's serialized field so serialized data can fill it.
		public Keyframe[] m_Curve;

		public AnimationCurve()
		{
			m_Curve = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		// A copy of the keys; assigning replaces them (sorted by time).
		public Keyframe[] keys
		{
			get
			{
				return m_Curve == null ? new Keyframe[0] : (Keyframe[])m_Curve.Clone();
			}
			set
			{
				Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(copy, (k1, k2) => k1.time.CompareTo(k2.time));
				m_Curve = copy;
			}
		}

		public int length { get { return m_Curve == null ? 0 : m_Curve.Length; } }

		public Keyframe this[int index] { get { return m_Curve[index]; } }

		public float Evaluate(float time)
		{
			Keyframe[] k = m_Curve;
			if (k == null || k.Length == 0)
			{
				return 0f;
			}
			int last = k.Length - 1;
			if (float.IsNaN(time))
			{
				return float.NaN;
			}
			if (time <= k[0].time)
			{
				return k[0].value;
			}
			if (time >= k[last].time)
			{
				return k[last].value;
			}
			int i = 0;
			while (i < last - 1 && time >= k[i + 1].time)
			{
				i++;
			}
			Keyframe a = k[i];
			Keyframe b = k[i + 1];
			float dt = b.time - a.time;
			if (dt <= 0f)
			{
				return b.value;
			}
			float m0 = a.outSlope;
			float m1 = b.inSlope;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
			{
				return a.value;
			}
			float t = (time - a.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * a.value + h10 * dt * m0 + h01 * b.value + h11 * dt * m1;
		}

		// Straight line between the two points; equal times give a single key.
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, slope),
				new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		// Flat tangents at both ends: an S-shaped ease in and out.
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
			{
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			}
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, 0f),
				new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
