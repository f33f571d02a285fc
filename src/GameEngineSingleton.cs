using UnityEngine;

/// <summary>
/// One instance of T: adopted from the scene, or made on first use on an object named after T
/// that is kept across scene loads. A T marked [Prefab] is instantiated from Resources/<type name>.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed instance compares equal to null, so a new one is made after a reset.
			if(instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
			}
			if(instance == null)
			{
				string name = typeof(T).Name;
				T prefab = typeof(T).IsDefined(typeof(PrefabAttribute), true) ? Resources.Load<T>(name) : null;
				if(prefab != null)
				{
					GameObject go = Instantiate(prefab.gameObject);
					go.SetActive(true);
					instance = go.GetComponent<T>();
				}
				else
				{
					instance = new GameObject(name).AddComponent<T>();
				}
				instance.gameObject.name = name;
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	public static void Initialize()
	{
		_ = Instance;
	}
}
