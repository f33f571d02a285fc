using UnityEngine;

/// <summary>
/// Background music, click and one-shot sounds. muteAllAudio is kept in storage: muted means all
/// audio is silent and no music is started.
/// </summary>
[Prefab]
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
	public AudioClip audioClipBackground;
	public AudioClip audioClipClick;
	public AudioSource audioSourceBackground;
	public AudioListener audioListener;
	private AudioSource audioSourceEffects;

	void Awake()
	{
		audioSourceBackground = gameObject.AddComponent<AudioSource>();
		audioSourceBackground.clip = audioClipBackground;
		audioSourceEffects = gameObject.AddComponent<AudioSource>();
		AudioListener.volume = muteAllAudio ? 0f : 1f;
	}

	public bool muteAllAudio
	{
		get
		{
			return GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool("MuteAllAudio", false);
		}
		set
		{
			GameEngineSingleton<GameEngineStorage>.Instance.plist.setBool("MuteAllAudio", value);
			GameEngineSingleton<GameEngineStorage>.Instance.Save();
			AudioListener.volume = value ? 0f : 1f;
		}
	}

	public void PlayBackgroundMusic()
	{
		if(!muteAllAudio)
		{
			audioSourceBackground.Play();
		}
	}

	public void StopBackgroundMusic()
	{
		audioSourceBackground.Stop();
	}

	// vibrate: devices here have no vibration, only the sound plays.
	public void Click(bool vibrate = true)
	{
		PlayOneShot(audioClipClick);
	}

	public void PlayOneShot(AudioClip clip)
	{
		if(!muteAllAudio)
		{
			audioSourceEffects.PlayOneShot(clip);
		}
	}
}
