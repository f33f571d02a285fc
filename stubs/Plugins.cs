// Stand-in for the plug-ins the game calls (Photon, Prime31 Etcetera, the Adunion4Unity ad SDK, Everyplay): no network, no ads, requests logged.
using System;
using UnityEngine;

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {}
}

namespace Prime31 {
	public static class EtceteraAndroid {
		public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore) {
			Debug.Log("EtceteraAndroid.askForReview: " + title);
		}
		public static void askForReviewNow(string title, string message, bool isAmazonAppStore) {
			Debug.Log("EtceteraAndroid.askForReviewNow: " + title);
		}
		public static void resetAskForReview() { Debug.Log("EtceteraAndroid.resetAskForReview"); }
	}
}

// The ad SDK: every request is logged and no ad is shown.
public class Adunion4Unity {
	public static readonly Adunion4Unity Instance = new Adunion4Unity();
	public void ShowFullScreenAd(string slot) { Debug.Log("Adunion4Unity.ShowFullScreenAd " + slot + ": no ad here"); }
	public void ShowVideoAd(string slot) { Debug.Log("Adunion4Unity.ShowVideoAd " + slot + ": no ad here"); }
	public void ShowBanner(string slot) { Debug.Log("Adunion4Unity.ShowBanner " + slot + ": no ad here"); }
	public void CloseBanner() { Debug.Log("Adunion4Unity.CloseBanner"); }
	public void MoreGame() { Debug.Log("Adunion4Unity.MoreGame: no store here"); }
}

// Keeps the rewarded video's callback; the video never completes, so only a test's own call runs it.
public class AdVedioCallBack {
	public static readonly AdVedioCallBack Instance = new AdVedioCallBack();
	Action callback;
	public void SetCallback(Action callback) { this.callback = callback; }
	public void CompleteForTest() { Action c = callback; callback = null; if (c != null) c(); }
}

// Video recording: keeps the recording state, records nothing.
public static class Everyplay {
	public static event Action RecordingStarted, RecordingStopped;
	static bool recording, paused;

	public static void SetMetadata(string key, object value) { Debug.Log("Everyplay.SetMetadata " + key + " = " + value); }
	public static bool IsRecordingSupported() { return true; }
	public static bool IsRecording() { return recording; }
	public static bool IsPaused() { return paused; }
	public static void StartRecording() {
		recording = true; paused = false; Debug.Log("Everyplay.StartRecording");
		if (RecordingStarted != null) RecordingStarted();
	}
	public static void StopRecording() {
		recording = false; paused = false; Debug.Log("Everyplay.StopRecording");
		if (RecordingStopped != null) RecordingStopped();
	}
	public static void PauseRecording() { if (recording) paused = true; Debug.Log("Everyplay.PauseRecording"); }
	public static void ResumeRecording() { paused = false; Debug.Log("Everyplay.ResumeRecording"); }
	public static void PlayLastRecording() { Debug.Log("Everyplay.PlayLastRecording: nothing was filmed here"); }
}
