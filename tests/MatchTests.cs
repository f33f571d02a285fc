using UnityEngine;
using Xunit;

// A match started from the menus as a player would; shared by the match, pause and replay tests.
public abstract class MatchPlay : Play
{
	protected MatchPlay()
	{
		// A static of the game that a scene load keeps: a replay left open by a failed test ends here.
		Game.playbackModeActive = false;
	}

	protected Game game { get { return Find<Game>("Game"); } }

	// A quick game of two players: player 1 on the left side (Team1), player 2 on the right; with fewer
	// controllers the game settings start it with player 1 on the left (by touch) against the computer.
	protected void QuickGame(int controllers = 2)
	{
		Restart(controllers);
		Do("frames 60", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeQuickGame OnClicked", "frames 2",
			"call scrollViewTeamsRight ScrollTo 3", "call MenuGameModeQuickGame OnNextClicked", "frames 2", "call MenuGameSettings OnNextClicked", "frames 2");
		if (controllers >= 2)
			Do("axis Move Horizontal -1 0", "axis Move Horizontal 1 1", "frames 1", "axis Move Horizontal 0 0", "axis Move Horizontal 0 1",
				"press Pass 0", "press Pass 1", "frames 1", "release Pass 0", "release Pass 1", "frames 2", "call MenuSelectSide OnNextClicked", "frames 2");
	}

	// A party game of party player 1 against the computer, on a device with one controller, its teams
	// configured through the quick game and game settings menus; the party mode's stored match length,
	// when given, is an index of Game's timings (4: 2 minutes).
	protected void PartyGame(int time = 0)
	{
		Engine.Reset();
		Start.Boot(data, 1);
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("PartyMode_Time", time);
		Do("frames 60", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModePartyMode OnClicked", "frames 2",
			"call MenuGameModePartyMode OnStartClicked", "frames 2",
			"call MenuGameModePartyMode OnPlayerStateChanged 0", "call MenuGameModePartyMode OnPlayerStateChanged 1",
			"call MenuGameModePartyMode OnConfigureClicked", "frames 2", "call MenuGameModeQuickGame OnNextClicked", "frames 2",
			"call MenuGameSettings OnNextClicked", "frames 2", "call MenuGameModePartyMode OnStartClicked", "frames 2");
	}

	// The intro runs, then player 1 takes the kick-off by touching the pass button.
	protected void KickOff()
	{
		Do("frames 700", "touch 1200 20", "frames 5", "untouch", "frames 1");
	}
}

public class MatchTests : MatchPlay
{
	[Fact]
	public void MatchKicksOffByTouchThenRunsWithThePadAndTheHudClockRuns()
	{
		QuickGame(0);
		Do("frames 700");
		Assert.Equal(0, game.stat_passes[1]);
		Assert.Equal(9, game.hasCtrl[0]);
		Do("touch 1200 20", "frames 5", "untouch", "frames 40");
		Assert.Equal(1, game.stat_passes[1]);
		// The control goes over to the receiver, who runs where the stick points.
		Assert.Equal(8, game.hasCtrl[0]);
		Stick receiver = game.HasBall();
		Assert.Equal(8, receiver.KI);
		// The touch stick at the lower left runs him left, right, up and down.
		foreach (Vector2 way in new[] { new Vector2(-1f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(0f, -1f) })
		{
			Vector3 at = receiver.transform.position;
			Do("touch " + (180 + way.x * 120) + " " + (180 + way.y * 120), "frames 15");
			Vector3 run = receiver.transform.position - at;
			Assert.True(run.x * way.x + run.z * way.y > 1f);
		}
		string hud = Do("untouch", "frames 300", "show");
		Assert.Contains("Score (1): ", hud);
		Assert.DoesNotContain("Time: 0:00", hud);
	}

	// Shoot from the penalty spot goes under the bar with the project's gravity: the shoot-out's first kick,
	// player 1's by touch, one finger aiming with the stick while another touches Shoot, scores.
	[Fact]
	public void ShootOutKickWithShootScores()
	{
		Restart(0);
		Do("frames 60", "call MenuMain OnPlayClicked", "frames 2", "call MenuButtonGameModeShootout OnClicked", "frames 2",
			"call MenuGameModeQuickGame OnNextClicked", "frames 2", "call MenuGameSettings OnNextClicked", "frames 300");
		Assert.Equal(Game.Team.Team1, game.HasBall().team);
		Assert.Equal(0, game.stat_score[1]);
		Do("touch 180 240", "touch 1200 270 1", "frames 5", "untouch 1", "untouch", "frames 60");
		Assert.Equal(1, game.stat_score[1]);
	}

	// Half time comes right after the first half; at the end the stats screen shows, and
	// back leads to the menu the mode asked for: the party overview with the match counted.
	[Fact]
	public void PartyMatchHasHalfTimeAndEndsWithTheStatsScreenThenThePartyMenu()
	{
		PartyGame(4);
		while (game.period < 2)
			Do("frames 200");
		Assert.Equal("HalfTime", GameEngineSingleton<GameEngine>.Instance.location);
		while (game.endMatch < 3)
			Do("frames 200");
		string stats = Do("frames 2", "show");
		Assert.Contains("menu: MenuPause", stats);
		Assert.False(Find<MenuPause>("MenuPause").buttonResume.gameObject.activeSelf);
		string score = game.stat_score[1] + " : " + game.stat_score[2];
		Assert.Contains("goals (1): " + game.stat_score[1] + "\ngoals (2): " + game.stat_score[2], stats);
		string menu = Do("call MenuPause OnBackToMenuClicked", "frames 5", "show");
		Assert.Contains("menu: MenuGameModePartyMode", menu);
		Assert.Contains("labelGoalsRound: " + score, menu);
	}

	[Fact]
	public void PartyMatchLeftEarlyCountsZeroToFive()
	{
		PartyGame();
		Do("frames 300", "call Hud OnPauseClicked", "frames 2");
		string menu = Do("call MenuPause OnBackToMenuClicked", "frames 5", "show");
		Assert.Contains("menu: MenuGameModePartyMode", menu);
		Assert.Contains("labelGoals: Total  0 : 5\nlabelGoalsRound: 0 : 5", menu);
	}
}

public class MatchPauseTests : MatchPlay
{
	[Fact]
	public void PauseButtonShowsTheStatisticsAndStopsTheMatchUntilPressedAgain()
	{
		QuickGame();
		KickOff();
		string pause = Do("frames 60", "press Pause", "frames 1", "release Pause", "frames 2", "show");
		Assert.Contains("menu: MenuPause", pause);
		Assert.Contains("passes (1): 1\npasses (2): 0", pause);
		float time = Game.time;
		Do("frames 60");
		Assert.Equal(time, Game.time);
		string play = Do("press Pause", "frames 1", "release Pause", "frames 60", "show");
		Assert.Contains("menu: none", play);
		Assert.True(Game.time > time);
	}

	[Fact]
	public void HiddenControlsStayHiddenInTheNextMatch()
	{
		QuickGame();
		Do("frames 100", "call Hud OnPauseClicked", "frames 2");
		Assert.Contains("buttonShowControls Text: SHOW CONTROLS", Do("call MenuPause OnControlsClicked", "show"));
		Assert.False(Find<Joypad>("Hud").showControls);
		Restart();
		QuickGame();
		Assert.Contains("buttonShowControls Text: SHOW CONTROLS", Do("frames 100", "call Hud OnPauseClicked", "frames 2", "show"));
		Assert.False(Find<Joypad>("Hud").showControls);
	}
}
