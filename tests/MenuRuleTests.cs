using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules the Menu scene's jobs rest on: seasons, party ranks, storage, the menu manager, the build configuration.
public class MenuRuleTests : Play
{
	static SeasonManager Seasons { get { return GameEngineSingleton<SeasonManager>.Instance; } }
	static PlayerProfile Profile { get { return GameEngineSingleton<PlayerProfile>.Instance; } }

	static SeasonDefinition Season(string name)
	{
		return Resources.Load<SeasonDefinition>("Seasons/" + name);
	}

	static TeamDefinition Team(string name)
	{
		return Resources.Load<TeamDefinition>("Teams/" + name);
	}

	static int Value(SeasonDefinition season, TeamDefinition team, SeasonManager.StorageKey key)
	{
		return Seasons.loadSeasonTeamValue(season, team, key);
	}

	// Plays the team's matches until the season ends: the first `wins` won 3:0, the rest lost 0:3. Returns the opponents.
	static List<TeamDefinition> PlaySeason(SeasonDefinition season, TeamDefinition me, int wins)
	{
		List<TeamDefinition> met = new List<TeamDefinition>();
		bool home;
		for (TeamDefinition other; (other = Seasons.getOpponent(season, me, out home)) != null; )
		{
			bool win = met.Count < wins;
			met.Add(other);
			Seasons.simuRound(season, me, other, win ? Game.Team.Team1 : Game.Team.Team2, win ? 3 : 0, win ? 0 : 3);
		}
		return met;
	}

	[Fact]
	public void LeagueMeetsEachOpponentHomeAndAwayAndItsTableAddsUp()
	{
		SeasonDefinition league = Season("SeasonLeague");
		TeamDefinition me = Team("Northport");
		HashSet<string> matches = new HashSet<string>(), names = new HashSet<string>();
		bool home;
		for (TeamDefinition other; (other = Seasons.getOpponent(league, me, out home)) != null; )
		{
			matches.Add(other.nameTeam + (home ? " home" : " away"));
			names.Add(other.nameTeam);
			Seasons.simuRound(league, me, other, Game.Team.Team1, 2, 1);
		}
		Assert.Equal(14, matches.Count);
		Assert.Equal(7, names.Count);
		Assert.DoesNotContain(me.nameTeam, names);
		Assert.True(Seasons.isSeasonFinished(league));

		List<TeamDefinition> table = Seasons.sortSeason(league, me);
		int goals = 0, against = 0, won = 0, lost = 0;
		for (int i = 0; i < table.Count; i++)
		{
			TeamDefinition t = table[i];
			Assert.Equal(14, t.games);
			Assert.Equal(t.won * 3 + t.draws, t.points);
			Assert.Equal(i + 1, Value(league, t, SeasonManager.StorageKey.SeasonRankCurrent));
			goals += Value(league, t, SeasonManager.StorageKey.SeasonGoals);
			against += Value(league, t, SeasonManager.StorageKey.SeasonGoalsAgainst);
			won += t.won;
			lost += t.lost;
		}
		Assert.Equal(goals, against);
		Assert.Equal(won, lost);
		Assert.Same(me, table[0]);
		Assert.Equal(1, Seasons.getSeasonLastFinishingRank(league));
	}

	// Points, then goal difference, then goals scored; equal teams by their number.
	[Fact]
	public void TableSortsByPointsGoalDifferenceAndGoals()
	{
		SeasonDefinition league = Season("SeasonLeague");
		GameEnginePropertyList plist = GameEngineSingleton<GameEngineStorage>.Instance.plist;
		string[] names = { "Westfield", "Southvale", "Kingsford", "Riverside" };
		int[,] rows = { { 10, 10, 9 }, { 10, 8, 4 }, { 10, 9, 5 }, { 12, 1, 9 } };
		for (int i = 0; i < 4; i++)
		{
			string key = "Season/" + league.seasonName + "/" + Team(names[i]).no + "/";
			plist.setInt(key + "SeasonPoints", rows[i, 0]);
			plist.setInt(key + "SeasonGoals", rows[i, 1]);
			plist.setInt(key + "SeasonGoalsAgainst", rows[i, 2]);
		}
		Assert.Equal(new[] { 22, 21, 20, 19, 17, 18, 23, 24 }, Seasons.sortSeason(league, null).ConvertAll(t => t.no));
	}

