/*
 * Builds the menu scene in one pass. Build creates the manager, every menu and the shared
 * background, then links the menus to one another and adds buttons with persistent click
 * listeners. It also makes the templates the menus use and fills and rearranges the quick-game and
 * season views. OptionsButton and ModeButton each add one button, and ModeButton's callers load
 * that button's mode asset through Mode. Fields that Build reads but never assigns are read only
 * after the Kit call just before them, and the name-edit listeners come last, after Kit.Wire.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The "Menu" scene: the menu screens with their buttons and prefabs, and the menus' scenery.
static class MenuScene
{
	public static void Build()
	{
		Kit.Begin();
		MenuManager manager = Kit.Add<MenuManager>("MenuManager");
		MenuMain main = Kit.Menu<MenuMain>("MenuMain", true);
		MenuGameMode mode = Kit.Menu<MenuGameMode>("MenuGameMode");
		MenuGameModeQuickGame quick = Kit.Menu<MenuGameModeQuickGame>("MenuGameModeQuickGame");
		MenuGameModeSeason season = Kit.Menu<MenuGameModeSeason>("MenuGameModeSeason");
		MenuGameModePartyMode party = Kit.Menu<MenuGameModePartyMode>("MenuGameModePartyMode");
		MenuSelectSide side = Kit.Menu<MenuSelectSide>("MenuSelectSide");
		side.gameObject.AddComponent<CanvasGroup>();
		MenuOptions options = Kit.Menu<MenuOptions>("MenuOptions");
		// Inactive settings buttons are white at 40% opacity, and the active one is fully opaque
		// white.
		options.colorInactiveSettingsButton = new Color(1f, 1f, 1f, 0.4f);
		options.colorActiveSettingsButton = Color.white;
		Kit.Add<Background>("Background", null, true);
		Kit.Add<FPSLimiter>("FPSLimiter");

		// Game settings: the labels, Next and Back, and a kit chooser a side, each with its character.
		MenuGameSettings settings = Kit.Menu<MenuGameSettings>("MenuGameSettings");
		// Two slots: index 0 is the left side and index 1 the right, matching the names and
		// teamColorIndex the loop gives them.
		settings.changeCharacterColors = new ChangeCharacterColor[2];
		for (int i = 0; i < 2; i++)
		{
			ChangeCharacterColor color = Kit.Add<ChangeCharacterColor>(i == 0 ? "ChangeCharacterColorLeft" : "ChangeCharacterColorRight", settings.transform, true);
			color.teamColorIndex = i;
			color.character = Kit.Character("Character", color.transform, 4);
			settings.changeCharacterColors[i] = color;
		}
		Kit.Button("buttonSettingsNext", settings.transform).onClick.AddPersistentListener(settings.OnNextClicked);
		Kit.Button("buttonSettingsBack", settings.transform).onClick.AddPersistentListener(settings.OnBackClicked);

		manager.startMenu = main;
		main.backToMenus = new Menu[] { quick, party, season, mode };
		// A chained assignment, so all three mode menus point back at the same mode-select menu.
		quick.menuGameModeSelect = season.menuGameModeSelect = party.menuGameModeSelect = mode;
		// Party gets no settings menu here; its link goes to the quick-game menu instead, further
		// down.
		quick.menuGameSettings = season.menuGameSettings = settings;
		// Only the mode, quick-game and season menus get an options button; party and side
		// selection get none.
		OptionsButton(mode, mode.OnOptionsClicked, manager, options);
		OptionsButton(quick, quick.OnOptionsClicked, manager, options);
		OptionsButton(season, season.OnOptionsClicked, manager, options);
		party.menuQuickGameMode = quick;

		// One button a game mode, each with its mode asset.
		mode.panelGameModes = Kit.Go("panelGameModes", mode.transform, true).transform;
		// Four buttons share the quick-game type. PartyMode opens the party menu, while QuickGame,
		// Space and Shootout each open the quick-game menu with their own mode asset.
		MenuButtonGameModeQuickGame b = ModeButton<MenuButtonGameModeQuickGame>(mode, "MenuButtonGameModeQuickGame", "QuickGame");
		b.gameModeDefinition = Mode("QuickGame");
		b.menuGameMode = quick;
		b = ModeButton<MenuButtonGameModeQuickGame>(mode, "MenuButtonGameModePartyMode", "PartyMode");
		b.gameModeDefinition = Mode("PartyMode");
		b.menuGameMode = party;
		b = ModeButton<MenuButtonGameModeQuickGame>(mode, "MenuButtonGameModeSpace", "Space");
		b.gameModeDefinition = Mode("Space");
		b.menuGameMode = quick;
		b = ModeButton<MenuButtonGameModeQuickGame>(mode, "MenuButtonGameModeShootout", "Shootout");
		b.gameModeDefinition = Mode("Shootout");
		b.menuGameMode = quick;
		// Labels and asset names differ here: "Seasons" loads GameModeSeason and "France 2016"
		// loads GameModeEM. None of these three buttons is given a menuGameMode.
		ModeButton<MenuButtonGameModeSeason>(mode, "MenuButtonGameModeSeason", "Seasons").gameModeDefinition = Mode("Season");
		ModeButton<MenuButtonGameModeSeason>(mode, "MenuButtonGameModeEM", "France 2016").gameModeDefinition = Mode("EM");
		ModeButton<MenuButtonGameModeSkillgame>(mode, "MenuButtonGameModeSkillgame", "Skill Game").gameModeDefinition = Mode("Skillgame");
		MenuButtonGameModeTutorial tutorial = ModeButton<MenuButtonGameModeTutorial>(mode, "MenuButtonGameModeTutorial", "Tutorial");
		tutorial.gameModeDefinition = Mode("Tutorial");
		// The tutorial's two teams are fixed assets loaded by path, and Resources.Load gives null
		// if either one is absent.
		tutorial.team1 = Resources.Load<TeamDefinition>("Teams/Germany");
		tutorial.team2 = Resources.Load<TeamDefinition>("Teams/France");
		Kit.Add<Finger>("Finger", mode.transform, true);

		// Prefabs whose root carries more than their script.
		PanelSeasonSmallPreviewNode seasonNode = Kit.Template<PanelSeasonSmallPreviewNode>("PanelSeasonSmallPreviewNode");
		seasonNode.gameObject.AddComponent<Image>();
		seasonNode.gameObject.AddComponent<Button>();
		quick.prefabPanelSeasonNode = seasonNode;
		PanelTeamNode teamNode = Kit.Template<PanelTeamNode>("PanelTeamNode");
		Kit.Fill(teamNode);
		// Build never assigns buttonWatchVideo, so it is read only after Kit.Fill(teamNode).
		teamNode.buttonWatchVideo.onClick.AddPersistentListener(teamNode.OnWatchVideoClicked);
		// One team-node template serves both the quick-game and the season menus.
		quick.prefabPanelTeamNode = season.prefabTeamNode = teamNode;
		season.prefabRoundTableEntry = Kit.Template<PanelRoundTableEntry>("PanelRoundTableEntry");
		season.prefabRoundTableEntry.gameObject.AddComponent<Image>();
		season.prefabRoundTableEntry.gameObject.AddComponent<LayoutElement>();

		// Quick game: each paged view pages through the panel the menu fills.
		Kit.Fill(quick);
		// Build assigns none of these scroll views or panels itself; they are read only after
		// Kit.Fill(quick).
		quick.scrollViewSeasonsLeft.content = quick.panelSeasonNodesLeft;
		quick.scrollViewSeasonsRight.content = quick.panelSeasonNodesRight;
		quick.scrollViewTeamsLeft.content = quick.panelTeamNodesLeft;
		quick.scrollViewTeamsRight.content = quick.panelTeamNodesRight;

		// Season: team selection and the season info pages (in page order), the knock-out board.
		Kit.Fill(season);
		foreach (GameEngineSnapScrollView view in new[] { season.scrollViewSeasons, season.scrollViewTeams, season.scrollViewSeasonInfo })
			view.gameObject.AddComponent<Selectable>();
		// Passing false to SetParent keeps each view's local position, rotation and scale instead
		// of its world ones.
		season.scrollViewTeams.transform.SetParent(season.panelTeamSelect, false);
		season.scrollViewSeasonInfo.transform.SetParent(season.panelSeasonInfo, false);
		// The info view is filled after it has been moved, and its content is read only after this
		// fill.
		Kit.Fill(season.scrollViewSeasonInfo);
		foreach (Transform page in new[] { season.panelUnlockByVideo, season.panelSeasonComplete, season.pabelSeasonStat, season.pabelRoundTable, season.panelKnockOut, season.panelSeasonOptions })
			page.SetParent(season.scrollViewSeasonInfo.content, false);
		// The round-table content goes into the round-table page, so it moves along with that page
		// inside the info view.
		season.panelRoundTableContent.SetParent(season.pabelRoundTable, false);
		season.panelSeasonUnlockByVideoButton.transform.SetParent(season.panelUnlockByVideo, false);
		season.panelSeasonUnlockByVideoButton.onClick.AddPersistentListener(season.OnWatchVideoClicked);
		season.panelSeasonResetButton.transform.SetParent(season.panelSeasonOptions, false);
		season.panelSeasonResetButton.onClick.AddPersistentListener(season.OnResetSeason);
		// Node counts per knock-out column: 4+2+1+1+1+2+4 gives 15 nodes, mirrored around the
		// middle column.
		int[] rows = { 4, 2, 1, 1, 1, 2, 4 };
		// Each node is named by column and row and gets an Image; for example, column 5, row 1
		// gives "PanelKnockoutNode.5.1".
		for (int col = 0; col < rows.Length; col++)
			for (int row = 0; row < rows[col]; row++)
				Kit.Add<PanelKnockoutNode>("PanelKnockoutNode." + col + "." + row, season.panelKnockOut, true).gameObject.AddComponent<Image>();
		// The final logo is moved in after the nodes, so it ends up as the last child of
		// panelKnockOut.
		season.panelKnockoutNodeFinalLogo.transform.SetParent(season.panelKnockOut, false);
		RectTransform glitter = Kit.Add<GlitterManager>("GlitterManager", season.panelSeasonComplete, true).GetComponent<RectTransform>();
		// Screen size is read once, when Build runs, so a later resolution change does not resize
		// it.
		glitter.sizeDelta = new Vector2(Screen.width, Screen.height);
		// prefabGlitter is set first so that the Image on the next line goes onto that same
		// template object.
		glitter.GetComponent<GlitterManager>().prefabGlitter = Kit.Template<Glitter>("Glitter").gameObject;
		glitter.GetComponent<GlitterManager>().prefabGlitter.AddComponent<Image>();

		// Party: four player rows; side selection: one marker a controller.
		party.players = new PartyModePlayer[4];
		// Both arrays hold four entries. Entry i gets index i (0 to 3) but a name numbered i + 1,
		// so index 0 is "PartyModePlayer 1".
		side.players = new PlayerControllerSelect[4];
		for (int i = 0; i < 4; i++)
		{
			party.players[i] = Kit.Add<PartyModePlayer>("PartyModePlayer " + (i + 1), party.transform, true);
			party.players[i].index = i;
			side.players[i] = Kit.Add<PlayerControllerSelect>("PlayerControllerSelect " + (i + 1), side.transform, true);
			side.players[i].player = i;
		}

		// Build never assigns inputName, and the loop below reads it only after Kit.Wire.
		Kit.Wire();
		foreach (PartyModePlayer p in party.players)
			p.inputName.onEndEdit.AddPersistentListener(p.OnNameEdited);
	}

	// The options button: the menu's click sound, then the options menu shown with history.
	static void OptionsButton(Menu menu, UnityAction click, MenuManager manager, MenuOptions options)
	{
		// Each call creates its own "buttonOptions" under the given menu, so that name appears
		// once per menu.
		Button b = Kit.Button("buttonOptions", menu.transform);
		b.onClick.AddPersistentListener(click);
		// options is bound as the fixed argument, so every click shows that same options menu
		// through the manager.
		b.onClick.AddPersistentListener<GameEngineMenu>(manager.ShowMenu, options);
	}

	/// <summary>
	/// For example, Mode("Space") loads "GameModes/GameModeSpace"; Resources.Load returns null if
	/// no such asset exists.
	/// </summary>
	static GameModeDefinition Mode(string name)
	{
		return Resources.Load<GameModeDefinition>("GameModes/GameMode" + name);
	}

	/// <summary>
	/// The first Text in or below the button receives the label, so Kit.Button must produce one or
	/// the assignment throws. T is added on the button's own object and returned for the caller to
	/// set up.
	/// </summary>
	static T ModeButton<T>(MenuGameMode menu, string name, string label) where T : MenuButtonGameMode
	{
		Button b = Kit.Button(name, menu.panelGameModes);
		b.GetComponentInChildren<Text>().text = label;
		return b.gameObject.AddComponent<T>();
	}
}
