using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The Menu scene's jobs, each driven from the start as a player would.
public class MenuTests : Play
{
	static PlayerProfile Profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }
	static GameEngineAudio Audio { get { return GameEngineSingleton<GameEngineAudio>.Instance; } }

	// The main menu with music; a newer version in the data folder's patch file asks to update, Update opens the store.
	[Fact]
	public void StartOffersANewerVersion()
	{
		File.WriteAllText(Path.Combine(data, "GameEnginePatch.json"), "{\"Global/LatestVersion_Android\":\"1.1\"}");
		Restart();
		Assert.Contains("labelHeader: NEW VERSION AVAILABLE", Do("frames 5", "show"));
		Assert.True(Audio.audioSourceBackground.isPlaying);
		Do("call Dialog(Clone) OnRightButtonClicked", "frames 2");
		Assert.Contains("OpenURL: market://details?id=com.example.soccer", log.ToString());
		Assert.Contains("menu: MenuMain", Do("show"));
	}

	// Sound off in the main menu stops the music and swaps the icons, and stays off after a restart.
	[Fact]
	public void SoundChoiceSurvivesRestart()
	{
		Do("frames 5", "call MenuMain OnAudioClicked");
		Assert.False(Audio.audioSourceBackground.isPlaying);
		Restart();
		Do("frames 5");
		MenuMain main = Find<MenuMain>("MenuMain");
		Assert.True(main.imageSoundOff.enabled && !main.imageSoundOn.enabled);
		Assert.False(Audio.audioSourceBackground.isPlaying);
		Do("call MenuManager ShowMenu MenuOptions true", "frames 2", "call MenuOptions OnAudioChanged true");
		Assert.True(Audio.audioSourceBackground.isPlaying);
		Assert.False(Audio.muteAllAudio);
	}

	// Quit asks first: ABORT closes the dialog, QUIT ends the program.
	[Fact]
	public void QuitAsksFirst()
	{
		string screen = Do("frames 5", "call MenuMain OnAskQuit", "frames 2", "show");
		Assert.Contains("labelButtonLeft: QUIT", screen);
		Do("call Dialog(Clone) OnRightButtonClicked", "frames 2");
		Assert.Contains("menu: MenuMain", Do("show"));
		Assert.Null(GameObject.Find("Dialog(Clone)"));
		Assert.False(Engine.quit);
		Do("call MenuMain OnAskQuit", "frames 2", "call Dialog(Clone) OnLeftButtonClicked");
		Assert.True(Engine.quit);
	}

	// More games asks the ad SDK.
	[Fact]
	public void MoreGamesAsksTheAdSdk()
	{
		Do("frames 5", "call MenuMain OnMoreGamesClicked");
		Assert.Contains("Adunion4Unity.MoreGame", log.ToString());
	}

	// The demo: a computer-only match; back from it the main menu shows.
	[Fact]
	public void DemoIsComputerOnly()
	{
		Do("frames 5", "call MenuMain LoadDemo", "frames 1000");
		Game game = Find<Game>("Game");
		Assert.Equal(0, Profile.players);
		Assert.Equal(new[] { -1, -1, -1, -1 }, game.hasCtrl[..4]);
		Assert.True(Game.time > 0f);
		Do("call Hud OnPauseClicked", "frames 2", "call MenuPause OnBackToMenuClicked", "frames 3");
		Assert.Contains("menu: MenuMain", Do("show"));
	}

	// The game mode menu opens each mode's menu, and Back returns.
	[Fact]
	public void GameModesOpenTheirMenus()
	{
		Assert.Contains("menu: MenuGameMode", Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "show"));
		Assert.Contains("labelQuickGame: QUICK GAME", Do("call MenuButtonGameModeQuickGame OnClicked", "frames 2", "show"));
		Do("call MenuGameModeQuickGame OnBackClicked", "frames 2");
		Assert.Contains("buttonNextLabel: START", Do("call MenuButtonGameModePartyMode OnClicked", "frames 2", "show"));
		Do("call MenuGameModePartyMode OnBackClicked", "frames 2");
		Assert.Contains("menuHeaderText: SEASONS", Do("call MenuButtonGameModeSeason OnClicked", "frames 2", "show"));
		Do("call MenuGameModeSeason OnBackClicked", "frames 2");
		Assert.Contains("menuHeaderText: FRANCE 2016", Do("call MenuButtonGameModeEM OnClicked", "frames 2", "show"));
		Do("call MenuGameModeSeason OnBackClicked", "frames 2", "call MenuGameMode OnBackClicked", "frames 2");
		Assert.Contains("menu: MenuMain", Do("show"));
	}

	// Quick game: a team a side, a video-locked team stays locked, the match, then the menu with the picks.
	[Fact]
	public void QuickGamePicksTeamsAndComesBack()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeQuickGame OnClicked", "frames 2");
		MenuGameModeQuickGame quick = Find<MenuGameModeQuickGame>("MenuGameModeQuickGame");
		Do("call scrollViewTeamsLeft ScrollTo 15", "call MenuGameModeQuickGame OnWatchVideoClickedLeft", "frames 2");
		Assert.Equal("Wales", quick.leftTeamSelected.nameTeam);
		Assert.Contains("Adunion4Unity.ShowVideoAd 20", log.ToString());
		Assert.False(quick.buttonNext.interactable);
		Do("call scrollViewTeamsLeft ScrollTo 4", "call scrollViewTeamsRight ScrollTo 5");
		Assert.True(quick.buttonNext.interactable);
		Do("call MenuGameModeQuickGame OnNextClicked", "frames 2", "call MenuGameSettings OnNextClicked", "frames 2",
			"axis Move Horizontal -1 0", "frames 1", "press Pass 0", "frames 2", "call MenuSelectSide OnNextClicked", "frames 10");
		string hud = Do("show");
		Assert.Contains("Name (1): FRA", hud);
		Assert.Contains("Name (2): GER", hud);
		Do("call Hud OnPauseClicked", "frames 2", "call MenuPause OnBackToMenuClicked", "frames 3");
		Assert.Contains("menu: MenuGameModeQuickGame", Do("show"));
		quick = Find<MenuGameModeQuickGame>("MenuGameModeQuickGame");
		Assert.Equal("France", quick.leftTeamSelected.nameTeam);
		Assert.Equal("Germany", quick.rightTeamSelected.nameTeam);
	}

	// Side selection: each controller picks a side and confirms; every human gets a player of their own.
	[Fact]
	public void SideSelectionGivesEachControllerAPlayer()
	{
		Restart(3);
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeQuickGame OnClicked", "frames 2",
			"call MenuGameModeQuickGame OnNextClicked", "frames 2", "call MenuGameSettings OnNextClicked", "frames 2",
			"axis Move Horizontal -1 0", "axis Move Horizontal 1 1", "axis Move Horizontal -1 2", "frames 1");
		MenuSelectSide side = Find<MenuSelectSide>("MenuSelectSide");
		Assert.False(side.buttonNext.interactable);
		Do("press Pass 0", "press Pass 1", "press Pass 2", "frames 2");
		Assert.True(side.buttonNext.interactable);
		Do("call MenuSelectSide OnNextClicked", "frames 10");
		Assert.Equal(3, Profile.players);
		Assert.Equal(new[] { Game.Team.Team1, Game.Team.Team2, Game.Team.Team1, Game.Team.NotSet }, Profile.playersTeam);
		Game game = Find<Game>("Game");
		int humans = 0;
		for (int s = 0; s < game.sticks; s++)
			if (game.HasCtrl(s, false))
				humans++;
		Assert.Equal(3, humans);
	}

	// Game settings on a phone (no controller): Pro, 8 minutes, automatic running and the left team's third kit
	// (shirt 1, pants and socks 2) start the match with player 1 by touch; the choices are shown again after a restart.
	// The kit chooser: previous wraps to the fourth kit, next back, a swipe to the left takes the next.
	[Fact]
	public void GameSettingsStartTheMatchAndAreKept()
	{
		string[] settings = { "frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeQuickGame OnClicked", "frames 2",
			"call MenuGameModeQuickGame OnNextClicked", "frames 2" };
		Restart(0);
		Do(settings);
		Do("call MenuGameSettings OnLevelChanged 3", "call MenuGameSettings OnTimeChanged 2", "call MenuGameSettings OnAutoRunChanged true",
			"call ChangeCharacterColorLeft NextColor", "call ChangeCharacterColorLeft NextColor", "call buttonSettingsNext OnSubmit null", "frames 10");
		Assert.Contains("Running=Automatic Time=8 min Difficulty=Pro Players=1 players", log.ToString());
		Game game = Find<Game>("Game");
		Assert.Equal(Game.Team.Team1, Profile.playersTeam[0]);
		Assert.True(game.hasCtrl[0] >= 0);
		TeamDefinition left = Profile.selectedTeam1;
		Stick player = Engine.AllObjects().ConvertAll(o => o.GetComponent<Stick>()).Find(s => s != null && s.team == Game.Team.Team1 && s.role != Game.Role.Goal);
		Material[] kit = player.animatedCharacter.meshRenderer.materials;
		Assert.Equal(new[] { left.colShirt1, left.colPants2, left.colSocks2 }, new[] { kit[1].color, kit[2].color, kit[3].color });

		Restart(0);
		Do(settings);
		string screen = Do("show");
		Assert.Contains("labelLevel: PRO\nlabelTime: 8 MIN\nlabelAutoRun: AUTOMATIC", screen);
		ChangeCharacterColor chooser = Find<ChangeCharacterColor>("ChangeCharacterColorLeft");
		Assert.Equal(2, chooser.scrollIndicators.page);
		Assert.Equal(left.colShirt1, chooser.character.meshRenderer.materials[1].color);
		Do("call ChangeCharacterColorLeft NextColor", "call ChangeCharacterColorLeft NextColor");
		Assert.Equal(0, chooser.scrollIndicators.page);
		Do("call ChangeCharacterColorLeft PrevColor");
		Assert.Equal(3, chooser.scrollIndicators.page);
		chooser.OnDrag(new PointerEventData(null) { position = new Vector2(300f, 100f) });
		chooser.OnEndDrag(new PointerEventData(null) { position = new Vector2(200f, 100f) });
		Assert.Equal(0, chooser.scrollIndicators.page);
	}

	// Season: a cup shows its bracket; a league its table, simulated to the end (champion, gold), reset after
	// asking; the EM its groups.
	[Fact]
	public void SeasonRunsToTheEndAndResets()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeSeason OnClicked", "frames 2");
		string screen = Do("call MenuGameModeSeason OnNextClicked", "frames 2", "show");
		Assert.Contains("labelSeasonInfoStat: Knock Out Phase", screen);
		Assert.Equal(4, screen.Split("labelScore: upcoming...").Length - 1);
		screen = Do("call scrollViewSeasons ScrollTo 1", "call MenuGameModeSeason OnNextClicked", "frames 2", "show");
		Assert.Contains("labelSeasonInfoStat: Round 1 / 14", screen);
		Assert.Contains("labelTeam:   8. ", screen);
		for (int i = 0; i < 14; i++)
			Do("call MenuGameModeSeason Simulate 1");
		screen = Do("frames 2", "show");
		Assert.Contains("labelSeasonCompleteResult: CHAMPION", screen);
		Assert.Contains("buttonLabelNext: FINISHED", screen);
		Assert.Contains("trophyGold: 1", screen);
		Do("call MenuGameModeSeason OnResetSeason", "frames 2");
		Assert.Contains("labelHeader: RESET SEASON", Do("show"));
		screen = Do("call Dialog(Clone) OnRightButtonClicked", "frames 2", "show");
		Assert.Contains("buttonLabelNext: START SEASON", screen);
		Assert.Contains("trophyGold: 1", screen);
		Do("call MenuGameModeSeason OnBackClicked", "frames 2", "call MenuButtonGameModeEM OnClicked", "frames 2");
		Assert.Contains("labelTeam: GROUP 4", Do("call MenuGameModeSeason OnNextClicked", "frames 2", "show"));
	}

	// Party: two players, teams configured through the quick game menu, a round simulated and ranked, the
	// stats reset after asking, the next round's match started.
	[Fact]
	public void PartyRoundIsRanked()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModePartyMode OnClicked", "frames 2",
			"call MenuGameModePartyMode OnStartClicked", "call MenuGameModePartyMode OnConfigureClicked", "frames 2",
			"call scrollViewTeamsLeft ScrollTo 4", "call scrollViewTeamsRight ScrollTo 5", "call MenuGameModeQuickGame OnBackClicked", "frames 2",
			"call MenuButtonGameModePartyMode OnClicked", "frames 2", "call MenuGameModePartyMode OnStartClicked",
			"call MenuGameModePartyMode OnPlayerStateChanged 0", "call MenuGameModePartyMode OnPlayerStateChanged 1");
		string screen = Do("show");
		Assert.Contains("leftTeamName: France", screen);
		Assert.Contains("labelNext: NEXT", screen);
		Do("call MenuGameModePartyMode SimulateWin", "call MenuGameModePartyMode SimulateWin");
		screen = Do("show");
		Assert.Contains("labelGamesPlayed: Round 2", screen);
		Assert.Contains("labelRankRound: 1st", screen);
		PartyPlayer one = Profile.partyPlayers[0], two = Profile.partyPlayers[1];
		Assert.True(one.wonRounds + two.wonRounds >= 1);
		Assert.Contains("labelTrophy: 1", screen);
		Assert.Contains("labelGoals: Total  " + one.goalsSelfTotal + " : " + one.goalsOtherTotal, screen);
		Assert.Contains("labelHeader: RESET STATS", Do("call MenuGameModePartyMode OnResetClicked", "frames 2", "show"));
		screen = Do("call Dialog(Clone) OnRightButtonClicked", "frames 2", "show");
		Assert.Contains("labelGamesPlayed: Round 1", screen);
		Assert.Equal(2, screen.Split("labelGoals: Total  0 : 0").Length - 1);
		Do("call MenuGameModePartyMode OnStartClicked", "frames 2", "axis Move Horizontal -1 0", "frames 1", "press Pass 0", "frames 2",
			"call MenuSelectSide OnNextClicked", "frames 2");
		Assert.Same(one, Profile.partyPlayer);
		Assert.Contains("Type=Quick Game Party", log.ToString());
	}

	// Party names: the name field's end of editing names the player; the match's Hud shows it, a restart keeps it.
	[Fact]
	public void PartyNameShowsInTheMatchAndStays()
	{
		Restart(1);
		string party = "call MenuButtonGameModePartyMode OnClicked";
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", party, "frames 2", "call MenuGameModePartyMode OnStartClicked", "call MenuGameModePartyMode OnConfigureClicked", "frames 2",
			"call MenuGameModeQuickGame OnBackClicked", "frames 2", party, "frames 2", "call MenuGameModePartyMode OnStartClicked",
			"call MenuGameModePartyMode OnPlayerStateChanged 0", "call MenuGameModePartyMode OnPlayerStateChanged 1", "call \"PartyModePlayer 1\" OnNameEdited Anna");
		Assert.Contains("labelPartyPlayerName (1): Anna", Do("call MenuGameModePartyMode OnStartClicked", "frames 10", "show"));
		Restart();
		Assert.Contains("inputName: Anna", Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", party, "frames 2", "show"));
	}

	// Skill game: the player takes each ball to the right goal and shoots; the end shows goals and time (sent to
	// the leaderboard), then back. The first shot, with the stick pushed fully down, goes in by the post.
	[Fact]
	public void SkillGameRunsToItsEnd()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeSkillgame OnClicked", "frames 60");
		Assert.Contains("labelHeader: SKILL GAME", Do("show"));
		Do("call DialogTutor(Clone) OnLeftButtonClicked");
		Game game = Find<Game>("Game");
		Stick me = Engine.AllObjects().ConvertAll(o => o.GetComponent<Stick>()).Find(s => s != null && s.active);
		Transform ball = GameObject.Find("Ball").transform;
		for (int i = 0; i < 600 && GameObject.Find("MenuSkillgame") == null; i++)
		{
			float dx = ball.position.x - me.pos3d.x, dz = ball.position.z - me.pos3d.z;
			bool atBall = Math.Abs(dx) < 1f && Math.Abs(dz) < 1f;
			if (atBall && me.pos3d.x > 35f && game.stat_shots[1] == 0)
			{
				Do("axis Move Vertical -1 0", "press Shoot 0", "frames 2", "release Shoot 0", "frames 30");
				Assert.Equal(1, game.stat_score[1]);
			}
			else if (atBall && me.pos3d.x > 35f)
				Do("press Shoot 0", "frames 8", "release Shoot 0");
			Do("axis Move Horizontal " + (atBall ? 1 : Math.Sign(dx)) + " 0", "axis Move Vertical " + (atBall || Math.Abs(dz) < 0.5f ? 0 : Math.Sign(dz)) + " 0", "frames 10");
		}
		string screen = Do("show");
		Assert.Contains("menu: MenuSkillgame", screen);
		Assert.Contains("labelGoals: " + game.stat_score[1], screen);
		Assert.Contains("labelTime: " + game.getTimeAsString(), screen);
		Assert.Contains("GameEngineGameCenter: LEADERBOARD_ID_SKILLGAME " + game.getTimeAsInt(), log.ToString());
		Do("call MenuSkillgame OnBackToMenuClicked", "frames 3");
		Assert.Contains("menu: MenuGameMode", Do("show"));
	}

	// Tutorial: the trainer's dialogs pause the match, OK resumes it and the next one follows.
	[Fact]
	public void TutorialShowsTheTrainer()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeTutorial OnClicked", "frames 100");
		Assert.Contains("labelHeader: WELCOME", Do("show"));
		Assert.True(Game.IsPause());
		Do("call DialogTutor(Clone) OnLeftButtonClicked", "frames 2");
		Assert.False(Game.IsPause());
		Assert.Contains("labelHeader: RUNNING", Do("frames 600", "show"));
	}

	// Options, opened by the game modes' options button: quality (kept), restore purchases restores nothing, Back returns.
	[Fact]
	public void OptionsSetQualityAndRestoreNothing()
	{
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call buttonOptions OnSubmit null", "frames 2", "call MenuOptions OnQualityChanged 0");
		MenuOptions options = Find<MenuOptions>("MenuOptions");
		Assert.Equal(options.colorActiveSettingsButton, options.imageQualityLow.color);
		Assert.Equal(options.colorInactiveSettingsButton, options.imageQualityHigh.color);
		Do("call MenuOptions OnRestorePurchases");
		Assert.Contains("no purchases restored", log.ToString());
		Assert.False(Menu.IsAPro);
		Assert.Contains("menu: MenuGameMode", Do("call MenuOptions OnBackClicked", "frames 2", "show"));
		Restart();
		Assert.Equal(GameEngineQuality.QualityLevel.Low, GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum());
	}
}
