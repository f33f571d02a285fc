using UnityEngine;

/// <summary>
/// A screen shown by GameEngineMenuManager. OnMenuShow runs when it is switched on, OnMenuOpen and
/// OnMenuOpened on a later frame, OnMenuClose before and OnMenuClosed after it is switched off.
/// </summary>
public class GameEngineMenu : MonoBehaviour
{
	// Given to GameEngine.location on open; null leaves the location as it is.
	public string location;
	public GameObject initialSelectedGameObject;

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnMenuShow()
	{
	}

	public virtual void OnMenuOpen()
	{
		if(location != null)
		{
			GameEngineSingleton<GameEngine>.Instance.location = location;
		}
		if(initialSelectedGameObject != null)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = initialSelectedGameObject;
		}
	}

	public virtual void OnMenuOpened()
	{
	}

	public virtual void OnMenuClose()
	{
	}

	public virtual void OnMenuClosed()
	{
	}
}
