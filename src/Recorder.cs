using UnityEngine;
using System.Collections.Generic;

// Records the registered objects into a ring buffer of Defs.recordFrames frames and plays them
// back. Game.Update calls Record (time, delta), Game.LateUpdate RecordNextFrame (poses, after the
// animation step). Playback index = slot; PlaybackNormalize puts the oldest frame in slot 0.
public class Recorder : MonoBehaviour
{
	List<RecordObject> objects = new List<RecordObject>();
	float[] gameTimes = new float[Defs.recordFrames];
	float[] deltaTimes = new float[Defs.recordFrames];
	List<KeyValuePair<AudioClip, float>>[] audioClips = new List<KeyValuePair<AudioClip, float>>[Defs.recordFrames];
	List<KeyValuePair<AudioClip, float>> pendingClips = new List<KeyValuePair<AudioClip, float>>();
	Dictionary<AudioClip, AudioSource> audioSources = new Dictionary<AudioClip, AudioSource>();
	int next;
	int size;
	int position;

	public void AddObject(Transform t, RecordObject.RecordFlags flags)
	{
		objects.Add(new RecordObject(t, flags, Defs.recordFrames + 1));
	}

	public void RecordAudioClip(AudioClip clip, float volume)
	{
		pendingClips.Add(new KeyValuePair<AudioClip, float>(clip, volume));
	}

	public void Record(float gameTime, float deltaTime)
	{
		gameTimes[next] = gameTime;
		deltaTimes[next] = deltaTime;
		audioClips[next] = pendingClips;
		pendingClips = new List<KeyValuePair<AudioClip, float>>();
	}

	public void RecordNextFrame()
	{
		foreach (RecordObject o in objects)
			o.Record(next);
		next = (next + 1) % Defs.recordFrames;
		if (size < Defs.recordFrames)
			size++;
	}

	public int RecordSize()
	{
		return size;
	}

	public void Reset()
	{
		next = 0;
		size = 0;
		pendingClips.Clear();
	}

	public void SaveObjects()
	{
		foreach (RecordObject o in objects)
			o.Record(Defs.recordFrames);
	}

	public void RestoreObjects()
	{
		foreach (RecordObject o in objects)
			o.Apply(Defs.recordFrames);
	}

	public static void Rotate<T>(T[] a, int by)
	{
		T[] copy = (T[])a.Clone();
		for (int i = 0; i < Defs.recordFrames; i++)
			a[i] = copy[(i + by) % Defs.recordFrames];
	}

	// Turns the ring so that the oldest frame is at index 0 and the newest at PlaybackSize.
	public void PlaybackNormalize()
	{
		int oldest = (next - size + Defs.recordFrames) % Defs.recordFrames;
		Rotate(gameTimes, oldest);
		Rotate(deltaTimes, oldest);
		Rotate(audioClips, oldest);
		foreach (RecordObject o in objects)
			o.Rotate(oldest);
		next = size % Defs.recordFrames;
	}

	int Slot(int index)
	{
		return Mathf.Clamp(index, 0, size - 1);
	}

	public int PlaybackSize()
	{
		return size - 1;
	}

	public float PlaybackGameTime(int index)
	{
		return gameTimes[Slot(index)];
	}

	public float PlaybackGameTime()
	{
		return PlaybackGameTime(position);
	}

	public int PlaybackPosition()
	{
		return position;
	}

	public void PlaybackCurrentFrame()
	{
		int slot = Slot(position);
		foreach (RecordObject o in objects)
			o.Apply(slot);
	}

	public void PlaybackSeek(int index)
	{
		position = Slot(index);
		PlaybackCurrentFrame();
	}

	public void PlaybackRewind()
	{
		PlaybackStopAllAudioClips();
		PlaybackSeek(0);
	}

	public void PlaybackPrev()
	{
		PlaybackSeek(position - 1);
	}

	// Steps one frame on, playing its clips when asked; true when the last frame was reached.
	public bool PlaybackNext(bool playAudio)
	{
		if (position >= size - 1)
			return true;
		PlaybackSeek(position + 1);
		if (playAudio)
		{
			foreach (KeyValuePair<AudioClip, float> c in audioClips[position])
			{
				AudioSource source;
				if (!audioSources.TryGetValue(c.Key, out source))
				{
					source = gameObject.AddComponent<AudioSource>();
					source.clip = c.Key;
					audioSources[c.Key] = source;
				}
				source.volume = c.Value;
				source.Play();
			}
		}
		return false;
	}

	// The time the next frame took when it was recorded; true when no frame is left.
	public bool PlaybackGetDelayOfFrame(out float delay)
	{
		delay = 0f;
		if (position >= size - 1)
			return true;
		delay = deltaTimes[position + 1];
		return false;
	}

	public void PlaybackStopAllAudioClips()
	{
		foreach (AudioSource source in audioSources.Values)
			source.Stop();
	}
}
