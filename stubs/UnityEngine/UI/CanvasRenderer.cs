// Stand-in for UnityEngine.CanvasRenderer (Unity engine replacement, UI and event system): keeps the colour and
// alpha a UI element would be multiplied by, and its cull flag; draws nothing.
namespace UnityEngine
{
	public sealed class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		bool m_Cull;

		public bool cull
		{
			get { return m_Cull; }
			set { m_Cull = value; }
		}

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}
	}
}
