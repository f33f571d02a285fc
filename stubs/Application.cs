// Stand-in for the Unity engine: Application (level loading, quit, data folder).
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistentData");
		public static int targetFrameRate = -1;
		public static bool isEditor { get { return false; } }

		public static void LoadLevel(string name) { Engine.pending = name; }
		/// <summary>
		/// OpenURL only logs the address in this stub, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit()
		{
			Engine.quit = true;
			foreach (MonoBehaviour m in Engine.behaviours.ToArray()) if (m.on) Engine.Call(m, "OnApplicationQuit");
		}
	}
}
