/*
 * Main reads the options, calls Boot to register the three scene builders and load the chosen
 * scene, then hands each line of standard input to Do and writes what it returns. Do splits the
 * line with Words and dispatches on the first word. frames advances the engine; press, release,
 * axis, touch and untouch set engine input; call runs a component method by reflection, with Arg
 * converting each word; show lists the current menu and visible texts. Boot must run first, since
 * Call and Show look up objects of the loaded scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The start: does the engine's part (data folder, controllers, scenes, frames, input, the screen as
// text) and takes typed commands from standard input until it ends or the game quits.
public static class Start
{
	public static void Main(string[] args)
	{
		string data = Path.Combine(AppContext.BaseDirectory, "data");
		int controllers = 2;
		bool touch = true;
		string scene = "Menu";
		// An unknown argument, or an option with no value after it, prints the usage and returns
		// before anything boots.
		for (int i = 0; i < args.Length; i++)
			if (args[i] == "--data" && i + 1 < args.Length)
				data = args[++i];
			else if (args[i] == "--controllers" && i + 1 < args.Length)
				controllers = int.Parse(args[++i]);
			else if (args[i] == "--no-touch")
				touch = false;
			else if (args[i] == "--scene" && i + 1 < args.Length)
				scene = args[++i];
			else
			{
				Console.Error.WriteLine("usage: Example [--data DIR] [--controllers N] [--no-touch] [--scene NAME]");
				return;
			}
		Boot(data, controllers, touch, scene);
		string line;
		// Input ends at end of stream or once a frame sets Engine.quit, so lines after quitting
		// are not run.
		while (!Engine.quit && (line = Console.ReadLine()) != null)
			Console.Write(Do(line));
	}

	// Sets up the engine's side and loads the scene (Menu, Game or scrolltest).
	public static void Boot(string dataPath, int controllers = 2, bool touch = true, string scene = "Menu")
	{
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		// Each controller gets the name "Gamepad N", and GameEngineInput counts any non-empty name
		// as connected; --controllers 0 leaves none connected.
		string[] names = new string[controllers];
		for (int i = 0; i < controllers; i++)
			names[i] = "Gamepad " + (i + 1);
		Input.SetJoystickNames(names);
		Input.touchSupported = touch;
		Engine.RegisterScene("Menu", MenuScene.Build);
		Engine.RegisterScene("Game", GameScene.Build);
		Engine.RegisterScene("scrolltest", ScrollTestScene.Build);
		Engine.LoadScene(scene);
	}

	// Runs one typed command and returns what it prints.
	public static string Do(string line)
	{
		List<string> w = Words(line);
		// Blank lines and lines whose first word starts with # print nothing.
		if (w.Count == 0 || w[0].StartsWith("#"))
			return "";
		try
		{
			switch (w[0])
			{
				case "frames":
					for (int i = int.Parse(w[1]); i > 0 && !Engine.quit; i--)
						Engine.Frame();
					return "";
				case "call":
					return Call(w[1], w[2], w.GetRange(3, w.Count - 3));
				case "press":
				case "release":
					// A trailing integer is the 0-based player, e.g. "press Pass 1" sets button
					// "Pass 2" while "press Pass" sets "Pass 1"; two words alone never count as
					// name plus player.
					bool player = w.Count > 2 && int.TryParse(w[w.Count - 1], out _);
					Input.SetButton(InputName(w, player ? w.Count - 1 : w.Count, player ? w[w.Count - 1] : "0"), w[0] == "press");
					return "";
				case "axis":
					// The value comes before the optional player: "axis Horizontal 0.5 1" sets
					// "Horizontal 2" to 0.5, and "axis Move X 0.5" has no player because "X" is no
					// number.
					player = w.Count > 3 && IsNumber(w[w.Count - 2]) && int.TryParse(w[w.Count - 1], out _);
					int v = player ? w.Count - 2 : w.Count - 1;
					Input.SetAxis(InputName(w, v, player ? w[w.Count - 1] : "0"), Number(w[v]));
					return "";
				case "touch":
					// One touch a finger: a finger already down moves.
					var held = new List<Touch>(Input.touches);
					// The finger defaults to 0; at is the index of a held touch with that finger,
					// or -1, which makes the touch Began instead of Moved.
					int finger = w.Count > 3 ? int.Parse(w[3]) : 0, at = held.FindIndex(t => t.fingerId == finger);
					Touch touch = new Touch { fingerId = finger, position = new Vector2(Number(w[1]), Number(w[2])), phase = at < 0 ? TouchPhase.Began : TouchPhase.Moved };
					if (at < 0)
						held.Add(touch);
					else
						held[at] = touch;
					Input.SetTouches(held.ToArray());
					return "";
				case "untouch":
					// Matching touches are marked Ended but stay in the array handed back to
					// Input.
					Touch[] ended = Input.touches;
					for (int i = 0; i < ended.Length; i++)
						if (ended[i].fingerId == (w.Count > 1 ? int.Parse(w[1]) : 0))
							ended[i].phase = TouchPhase.Ended;
					Input.SetTouches(ended);
					return "";
				case "show":
					return Show();
			}
			return "unknown command: " + w[0] + "\n";
		}
		catch (Exception e)
		{
			// Reflection wraps a thrown exception in TargetInvocationException, so the inner one
			// is printed to show the game's own error.
			return "error: " + ((e as TargetInvocationException)?.InnerException ?? e) + "\n";
		}
	}

	// Engine input of a player p: name + " " + (p + 1).
	static string InputName(List<string> w, int end, string player)
	{
		return string.Join(" ", w.GetRange(1, end - 1)) + " " + (int.Parse(player) + 1);
	}

	static bool IsNumber(string s)
	{
		return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
	}

	static float Number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// Words split at spaces; "double quotes" keep a text with spaces together.
	static List<string> Words(string line)
	{
		var w = new List<string>();
		for (int i = 0; i < line.Length; i++)
		{
			if (line[i] == ' ' || line[i] == '\t')
				continue;
			// A quoted word runs to the next quote, or to the line's end if none; setting i to end
			// skips the closing quote.
			int end = line[i] == '"' ? line.IndexOf('"', i + 1) : line.IndexOfAny(new[] { ' ', '\t' }, i);
			if (end < 0)
				end = line.Length;
			w.Add(line[i] == '"' ? line.Substring(i + 1, end - i - 1) : line.Substring(i, end - i));
			i = end;
		}
		return w;
	}

	// Calls a public method of a component on an active object, as a button's click would.
	static string Call(string name, string method, List<string> args)
	{
		GameObject go = GameObject.Find(name);
		if (go == null)
			return "no active object " + name + "\n";
		foreach (Component c in go.GetComponents<Component>())
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
			{
				ParameterInfo[] ps = m.GetParameters();
				// The first public method with that name whose parameters fit the argument count
				// is invoked; omitted optional parameters take their defaults.
				if (m.Name != method || args.Count > ps.Length || args.Count < Array.FindAll(ps, p => !p.IsOptional).Length)
					continue;
				object[] a = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
					a[i] = i < args.Count ? Arg(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
				object r = m.Invoke(m.IsStatic ? null : c, a);
				return m.ReturnType == typeof(void) ? "" : r + "\n";
			}
		return "no method " + method + " with " + args.Count + " arguments on " + name + "\n";
	}

	// A number, true/false, text, or a scene object's name given as its component of the type asked.
	static object Arg(string s, Type t)
	{
		if (t == typeof(string))
			return s;
		if (t == typeof(bool))
			return bool.Parse(s);
		if (t.IsEnum)
			return Enum.Parse(t, s);
		if (t.IsPrimitive)
			return Convert.ChangeType(double.Parse(s, CultureInfo.InvariantCulture), t, CultureInfo.InvariantCulture);
		if (s == "null")
			return null;
		// Active objects are searched before inactive ones, so an active object wins a shared
		// name; a GameObject parameter gets the object itself.
		foreach (bool active in new[] { true, false })
			foreach (GameObject go in Engine.AllObjects())
				if (go.name == s && go.activeInHierarchy == active)
				{
					object x = t == typeof(GameObject) ? go : go.GetComponent(t);
					if (x != null)
						return x;
				}
		throw new ArgumentException("no object " + s + " with a " + t.Name);
	}

	// The current menu, then each active Text or InputField with its object's name.
	static string Show()
	{
		var s = new StringBuilder();
		GameObject go = GameObject.Find("MenuManager");
		// With no MenuManager in the scene the menu prints as none.
		GameEngineMenu menu = go == null ? null : go.GetComponent<MenuManager>().CurrentMenu;
		s.Append("menu: ").Append(menu == null ? "none" : menu.name).Append('\n');
		foreach (GameObject o in Engine.AllObjects())
		{
			Text t = o.GetComponent<Text>();
			InputField f = o.GetComponent<InputField>();
			// A Text wins over an InputField on the same object; disabled components and empty
			// texts are left out.
			string text = t != null && t.enabled ? t.text : f != null && f.enabled ? f.text : "";
			if (o.activeInHierarchy && text != "")
				s.Append(o.name).Append(": ").Append(text.Replace('\n', ' ')).Append('\n');
		}
		return s.ToString();
	}
}
