// Video recording of the screen through the Everyplay plug-in; the plug-in's start and stop
// reach the menus through onRecordStarted and onRecordStopped.
public class GameEngineRecord : GameEngineSingleton<GameEngineRecord>
{
	/// <summary>
	/// Static, so menus can subscribe without the instance; they fire only after Awake below has
	/// hooked up the plug-in's events.
	/// </summary>
	public static event System.Action onRecordStarted;
	public static event System.Action onRecordStopped;

	void Awake()
	{
		Everyplay.RecordingStarted += OnRecordingStarted;
		Everyplay.RecordingStopped += OnRecordingStopped;
	}

	void OnRecordingStarted()
	{
		// An event with no subscribers is null, and invoking it would throw.
		if (onRecordStarted != null)
			onRecordStarted();
	}

	void OnRecordingStopped()
	{
		if (onRecordStopped != null)
			onRecordStopped();
	}

	public void StartRecording()
	{
		// The plug-in reports the actual start through RecordingStarted, which then raises
		// onRecordStarted.
		Everyplay.StartRecording();
	}

	public void StopRecording()
	{
		Everyplay.StopRecording();
	}

	public void PauseRecording()
	{
		Everyplay.PauseRecording();
	}

	public void ResumeRecording()
	{
		Everyplay.ResumeRecording();
	}

	public void PlayLastRecording()
	{
		Everyplay.PlayLastRecording();
	}

	public bool IsRecording()
	{
		return Everyplay.IsRecording();
	}

	public bool IsPaused()
	{
		return Everyplay.IsPaused();
	}

	public bool IsRecordingSupported()
	{
		return Everyplay.IsRecordingSupported();
	}
}
