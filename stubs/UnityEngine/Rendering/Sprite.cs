// Stand-in for UnityEngine.Sprite (Unity engine replacement, rendering): a rectangle of a texture with a pivot.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;
		Vector2 m_Pivot;
		float m_PixelsPerUnit = 100f;

		Sprite()
		{
		}

		/// <summary>Stand-in only: a blank placeholder sprite (a white width x height texture, pivot in the centre).</summary>
		public Sprite(string name, int width = 16, int height = 16)
		{
			objectName = name;
			m_Texture = new Texture2D(width, height);
			m_Texture.name = name;
			m_Rect = new Rect(0f, 0f, width, height);
			m_Pivot = new Vector2(width * 0.5f, height * 0.5f);
		}

		// pivot is given relative to the rect (0..1); the pivot property is in pixels, as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null)
			{
				Debug.LogError("Sprite.Create: texture is null");
				return null;
			}
			Sprite sprite = new Sprite();
			sprite.m_Texture = texture;
			sprite.m_Rect = rect;
			sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.m_PixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
		}

		public float pixelsPerUnit
		{
			get { return m_PixelsPerUnit; }
		}
	}
}
