using UnityEngine;

// One transform the Recorder follows: its state per ring-buffer frame, plus a last slot that keeps
// the live state around a replay. The flags choose what a frame puts back.
public class RecordObject
{
	[System.Flags]
	public enum RecordFlags
	{
		RecordPosition = 1,
		RecordRotation = 2,
		RecordRotationY = 4,
		RecordScale = 8,
		// The marker's look: its SpriteRenderer's visibility and color, and its scale.
		RecordTargetPoint = 16,
		RecordDefaults = RecordPosition | RecordRotation
	}

	struct State
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;
		public bool visible;
		public Color color;
	}

	Transform transform;
	RecordFlags flags;
	SpriteRenderer sprite;
	State[] states;

	public RecordObject(Transform transform, RecordFlags flags, int slots)
	{
		this.transform = transform;
		this.flags = flags;
		if ((flags & RecordFlags.RecordTargetPoint) != 0)
			sprite = transform.GetComponent<SpriteRenderer>();
		states = new State[slots];
	}

	public void Record(int slot)
	{
		State s = new State();
		s.position = transform.position;
		s.rotation = transform.rotation;
		s.scale = transform.localScale;
		if (sprite != null)
		{
			s.visible = sprite.enabled;
			s.color = sprite.color;
		}
		states[slot] = s;
	}

	public void Rotate(int by)
	{
		Recorder.Rotate(states, by);
	}

	public void Apply(int slot)
	{
		State s = states[slot];
		if ((flags & RecordFlags.RecordPosition) != 0)
			transform.position = s.position;
		if ((flags & RecordFlags.RecordRotation) != 0)
			transform.rotation = s.rotation;
		else if ((flags & RecordFlags.RecordRotationY) != 0)
		{
			Vector3 e = transform.rotation.eulerAngles;
			transform.rotation = Quaternion.Euler(e.x, s.rotation.eulerAngles.y, e.z);
		}
		if ((flags & (RecordFlags.RecordScale | RecordFlags.RecordTargetPoint)) != 0)
			transform.localScale = s.scale;
		if (sprite != null)
		{
			sprite.enabled = s.visible;
			sprite.color = s.color;
		}
	}
}
