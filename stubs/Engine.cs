// Stand-in for the Unity engine: the player loop (scenes, frames, life cycle calls, destruction), run by the start and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> doomed = new List<Object>();
		internal static string pending;
		internal static bool building;
		public static bool quit;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static List<GameObject> AllObjects() { return new List<GameObject>(objects); }

		// An object outside the scene, as a prefab asset is: no life cycle, not found by Find; Instantiate copies it.
		public static GameObject Template(string name) { return new GameObject(name, false); }

		static List<GameObject> Roots() { return objects.FindAll(g => g.transform.parent == null); }

		// Unloads all but DontDestroyOnLoad objects and builds the scene; Awake/OnEnable run once it is built.
		public static void LoadScene(string name)
		{
			pending = null;
			foreach (GameObject g in Roots()) if (!g.ddol) Kill(g);
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject g in Roots()) RefreshTree(g);
		}

		public static void Frame()
		{
			Time.Begin();
			for (bool again = true; again; )
			{
				again = false;
				foreach (MonoBehaviour m in behaviours.ToArray())
					if (m.on && !m.started)
					{
						m.started = again = true;
						if (Call(m, "Start") is IEnumerator e) m.StartCoroutine(e);
					}
			}
			while (Time.fixedAcc + 1e-6 >= Time.fixedDeltaTime)
			{
				Time.fixedAcc -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Pass("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			Pass("Update");
			foreach (MonoBehaviour m in behaviours.ToArray()) m.Tick();
			Animator.StepAll(Time.deltaTime);
			Pass("LateUpdate");
			while (doomed.Count > 0)
			{
				Object[] d = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in d) Kill(o);
			}
			Input.EndFrame();
			if (pending != null) LoadScene(pending);
		}

		// Destroys every object, DontDestroyOnLoad ones too, and clears the engine's state (for tests).
		public static void Reset()
		{
			for (int i = 0; i < 3 && objects.Count > 0; i++) foreach (GameObject g in Roots()) Kill(g);
			objects.Clear();
			behaviours.Clear();
			doomed.Clear();
			pending = null;
			quit = false;
			Time.Reset();
			Input.Reset();
			Resources.cache.Clear();
		}

		static void Pass(string method)
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) if (m.on && m.started) Call(m, method);
		}

		internal static void RefreshTree(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) (c as MonoBehaviour)?.Refresh();
			foreach (Transform t in g.transform.children.ToArray()) RefreshTree(t.gameObject);
		}

		// A new hierarchy (an Instantiate clone) joins the scene.
		internal static void Enter(GameObject root)
		{
			var all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject g in all)
			{
				g.live = true;
				objects.Add(g);
				foreach (Component c in g.components) if (c is MonoBehaviour m) behaviours.Add(m);
			}
			RefreshTree(root);
		}

		static void Collect(GameObject g, List<GameObject> all)
		{
			all.Add(g);
			foreach (Transform t in g.transform.children) Collect(t.gameObject, all);
		}

		internal static void Kill(Object o)
		{
			if (o == null) return;
			if (o is Component c && !(o is Transform))
			{
				if (c is MonoBehaviour m) Unhook(m);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			// A Transform counts as its GameObject here, so destroying one removes the whole
			// object, while Unity refuses to destroy a Transform and logs an error.
			GameObject go = o as GameObject ?? (o as Transform)?.gameObject;
			if (go == null) { o.destroyed = true; return; }
			var all = new List<GameObject>();
			Collect(go, all);
			foreach (GameObject g in all)
				foreach (Component x in g.components.ToArray())
					if (x is MonoBehaviour m && m.on) { m.on = false; Call(m, "OnDisable"); }
			foreach (GameObject g in all)
				foreach (Component x in g.components.ToArray())
					if (x is MonoBehaviour m) Unhook(m);
			go.transform._parent?.children.Remove(go.transform);
			foreach (GameObject g in all)
			{
				g.destroyed = true;
				objects.Remove(g);
				foreach (Component x in g.components) x.destroyed = true;
			}
		}

		static void Unhook(MonoBehaviour m)
		{
			if (m.on) { m.on = false; Call(m, "OnDisable"); }
			if (m.awoken && !m.destroyed) Call(m, "OnDestroy");
			m.StopAllCoroutines();
			m.destroyed = true;
			behaviours.Remove(m);
		}

		// Calls a method by name at any access level (the most derived one), with no parameter or one.
		internal static object Call(Object target, string name, object arg = null)
		{
			Type type = target.GetType();
			if (!methods.TryGetValue((type, name), out MethodInfo mi))
			{
				for (Type t = type; t != null && mi == null; t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length <= 1 && (mi == null || x.GetParameters().Length == 0)) mi = x;
				methods[(type, name)] = mi;
			}
			if (mi == null) return null;
			try { return mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}
	}
}