	[Fact]
	public void EmPlaysGroupsOfFourThenWinnersMeetRunnersUp()
	{
		SeasonDefinition em = Season("SeasonEM");
		TeamDefinition me = Team("France");
		List<TeamDefinition> met = PlaySeason(em, me, 3);
		List<string> group = met.GetRange(0, 3).ConvertAll(t => t.nameTeam);
		group.Sort();
		Assert.Equal(new[] { "Croatia", "Iceland", "Switzerland" }, group);

		int index = -1;
		List<TeamDefinition> table = Seasons.sortSeasonEM(em, me, ref index);
		Assert.Equal(0, index);
		for (int g = 0; g < 4; g++)
			for (int i = 0; i < 4; i++)
			{
				Assert.Contains(table[g * 4 + i], new List<TeamDefinition>(em.groupPhase.groupPhaseTeams).GetRange(g * 4, 4));
				Assert.Equal(3, table[g * 4 + i].games);
			}
		// Upper half A1-B2, C1-D2; lower half B1-A2, D1-C2 (board columns 1 and 5).
		int[,] pairs = { { 1, 0, 0, 5 }, { 1, 1, 8, 13 }, { 5, 0, 4, 1 }, { 5, 1, 12, 9 } };
		for (int k = 0; k < 4; k++)
		{
			TeamDefinition left, right;
			int a, b;
			Seasons.loadSeasonKO(em, pairs[k, 0], pairs[k, 1], out left, out right, out a, out b);
			Assert.Same(table[pairs[k, 2]], left);
			Assert.Same(table[pairs[k, 3]], right);
		}
		Assert.Same(table[5], met[3]);
	}

	[Fact]
	public void KnockOutIsBestOfThreeAndTheTeamsDrawIsReplayed()
	{
		SeasonDefinition cup = Season("SeasonCup");
		TeamDefinition me = Team("Riverside");
		bool home;
		TeamDefinition first = Seasons.getOpponent(cup, me, out home);
		Seasons.simuRound(cup, me, first, Game.Team.NotSet, 1, 1);
		Assert.Same(first, Seasons.getOpponent(cup, me, out home));
		Seasons.simuRound(cup, me, first, Game.Team.Team1, 3, 0);
		Assert.Same(first, Seasons.getOpponent(cup, me, out home));
		Seasons.simuRound(cup, me, first, Game.Team.Team1, 3, 0);
		Assert.NotSame(first, Seasons.getOpponent(cup, me, out home));

		// Every first-round series ended 2 wins to 0 or 1, and the semi-finals hold its winners.
		List<TeamDefinition> semi = new List<TeamDefinition>();
		for (int col = 1; col <= 5; col += 4)
			for (int row = 0; row < 2; row++)
			{
				TeamDefinition left, right;
				int a, b;
				Seasons.loadSeasonKO(cup, col, row, out left, out right, out a, out b);
				Assert.True(System.Math.Max(a, b) == 2 && System.Math.Min(a, b) < 2);
				semi.Add(a == 2 ? left : right);
				if (left == me || right == me)
					Assert.Equal(3, Seasons.loadSeasonKOscores(cup, col, row).Split(' ').Length);
			}
		for (int col = 2; col <= 4; col += 2)
		{
			TeamDefinition left, right;
			int a, b;
			Seasons.loadSeasonKO(cup, col, 0, out left, out right, out a, out b);
			Assert.Contains(left, semi);
			Assert.Contains(right, semi);
		}
	}

	[Theory]
	[InlineData("SeasonCup", 6, 1, "CHAMPION", SeasonManager.Trophy.Gold)]
	[InlineData("SeasonCup", 4, 2, "2ND PLACE", SeasonManager.Trophy.Silver)]
	[InlineData("SeasonCup", 2, 3, "3RD PLACE", SeasonManager.Trophy.Bronze)]
	[InlineData("SeasonCup", 0, 5, "RANK 5", SeasonManager.Trophy.None)]
	[InlineData("SeasonEM", 0, 9, "OUT IN THE GROUP PHASE", SeasonManager.Trophy.None)]
	public void FinalRankGivesItsTrophy(string name, int wins, int rank, string result, SeasonManager.Trophy trophy)
	{
		SeasonDefinition season = Season(name);
		TeamDefinition me = season.teams[0];
		PlaySeason(season, me, wins);
		string text;
		Assert.True(Seasons.isSeasonFinished(season));
		Assert.Equal(rank, Seasons.GetSeasonResult(season, out text));
		Assert.Equal(result, text);
		SeasonManager.Trophy t1 = SeasonManager.Trophy.None, t2 = t1, t3 = t1;
		Seasons.getTrophies(season, me, ref t1, ref t2, ref t3);
		Assert.Equal(trophy, t1);
		int gold = 0, silver = 0, bronze = 0;
		Seasons.getTrophiesCount(season, ref gold, ref silver, ref bronze);
		Assert.Equal(trophy == SeasonManager.Trophy.None ? 0 : 1, gold + silver + bronze);
	}

