using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game settings before a match: difficulty, match length, running and both kits, stored per game
/// mode. Next returns to the party menu in party mode, else goes to side selection or the match.
/// </summary>
public class MenuGameSettings : Menu
{
	// Game's difficulty names, indexed by level.
	static readonly string[] levels = { "EASY", "NORMAL", "HARD", "PRO" };

	public Text labelLevel;
	public Text labelTime;
	public Text labelAutoRun;
	public ChangeCharacterColor[] changeCharacterColors;
	public Menu menuSelectSide;
	public Menu menuGameModePartyMode;
	private MenuManager menuManager;

	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();

		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		pp.LoadGameOptionsForCurrentGameMode();
		foreach(ChangeCharacterColor chooser in changeCharacterColors)
		{
			chooser.teamDefinition = chooser.teamColorIndex == 0 ? pp.selectedTeam1 : pp.selectedTeam2;
			chooser.colorIndex = pp.teamColors[chooser.teamColorIndex];
			chooser.SetColor(chooser.colorIndex);
		}
		UpdateLabels();
	}

	public void UpdateLabels()
	{
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		labelLevel.text = levels[pp.level];
		labelTime.text = Game.timings[pp.time] + " MIN";
		labelAutoRun.text = pp.autoRun ? "AUTOMATIC" : "MANUAL";
	}

	public void OnLevelChanged(int level)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<PlayerProfile>.Instance.level = level;
		UpdateLabels();
	}

	public void OnTimeChanged(int time)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<PlayerProfile>.Instance.time = time;
		UpdateLabels();
	}

	public void OnAutoRunChanged(bool autoRun)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		GameEngineSingleton<PlayerProfile>.Instance.autoRun = autoRun;
		UpdateLabels();
	}

	public void OnNextClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);

		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		foreach(ChangeCharacterColor chooser in changeCharacterColors)
		{
			pp.teamColors[chooser.teamColorIndex] = chooser.colorIndex;
		}
		pp.SaveGameOptionsForCurrentGameMode();

		// As the party menu decides: side selection with two or more controllers, else player 1
		// (touch or the one controller) plays Team1.
		if(pp.selectedGameModeDefinition.partyMode)
		{
			menuManager.ShowMenu(menuGameModePartyMode, true);
		}
		else if(GameEngineSingleton<GameEngineInput>.Instance.ConnectedControllersCount() >= 2)
		{
			menuManager.ShowMenu(menuSelectSide, true);
		}
		else
		{
			pp.players = 1;
			pp.playersTeam = new Game.Team[] { Game.Team.Team1, Game.Team.NotSet, Game.Team.NotSet, Game.Team.NotSet };
			menuManager.StartGame(this);
		}
	}

	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		menuManager.BackMenu();
	}
}
