// Stand-in for UnityEngine.Random (Unity engine replacement): xorshift128 generator with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random()
		{
			InitState(Environment.TickCount ^ Guid.NewGuid().GetHashCode());
		}

		// Same seed, same sequence.
		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// 0..1, both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; }
		}

		// min..max, both ends included.
		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive + (maxInclusive - minInclusive) * t;
		}

		// min..max-1; returns min when min == max. With min > max the result lies in max+1..min.
		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				long span = (long)maxExclusive - minInclusive;
				return (int)(minInclusive + (long)(NextUInt() % (ulong)span));
			}
			if (minInclusive > maxExclusive)
			{
				long span = (long)minInclusive - maxExclusive;
				return (int)(minInclusive - (long)(NextUInt() % (ulong)span));
			}
			return minInclusive;
		}

		// Uniform over the surface of the unit sphere.
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * MathF.PI);
				float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
				return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
			}
		}

		// Uniform inside the unit sphere.
		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * MathF.Cbrt(value); }
		}

		// Uniform inside the unit circle.
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * MathF.PI);
				float r = MathF.Sqrt(value);
				return new Vector2(r * MathF.Cos(angle), r * MathF.Sin(angle));
			}
		}

		// Uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				float u1 = value;
				float a2 = Range(0f, 2f * MathF.PI);
				float a3 = Range(0f, 2f * MathF.PI);
				float r1 = MathF.Sqrt(1f - u1);
				float r2 = MathF.Sqrt(u1);
				return new Quaternion(r1 * MathF.Sin(a2), r1 * MathF.Cos(a2), r2 * MathF.Sin(a3), r2 * MathF.Cos(a3));
			}
		}
	}
}
