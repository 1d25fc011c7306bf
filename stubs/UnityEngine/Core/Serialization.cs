// Part of the Unity engine stand-in: Unity's serialization rules as the scripts meet them. Serialized
// fields of a new component or scriptable object are never null; Instantiate copies serialized fields and
// points references inside the cloned hierarchy at the clones; JsonUtility.FromJsonOverwrite fills
// public and [SerializeField] fields (the way the host gives objects their inspector values and data).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class Serialization
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// Nesting stops at a depth of seven in this stub, both when filling null fields and when
		/// deep-copying; Unity's serializer goes ten levels deep into plain serializable classes
		/// before it stops.
		/// </summary>
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static bool IsEngineType(Type type)
		{
			return type.Assembly == typeof(Object).Assembly;
		}

		static bool IsSerializableClass(Type t)
		{
			return !t.IsAbstract && !t.IsGenericType && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableType(t.GetGenericArguments()[0]);
			}
			return (t.IsValueType && IsEngineType(t)) || IsSerializableClass(t) || (t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false));
		}

		// Engine types keep all their state (everything but [NonSerialized] bookkeeping); script types only
		// public or [SerializeField] fields of serializable types.
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (cache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (IsEngineType(t) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType)))
					{
						list.Add(f);
					}
				}
			}
			fields = list.ToArray();
			cache[type] = fields;
			return fields;
		}

		// What Unity's deserialiser does for a new script object: no serialized string, array, list or
		// serializable class field stays null.
		internal static void InitialiseSerializedFields(object target, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (IsEngineType(f.DeclaringType))
				{
					continue;
				}
				Type t = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					if (t == typeof(string))
					{
						value = "";
					}
					else if (t.IsArray)
					{
						value = Array.CreateInstance(t.GetElementType(), 0);
					}
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					{
						value = Activator.CreateInstance(t);
					}
					else if (IsSerializableClass(t) && depth < MaxDepth)
					{
						value = Activator.CreateInstance(t, true);
					}
					f.SetValue(target, value);
				}
				if (value != null && IsSerializableClass(t) && depth < MaxDepth)
				{
					InitialiseSerializedFields(value, depth + 1);
				}
			}
		}

		// ---- copying (Instantiate) ----

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Object unityObject = value as Object;
			if (!ReferenceEquals(unityObject, null))
			{
				Object mapped;
				return map != null && map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
			}
			Type t = value.GetType();
			if (t.IsValueType || value is string || depth > MaxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					copy[entry.Key] = CopyValue(entry.Value, map, depth + 1);
				}
				return copy;
			}
			if (IsSerializableClass(t))
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			return value;
		}

		// ---- JSON ----
		// Object references are written as Unity writes them: {"instanceID": id} of a live object.

		internal static void Overwrite(JsonElement json, object target)
		{
			FieldInfo[] fields = SerializedFields(target.GetType());
			foreach (JsonProperty property in json.EnumerateObject())
			{
				FieldInfo f = fields.FirstOrDefault(x => x.Name == property.Name);
				if (f != null)
				{
					f.SetValue(target, Convert(property.Value, f.FieldType, f.GetValue(target)));
				}
			}
		}

		static object Convert(JsonElement json, Type t, object current)
		{
			if (json.ValueKind == JsonValueKind.Null)
			{
				return t.IsValueType ? current : null;
			}
			if (t == typeof(string))
			{
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			}
			if (t == typeof(bool))
			{
				return json.ValueKind == JsonValueKind.Number ? json.GetInt32() != 0 : json.GetBoolean();
			}
			if (t.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(t, json.GetString()) : Enum.ToObject(t, json.GetInt64());
			}
			if (t.IsPrimitive)
			{
				return System.Convert.ChangeType(json.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				List<object> items = json.EnumerateArray().Select(e => Convert(e, element, element.IsValueType ? Activator.CreateInstance(element) : null)).ToList();
				if (t.IsArray)
				{
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						array.SetValue(items[i], i);
					}
					return array;
				}
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in items)
				{
					list.Add(item);
				}
				return list;
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				JsonElement id;
				if (json.ValueKind != JsonValueKind.Object || !json.TryGetProperty("instanceID", out id))
				{
					return current;
				}
				int instanceId = id.GetInt32();
				return Object.live.FirstOrDefault(o => o.instanceId == instanceId && t.IsInstanceOfType(o));
			}
			object target = current ?? Activator.CreateInstance(t, true);
			if (!t.IsValueType && current == null)
			{
				InitialiseSerializedFields(target);
			}
			Overwrite(json, target);
			return target;
		}
	}

	static class Cloner
	{
		internal static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject;
			if (source == null && original is Component)
			{
				source = ((Component)original).gameObject;
			}
			if (source == null)
			{
				return original.CloneAsset();
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, map);
			copy.objectName = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					Serialization.CopyFields(pair.Key, pair.Value, map);
				}
			}
			Transform t = copy.transform;
			t.position = setPose ? position : source.transform.position;
			t.rotation = setPose ? rotation : source.transform.rotation;
			Lifecycle.RefreshHierarchy(copy);
			return original is Component ? map[original] : copy;
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, true);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.selfActive = source.selfActive;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				if (c.destroyed)
				{
					continue;
				}
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.go = copy;
				if (d is Transform)
				{
					copy.transformComponent = (Transform)d;
				}
				copy.components.Add(d);
				map[c] = d;
			}
			foreach (Transform child in source.transform.children)
			{
				Transform childCopy = CloneTree(child.gameObject, map).transform;
				childCopy.parentTransform = copy.transform;
				copy.transform.children.Add(childCopy);
			}
			return copy;
		}
	}

	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				Serialization.Overwrite(document.RootElement, objectToOverwrite);
			}
		}

		public static T FromJson<T>(string json)
		{
			// Any type with a parameterless constructor, non-public ones included, is created
			// here, types derived from Object among them; Unity refuses to deserialize into new
			// instances of types derived from UnityEngine.Object and throws an ArgumentException.
			object target = Activator.CreateInstance(typeof(T), true);
			FromJsonOverwrite(json, target);
			return (T)target;
		}
	}
}
