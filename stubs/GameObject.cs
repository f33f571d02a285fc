// Stand-in for the Unity engine: GameObject (components, activation, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool self = true, live, ddol;
		public Transform transform { get; internal set; }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			Type tt = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t));
			AddComponent(tt ?? typeof(Transform));
			live = true;
			Engine.objects.Add(this);
			foreach (Type t in components) if (t != tt) AddComponent(t);
		}

		// An object outside the scene (an asset or a clone being built): no transform, not registered.
		internal GameObject(string name, bool unused) { this.name = name; }

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return self; } }
		public bool active { get { return activeInHierarchy; } }
		public bool activeInHierarchy { get { return live && self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (self == value) return;
			self = value;
			Engine.RefreshTree(this);
		}

		public static GameObject Find(string name)
		{
			// Compares the whole name, so "A/B" finds only an object named exactly that, whereas
			// Unity reads '/' as a hierarchy path.
			foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			if (c is Transform tr)
			{
				if (transform != null) { tr.Replace(transform); components[0] = tr; }
				else components.Add(tr);
				return transform = tr;
			}
			components.Add(c);
			if (live && c is MonoBehaviour m)
			{
				Engine.behaviours.Add(m);
				m.Refresh();
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T x) return x;
			return default(T);
		}

		public Component GetComponent(Type t)
		{
			foreach (Component c in components) if (t.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (Component c in components) if (c is T x) l.Add(x);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] a = GetComponentsInChildren<T>(includeInactive);
			return a.Length > 0 ? a[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}

		void Collect<T>(List<T> l, bool includeInactive)
		{
			if (!self && !includeInactive) return;
			foreach (Component c in components) if (c is T x) l.Add(x);
			foreach (Transform ch in transform.children) ch.gameObject.Collect(l, includeInactive);
		}

		/// <summary>
		/// A missing receiver is silently ignored here, whereas Unity's default requires one and
		/// logs an error.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !m.destroyed) Engine.Call(m, methodName, value);
		}
	}
}
