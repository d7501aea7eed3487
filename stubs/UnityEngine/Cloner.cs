// Stand-in for the Unity engine's Instantiate: clones a hierarchy with its components and serialized fields, references inside pointing into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private static readonly object Skip = new object();
		private static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.ShallowCopy();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneObject(source, map, pairs);
			clone.name = source.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			Player.WakeHierarchy(clone);
			return map[original];
		}

		private static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			foreach (Component c in source.components)
			{
				Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform))
				{
					copy.gameObjectValue = go;
					go.components.Add(copy);
				}
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
			{
				CloneObject(child.gameObject, map, pairs).transform.SetParentKeepLocal(go.transform);
			}
			return go;
		}

		private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool engineBase = t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
				// For classes of the engine and Plugins stub assemblies, every field that is not
				// readonly is copied, private ones too, unlike Unity, which copies only public or
				// [SerializeField] fields.
				bool stubType = t.Assembly == engine || t.Assembly.GetName().Name == "Plugins";
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
					bool serialized = engineBase ? f.IsPublic || f.Name == "enabledValue"
						: f.IsPublic || f.IsDefined(typeof(SerializeField), false) || stubType;
					if (!serialized || !Serializable(f.FieldType)) continue;
					object v = CopyValue(f.GetValue(from), map);
					if (v != Skip) f.SetValue(to, v);
				}
			}
		}

		private static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Only the element type is checked, so int[][] and List<List<int>> count as serialized
			// here, unlike Unity, which skips jagged arrays and nested lists.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t)) return false;
			// Any struct counts here, unlike Unity, which serializes custom structs only when they
			// are marked [Serializable].
			if (t.IsValueType) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace != "System" && !typeof(IEnumerable).IsAssignableFrom(t);
		}

		private static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), map);
					if (e != Skip) copy.SetValue(e, i);
				}
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list)
				{
					object e = CopyValue(item, map);
					copy.Add(e == Skip ? null : e);
				}
				return copy;
			}
			if (!Serializable(t)) return Skip;
			object clone = t.IsValueType ? v : Activator.CreateInstance(t, true);
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (f.IsInitOnly || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
				if (!t.IsValueType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
				object e = CopyValue(f.GetValue(v), map);
				if (e != Skip) f.SetValue(clone, e);
			}
			return clone;
		}

		private sealed class ReferenceComparer : IEqualityComparer<Object>
		{
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}

namespace UnityEngine
{
	/// As Unity's serializer, gives a script's serialized fields of [Serializable] classes, lists,
	/// arrays and strings a value instead of null.
	internal static class SerializedDefaults
	{
		internal static void Fill(object target, int depth = 0)
		{
			if (depth > 7) return;
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (f.GetValue(target) != null) continue;
					object value = Create(f.FieldType);
					if (value == null) continue;
					f.SetValue(target, value);
					if (!(value is string) && !(value is IEnumerable)) Fill(value, depth + 1);
				}
			}
		}

		private static object Create(Type type)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
				&& type.GetConstructor(Type.EmptyTypes) != null)
			{
				return Activator.CreateInstance(type);
			}
			return null;
		}
	}
}
