/*
 * Pause screen for a match. On opening it fills two columns of match statistics from the Game
 * object and pauses play unless told not to. It also handles returning to the main menu and
 * toggling the on-screen controls. Start must run before OnMenuOpen, since it locates the Game
 * object the stats come from.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MenuPause : Menu
{
	Game game;
	Text[] stats;
	/// <summary>
	/// Set only by HideResumeButtonAndDontPause and never cleared here, so later openings also
	/// leave the game running.
	/// </summary>
	bool dontPause;

	public Button buttonResume;
	public Button buttonBack;
	public Button buttonShowControls;

	public Text[] goals;
	public Text[] possession;
	public Text[] shots;
	public Text[] passes;
	public Text[] passesCompleted;
	public Text[] corners;
	public Text[] penalties;

	public Image imageLogoTeamLeft;
	public Image imageLogoTeamRight;

	public override void Start ()
	{
		base.Start ();
		game = GameObject.Find ("Game").GetComponent<Game>();
		imageLogoTeamLeft.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.logo;
		imageLogoTeamRight.sprite = GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.logo;
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();

		UpdateControls ();

		// Game stat arrays use indexes 1 and 2 for the two teams, mapped to UI elements 0 and 1.
		// Possession rounds to nearest: 200 and 100 ticks give 66.67+0.5, shown as 67%, and 33.83,
		// shown as 33%.
		float ballTicks = game.stat_ball [1] + game.stat_ball [2];
		for (int i = 1; i <= 2; i++) {
			goals [i - 1].text = "" + game.stat_score [i];
			if (ballTicks > 0f) {
				float ball = game.stat_ball [i];
				float barpos = ball / ballTicks * 100f + 0.5f;
				possession [i - 1].text = "" + (int)barpos + "%";
			} else
				possession [i - 1].text = "0%";
			shots [i - 1].text = "" + game.stat_shots [i];
			passes [i - 1].text = "" + game.stat_passes [i];
			// Completion is truncated, and the zero check avoids dividing by zero. Three passes
			// with two completed gives 66%.
			if (game.stat_passes [i] > 0)
				passesCompleted [i - 1].text = "" + (int)(100f / game.stat_passes [i] * game.stat_passok [i]) + "%";
			else
				passesCompleted [i - 1].text = "0%";
			corners [i - 1].text = "" + game.stat_corner [i];
			penalties [i - 1].text = "" + game.stat_penalty [i];
		}

		Game.SetPause (!dontPause);

		// With Resume hidden, input focus goes to the Back button so a gamepad can still leave the
		// menu.
		if (!buttonResume.gameObject.activeSelf)
			GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonBack.gameObject;
	}

	public void OnBackToMenuClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (true);
		Game.SetPause (false);

		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
		// Leaving a party-mode match before it ends records it as a 0–5 loss for the party player
		// and saves.
		if (game.endMatch == 0 && playerProfile.selectedGameModeDefinition.partyMode) {
			playerProfile.partyPlayer.goalsSelfRound += 0;
			playerProfile.partyPlayer.goalsOtherRound += 5;
			playerProfile.partyPlayer.goalsSelfTotal += 0;
			playerProfile.partyPlayer.goalsOtherTotal += 5;
			GameEngineSingleton<GameEngineStorage>.Instance.Save ();
		}

		GameEngineSingleton<SeasonManager>.Instance.saveProgress (playerProfile.selectedGameModeDefinition);
		GameEngineSingleton<SeasonManager>.Instance.submitGameProgress ();
		game.RemoveDelegates ();
		StartCoroutine (LoadMenu ());		
	}

	/// <summary>
	/// Waits one frame before loading the Menu scene.
	/// </summary>
	IEnumerator LoadMenu ()
	{
		yield return null;
		Application.LoadLevel ("Menu");
	}

	public override void OnMenuClosed ()
	{
		Game.SetPause (false);
		base.OnMenuClosed ();
	}

	public void OnControlsClicked ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		// Reads with the same touch-based default the Joypad uses, so the first toggle flips what
		// is actually on screen.
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool ("ShowControls", !GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch));
		GameEngineSingleton<GameEngineStorage>.Instance.Save ();
		UpdateControls ();
	}

	/// <summary>
	/// Must be called before OnMenuOpen for the pause to be skipped.
	/// </summary>
	public void HideResumeButtonAndDontPause ()
	{
		buttonResume.gameObject.SetActive (false);
		buttonShowControls.gameObject.SetActive (false);
		dontPause = true;
	}

	public void UpdateControls ()
	{
		if (!GameEngineSingleton<GameEngineInput>.Instance.hasTouch)
			buttonShowControls.gameObject.SetActive (false);

		if (GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch))
			buttonShowControls.GetComponentInChildren<Text> (true).text = "HIDE CONTROLS";
		else
			buttonShowControls.GetComponentInChildren<Text> (true).text = "SHOW CONTROLS";

		game.joypad.UpdateControls ();
	}

	/// <summary>
	/// Shows an ad banner while this menu is enabled and closes it when disabled.
	/// </summary>
	public void OnEnable(){
		Adunion4Unity.Instance.ShowBanner("2");
	}

	public void OnDisable() {
		Adunion4Unity.Instance.CloseBanner ();
	}

}
