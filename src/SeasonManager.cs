using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs a season: the round-robin (league, or the groups of the EM) from SeasonDefinition.roundTable,
/// then the knock-out bracket, all kept in storage under "Season/<seasonName>/". SeasonRound is
/// 1-based; past season.rounds comes the knock-out phase. Knock-out stage st (0 = the first, KoTeams
/// teams) keeps slot p as "KO<st>_<p>" (team no), "KO<st>_<p>W" (series wins) and for an even p
/// "KO<st>_<p>S" (the scores); the last stage's one slot holds the champion.
/// </summary>
public class SeasonManager : GameEngineSingleton<SeasonManager>
{
	public enum StorageKey
	{
		GameModeFingerShownNew, SeasonRound, SeasonKOStage, SeasonFinished, SeasonRankFinal, SeasonTeam, SeasonPoints,
		SeasonGames, SeasonWon, SeasonLost, SeasonDraws, SeasonGoals, SeasonGoalsAgainst, SeasonRankCurrent, SeasonRankLast
	}

	public enum Trophy { None = 0, Bronze = 1, Silver = 2, Gold = 3, Winner, Runner }

	GameEnginePropertyList plist
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	string Key(SeasonDefinition season, string key)
	{
		return "Season/" + season.seasonName + "/" + key;
	}

	string Key(SeasonDefinition season, TeamDefinition team, StorageKey key)
	{
		return Key(season, team.no + "/" + key);
	}

	string Slot(SeasonDefinition season, int stage, int pos)
	{
		return Key(season, "KO" + stage + "_" + pos);
	}

	string TrophyKey(string owner, TeamDefinition team, Trophy trophy)
	{
		return "Trophy/" + owner + "/" + team.no + "/" + trophy;
	}

	void SaveSeasonValue(SeasonDefinition season, StorageKey key, int value)
	{
		plist.setInt(Key(season, key.ToString()), value);
	}

	public int loadValue(StorageKey key)
	{
		return plist.getInt(key.ToString(), 0);
	}

	public int loadSeasonValue(SeasonDefinition season, StorageKey key)
	{
		return plist.getInt(Key(season, key.ToString()), 0);
	}

	public int loadSeasonTeamValue(SeasonDefinition season, TeamDefinition team, StorageKey key)
	{
		return plist.getInt(Key(season, team, key), 0);
	}

	TeamDefinition SlotTeam(SeasonDefinition season, int stage, int pos)
	{
		return GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(plist.getInt(Slot(season, stage, pos), -1));
	}

	int SlotWins(SeasonDefinition season, int stage, int pos)
	{
		return plist.getInt(Slot(season, stage, pos) + "W", 0);
	}

	// The series of slot pos and its opponent (pos ^ 1) goes on: no side has KoBestof / 2 + 1 wins yet.
	bool Undecided(SeasonDefinition season, int stage, int pos)
	{
		return System.Math.Max(SlotWins(season, stage, pos), SlotWins(season, stage, pos ^ 1)) <= season.KoBestof / 2;
	}

	// Removes every value of the season (PlayerProfile.ResetSeason); trophies stay.
	public void ClearSeason(SeasonDefinition season)
	{
		foreach (StorageKey key in System.Enum.GetValues(typeof(StorageKey)))
		{
			plist.Remove(Key(season, key.ToString()));
			foreach (TeamDefinition team in season.teams)
			{
				plist.Remove(Key(season, team, key));
			}
		}
		for (int stage = 0; (season.KoTeams >> stage) > 0; stage++)
		{
			for (int pos = 0; pos < (season.KoTeams >> stage); pos++)
			{
				plist.Remove(Slot(season, stage, pos));
				plist.Remove(Slot(season, stage, pos) + "W");
				plist.Remove(Slot(season, stage, pos) + "S");
			}
		}
	}

	// Builds the round table (not stored: again after a restart); the first time, starts the season:
	// round 1, everyone ranked, a cup's bracket drawn.
	void Prepare(SeasonDefinition season)
	{
		if (season.roundTable == null)
		{
			season.BuildRoundTable();
		}
		if (loadSeasonValue(season, StorageKey.SeasonRound) == 0)
		{
			SaveSeasonValue(season, StorageKey.SeasonRound, 1);
			StoreRanks(season);
			if (season.rounds == 0)
			{
				Draw(season);
			}
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
		}
	}

	public bool hasSeasonGotRoundRobin(SeasonDefinition season)
	{
		return season.rounds > 0;
	}

	public bool hasSeasonGotKOphase(SeasonDefinition season)
	{
		return season.KoTeams > 0;
	}

