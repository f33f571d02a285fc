using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Switches menus on and off. ShowMenu replaces the current menu (the replaced one goes to the
/// history for BackMenu when asked), PushMenu puts a dialog over it and PopMenu takes the dialog away.
/// </summary>
public class GameEngineMenuManager : MonoBehaviour
{
	// Shown when the scene starts; null shows nothing.
	public GameEngineMenu startMenu;
	public AudioClip ButtonClickSound;

	private GameEngineMenu currentMenu;
	private List<GameEngineMenu> history = new List<GameEngineMenu>();
	private List<GameEngineMenu> pushed = new List<GameEngineMenu>();
	private List<GameEngineMenu> opening = new List<GameEngineMenu>();
	private int frame;
	private int openFrame;

	public GameEngineMenu CurrentMenu
	{
		get { return currentMenu; }
	}

	public virtual void Awake()
	{
	}

	protected void Start()
	{
		if(startMenu != null)
		{
			ShowMenu(startMenu, false);
		}
	}

	protected void Update()
	{
		// Menus shown before the previous Update open now, after their Start has run.
		frame++;
		if(opening.Count > 0 && frame > openFrame)
		{
			List<GameEngineMenu> menus = new List<GameEngineMenu>(opening);
			opening.Clear();
			foreach(GameEngineMenu menu in menus)
			{
				menu.OnMenuOpen();
				menu.OnMenuOpened();
			}
		}
	}

	/// <summary>
	/// Closes the current menu and shows the given one (null shows none). The duration of the
	/// transition is not used: menus switch at once.
	/// </summary>
	public void ShowMenu(GameEngineMenu menu, bool addToHistory, float duration = -1)
	{
		GameEngineMenu previous = currentMenu;
		if(previous != null)
		{
			if(addToHistory)
			{
				history.Add(previous);
			}
			Close(previous);
		}
		Open(menu);
	}

	// The show a scene button calls with its one argument: the menu, kept in the history.
	public void ShowMenu(GameEngineMenu menu)
	{
		ShowMenu(menu, true);
	}

	public void PushMenu(GameEngineMenu menu)
	{
		pushed.Add(currentMenu);
		Open(menu);
	}

	public void PopMenu()
	{
		if(currentMenu != null)
		{
			Close(currentMenu);
		}
		currentMenu = null;
		if(pushed.Count > 0)
		{
			currentMenu = pushed[pushed.Count - 1];
			pushed.RemoveAt(pushed.Count - 1);
		}
		if(currentMenu != null && currentMenu.initialSelectedGameObject != null)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = currentMenu.initialSelectedGameObject;
		}
	}

	public void BackMenu()
	{
		if(history.Count > 0)
		{
			GameEngineMenu menu = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
			ShowMenu(menu, false);
		}
	}

	private void Open(GameEngineMenu menu)
	{
		currentMenu = menu;
		if(menu == null)
		{
			return;
		}
		opening.Add(menu);
		openFrame = frame + 1;
		menu.gameObject.SetActive(true);
		// May show another menu at once, which closes this one again.
		menu.OnMenuShow();
	}

	private void Close(GameEngineMenu menu)
	{
		opening.Remove(menu);
		menu.OnMenuClose();
		menu.gameObject.SetActive(false);
		menu.OnMenuClosed();
	}
}
