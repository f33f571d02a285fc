using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Obj = UnityEngine.Object;

// What a scene file holds, made in code: named objects, prefab templates, and the field wiring a scene
// does (a field naming a scene object points at it, other fields get a new child or a blank asset).
static class Kit
{
	static List<GameObject> named = new List<GameObject>(), made = new List<GameObject>(), templates = new List<GameObject>();
	// Fields the scripts set themselves while running: a scene leaves them empty.
	static readonly string[] runtime = { "follow", "transformTo", "initialSelectedGameObject", "activePlayer", "selectedSeasonInfoPanel" };

	public static void Begin()
	{
		named.Clear();
		made.Clear();
		templates.Clear();
	}

	// A scene object found by its name; UI objects get a RectTransform.
	public static GameObject Go(string name, Transform parent = null, bool ui = false, bool active = true)
	{
		GameObject go = New(name, parent, ui);
		named.Add(go);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null, bool ui = false, bool active = true) where T : Component
	{
		return Go(name, parent, ui, active).AddComponent<T>();
	}

	// A menu: a UI object, shown and hidden by the MenuManager.
	public static T Menu<T>(string name, bool active = false) where T : Component
	{
		return Add<T>(name, null, true, active);
	}

	// A prefab: an object outside the scene that Instantiate copies.
	public static T Template<T>(string name, bool ui = true) where T : Component
	{
		return (T)Template(name, ui, typeof(T));
	}

	static Component Template(string name, bool ui, Type t)
	{
		GameObject go = Outside(name, ui);
		templates.Add(go);
		made.Add(go);
		return go.AddComponent(t);
	}

	// An object that is not in the scene, like the engine's own prefab assets.
	static GameObject Outside(string name, bool ui)
	{
		GameObject go = Engine.Template(name);
		go.AddComponent(ui ? typeof(RectTransform) : typeof(Transform));
		return go;
	}

	public static GameObject New(string name, Transform parent, bool ui)
	{
		GameObject go;
		if (parent != null && templates.Contains(parent.root.gameObject))
			go = Outside(name, ui);
		else
			go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		made.Add(go);
		return go;
	}

	public static Button Button(string name, Transform parent)
	{
		GameObject go = Go(name, parent, true);
		return Dress(go.AddComponent<Button>());
	}

	// A button shows an image and a label.
	static Button Dress(Button b)
	{
		b.gameObject.AddComponent<Image>();
		New(b.name + " Text", b.transform, true).AddComponent<Text>();
		return b;
	}

	// Fills the empty fields of every component made so far, and of the objects this makes.
	public static void Wire()
	{
		for (int i = 0; i < made.Count; i++)
			foreach (MonoBehaviour c in made[i].GetComponents<MonoBehaviour>())
				Fill(c);
	}

	// Fills the empty fields of one component, as a scene holds them.
	public static void Fill(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly != typeof(Obj).Assembly; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				// A field of the component's own type links to another one (null ends the chain).
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(HideInInspector)) || Array.IndexOf(runtime, f.Name) >= 0 || ft == c.GetType())
					continue;
				if (ft.IsArray && typeof(Obj).IsAssignableFrom(ft.GetElementType()))
				{
					Array a = (Array)f.GetValue(c) ?? Array.CreateInstance(ft.GetElementType(), 4);
					for (int k = 0; k < a.Length; k++)
						if (a.GetValue(k) as Obj == null)
							a.SetValue(Make(c, f.Name + " (" + (k + 1) + ")", ft.GetElementType()), k);
					f.SetValue(c, a);
				}
				else if (typeof(Obj).IsAssignableFrom(ft) && f.GetValue(c) as Obj == null)
					f.SetValue(c, Make(c, f.Name, ft));
			}
	}

	static object Make(Component owner, string name, Type t)
	{
		if (typeof(ScriptableObject).IsAssignableFrom(t))
			return null;
		if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
			return Asset(t, name);
		bool prefab = name.StartsWith("prefab") || name.StartsWith("perfab");
		// Menus are scene objects: a menu field points at one or stays empty.
		if (typeof(GameEngineMenu).IsAssignableFrom(t) && !prefab)
			return Named(name, t);
		object found = prefab ? Prefab(t) : Named(name, t);
		if (found != null)
			return found;
		if (prefab)
			return Template(t.Name, owner.transform is RectTransform, t);
		GameObject go = New(name, owner.transform, owner.transform is RectTransform || t == typeof(RectTransform));
		if (t == typeof(GameObject))
			return go;
		if (typeof(Transform).IsAssignableFrom(t))
			return go.transform;
		Component c = go.AddComponent(t);
		if (c is Button b)
			Dress(b);
		return c;
	}

	static object Named(string name, Type t)
	{
		foreach (GameObject go in named)
			if (string.Equals(go.name, name, StringComparison.OrdinalIgnoreCase))
			{
				object x = t == typeof(GameObject) ? go : go.GetComponent(t);
				if (x != null)
					return x;
			}
		return null;
	}

	// Prefabs of one type are one prefab.
	static object Prefab(Type t)
	{
		foreach (GameObject go in templates)
			if (go.GetComponent(t) != null)
				return go.GetComponent(t);
		return null;
	}

	// A character model: the mesh with its kit materials, the ragdoll bodies, hands and feet.
	public static GameEngineAnimatedCharacter Character(string name, Transform parent, int materials)
	{
		GameEngineAnimatedCharacter ch = New(name, parent, false).AddComponent<GameEngineAnimatedCharacter>();
		ch.meshRenderer = New("Mesh", ch.transform, false).AddComponent<SkinnedMeshRenderer>();
		ch.meshRenderer.sharedMaterials = new Material[materials];
		for (int i = 0; i < materials; i++)
			ch.meshRenderer.sharedMaterials[i] = new Material { name = "Kit " + i };
		ch.bodyPelvis = Body("Pelvis", ch, 0f, 1f);
		ch.bodyHead = Body("Head", ch, 0f, 1.7f);
		ch.bodyLeftKnee = Body("LeftKnee", ch, -0.15f, 0.5f);
		ch.bodyRightKnee = Body("RightKnee", ch, 0.15f, 0.5f);
		ch.ragdollBodyParts = new[] { ch.bodyPelvis, ch.bodyHead, ch.bodyLeftKnee, ch.bodyRightKnee };
		ch.transformLeftFoot = Part("LeftFoot", ch, -0.15f, 0.1f);
		ch.transformRightFoot = Part("RightFoot", ch, 0.15f, 0.1f);
		ch.transformLeftHand = Part("LeftHand", ch, -0.2f, 2f);
		ch.transformRightHand = Part("RightHand", ch, 0.2f, 2f);
		return ch;
	}

	static Transform Part(string name, Component ch, float x, float y)
	{
		Transform t = New(name, ch.transform, false).transform;
		t.localPosition = new Vector3(x, y, 0f);
		return t;
	}

	static Rigidbody Body(string name, Component ch, float x, float y)
	{
		Rigidbody r = Part(name, ch, x, y).gameObject.AddComponent<Rigidbody>();
		r.isKinematic = true;
		r.drag = 5f;
		return r;
	}

	// Art and sound: a blank object with the field's name.
	public static Obj Asset(Type t, string name)
	{
		Obj a = (Obj)Activator.CreateInstance(t, true);
		a.name = name;
		return a;
	}
}