	// Reset clears the table and the bracket, so the season starts afresh (trophies stay, as the season test shows).
	[Fact]
	public void ResetClearsTheSeason()
	{
		SeasonDefinition cup = Season("SeasonCup");
		TeamDefinition me = cup.teams[0];
		bool home;
		Profile.SetSeasonRunning(cup, true);
		Seasons.simuRound(cup, me, Seasons.getOpponent(cup, me, out home), Game.Team.Team1, 3, 0);
		Profile.ResetSeason(cup);
		Assert.False(Profile.IsSeasonRunning(cup));
		Assert.Equal(0, Seasons.loadSeasonValue(cup, SeasonManager.StorageKey.SeasonRound));
		for (int col = 1; col <= 5; col += 4)
			for (int row = 0; row < 2; row++)
			{
				TeamDefinition left, right;
				int a, b;
				Seasons.loadSeasonKO(cup, col, row, out left, out right, out a, out b);
				Assert.True(left == null && right == null && a == 0 && b == 0);
				Assert.Equal("", Seasons.loadSeasonKOscores(cup, col, row));
			}
		Assert.NotNull(Seasons.getOpponent(cup, me, out home));
		Assert.Equal(1, Seasons.loadSeasonValue(cup, SeasonManager.StorageKey.SeasonRound));
	}

	// The season (its round table is not stored) and the party players carry on after a restart.
	[Fact]
	public void SeasonAndPartyCarryOnAfterRestart()
	{
		SeasonDefinition league = Season("SeasonLeague");
		TeamDefinition me = Team("Northport");
		bool home;
		for (int i = 0; i < 2; i++)
			Seasons.simuRound(league, me, Seasons.getOpponent(league, me, out home), Game.Team.Team1, 1, 0);
		string next = Seasons.getOpponent(league, me, out home).nameTeam;
		Profile.partyPlayers[2].isEnabled = true;
		Profile.partyPlayers[2].goalsSelfTotal = 7;
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
		Restart();
		league = Season("SeasonLeague");
		Assert.Equal(3, Seasons.loadSeasonValue(league, SeasonManager.StorageKey.SeasonRound));
		Assert.Equal(next, Seasons.getOpponent(league, Team("Northport"), out home).nameTeam);
		Assert.True(Profile.partyPlayers[2].isEnabled);
		Assert.Equal(7, Profile.partyPlayers[2].goalsSelfTotal);
	}

	[Fact]
	public void PartyRanksShareTiesAndSkipDisabledPlayers()
	{
		PartyPlayer[] p = Profile.partyPlayers;
		int[,] round = { { 2, 1 }, { 2, 1 }, { 0, 3 }, { 9, 0 } };
		for (int i = 0; i < 4; i++)
		{
			p[i].isEnabled = i < 3;
			p[i].goalsSelfRound = p[i].goalsSelfTotal = round[i, 0];
			p[i].goalsOtherRound = p[i].goalsOtherTotal = round[i, 1];
		}
		p[2].wonRounds = 1;
		p[3].wonRounds = 5;
		Assert.Equal(new[] { 1, 1, 3 }, new[] { Profile.ComputeRankingRound(p[0]), Profile.ComputeRankingRound(p[1]), Profile.ComputeRankingRound(p[2]) });
		Assert.Equal(new[] { 2, 2, 1 }, new[] { Profile.ComputeRankingTotal(p[0]), Profile.ComputeRankingTotal(p[1]), Profile.ComputeRankingTotal(p[2]) });
		p[1].goalsSelfRound = 3;
		p[1].goalsOtherRound = 2;
		Assert.Equal(new[] { 2, 1 }, new[] { Profile.ComputeRankingRound(p[0]), Profile.ComputeRankingRound(p[1]) });
	}

	// At a round's end the players who are off have no rank, so they neither win nor lose it.
	[Fact]
	public void RoundEndLeavesOutPlayersWhoAreOff()
	{
		PartyPlayer[] p = Profile.partyPlayers;
		p[0].isEnabled = p[1].isEnabled = true;
		Do("frames 5", "call MenuManager ShowMenu MenuGameModePartyMode true", "frames 2", "call MenuGameModePartyMode SimulateWin", "call MenuGameModePartyMode SimulateWin");
		Assert.True(p[0].wonRounds + p[1].wonRounds >= 1);
		Assert.Equal(new[] { 0, 0, 0, 0, 0, 0 }, new[] { Profile.ComputeRankingRound(p[2]), Profile.ComputeRankingTotal(p[3]), p[2].wonRounds, p[2].lostRounds, p[3].wonRounds, p[3].lostRounds });
	}

