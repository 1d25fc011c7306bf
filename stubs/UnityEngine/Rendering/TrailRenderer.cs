// Stand-in for UnityEngine.TrailRenderer (Unity engine replacement, rendering): the trail's settings; no trail is built.
namespace UnityEngine
{
	public sealed class TrailRenderer : Renderer
	{
		float m_Time = 5f;
		bool m_Emitting = true;

		// How long a trail point lives, in seconds.
		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public void Clear()
		{
		}
	}
}
