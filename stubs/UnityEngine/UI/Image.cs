// Stand-in for UnityEngine.UI.Image (Unity engine replacement, UI and event system): a Graphic showing a sprite.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}
}
