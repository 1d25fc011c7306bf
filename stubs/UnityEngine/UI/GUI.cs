// Stand-in for UnityEngine.GUI, GUIStyle and GUIStyleState (Unity engine replacement, UI and event system): the
// immediate-mode calls scripts make in OnGUI draw nothing; the last label and texture drawn are kept for reading.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIStyleState
	{
		public Color textColor = new Color(0f, 0f, 0f, 1f);
		public Texture2D background;
	}

	public sealed class GUIStyle
	{
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUI
	{
		static GUI()
		{
			Engine.Resetting += Clear;
		}

		// Tints what is drawn after it is set.
		public static Color color { get; set; } = Color.white;

		/// <summary>Stand-in only: the text of the last GUI.Label call (null before any).</summary>
		public static string LastLabelText { get; private set; }

		/// <summary>Stand-in only: the style the last label was given (null for the default one).</summary>
		public static GUIStyle LastLabelStyle { get; private set; }

		/// <summary>Stand-in only: the texture of the last GUI.DrawTexture call.</summary>
		public static Texture LastTexture { get; private set; }

		/// <summary>Stand-in only: GUI.color when the last texture was drawn.</summary>
		public static Color LastTextureColor { get; private set; }

		static void Clear()
		{
			color = Color.white;
			LastLabelText = null;
			LastLabelStyle = null;
			LastTexture = null;
			LastTextureColor = default(Color);
		}

		public static void Label(Rect position, string text)
		{
			Label(position, text, null);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			LastLabelText = text;
			LastLabelStyle = style;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image, scaleMode, true, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			DrawTexture(position, image, scaleMode, alphaBlend, 0f);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect)
		{
			if (image == null)
			{
				Debug.LogError("Texture is null");
				return;
			}
			LastTexture = image;
			LastTextureColor = color;
		}
	}
}
