// Stand-in for UnityEngine.GameObject (Unity engine replacement): components, active state through the
// hierarchy, tags, layers and messages by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal Transform transformComponent;
		[NonSerialized] internal bool keepOnLoad;
		[NonSerialized] internal bool selfActive = true;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] int layerIndex;
		[NonSerialized] string tagName = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			objectName = name;
			bool rect = components.Contains(typeof(RectTransform));
			AttachTransform(rect ? new RectTransform() : new Transform());
			foreach (Type type in components)
			{
				if (type != typeof(Transform) && type != typeof(RectTransform))
				{
					AddComponent(type);
				}
			}
		}

		// Builds an object without components for the cloner.
		internal GameObject(string name, bool bare)
		{
			objectName = name;
		}

		internal void AttachTransform(Transform t)
		{
			t.go = this;
			transformComponent = t;
			components.Insert(0, t);
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return transformComponent; }
		}

		public int layer
		{
			get { return layerIndex; }
			// This stub stores any int, while Unity accepts only layers 0 to 31 and reports an
			// error for any other value.
			set { layerIndex = value; }
		}

		public string tag
		{
			get { return tagName; }
			// This stub accepts any string, unlike Unity, which throws a UnityException when the
			// tag is not defined in the project.
			set { tagName = value; }
		}

		public bool CompareTag(string tag)
		{
			return tagName == tag;
		}

		public bool activeSelf
		{
			get { return selfActive; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transformComponent.parentTransform;
				return selfActive && !destroyed && !isAsset && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (selfActive == value)
			{
				return;
			}
			selfActive = value;
			Lifecycle.RefreshHierarchy(this);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				return transformComponent;
			}
			if (componentType == typeof(RectTransform))
			{
				if (transformComponent is RectTransform)
				{
					return transformComponent;
				}
				return transformComponent.BecomeRectTransform();
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.go = this;
			components.Add(component);
			Serialization.InitialiseSerializedFields(component);
			Lifecycle.Refresh(component);
			return component;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject go in SelfAndDescendants(includeInactive))
			{
				Component c = go.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return SelfAndDescendants(includeInactive).SelectMany(go => go.GetComponents<T>()).ToArray();
		}

		// Depth first, parent before children.
		internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				yield break;
			}
			yield return this;
			foreach (Transform child in transformComponent.children.ToArray())
			{
				foreach (GameObject go in child.gameObject.SelfAndDescendants(includeInactive))
				{
					yield return go;
				}
			}
		}

		// ---- messages ----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in components.ToArray())
				{
					if (c is MonoBehaviour && !c.destroyed)
					{
						received |= Messages.Invoke(c, methodName, value, true);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// ---- finders ----

		public static GameObject Find(string name)
		{
			foreach (Object o in live.ToArray())
			{
				GameObject go = o as GameObject;
				if (go != null && !go.destroyed && go.activeInHierarchy && (go.objectName == name || PathMatches(go, name)))
				{
					return go;
				}
			}
			return null;
		}

		static bool PathMatches(GameObject go, string path)
		{
			if (!path.Contains("/"))
			{
				return false;
			}
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			Transform t = go.transformComponent;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				if (t == null || t.gameObject.objectName != parts[i])
				{
					return false;
				}
				t = t.parentTransform;
			}
			return !rooted || t == null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
			// UnityException.
			return live.OfType<GameObject>().Where(go => !go.destroyed && go.activeInHierarchy && go.tagName == tag).ToArray();
		}

		// ---- destruction ----

		internal override void DestroyNow()
		{
			if (destroyed)
			{
				return;
			}
			List<GameObject> all = SelfAndDescendants(true).ToList();
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components.ToArray())
				{
					Lifecycle.Disable(c);
				}
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components.ToArray())
				{
					Lifecycle.Destroyed(c);
				}
			}
			if (transformComponent.parentTransform != null)
			{
				transformComponent.parentTransform.children.Remove(transformComponent);
				transformComponent.parentTransform = null;
			}
			foreach (GameObject go in all)
			{
				foreach (Component c in go.components)
				{
					c.MarkDestroyed();
				}
				go.MarkDestroyed();
			}
		}
	}
}