	public bool isKOPhase(SeasonDefinition season, TeamDefinition team)
	{
		return season.KoTeams > 0 && loadSeasonValue(season, StorageKey.SeasonRound) > season.rounds;
	}

	public bool isSeasonFinished(SeasonDefinition season)
	{
		return loadSeasonValue(season, StorageKey.SeasonFinished) == 1;
	}

	public bool qualifiedForKOphase(SeasonDefinition season)
	{
		int no = loadSeasonValue(season, StorageKey.SeasonTeam);
		for (int pos = 0; pos < season.KoTeams; pos++)
		{
			if (plist.getInt(Slot(season, 0, pos), -1) == no)
			{
				return true;
			}
		}
		return false;
	}

	// The season's teams in a fixed order (by no), whatever the menus' sorting did to season.teams.
	List<TeamDefinition> Ordered(SeasonDefinition season)
	{
		List<TeamDefinition> list = new List<TeamDefinition>(season.teams);
		list.Sort((a, b) => a.no - b.no);
		return list;
	}

	// The matches of a round, home team first: row (round - 1) of the round table, in each group for
	// a group phase. Past the table's rows the rounds repeat with home and away swapped.
	List<TeamDefinition[]> Pairings(SeasonDefinition season, int round)
	{
		List<TeamDefinition[]> matches = new List<TeamDefinition[]>();
		GroupPhase gp = season.groupPhase;
		List<TeamDefinition> teams = Ordered(season);
		int n = gp.hasGroupPhase ? gp.teamsPerGroup : teams.Count;
		int rows = n % 2 == 0 ? n - 1 : n;
		for (int g = 0; g < (gp.hasGroupPhase ? gp.groups : 1); g++)
		{
			for (int i = 0; i < n; i++)
			{
				int j = season.roundTable[(round - 1) % rows, i];
				if (j > i)
				{
					TeamDefinition a = gp.hasGroupPhase ? season.GetGroupPhaseTeam(g, i) : teams[i];
					TeamDefinition b = gp.hasGroupPhase ? season.GetGroupPhaseTeam(g, j) : teams[j];
					matches.Add((i + j + (round - 1) / rows) % 2 == 0 ? new[] { a, b } : new[] { b, a });
				}
			}
		}
		return matches;
	}

	// Null when the team has no match: season finished, knocked out, or a bye.
	public TeamDefinition getOpponent(SeasonDefinition season, TeamDefinition team, out bool home)
	{
		Prepare(season);
		home = true;
		if (isSeasonFinished(season))
		{
			return null;
		}
		int round = loadSeasonValue(season, StorageKey.SeasonRound);
		if (round <= season.rounds)
		{
			foreach (TeamDefinition[] match in Pairings(season, round))
			{
				if (match[0] == team || match[1] == team)
				{
					home = match[0] == team;
					return home ? match[1] : match[0];
				}
			}
			return null;
		}
		int stage = loadSeasonValue(season, StorageKey.SeasonKOStage);
		for (int pos = 0; pos < (season.KoTeams >> stage); pos++)
		{
			if (SlotTeam(season, stage, pos) == team && Undecided(season, stage, pos))
			{
				home = pos % 2 == 0;
				return SlotTeam(season, stage, pos ^ 1);
			}
		}
		return null;
	}

