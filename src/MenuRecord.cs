/*
 * Replay menu that steps a Recorder through stored frames, drives the position slider, time labels
 * and camera choice, and can capture the replay through GameEngineRecord. OnMenuOpen subscribes to
 * record start and stop events and OnMenuClose removes them, so the two must stay paired. While
 * autoplayBack is set, Update advances frames by real elapsed time. LateUpdate applies the current
 * frame whenever playback mode is active. Starting a recording also starts playback, and reaching
 * the end of playback stops the recording.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuRecord : Menu
{
	public Button buttonClose;

	public Button buttonPlayPause;
	public Button buttonPrev;
	public Button buttonNext;
	public Button buttonRewind;
	public Button buttonRecord;

	public Sprite imageRecordOn;
	public Sprite imageRecordOff;
	public Sprite imagePause;
	public Sprite imagePlay;

	public Hud hud;
	public Recorder recorder;
	public bool autoplayBack;
	public Game game;
	public Slider sliderPosition;
	public float playbackTime;
	public Text labelTimeStart;
	public Text labelTimeEnd;

	public Camera cameraGoalLeft;
	public Camera cameraGoalRight;
	public Camera cameraTop;
	public Camera cameraFollow;

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();
		GameEngineSingleton<GameEngineInput>.Instance.selectedGameObject = buttonPlayPause.gameObject;
		GameEngineRecord.onRecordStarted += UpdateButtonState;
		GameEngineRecord.onRecordStopped += UpdateButtonState;
		UpdateButtonState ();
		recorder.PlaybackNormalize ();
		sliderPosition.maxValue = recorder.PlaybackSize ();
		float gameTime = recorder.PlaybackGameTime (0);
		// Times show as value/3600 minutes and remainder/60 seconds. For example, 7380 gives 2 and
		// 180/60 = 3, shown as 2:03.
		int min = (int)gameTime / 3600;
		int sec = ((int)gameTime % 3600) / 60;
		labelTimeStart.text = string.Format ("{0}:{1:00}", min, sec);
		gameTime = recorder.PlaybackGameTime (recorder.PlaybackSize ());
		min = (int)gameTime / 3600;
		sec = ((int)gameTime % 3600) / 60;
		labelTimeEnd.text = string.Format ("{0}:{1:00}", min, sec);
		PlaybackSeek (0f);
		game.joypad.UpdateControls ();
		hud.buttonPause.gameObject.SetActive (false);
		hud.buttonRecord.gameObject.SetActive (false);
	}

	/// <summary>
	/// Restores the follow camera as the only active camera and drops the event handlers.
	/// </summary>
	public override void OnMenuClose ()
	{
		hud.buttonPause.gameObject.SetActive (true);
		cameraFollow.gameObject.SetActive (true);
		cameraGoalLeft.gameObject.SetActive (false);
		cameraGoalRight.gameObject.SetActive (false);
		cameraTop.gameObject.SetActive (false);		
		GameEngineRecord.onRecordStarted -= UpdateButtonState;
		GameEngineRecord.onRecordStopped -= UpdateButtonState;
		recorder.PlaybackStopAllAudioClips ();
		base.OnMenuClose ();
		game.joypad.UpdateControls ();
	}

	/// <summary>
	/// Entering pauses the game and rewinds. Leaving stops autoplay and any recording before the
	/// game exits playback mode.
	/// </summary>
	public void OnPlayback (bool playback)
	{
		if (playback) {
			Game.SetPause (true);
			game.OnPlayback (true);
			recorder.PlaybackRewind ();
		}
		else {
			PlaybackStop ();
			GameEngineSingleton<GameEngineRecord>.Instance.StopRecording ();
			game.OnPlayback (false);
		}
	}

	public void PlaybackPrev ()
	{
		playbackTime = 0f;
		recorder.PlaybackPrev ();
	}

	public void PlaybackNext ()
	{
		playbackTime = 0f;
		recorder.PlaybackNext (false);
	}

	/// <summary>
	/// Seeks to the slider's value, not to the argument. It first stops sounds from the old
	/// position and restarts the frame timer.
	/// </summary>
	public void PlaybackSeek (float value)
	{
		playbackTime = 0f;
		recorder.PlaybackStopAllAudioClips ();
		recorder.PlaybackSeek ((int)sliderPosition.value);
		UpdatePlaybackTime ();
	}

	public void PlaybackStart ()
	{
		autoplayBack = true;
		playbackTime = 0f;
		UpdateButtonState ();
	}

	public void PlaybackStop ()
	{
		autoplayBack = false;
		UpdateButtonState ();
	}

	/// <summary>
	/// While recording, this pauses or resumes the recording together with autoplay. Otherwise it
	/// toggles autoplay with a click sound.
	/// </summary>
	public void Play ()
	{
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording ()) {
			if (GameEngineSingleton<GameEngineRecord>.Instance.IsPaused ()) {
				GameEngineSingleton<GameEngineRecord>.Instance.ResumeRecording ();
				PlaybackStart ();
			}
			else {
				GameEngineSingleton<GameEngineRecord>.Instance.PauseRecording ();
				PlaybackStop ();
			}
		}
		else {
			GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
			if (autoplayBack)
				PlaybackStop ();
			else
				PlaybackStart ();
		}
		UpdateButtonState ();
	}

	public void PlayRewind ()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click (false);
		recorder.PlaybackRewind ();
		PlaybackStart ();
		UpdateButtonState ();
	}

	public void UpdatePlaybackTime ()
	{
		float time = recorder.PlaybackGameTime ();
		int min = (int)time / 3600;
		int sec = ((int)time % 3600) / 60;
		hud.time.text = string.Format ("{0}:{1:00}", min, sec);
	}

	public override void Update ()
	{
		base.Update ();

		if (autoplayBack && Game.playbackModeActive) {
			// playbackTime counts unscaled seconds since the last frame step.
			playbackTime += Time.unscaledDeltaTime;
			float delay;
			// A true result from PlaybackGetDelayOfFrame ends playback here: a running recording
			// is finalised via Record, otherwise autoplay stops.
			if (recorder.PlaybackGetDelayOfFrame (out delay)) {
				if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording ())
					Record ();
				else
					PlaybackStop ();
				return;
			}
			else {
				const float PHYSICS_TIMESTEP = 1f / 60f;
				// ticks counts whole physics steps still to wait. At one or more it keeps waiting;
				// otherwise frames advance until it passes 0. Delay 0.02 with playbackTime 0.06
				// gives -2.4, cast to -2, so three frames advance; a remaining 0.01 gives 0 and
				// one frame.
				int ticks = (int)((delay - playbackTime) / PHYSICS_TIMESTEP);
				if (ticks < 1) {
					for (; ticks <= 0; ticks++) {
						if (recorder.PlaybackNext (true)) {
							if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording ())
								Record ();
							else
								PlaybackStop ();
							return;
						}
					}
					playbackTime = 0f;
					UpdatePlaybackTime ();
				}
				else
					return;
			}
		}

		// The slider's first persistent listener is switched off while its value is set from code,
		// so that listener doesn't fire, then it is switched back to RuntimeOnly.
		sliderPosition.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.Off);
		sliderPosition.value = recorder.PlaybackPosition ();
		sliderPosition.onValueChanged.SetPersistentListenerState (0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}

	public void LateUpdate ()
	{
		if (Game.playbackModeActive)
			recorder.PlaybackCurrentFrame ();
	}

	/// <summary>
	/// Transport buttons are disabled while recording, and the record button is disabled where
	/// recording isn't supported.
	/// </summary>
	public void UpdateButtonState ()
	{
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording ()) {
			buttonPlayPause.interactable = false;
			buttonPrev.interactable = false;
			buttonNext.interactable = false;
			buttonRewind.interactable = false;
			buttonRecord.image.sprite = imageRecordOn;
		} else {
			buttonPlayPause.interactable = true;
			buttonPrev.interactable = true;
			buttonNext.interactable = true;
			buttonRewind.interactable = true;
			buttonRecord.image.sprite = imageRecordOff;
			if (!GameEngineSingleton<GameEngineRecord>.Instance.IsRecordingSupported ())
				buttonRecord.interactable = false;
			else
				buttonRecord.interactable = true;
		}
		if (autoplayBack)
			buttonPlayPause.image.sprite = imagePause;
		else
			buttonPlayPause.image.sprite = imagePlay;
	}

	/// <summary>
	/// Stopping tags the recording with team names and scores and plays it back. Starting rewinds
	/// first if playback is already at its end, so the recording covers the replay from the start.
	/// </summary>
	public void Record ()
	{
		if (GameEngineSingleton<GameEngineRecord>.Instance.IsRecording ()) {
			PlaybackStop ();
			GameEngineSingleton<GameEngineRecord>.Instance.StopRecording ();
			Everyplay.SetMetadata("gamename", "Stickman Soccer 2016");
			Everyplay.SetMetadata("teamSelf", GameEngineSingleton<PlayerProfile>.Instance.selectedTeam1.nameTeam);
			Everyplay.SetMetadata("teamOther", GameEngineSingleton<PlayerProfile>.Instance.selectedTeam2.nameTeam);
			Everyplay.SetMetadata("scoreSelf", game.stat_score [1].ToString());
			Everyplay.SetMetadata("scoreOther", game.stat_score [2].ToString());
			GameEngineSingleton<GameEngineRecord>.Instance.PlayLastRecording ();
		}
		else {
			float delay;
			if (recorder.PlaybackGetDelayOfFrame (out delay))
				PlayRewind ();
			else
				PlaybackStart ();
			GameEngineSingleton<GameEngineRecord>.Instance.StartRecording ();
		}
		UpdateButtonState ();
	}

	/// <summary>
	/// Activates exactly one camera for a known name; any other string leaves all four off.
	/// </summary>
	public void OnCameraSelected (string camera)
	{
		cameraFollow.gameObject.SetActive (false);
		cameraGoalLeft.gameObject.SetActive (false);
		cameraGoalRight.gameObject.SetActive (false);
		cameraTop.gameObject.SetActive (false);
		if (camera == "Follow")
			cameraFollow.gameObject.SetActive (true);
		if (camera == "GoalLeft")
			cameraGoalLeft.gameObject.SetActive (true);
		if (camera == "GoalRight")
			cameraGoalRight.gameObject.SetActive (true);
		if (camera == "Top")
			cameraTop.gameObject.SetActive (true);
	}

	/// <summary>
	/// Closing goes through the HUD's record toggle.
	/// </summary>
	public void OnCloseClicked ()
	{
		hud.OnRecordClicked ();
	}
}
