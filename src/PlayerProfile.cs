using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's selections for the next match, kept across scene loads, and the game's data lists
/// (Resources/Teams, Resources/Seasons, Resources/GameModes).
/// </summary>
public class PlayerProfile : GameEngineSingleton<PlayerProfile>
{
	public GameModeDefinition selectedGameModeDefinition;
	public TeamDefinition selectedTeam1;
	public TeamDefinition selectedTeam2;
	public bool homeMatch = true;
	public bool demo;
	public bool autoRun;
	public int level = 1;
	public int time;
	public int players = 1;
	public Game.Team[] playersTeam = { Game.Team.Team1, Game.Team.NotSet, Game.Team.NotSet, Game.Team.NotSet };
	public int[] teamColors = { 0, 1 };
	public string returnToMenuAfterGame;

	public PartyPlayer partyPlayer;
	public PartyPlayer[] partyPlayers = { new PartyPlayer(0), new PartyPlayer(1), new PartyPlayer(2), new PartyPlayer(3) };

	public List<TeamDefinition> teamDefinitions;
	public List<SeasonDefinition> seasonDefinitions;
	public List<GameModeDefinition> gameModeDefinitions;

	void Awake()
	{
		teamDefinitions = new List<TeamDefinition>(Resources.LoadAll<TeamDefinition>("Teams"));
		seasonDefinitions = new List<SeasonDefinition>(Resources.LoadAll<SeasonDefinition>("Seasons"));
		gameModeDefinitions = new List<GameModeDefinition>(Resources.LoadAll<GameModeDefinition>("GameModes"));
	}

	GameEnginePropertyList plist
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	public TeamDefinition GetTeamByUniqueId(int no)
	{
		return teamDefinitions.Find(x => x.no == no);
	}

	public SeasonDefinition GetSeasonByName(string seasonName)
	{
		return string.IsNullOrEmpty(seasonName) ? null : seasonDefinitions.Find(x => x.seasonName == seasonName);
	}

	/// <summary>
	/// Shirt colour of side 0 or 1 in its kit variant; variants 2 and 3 wear shirt 1 and 2.
	/// </summary>
	public Color GetTeamColor(int side)
	{
		TeamDefinition team = side == 0 ? selectedTeam1 : selectedTeam2;
		return teamColors[side] % 2 == 0 ? team.colShirt1 : team.colShirt2;
	}

	public int GetSeasonTeam(SeasonDefinition season, GameModeDefinition gameMode)
	{
		return plist.getInt("SeasonTeam/" + gameMode.name + "/" + season.seasonName, -1);
	}

	public void SetSeasonTeam(SeasonDefinition season, GameModeDefinition gameMode, TeamDefinition team)
	{
		plist.setInt("SeasonTeam/" + gameMode.name + "/" + season.seasonName, team.no);
	}

	public string GetLastPlayedSeason(GameModeDefinition gameMode)
	{
		return plist.getString("LastPlayedSeason/" + gameMode.name, string.Empty);
	}

	public void SetLastPlayedSeason(SeasonDefinition season, GameModeDefinition gameMode)
	{
		plist.setString("LastPlayedSeason/" + gameMode.name, season.seasonName);
	}

	public bool IsSeasonRunning(SeasonDefinition season)
	{
		return plist.getBool("SeasonRunning/" + season.seasonName, false);
	}

	public void SetSeasonRunning(SeasonDefinition season, bool running)
	{
		plist.setBool("SeasonRunning/" + season.seasonName, running);
	}

	/// <summary>
	/// Stops the season and clears its table and bracket; its trophies stay.
	/// </summary>
	public void ResetSeason(SeasonDefinition season)
	{
		SetSeasonRunning(season, false);
		GameEngineSingleton<SeasonManager>.Instance.ClearSeason(season);
	}

	/// <summary>
	/// Rank 1.. among the enabled party players by this round's goal difference, then goals; equal
	/// players share a rank. A player who is off has no rank (0).
	/// </summary>
	public int ComputeRankingRound(PartyPlayer player)
	{
		return Rank(player, p => (p.goalsSelfRound - p.goalsOtherRound) * 10000L + p.goalsSelfRound);
	}

	/// <summary>
	/// Like the round ranking, by won rounds, then total goal difference, then total goals.
	/// </summary>
	public int ComputeRankingTotal(PartyPlayer player)
	{
		return Rank(player, p => p.wonRounds * 100000000L + (p.goalsSelfTotal - p.goalsOtherTotal) * 10000L + p.goalsSelfTotal);
	}

	int Rank(PartyPlayer player, System.Func<PartyPlayer, long> score)
	{
		if(!player.isEnabled)
		{
			return 0;
		}
		int rank = 1;
		foreach (PartyPlayer p in partyPlayers)
		{
			if (p.isEnabled && score(p) > score(player))
			{
				rank++;
			}
		}
		return rank;
	}

	/// <summary>
	/// Level, time, kits and running stored under the mode's gameSettingsStorageKeyPrefix; a value
	/// not stored keeps the current one.
	/// </summary>
	public void LoadGameOptionsForCurrentGameMode()
	{
		string prefix = selectedGameModeDefinition.gameSettingsStorageKeyPrefix;
		level = plist.getInt(prefix + "_Level", level);
		time = plist.getInt(prefix + "_Time", time);
		teamColors[0] = plist.getInt(prefix + "_TeamColor1", teamColors[0]);
		teamColors[1] = plist.getInt(prefix + "_TeamColor2", teamColors[1]);
		autoRun = plist.getBool(prefix + "_AutoRun", autoRun);
	}

	public void SaveGameOptionsForCurrentGameMode()
	{
		string prefix = selectedGameModeDefinition.gameSettingsStorageKeyPrefix;
		plist.setInt(prefix + "_Level", level);
		plist.setInt(prefix + "_Time", time);
		plist.setInt(prefix + "_TeamColor1", teamColors[0]);
		plist.setInt(prefix + "_TeamColor2", teamColors[1]);
		plist.setBool(prefix + "_AutoRun", autoRun);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
