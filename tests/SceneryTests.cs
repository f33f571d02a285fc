using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The scenery that runs by itself in the menus and around the match, and the snap scroll test scene.
public class SceneryTests : Play
{
	[Fact]
	public void MenuSceneryMoves()
	{
		// Background: the main image on the main menu, the other one behind the other menus.
		Background background = Find<Background>("Background");
		Do("frames 5");
		Assert.True(background.backgroundMain.gameObject.activeSelf && !background.background.gameObject.activeSelf);
		Do("call MenuMain OnPlayClicked", "frames 2");
		Assert.True(!background.backgroundMain.gameObject.activeSelf && background.background.gameObject.activeSelf);

		// Finger: the hint on the game modes swings and pulses.
		RectTransform finger = Find<RectTransform>("Finger");
		Vector2 at = finger.anchoredPosition;
		Vector3 size = finger.localScale;
		Do("frames 7");
		Assert.NotEqual(at.x, finger.anchoredPosition.x);
		Assert.NotEqual(size.x, finger.localScale.x);

		// Glitter: a finished season's page rains confetti that falls and is taken back below the screen.
		Do("call MenuButtonGameModeSeason OnClicked", "frames 2", "call scrollViewSeasons ScrollTo 1", "frames 2", "call MenuGameModeSeason OnNextClicked");
		for (int round = 0; round < 14; round++)
			Do("call MenuGameModeSeason Simulate 1");
		Do("frames 30");
		Transform rain = GameObject.Find("GlitterManager").transform;
		Assert.Equal(50, rain.childCount);
		Glitter piece = rain.GetComponentInChildren<Glitter>();
		float y = piece.transform.position.y;
		Do("frames 10");
		Assert.True(piece.transform.position.y < y);
		Do("frames 600");
		// Pieces that fell below the screen go back to the pool, so it never runs dry.
		Glitter[] falling = rain.GetComponentsInChildren<Glitter>();
		Assert.InRange(falling.Length, 1, 49);
	}

	[Fact]
	public void MatchSceneryMoves()
	{
		Do("frames 60", "call MenuMain LoadDemo", "frames 3");
		Transform camera = GameObject.Find("Main Camera").transform;
		Transform flag = GameObject.Find("CornerFlag (1)").transform;
		Material board = Find<Bande>("Bande").GetComponent<MeshRenderer>().sharedMaterial;
		Goal goal = Find<Goal>("GoalRight");
		Vector3 cameraAt = camera.position;
		float flagAngle = flag.localRotation.eulerAngles.z;
		Do("frames 150");

		// Location: only the stadium the home team picks stays, its pitch laid as tiles.
		List<Location> shown = new List<Location>(GameObject.Find("Locations").GetComponentsInChildren<Location>());
		Assert.Single(shown);
		PlayerProfile profile = GameEngineSingleton<PlayerProfile>.Instance;
		Assert.Equal((profile.homeMatch ? profile.selectedTeam1 : profile.selectedTeam2).no % 5 + 1, shown[0].no);
		Assert.NotNull(GameObject.Find("Field.19.9"));
		// DestroyIfRuntime: the editor-only object is gone.
		Assert.Null(GameObject.Find("EditorOnly"));
		// CameraMove, FlagWave, Bande: the camera flies in, the corner flags wave, the boards have scrolled.
		Assert.NotEqual(cameraAt, camera.position);
		Assert.NotEqual(flagAngle, flag.localRotation.eulerAngles.z);
		Assert.Equal(0.5f, board.mainTextureOffset.y);
		// IdleStateMachineBehaviour ran for each player entering "Stand" in these frames; the variant it picks feeds
		// only the engine's own animation choice, so here it shows only by running without fault.

		// Goal: a ball in the net makes the back of the net swing out, then settle where it was.
		Vector3 net = goal.netBack1.position;
		Do("call GoalRight NetHit Ball", "frames 3");
		Assert.True(goal.netBack1.position.x > net.x);
		Do("frames 300");
		Assert.True(Mathf.Abs(goal.netBack1.position.x - net.x) < 0.01f);

		// FPSLimiter: back in the menus the frame rate is held at 60 again.
		Application.targetFrameRate = -1;
		Do("call Hud OnPauseClicked", "frames 2", "call MenuPause OnBackToMenuClicked", "frames 5");
		Assert.Equal(60, Application.targetFrameRate);
	}

	// Started with `--scene scrolltest`: a scroll to a page shows it in the label; FillRandom refills and shows the first.
	[Fact]
	public void ScrollTestSceneShowsEachPageChange()
	{
		Engine.Reset();
		Start.Boot(data, 2, true, "scrolltest");
		Assert.Contains("labelActivePage: 1: Count 4/5", Do("call scrolltest Fill 5", "call scrolltest ScrollToPage 3", "frames 30", "show"));
		Assert.Contains("labelActivePage: 2: Count 1/", Do("call scrolltest FillRandom", "frames 2", "show"));
	}
}