	/// <summary>
	/// Plays a day with team1's match at score1:score2 (they decide, as won follows from them), then
	/// more days while team1 has no match, so team1 has its next opponent or the season is finished.
	/// </summary>
	public void simuRound(SeasonDefinition season, TeamDefinition team1, TeamDefinition team2, Game.Team won, int score1, int score2)
	{
		Prepare(season);
		if (isSeasonFinished(season))
		{
			return;
		}
		bool home;
		SaveSeasonValue(season, StorageKey.SeasonTeam, team1.no);
		PlayDay(season, team1, score1, score2);
		while (!isSeasonFinished(season) && getOpponent(season, team1, out home) == null)
		{
			PlayDay(season, null, 0, 0);
		}
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	// Goals of a against b: six chances, each taken by a's offense against b's defense and goalie.
	int Goals(TeamDefinition a, TeamDefinition b)
	{
		int goals = 0;
		for (int i = 0; i < 6; i++)
		{
			if (Random.value < 0.44f * a.offense / (b.defense + b.goal))
			{
				goals++;
			}
		}
		return goals;
	}

	void Count(SeasonDefinition season, TeamDefinition team, int goals, int against)
	{
		plist.addInt(Key(season, team, StorageKey.SeasonGames), 1);
		plist.addInt(Key(season, team, StorageKey.SeasonGoals), goals);
		plist.addInt(Key(season, team, StorageKey.SeasonGoalsAgainst), against);
		plist.addInt(Key(season, team, goals > against ? StorageKey.SeasonWon : goals < against ? StorageKey.SeasonLost : StorageKey.SeasonDraws), 1);
		plist.addInt(Key(season, team, StorageKey.SeasonPoints), goals > against ? 3 : goals == against ? 1 : 0);
	}

	/// <summary>
	/// One round-robin round, or one game of each undecided knock-out series; the others simulated.
	/// A simulated knock-out draw goes to a random side (penalties); the player's is played again.
	/// </summary>
	void PlayDay(SeasonDefinition season, TeamDefinition me, int score1, int score2)
	{
		int round = loadSeasonValue(season, StorageKey.SeasonRound);
		if (round <= season.rounds)
		{
			foreach (TeamDefinition[] match in Pairings(season, round))
			{
				int a = match[0] == me ? score1 : match[1] == me ? score2 : Goals(match[0], match[1]);
				int b = match[0] == me ? score2 : match[1] == me ? score1 : Goals(match[1], match[0]);
				Count(season, match[0], a, b);
				Count(season, match[1], b, a);
			}
			SaveSeasonValue(season, StorageKey.SeasonRound, round + 1);
			StoreRanks(season);
			if (round == season.rounds)
			{
				if (season.KoTeams > 0)
				{
					Draw(season);
				}
				else
				{
					Finish(season);
				}
			}
			return;
		}

		int stage = loadSeasonValue(season, StorageKey.SeasonKOStage);
		int teams = season.KoTeams >> stage;
		bool done = true;
		for (int pos = 0; pos < teams; pos += 2)
		{
			TeamDefinition a = SlotTeam(season, stage, pos), b = SlotTeam(season, stage, pos + 1);
			if (Undecided(season, stage, pos))
			{
				int ga = a == me ? score1 : b == me ? score2 : Goals(a, b);
				int gb = a == me ? score2 : b == me ? score1 : Goals(b, a);
				int winner = ga > gb ? pos : ga < gb ? pos + 1 : a == me || b == me ? -1 : pos + Random.Range(0, 2);
				string scores = Slot(season, stage, pos) + "S";
				plist.setString(scores, (plist.getString(scores, string.Empty) + " " + ga + ":" + gb).Trim());
				if (winner >= 0)
				{
					plist.addInt(Slot(season, stage, winner) + "W", 1);
				}
				done &= !Undecided(season, stage, pos);
			}
		}
		if (done)
		{
			for (int pos = 0; pos < teams; pos += 2)
			{
				TeamDefinition winner = SlotTeam(season, stage, SlotWins(season, stage, pos) > SlotWins(season, stage, pos + 1) ? pos : pos + 1);
				plist.setInt(Slot(season, stage + 1, pos / 2), winner.no);
			}
			SaveSeasonValue(season, StorageKey.SeasonKOStage, stage + 1);
			if (teams == 2)
			{
				Finish(season);
			}
		}
	}

	/// <summary>
	/// The first knock-out stage. After groups (KoTeams / groups, 1 or 2, go through from each): the
	/// winner of group g against the runner-up of g + 1 in the upper half, the other way round in the
	/// lower. Otherwise the top KoTeams of the table (a cup: all) drawn at random.
	/// </summary>
	void Draw(SeasonDefinition season)
	{
		List<TeamDefinition> ko = new List<TeamDefinition>();
		GroupPhase gp = season.groupPhase;
		if (gp.hasGroupPhase)
		{
			int qualifiersPerGroup = season.KoTeams / gp.groups;
			for (int h = 0; h < qualifiersPerGroup; h++)
			{
				for (int g = 0; g < gp.groups; g += 2)
				{
					ko.Add(Group(season, g + h)[0]);
					ko.Add(Group(season, g + 1 - h)[qualifiersPerGroup - 1]);
				}
			}
		}
		else
		{
			ko = sortSeason(season, null).GetRange(0, season.KoTeams);
			for (int i = ko.Count - 1; i > 0; i--)
			{
				int j = Random.Range(0, i + 1);
				TeamDefinition t = ko[i];
				ko[i] = ko[j];
				ko[j] = t;
			}
		}
		for (int pos = 0; pos < ko.Count; pos++)
		{
			plist.setInt(Slot(season, 0, pos), ko[pos].no);
		}
	}

	/// <summary>
	/// The player's final rank: its table rank, or the shared rank of the knock-out stage it went out
	/// in (1 champion, 2 final, 3 semi-final, 5 ...), KoTeams + 1 out in the groups. 1-3 win a trophy.
	/// </summary>
	void Finish(SeasonDefinition season)
	{
		TeamDefinition me = GameEngineSingleton<PlayerProfile>.Instance.GetTeamByUniqueId(loadSeasonValue(season, StorageKey.SeasonTeam));
		int rank = season.groupPhase.hasGroupPhase ? season.KoTeams + 1 : sortSeason(season, me).IndexOf(me) + 1;
		for (int stage = 0; (season.KoTeams >> stage) > 0; stage++)
		{
			for (int pos = 0; pos < (season.KoTeams >> stage); pos++)
			{
				if (SlotTeam(season, stage, pos) == me)
				{
					rank = (season.KoTeams >> (stage + 1)) + 1;
				}
			}
		}
		SaveSeasonValue(season, StorageKey.SeasonFinished, 1);
		SaveSeasonValue(season, StorageKey.SeasonRankFinal, rank);
		if (rank <= 3)
		{
			plist.addInt(TrophyKey(season.seasonName, me, (Trophy)(4 - rank)), 1);
		}
	}

	public int getSeasonLastFinishingRank(SeasonDefinition season)
	{
		return loadSeasonValue(season, StorageKey.SeasonRankFinal);
	}

	public int GetSeasonResult(SeasonDefinition season, out string text)
	{
		int rank = getSeasonLastFinishingRank(season);
		if (rank == 1)
		{
			text = "CHAMPION";
		}
		else if (rank <= 3)
		{
			text = rank == 2 ? "2ND PLACE" : "3RD PLACE";
		}
		else
		{
			text = season.groupPhase.hasGroupPhase && rank > season.KoTeams ? "OUT IN THE GROUP PHASE" : "RANK " + rank;
		}
		return rank;
	}

	// Fills points, games, won, lost, draws and rank change from storage, then sorts the best first.
	List<TeamDefinition> Sort(SeasonDefinition season, List<TeamDefinition> list)
	{
		foreach (TeamDefinition t in list)
		{
			t.points = loadSeasonTeamValue(season, t, StorageKey.SeasonPoints);
			t.games = loadSeasonTeamValue(season, t, StorageKey.SeasonGames);
			t.won = loadSeasonTeamValue(season, t, StorageKey.SeasonWon);
			t.lost = loadSeasonTeamValue(season, t, StorageKey.SeasonLost);
			t.draws = loadSeasonTeamValue(season, t, StorageKey.SeasonDraws);
			t.rankRelative = loadSeasonTeamValue(season, t, StorageKey.SeasonRankLast) - loadSeasonTeamValue(season, t, StorageKey.SeasonRankCurrent);
		}
		list.Sort((a, b) =>
		{
			long ra = Rating(season, a), rb = Rating(season, b);
			return ra == rb ? a.no - b.no : rb.CompareTo(ra);
		});
		return list;
	}

	// Points, then goal difference, then goals scored.
	long Rating(SeasonDefinition season, TeamDefinition t)
	{
		int goals = loadSeasonTeamValue(season, t, StorageKey.SeasonGoals);
		return t.points * 10000000L + (goals - loadSeasonTeamValue(season, t, StorageKey.SeasonGoalsAgainst) + 1000) * 1000L + goals;
	}

	List<TeamDefinition> Group(SeasonDefinition season, int group)
	{
		List<TeamDefinition> list = new List<TeamDefinition>();
		for (int i = 0; i < season.groupPhase.teamsPerGroup; i++)
		{
			list.Add(season.GetGroupPhaseTeam(group, i));
		}
		return Sort(season, list);
	}

	public List<TeamDefinition> sortSeason(SeasonDefinition season, TeamDefinition team)
	{
		return Sort(season, new List<TeamDefinition>(season.teams));
	}

	// The groups one after the other, each sorted; index is set to the team's place in the list.
	public List<TeamDefinition> sortSeasonEM(SeasonDefinition season, TeamDefinition team, ref int index)
	{
		List<TeamDefinition> list = new List<TeamDefinition>();
		for (int g = 0; g < season.groupPhase.groups; g++)
		{
			list.AddRange(Group(season, g));
		}
		index = list.IndexOf(team);
		return list;
	}

	// The new rank becomes current and the old one last (the first ranking is both); in the groups.
	void StoreRanks(SeasonDefinition season)
	{
		int index = -1;
		List<TeamDefinition> list = season.groupPhase.hasGroupPhase ? sortSeasonEM(season, null, ref index) : sortSeason(season, null);
		int size = season.groupPhase.hasGroupPhase ? season.groupPhase.teamsPerGroup : list.Count;
		for (int i = 0; i < list.Count; i++)
		{
			int current = loadSeasonTeamValue(season, list[i], StorageKey.SeasonRankCurrent);
			plist.setInt(Key(season, list[i], StorageKey.SeasonRankLast), current == 0 ? i % size + 1 : current);
			plist.setInt(Key(season, list[i], StorageKey.SeasonRankCurrent), i % size + 1);
		}
	}

	// Board node col.row (columns of 4, 2, 1, the final, 1, 2, 4): stage by the distance from the final.
	public void loadSeasonKO(SeasonDefinition season, int col, int row, out TeamDefinition teamL, out TeamDefinition teamR, out int scoreL, out int scoreR)
	{
		int stage, pos;
		Node(season, col, row, out stage, out pos);
		teamL = stage < 0 ? null : SlotTeam(season, stage, pos);
		teamR = stage < 0 ? null : SlotTeam(season, stage, pos + 1);
		scoreL = stage < 0 ? 0 : SlotWins(season, stage, pos);
		scoreR = stage < 0 ? 0 : SlotWins(season, stage, pos + 1);
	}

	public string loadSeasonKOscores(SeasonDefinition season, int col, int row)
	{
		int stage, pos;
		Node(season, col, row, out stage, out pos);
		return stage < 0 ? string.Empty : plist.getString(Slot(season, stage, pos) + "S", string.Empty);
	}

	void Node(SeasonDefinition season, int col, int row, out int stage, out int pos)
	{
		int stages = 0;
		while ((1 << stages) < season.KoTeams)
		{
			stages++;
		}
		stage = stages - 1 - Mathf.Abs(col - 3);
		int matches = season.KoTeams >> (stage + 1);
		pos = 2 * (col > 3 ? matches / 2 + row : row);
	}

	public void getTrophies(SeasonDefinition season, TeamDefinition team, ref Trophy t1, ref Trophy t2, ref Trophy t3)
	{
		Best(season.seasonName, team, ref t1, ref t2, ref t3);
	}

	public void getTrophies(GameModeDefinition gameMode, TeamDefinition team, ref Trophy t1, ref Trophy t2, ref Trophy t3)
	{
		Best(gameMode.name, team, ref t1, ref t2, ref t3);
	}

	// The team's best three trophies, gold first (in a game mode a won match is gold, another silver).
	void Best(string owner, TeamDefinition team, ref Trophy t1, ref Trophy t2, ref Trophy t3)
	{
		Trophy[] best = { Trophy.None, Trophy.None, Trophy.None };
		int n = 0;
		for (Trophy t = Trophy.Gold; t > Trophy.None; t--)
		{
			for (int c = plist.getInt(TrophyKey(owner, team, t), 0); c > 0 && n < 3; c--)
			{
				best[n++] = t;
			}
		}
		t1 = best[0];
		t2 = best[1];
		t3 = best[2];
	}

	public void getTrophiesCount(SeasonDefinition season, ref int gold, ref int silver, ref int bronze)
	{
		foreach (TeamDefinition team in season.teams)
		{
			gold += plist.getInt(TrophyKey(season.seasonName, team, Trophy.Gold), 0);
			silver += plist.getInt(TrophyKey(season.seasonName, team, Trophy.Silver), 0);
			bronze += plist.getInt(TrophyKey(season.seasonName, team, Trophy.Bronze), 0);
		}
	}

	public void saveTrophy(GameModeDefinition gameMode, TeamDefinition team, Trophy trophy)
	{
		plist.addInt(TrophyKey(gameMode.name, team, trophy == Trophy.Winner ? Trophy.Gold : trophy == Trophy.Runner ? Trophy.Silver : trophy), 1);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	// A won match: the first-win achievement, and goal difference times (level + 1) on the world score.
	public void submitScoreAndAchievement(TeamDefinition team1, TeamDefinition team2, int goalDifference, int level)
	{
		plist.addInt(Defs.leaderboardWorldRankings, goalDifference * (level + 1));
		GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementFirstWin);
	}

	public void saveProgress(GameModeDefinition gameMode)
	{
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}

	// No leaderboard service here: the score is logged.
	public void submitGameProgress()
	{
		Debug.Log("SeasonManager: " + Defs.leaderboardWorldRankings + " " + plist.getInt(Defs.leaderboardWorldRankings, 0));
	}
}
