/*
 * Runs the side-selection screen, checked every frame. Update calls VerifySelection, which first
 * locks the Next button, the canvas group and the input selection. It unlocks them only when every
 * player controller reports ready and at least one controller is assigned to a team. On open the
 * two selected teams' logos are shown. Next copies the connected controller count and each
 * controller's team into the player profile, then starts the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuSelectSide : Menu
{
	public PlayerControllerSelect[] players;
	public Button buttonNext;
	private MenuManager menuManager;
	public Image teamLogoLeft;
	public Image teamLogoRight;
	public Text labelWaiting;
	
	public override void Awake()
	{
		base.Awake();
		
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}
	
	public override void Update()
	{
		base.Update();	
		VerifySelection();
	}
	
	public void VerifySelection()
	{
		// Everything is locked at the start of each check, so any early return leaves the screen
		// blocked.
		labelWaiting.gameObject.SetActive(true);
		buttonNext.interactable = false;
		// This requires a CanvasGroup on the same object, which is fetched on every call.
		this.GetComponent<CanvasGroup>().interactable = false;
		
		foreach(var player in players)
		{
			if(!player.IsReady())
			{
				// While any controller is not ready, focus is cleared so that no button stays
				// selected.
				GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
				return;
			}
		}
		
		int playersOnTeam = 0;
		foreach(var player in players)
		{
			if(player.IsAssignedToTeam())
			{
				++playersOnTeam;
			}
		}

		// Players who are all ready but none on a team still keep the screen locked.
		if(playersOnTeam == 0)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = null;
			return;
		}
		
		labelWaiting.gameObject.SetActive(false);
		buttonNext.interactable = true;
		this.GetComponent<CanvasGroup>().interactable = true;
		
		// Focus moves to Next only when nothing is selected, so an existing selection is kept.
		if(GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject == null)
		{
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonNext.gameObject;
		}
	}
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		
		teamLogoLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
		teamLogoRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
		this.GetComponent<CanvasGroup>().interactable = false;
	}
	
	public override void OnMenuClosed()
	{
		base.OnMenuClosed();
		
	}
	
	public void OnNextClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		
		GameEngineSingleton<PlayerProfile>.Instance.players = GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount();
		int i = 0;
		foreach(var player in players)
		{
			// Teams are copied by array order into playersTeam, so players must not have more
			// entries than playersTeam has slots.
			GameEngineSingleton<PlayerProfile>.Instance.playersTeam[i++] = player.team;
		}
		
		menuManager.StartGame(menuManager.CurrentMenu);
	}
	
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		menuManager.BackMenu();
	}
}
