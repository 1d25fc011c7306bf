// Stand-in for UnityEngine.Keyframe (Unity engine replacement): one key of an AnimationCurve. Field names are those of Unity's serialized data.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		// Slopes (dvalue/dtime) arriving at and leaving the key; an infinite slope makes the curve step.
		public float inSlope;
		public float outSlope;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inSlope = 0f;
			outSlope = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			inSlope = inTangent;
			outSlope = outTangent;
		}

		public float inTangent
		{
			get { return inSlope; }
			set { inSlope = value; }
		}

		public float outTangent
		{
			get { return outSlope; }
			set { outSlope = value; }
		}
	}
}
