/*
 * Drives the main menu. Awake initializes the engine singletons, starts the background music, and
 * hides the More Games and audio buttons when the build configuration or device does not support
 * them. Each time the menu is shown it restores the main background, and it can jump straight to a
 * menu named in the player profile. After it opens it compares the build's version with a latest
 * version read from the patch property list, and offers an update dialog when the build is behind.
 * The buttons toggle mute, open game-mode selection, start a demo match through
 * MenuManager.StartGame, or open a quit confirmation tracked by quitDialogOpen.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuMain : Menu
{
	public Dialog prefabDialog;
	public Image imageSoundOn;
	public Image imageSoundOff;
	public GameEngineMoreGamesMenu menuMoreGames;
	public MenuGameMode menuGameMode;
	
	private MenuManager menuManager;
	public Background background;

	public Menu[] backToMenus;
	
	public Button buttonPlay;
	public Button buttonMoreGames;
	public Button buttonAudio;
	
	public bool quitDialogOpen = false; // quit dialog is cancellable.
	
	public override void Awake()
	{
		Debug.Log("+++ menuMain awake");

		// The engine and patch singletons are initialized before base.Awake and before any
		// Instance use in this class, including the plist read in OnMenuOpened.
		GameEngineSingleton<GameEngine>.Initialize();
		GameEngineSingleton<GameEnginePatch>.Initialize();
		
		base.Awake();

		// The manager is looked up by scene object name. If no object named MenuManager exists,
		// GetComponent is called on null and Awake throws.
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
		GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;
		
		background.backgroundMain.gameObject.SetActive(true);
		background.background.gameObject.SetActive(false);

		if(!GameEngine.buildConfiguration.moreGamesSupported || GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV())
		{
			buttonMoreGames.gameObject.SetActive(false);
		}

		
		if(!GameEngine.buildConfiguration.audioSettingSupported)
		{
			buttonAudio.gameObject.SetActive(false);
		}
		
	}
	
	public override void OnMenuShow()
	{
		background.backgroundMain.gameObject.SetActive(true);
		background.background.gameObject.SetActive(false);
		
		base.OnMenuShow();
		
		UpdateOptions();

		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		// An empty string means there is no return target. A null value also enters this block,
		// matches no menu name, and is set to null again. A name that matches no entry in
		// backToMenus is cleared as well, so each target is tried only once.
		if(playerProfile.returnToMenuAfterGame != string.Empty)
		{
			foreach(var menu in backToMenus)
			{
				if(menu.name == playerProfile.returnToMenuAfterGame)
				{
					// A match clears the target, switches to the secondary background, shows that
					// menu and deactivates this one. It then returns so the rest of the show logic
					// is skipped.
					playerProfile.returnToMenuAfterGame = null;
					background.backgroundMain.gameObject.SetActive(false);
					background.background.gameObject.SetActive(true);
					
					menuManager.ShowMenu(menu,true,-1);
					gameObject.SetActive(false);
					
					return;
				}
			}
			
			playerProfile.returnToMenuAfterGame = null;
		}
	}

	public override void OnMenuClosed ()
	{
		base.OnMenuClosed ();
		// Closing swaps to the secondary background, so menus reached from here show the other
		// image until OnMenuShow restores the main one.
		background.backgroundMain.gameObject.SetActive(false);
		background.background.gameObject.SetActive(true);
	}

	public override void OnMenuOpen()
	{
		GameEngineSingleton<GameEngine>.Instance.location = "MenuMain";
		base.OnMenuOpen();
	}
	
	public override void OnMenuOpened()
	{
		base.OnMenuOpened();

		// The lookup key ends with the platform's readable name. The build's own version is passed
		// as the second argument; if that value comes back, the two versions are equal and no
		// dialog appears. System.Version throws on a malformed string.
		Version latestVersion = new Version(GameEngineSingleton<GameEnginePatch>.Instance.plist.getString("Global/LatestVersion_" + GameEngineSingleton<GameEngineDevice>.Instance.platformReadableName, GameEngine.buildConfiguration.gameVersion));
		Version gameVersion = new Version(GameEngine.buildConfiguration.gameVersion);

		// System.Version compares component by component. Game 1.2 against latest 1.3 is older and
		// shows the dialog. Because an unspecified build number counts as lower than 0, 1.2 is
		// also older than 1.2.0.
		if(gameVersion.CompareTo(latestVersion) == -1)
		{
			// Only the right (Update) button gets a callback here. The left (Cancel) button has no
			// handler assigned in this method.
			Dialog d = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
			d.labelHeader.text = "NEW VERSION AVAILABLE";
			d.labelButtonLeft.text = "Cancel";
			d.labelButtonRight.text = "Update";
			d.labelTitle.text = "Please download the newest version from the store";
			d.labelText.text = string.Empty;
			d.onRightButton = OnDownloadNewVersion;
			d.initialSelectedGameObject = d.panelButtonRight;

			menuManager.PushMenu(d);
		}
	}

	public void OnDownloadNewVersion()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		// The click sound plays first. With no store URL configured the method returns without
		// opening anything.
		if(GameEngine.buildConfiguration.appStoreURL == null || GameEngine.buildConfiguration.appStoreURL == string.Empty)
		{
			return;
		}

		string url = GameEngine.buildConfiguration.appStoreURL;
		if(Application.isEditor && url.Contains("market://"))
		{
			url = url.Replace("market://", "https://play.google.com/store/apps/");
		}
		
		Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(url));
	}
	
	public void UpdateOptions()
	{
		// The two icons mirror the mute flag, so exactly one of them is enabled.
		imageSoundOn.enabled = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
		imageSoundOff.enabled = GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
	}
	
	public void OnMoreGamesClicked()
	{
		Debug.Log("+++ moregame");
		
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		Adunion4Unity.Instance.MoreGame();
		
	}

	public void OnAudioClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		// The flag is flipped and the icons are refreshed before the music is stopped or started,
		// so the visuals match the new state.
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio;
		UpdateOptions();
		
		if(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		}
	}
	
	public void OnPlayClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		menuManager.ShowMenu(menuGameMode, true, -1);
	}
	
	public void LoadDemo()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		PlayerProfile p = GameEngineSingleton<PlayerProfile>.Instance;
		
		// List.Find yields null when no game mode name contains QuickGame.
		p.selectedGameModeDefinition = p.gameModeDefinitions.Find(x => x.name.Contains("QuickGame"));
		// The int overload of Random.Range excludes its maximum, so Count draws any team in the
		// list. Both sides can draw the same team.
		p.selectedTeam1 = p.teamDefinitions[UnityEngine.Random.Range(0, p.teamDefinitions.Count)];
		p.selectedTeam2 = p.teamDefinitions[UnityEngine.Random.Range(0, p.teamDefinitions.Count)];
		// The demo uses fixed colors 0 and 1 and no human players, with all four team slots
		// NotSet. The empty return target means no menu jump happens when the game ends.
		p.teamColors[0] = 0;
		p.teamColors[1] = 1;
		p.level = 2;
		p.players = 0;
		p.playersTeam[0] = Game.Team.NotSet;
		p.playersTeam[1] = Game.Team.NotSet;
		p.playersTeam[2] = Game.Team.NotSet;
		p.playersTeam[3] = Game.Team.NotSet;
		p.demo = true;
		p.autoRun = false;
		p.returnToMenuAfterGame = string.Empty;
		
		// StartGame closes and hides this menu, shows the loading canvas if one is set, then loads
		// the Game scene.
		menuManager.StartGame(this);
	}
	
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
	}
	
	public void OnAskQuit()
	{
		Debug.Log("+++ game quit");

		Adunion4Unity.Instance.ShowFullScreenAd("18"); //在游戏退出时，展示广告，第18个槽位
		
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		Dialog d = Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();

		d.labelTitle.text = "Exit Stickman Soccer 2016?";
		d.labelText.text = "Are you sure you want to close Stickman Soccer 2016?";
		d.labelButtonLeft.text = "QUIT";
		// QUIT sits on the left button, ABORT on the right.
		d.onLeftButton = OnQuit;

		d.labelButtonRight.text = "ABORT";
		d.onRightButton = OnQuitCancel;
		// Initial selection lands on ABORT, so confirming without moving focus cancels the quit.
		d.initialSelectedGameObject = d.panelButtonRight;

		// The flag is set before the dialog is pushed. Both OnQuit and OnQuitCancel clear it.
		quitDialogOpen = true;
		menuManager.PushMenu(d);
	}
	
	public void OnQuit()
	{
		quitDialogOpen = false;
		Application.Quit();
	}
	
	public void OnQuitCancel()
	{
		quitDialogOpen = false;
	}
}
