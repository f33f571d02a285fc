// Stand-in for the Unity engine's audio: silent sources and clips that keep their state.
namespace UnityEngine {

public class AudioClip : Object {}

public class AudioListener : Behaviour {
	public static float volume = 1f;
}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public float volume = 1f;
	public bool isPlaying { get; private set; }

	public void Play() { isPlaying = true; }
	public void PlayDelayed(float delay) { isPlaying = true; }
	public void Stop() { isPlaying = false; }
	public void PlayOneShot(AudioClip clip) {}
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) {}
}
}
