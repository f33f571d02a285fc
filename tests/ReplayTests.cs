/*
 * Drives the replay menu end to end through text commands passed to Do, with helpers inherited
 * from MatchPlay. The first test opens the replay from the HUD, then checks playback, the camera
 * switch and video capture, and that closing returns the live match unchanged. The second test
 * fills the recording buffer past its size and checks that replay positions match the frames
 * captured live.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReplayTests : MatchPlay
{
	[Fact]
	public void ReplayPlaysTheRecordedMatchRecordsAVideoAndClosesBackToTheLiveMatch()
	{
		QuickGame();
		KickOff();
		// The 120 played frames give the recorder something to replay and let the ball move away
		// from its first recorded spot.
		Do("frames 120");
		Hud hud = Find<Hud>("Hud");
		Assert.True(hud.buttonRecord.gameObject.activeSelf);
		Transform ball = Find<Ball>("Ball").transform;
		// The live ball position and clock are saved here because closing the replay must restore
		// both exactly.
		Vector3 live = ball.position;
		float time = Game.time;

		string open = Do("call Hud OnRecordClicked", "frames 2", "show");
		Assert.Contains("menu: MenuRecord", open);
		Assert.NotEqual(live, ball.position);
		Slider slider = Find<Slider>("sliderPosition");
		Assert.Equal(0f, slider.value);
		Do("call MenuRecord Play", "frames 30");
		// Playing advances the slider by one per frame, so 30 frames take it from 0 to 30.
		Assert.Equal(30f, slider.value);
		GameObject follow = GameObject.Find("Main Camera");
		Do("call MenuRecord OnCameraSelected Top");
		Assert.False(follow.activeSelf);
		Assert.NotNull(GameObject.Find("CameraTop"));

		// The first Record call starts capture and locks play/pause; the second stops it and plays
		// the recording back, which shows in the log.
		Do("call MenuRecord Record");
		Assert.True(Everyplay.IsRecording());
		Assert.False(Find<MenuRecord>("MenuRecord").buttonPlayPause.interactable);
		Do("call MenuRecord Record");
		Assert.False(Everyplay.IsRecording());
		Assert.Contains("Everyplay.PlayLastRecording", log.ToString());

		string back = Do("call MenuRecord OnCloseClicked", "show");
		Assert.Contains("menu: none", back);
		Assert.True(follow.activeSelf);
		Assert.Equal(live, ball.position);
		Assert.Equal(time, Game.time);
		Do("frames 60");
		// Sixty more frames must advance the clock, proving the live match resumed.
		Assert.True(Game.time > time);
	}

	// Once more frames were played than the buffer holds (Defs.recordFrames), the replay holds the
	// last ones, oldest first; seek, previous, next and rewind show the positions of those frames.
	[Fact]
	public void ReplayAfterTheBufferWrappedSeeksToTheFramesAsTheyWerePlayed()
	{
		Do("frames 60", "call MenuMain LoadDemo", "frames 2");
		Transform ball = Find<Ball>("Ball").transform;
		List<Vector3> played = new List<Vector3>();
		// Each entry holds the live ball position or game time of one frame, in the order played.
		List<float> times = new List<float>();
		// More than a buffer's worth of frames past a full buffer; a kick-off clears it and starts the count again.
		for (int over = 0; over < Defs.recordFrames + 150; over = Game.recorder.RecordSize() == Defs.recordFrames ? over + 1 : 0)
		{
			Do("frames 1");
			played.Add(ball.position);
			times.Add(Game.time);
		}
		// This is the index of the oldest frame still in the buffer.
		int first = played.Count - Defs.recordFrames;

		string open = Do("call Hud OnRecordClicked", "frames 2", "show");
		int t = (int)times[first];
		// For example, t = 7500 formats as "2:05".
		Assert.Contains(string.Format("labelTimeStart: {0}:{1:00}", t / 3600, t % 3600 / 60), open);
		Assert.Equal(played[first], ball.position);
		Slider slider = Find<Slider>("sliderPosition");
		Assert.Equal(Defs.recordFrames - 1, slider.maxValue);

		slider.value = 300;
		Assert.Equal(played[first + 300], ball.position);
		t = (int)times[first + 300];
		Assert.Contains(string.Format("Time: {0}:{1:00}", t / 3600, t % 3600 / 60), Do("show"));
		// Stepping back from 300 lands on 299; two steps forward then reach 301.
		Do("call MenuRecord PlaybackPrev");
		Assert.Equal(played[first + 299], ball.position);
		Do("call MenuRecord PlaybackNext", "call MenuRecord PlaybackNext");
		Assert.Equal(played[first + 301], ball.position);
		slider.value = Defs.recordFrames - 1;
		Assert.Equal(played[played.Count - 1], ball.position);
		Do("call MenuRecord PlayRewind");
		Assert.Equal(played[first], ball.position);
		Do("call MenuRecord OnCloseClicked");
	}
}
