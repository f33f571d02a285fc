// Stand-in for the Unity engine: Object (Instantiate with hierarchy cloning, Destroy, DontDestroyOnLoad, null once destroyed).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object o) { if (o != null) Engine.doomed.Add(o); }
		public static void DestroyImmediate(Object o) { Engine.Kill(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) g.transform.root.gameObject.ddol = true;
		}

		public static Object FindObjectOfType(Type t)
		{
			foreach (GameObject g in Engine.objects)
				if (g.activeInHierarchy && g.GetComponent(t) is Component c) return c;
			return null;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// This is a shallow copy, so arrays and lists stay shared with the original, while
				// Unity's Instantiate copies an asset's serialized fields deeply.
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return (T)o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject root = CloneTree(src, map, pairs);
			foreach (Component c in pairs)
				CopyFields(c, map[c], c.GetType(), typeof(Component), map);
			Transform rt = root.transform;
			rt._parent = null;
			rt.localPosition = src.transform.position;
			rt.localRotation = src.transform.rotation;
			root.name = src.name + "(Clone)";
			Engine.Enter(root);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(src.name, false);
			g.self = src.self;
			map[src] = g;
			foreach (Component c in src.components)
			{
				Component n = (Component)RuntimeHelpers.GetUninitializedObject(c.GetType());
				n.gameObject = g;
				g.components.Add(n);
				map[c] = n;
				pairs.Add(c);
			}
			g.transform = (Transform)map[src.transform];
			foreach (Transform ch in src.transform.children) CloneTree(ch.gameObject, map, pairs);
			return g;
		}

		static void CopyFields(object from, object to, Type t, Type stop, Dictionary<object, object> map)
		{
			for (; t != stop && t != null; t = t.BaseType)
				if (t != typeof(MonoBehaviour))
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(to, Copy(f.GetValue(from), map));
		}

		// References into the original hierarchy (also a delegate's target) go to the clone's counterparts;
		// arrays, lists and [Serializable] classes of the game are copied (as Unity's serializer does), other values shared.
		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (map.TryGetValue(v, out object m)) return m;
			Type t = v.GetType();
			if (v is Delegate d)
				return d.Target != null && map.TryGetValue(d.Target, out object target) ? Delegate.CreateDelegate(t, target, d.Method) : v;
			if (v is Object || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				Array n = (Array)a.Clone();
				map[v] = n;
				if (!t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (object e in (IList)v) l.Add(Copy(e, map));
				return l;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				CopyFields(v, n, t, typeof(object), map);
				return n;
			}
			// Dictionaries and other reference types not handled above end up shared between
			// original and clone, while Unity does not serialize them at all.
			return v;
		}
	}
}
