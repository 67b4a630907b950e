// Stand-in for Unity's serialization: which fields are serialized, their defaults (empty lists, "" strings, nested
// [Serializable] objects), and Instantiate's deep clone that remaps references inside the copied hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
						list.Add(f);
			return fieldCache[type] = list.ToArray();
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			return IsElement(t);
		}

		static bool IsElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType) return false;
			// Any [Serializable] struct passes this check, so library structs such as DateTime or
			// decimal count as serialized in this stub, while Unity serializes neither.
			return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
		}

		static bool IsNested(Type t) { return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsValueType; }

		internal static void ApplyDefaults(object target, int depth = 0)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				Type t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsNested(t))
				{
					object nested = Activator.CreateInstance(t, true);
					ApplyDefaults(nested, depth + 1);
					f.SetValue(target, nested);
				}
			}
		}

		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map));
		}

		static object Copy(object value, Type type, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (type.IsArray)
			{
				Array src = (Array)value, dst = Array.CreateInstance(type.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(Copy(src.GetValue(i), type.GetElementType(), map), i);
				return dst;
			}
			if (value is IList list && type.IsGenericType)
			{
				IList dst = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (object item in list) dst.Add(Copy(item, element, map));
				return dst;
			}
			if (IsNested(value.GetType()))
			{
				object dst = Activator.CreateInstance(value.GetType(), true);
				CopyFields(value, dst, map);
				return dst;
			}
			return value;
		}
	}

	internal static class Cloner
	{
		internal static GameObject Clone(GameObject src, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneTree(src, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) Serialization.CopyFields(p.Key, p.Value, map);
			copy.name = src.name + "(Clone)";
			if (parent != null) copy.tr.SetParent(parent, false);
			foreach (GameObject g in Engine.Walk(copy, true).ToList()) Attach(g);
			if (copy.activeInHierarchy) Engine.Activate(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, true, src.tr is RectTransform);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelfValue = src.activeSelfValue;
			map[src] = go;
			map[src.tr] = go.tr;
			pairs.Add(new KeyValuePair<Component, Component>(src.tr, go.tr));
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.go = go;
				go.components.Add(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in src.tr.children)
			{
				GameObject cc = CloneTree(child.go, map, pairs);
				cc.tr.parentTr = go.tr;
				go.tr.children.Add(cc.tr);
			}
			return go;
		}

		// Turns a freshly built asset-like tree into live scene objects (no lifecycle call yet).
		internal static void Attach(GameObject g)
		{
			g.isAsset = false;
			Engine.gameObjects.Add(g);
			foreach (Component c in g.components) if (!(c is Transform)) Engine.Register(c);
		}
	}
}