	// A menu that notes the menu manager's calls.
	class Probe : GameEngineMenu
	{
		public List<string> calls = new List<string>();
		public override void Start() { calls.Add("Start"); }
		public override void OnMenuShow() { calls.Add("Show"); }
		public override void OnMenuOpen() { calls.Add("Open"); }
		public override void OnMenuOpened() { calls.Add("Opened"); }
		public override void OnMenuClose() { calls.Add(gameObject.activeSelf ? "Close" : "Close hidden"); }
		public override void OnMenuClosed() { calls.Add(gameObject.activeSelf ? "Closed" : "Closed hidden"); }
	}

	static Probe NewProbe(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<Probe>();
	}

	[Fact]
	public void MenusOpenAfterStartCloseInOrderAndDialogsPopAndGoBack()
	{
		Do("frames 5");
		MenuManager manager = Find<MenuManager>("MenuManager");
		GameEngineMenu main = manager.CurrentMenu;
		Probe menu = NewProbe("A"), dialog = NewProbe("B");
		manager.ShowMenu(menu, true);
		Assert.Equal(new[] { "Show" }, menu.calls);
		Assert.False(main.gameObject.activeSelf);
		Do("frames 3");
		Assert.Equal(new[] { "Show", "Start", "Open", "Opened" }, menu.calls);
		manager.PushMenu(dialog);
		Do("frames 3");
		Assert.Same(dialog, manager.CurrentMenu);
		Assert.True(menu.gameObject.activeSelf);
		manager.PopMenu();
		Assert.Equal(new[] { "Show", "Start", "Open", "Opened", "Close", "Closed hidden" }, dialog.calls);
		Assert.Same(menu, manager.CurrentMenu);
		manager.BackMenu();
		Assert.Same(main, manager.CurrentMenu);
		Assert.Equal(new[] { "Close", "Closed hidden" }, menu.calls.GetRange(4, 2));
	}

	// After a video the season's team card still follows the season rule (this team needs 2 for seasons).
	[Fact]
	public void SeasonTeamCardKeepsTheSeasonVideoRule()
	{
		Team("Northport").requiredVideosToUnlockWhenFree.value = 2;
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeSeason OnClicked", "frames 2", "call scrollViewTeams ScrollTo 4");
		MenuGameModeSeason season = Find<MenuGameModeSeason>("MenuGameModeSeason");
		Assert.Equal("Northport", season.selectedTeam.nameTeam);
		Do("call MenuGameModeSeason OnWatchVideoUnlockTeam");
		AdVedioCallBack.Instance.CompleteForTest();
		PanelTeamNode card = season.selectedTeamNode;
		Assert.True(card.panelWatchVideo.gameObject.activeSelf);
		Assert.Equal("WATCH 1 VIDEO TO UNLOCK THIS TEAM", card.labelWatchVideosLeft.text);
		Assert.False(season.buttonNext.interactable);
	}

	// A paid install needs the paid video count (none here) for a season and its teams, as their videos-left labels say.
	[Fact]
	public void PaidInstallUnlocksByThePaidVideoCount()
	{
		GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType = GameEngineStorage.InstallType.PAID;
		Season("SeasonCup").requiredVideosToUnlockWhenFree.value = 2;
		Team("Northport").requiredVideosToUnlockWhenFree.value = 2;
		Do("frames 5", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeSeason OnClicked", "frames 2", "call scrollViewTeams ScrollTo 4");
		MenuGameModeSeason season = Find<MenuGameModeSeason>("MenuGameModeSeason");
		Assert.Equal("Coast Cup", season.selectedSeason.seasonName);
		Assert.Equal("Northport", season.selectedTeam.nameTeam);
		Assert.False(season.selectedTeamNode.panelWatchVideo.gameObject.activeSelf);
		Assert.True(season.buttonNext.interactable);
	}

	// The active configuration decides the main menu's buttons; a missing one is logged, not a crash.
	[Fact]
	public void GameEngineReadsTheActiveBuildConfiguration()
	{
		Do("frames 5");
		Assert.True(Find<MenuMain>("MenuMain").buttonMoreGames.gameObject.activeSelf);
		GameEngineBuildSettings settings = GameEngineBuildSettings.getPrefab();
		settings.configurations.Add(new GameEngineBuildConfiguration { configurationName = "Store", appName = "Soccer", gameVersion = "1.0" });
		settings.activeConfigurationName = "Store";
		ForgetBuildConfiguration();
		Engine.LoadScene("Menu");
		Do("frames 5");
		Assert.Contains("Active build configuration: Store", log.ToString());
		Assert.False(Find<MenuMain>("MenuMain").buttonMoreGames.gameObject.activeSelf);
		Assert.Same(settings.configurations[1].gameConfiguration, GameEngine.gameConfiguration);
		settings.activeConfigurationName = "Missing";
		ForgetBuildConfiguration();
		Assert.Null(GameEngine.buildConfiguration);
		Assert.Contains("No configuration active or missing. Built with: 'Missing'", log.ToString());
	}
}
