using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Per player input over the engine's Input: player p (0-based) reads "name (p + 1)", e.g. "Pass 1";
/// player -1 reads any of the four. Controller p is connected while joystick name p is not empty.
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
	public static event System.Action onControllerDisconnected;

	private int controllersConnected;

	void Awake()
	{
		controllersConnected = ConnectedControllersCount();
	}

	void Update()
	{
		int count = ConnectedControllersCount();
		if(count < controllersConnected && onControllerDisconnected != null)
		{
			onControllerDisconnected();
		}
		controllersConnected = count;
	}

	public GameObject selectedGameObject
	{
		get { return EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null; }
		set
		{
			if(EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(value);
			}
		}
	}

	public bool hasTouch
	{
		get { return Input.touchSupported; }
	}

	public Touch[] touches
	{
		get { return Input.touches; }
	}

	public float GetAxis(string name, int player)
	{
		for(int p = 0; p < 4; p++)
		{
			if(player == p || player == -1)
			{
				float value = Input.GetAxis(name + " " + (p + 1));
				if(value != 0f)
				{
					return value;
				}
			}
		}
		return 0f;
	}

	public bool GetButton(string name, int player)
	{
		for(int p = 0; p < 4; p++)
		{
			if((player == p || player == -1) && Input.GetButton(name + " " + (p + 1)))
			{
				return true;
			}
		}
		return false;
	}

	public bool GetButtonDown(string name, int player)
	{
		for(int p = 0; p < 4; p++)
		{
			if((player == p || player == -1) && Input.GetButtonDown(name + " " + (p + 1)))
			{
				return true;
			}
		}
		return false;
	}

	public int ConnectedControllersCount()
	{
		int count = 0;
		foreach(string name in Input.GetJoystickNames())
		{
			if(!string.IsNullOrEmpty(name))
			{
				count++;
			}
		}
		return count;
	}

	public bool IsControllerConnected()
	{
		return ConnectedControllersCount() > 0;
	}

	// The name of the first connected controller, empty when none is connected.
	public string GetControllerName()
	{
		foreach(string name in Input.GetJoystickNames())
		{
			if(!string.IsNullOrEmpty(name))
			{
				return name;
			}
		}
		return string.Empty;
	}
}
