// Stand-in for UnityEngine.Object (Unity engine replacement): identity, the destroyed-equals-null rule,
// deferred Destroy, Instantiate and the object finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextInstanceId;

		// Every object that exists and is not destroyed, in creation order.
		internal static readonly List<Object> live = new List<Object>();

		[NonSerialized] internal int instanceId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal string objectName = "";
		[NonSerialized] HideFlags flags;

		public Object()
		{
			instanceId = ++nextInstanceId;
			live.Add(this);
		}

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags
		{
			get { return flags; }
			set { flags = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";
		}

		public override bool Equals(object other)
		{
			if (other == null)
			{
				return !IsAlive(this);
			}
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aliveA = IsAlive(a), aliveB = IsAlive(b);
			if (!aliveA || !aliveB)
			{
				return aliveA == aliveB;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		// ---- destruction ----

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsAlive(obj))
			{
				Engine.ScheduleDestroy(obj, t);
			}
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyObject(Object obj, float t)
		{
			Destroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsAlive(obj))
			{
				obj.DestroyNow();
			}
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// allowDestroyingAssets is ignored in this stub, so assets are destroyed either way;
			// Unity refuses to destroy an asset unless the flag is true.
			DestroyImmediate(obj);
		}

		// Runs the object's own destruction; components and game objects override it.
		internal virtual void DestroyNow()
		{
			MarkDestroyed();
		}

		internal void MarkDestroyed()
		{
			destroyed = true;
			live.Remove(this);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}

		// ---- instantiation ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		// Used for assets (materials, meshes, scriptable objects): a field-by-field copy.
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)Activator.CreateInstance(GetType(), true);
			Serialization.CopyFields(this, copy, null);
			copy.objectName = objectName + "(Clone)";
			return copy;
		}

		// ---- finders ----

		// Scene objects: components on active game objects, and active game objects; assets otherwise.
		static bool IsFindable(Object o)
		{
			Component c = o as Component;
			if (c != null)
			{
				return c.go != null && c.go.activeInHierarchy;
			}
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.activeInHierarchy;
			}
			return true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in live.ToArray())
			{
				if (!o.destroyed && type.IsInstanceOfType(o) && IsFindable(o))
				{
					return o;
				}
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return live.Where(o => !o.destroyed && type.IsInstanceOfType(o) && IsFindable(o)).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return live.Where(o => !o.destroyed && o is T && IsFindable(o)).Cast<T>().ToArray();
		}

		internal static Object[] FindAll(Type type)
		{
			return live.Where(o => !o.destroyed && type.IsInstanceOfType(o)).ToArray();
		}
	}
}
