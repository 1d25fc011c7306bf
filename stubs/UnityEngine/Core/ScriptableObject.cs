// Stand-in for UnityEngine.ScriptableObject (Unity engine replacement): data assets made in code by the
// host (CreateInstance) and filled with JsonUtility.FromJsonOverwrite.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.InitialiseSerializedFields(instance);
			Messages.Invoke(instance, "Awake");
			Messages.Invoke(instance, "OnEnable");
			return instance;
		}

		// As in Unity, the copy gets Awake and OnEnable after its serialized data was copied.
		internal override Object CloneAsset()
		{
			Object copy = base.CloneAsset();
			Messages.Invoke(copy, "Awake");
			Messages.Invoke(copy, "OnEnable");
			return copy;
		}

		internal override void DestroyNow()
		{
			if (!destroyed)
			{
				Messages.Invoke(this, "OnDisable");
				Messages.Invoke(this, "OnDestroy");
				MarkDestroyed();
			}
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text))
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public string text
		{
			get { return System.Text.Encoding.UTF8.GetString(data); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public static class Resources
	{
		static readonly string[] extensions = { ".txt", ".json", ".bytes" };

		/// <summary>Stand-in only: the folder that holds the project's Resources (copied beside the game assembly).</summary>
		public static string Folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return null;
			}
			foreach (string extension in extensions)
			{
				string file = System.IO.Path.Combine(Folder, path + extension);
				if (System.IO.File.Exists(file))
				{
					TextAsset asset = new TextAsset(System.IO.File.ReadAllBytes(file));
					asset.name = System.IO.Path.GetFileName(path);
					return asset;
				}
			}
			return null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindAll(type);
		}
	}
}
