using UnityEngine;
using Xunit;

// A season's last match ending with rank 1-3 shows MenuSeasonDone, then the stats screen.
public class SeasonDoneTests : Play
{
	// The league season started with the team offered, every round but the last simulated with the given result (1 won, 2 lost).
	void LeagueBeforeLastRound(int result)
	{
		Do("frames 60", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeSeason OnClicked", "frames 2",
			"call scrollViewSeasons ScrollTo 1", "frames 2", "call MenuGameModeSeason OnNextClicked", "frames 2");
		for (int round = 1; round < 14; round++)
			Do("call MenuGameModeSeason Simulate " + result);
		Assert.Contains("labelSeasonInfoStat: Round 14 / 14", Do("frames 2", "show"));
	}

	// The last match, played to its end on the game's shortest time (2 min), player 1 on the left.
	string PlayLastMatch()
	{
		Do("call MenuGameModeSeason OnNextClicked", "frames 2", "call MenuGameSettings OnTimeChanged 4", "call MenuGameSettings OnNextClicked", "frames 2",
			"axis Move Horizontal -1 0", "frames 1", "axis Move Horizontal 0 0", "press Pass 0", "frames 1", "release Pass 0", "frames 2",
			"call MenuSelectSide OnNextClicked", "frames 1");
		for (int i = 0; i < 40 && Find<MenuManager>("MenuManager").CurrentMenu == null; i++)
			Do("frames 1000");
		return Do("show");
	}

	[Fact]
	public void ChampionSeesSeasonDoneThenStats()
	{
		LeagueBeforeLastRound(1);
		string done = PlayLastMatch();
		Assert.Contains("menu: MenuSeasonDone", done);
		Assert.Contains("labelResult: CHAMPION", done);
		string stats = Do("call MenuSeasonDone OnContinueClicked", "frames 2", "show");
		Assert.Contains("menu: MenuPause", stats);
		Assert.Contains("goals (1): " + Find<Game>("Game").stat_score[1], stats);
		Assert.False(Find<MenuPause>("MenuPause").buttonResume.gameObject.activeSelf);
	}

	// A last match that ends the season below third place goes straight to the stats screen.
	[Fact]
	public void LowRankGoesStraightToStats()
	{
		LeagueBeforeLastRound(2);
		string stats = PlayLastMatch();
		Assert.Contains("menu: MenuPause", stats);
		Assert.Contains("+++ show game stats", log.ToString());
		Assert.DoesNotContain("season done", log.ToString());
	}
}
