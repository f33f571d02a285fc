/*
 * Drives a soccer ball on a Unity Rigidbody. The kick methods shotTo, passTo, passHigh and
 * passHeader turn a target point and a power into a launch velocity through setAcceleration, which
 * also clears the flight flags and refreshes a straight-line ground preview. FixedUpdate then
 * either carries the ball kinematically toward fixedPos or lets physics run with extra spin. It
 * also keeps the shadows under the ball and tints the trail by horizontal speed. Collisions play
 * sounds and set hitPole and bounce, which setAcceleration and reset clear again; during playback
 * FixedUpdate does nothing, and OnPlayback saves and restores the trail and kinematic state around
 * it.
 */
using UnityEngine;

public class Ball : MonoBehaviour {
	public const int PREV_STEPS = 60;

	private Rigidbody rigid_;
	public float speed;
	public float flyTime;
	/// <summary>
	/// Each setter rebuilds the whole position vector from the current values, so setting x keeps y
	/// and z as they are.
	/// </summary>
	public float x { get { return transform.position.x; } set { transform.position = new Vector3(value, transform.position.y, transform.position.z); } }
	public float y { get { return transform.position.y; } set { transform.position = new Vector3(transform.position.x, value, transform.position.z); } }
	public float z { get { return transform.position.z; } set { transform.position = new Vector3(transform.position.x, transform.position.y, value); } }
	/// <summary>
	/// These read and write rigid_.velocity components, not an acceleration, and need Awake to have
	/// assigned rigid_ first.
	/// </summary>
	public float accX { get { return rigid_.velocity.x; } set { rigid_.velocity = new Vector3(value, rigid_.velocity.y, rigid_.velocity.z); } }
	public float accY { get { return rigid_.velocity.y; } set { rigid_.velocity = new Vector3(rigid_.velocity.x, value, rigid_.velocity.z); } }
	public float accZ { get { return rigid_.velocity.z; } set { rigid_.velocity = new Vector3(rigid_.velocity.x, rigid_.velocity.y, value); } }

	/// <summary>
	/// While this is not Vector3.zero, FixedUpdate holds the ball kinematically at this point; zero
	/// is the marker for a free ball.
	/// </summary>
	public Vector3 fixedPos;
	public float fixedHeight;

	public Vector3 pos3dPrev;
	public Vector3 dir;
	public bool hitPole, bounce;

	public Vector2 accPrev;

	public Transform shadow1;
	public Transform shadow2;
	public Transform landspot;

	/// <summary>
	/// Horizontal speed above this value turns the trail reddish in FixedUpdate.
	/// </summary>
	public const float HardShot = 50.0f;
	private Color trailTargetColor;

	private Game game;
	private PlayerProfile pp;
	private Quaternion shadowRot1;
	private Quaternion shadowRot2;
	private Quaternion landspotRot;
	
	// prevision
	public Vector3[] preview;
	
	private ParticleSystem grasParticle;

	[Header("Audio Clips")]
	public AudioClip audioClipBallKick;
	public AudioClip audioClipBallBounce;
	public AudioClip audioClipBallPole;
	public AudioClip audioClipBallNet;
	public AudioClip audioClipBallStop;

	private bool playbackTrailWasEnabled;
	private bool playbackWasKinematic;

	void Awake () {
		// doPreviews fills one entry per step, so the array length must stay PREV_STEPS.
		preview = new Vector3[PREV_STEPS];

		game = GameObject.Find("Game").GetComponent<Game>();
		pp = GameEngineSingleton<PlayerProfile>.Instance;

		rigid_ = GetComponent<Rigidbody>();
		// Lets the torque impulses from FixedUpdate spin the ball up to 20 rad/s.
		rigid_.maxAngularVelocity = 20;

		// FixedUpdate reapplies these starting rotations every step, so the shadows keep their
		// orientation while the ball itself rotates.
		shadowRot1 = shadow1.rotation;
		shadowRot2 = shadow2.rotation;
		landspotRot = landspot.rotation;

		grasParticle = GameObject.Find("GrasParticle").GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Places and stops the ball and clears fixedPos, so the next FixedUpdate treats it as free;
	/// isKinematic is left as it was.
	/// </summary>
	public void reset(float px, float py, float pz) {
		flyTime = 0.0f;
		hitPole = false;
		bounce = false;

		transform.position = new Vector3(px, py, pz);
		rigid_.velocity = Vector3.zero;
		rigid_.angularVelocity = Vector3.zero;
		trailTargetColor = Color.white;
		fixedPos = Vector3.zero;
		speed = 0;
	}

	/// <summary>
	/// Sets the velocity directly rather than adding a force, releases any hold and restarts
	/// flyTime, which OnCollisionEnter uses to ignore ground contact in the first 0.1 s.
	/// </summary>
	public void setAcceleration(float accX, float accY, float accZ) {
		flyTime = 0;
		hitPole = false;
		bounce = false;
		fixedPos = Vector3.zero;
		rigid_.isKinematic = false;
		rigid_.velocity = new Vector3(accX, accY, accZ);
		doPreviews();
	}

	public void shotTo(float xx, float zz, float power, bool header=false, bool overGoal = false) {
		// Example: power 1 gives 30 horizontal speed; vertical speed is 15 for a ground shot or 0
		// for a header, plus 10 when overGoal.
		power *= 30;

		dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);

		// If the target is straight below the ball, dir stays zero after Normalize and only the
		// vertical speed remains.
		dir.Normalize();

		setAcceleration(dir.x * power, (header ? 0 : 15) + (overGoal ? 10 : 0), dir.z * power);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, power);
	}

	public void passTo(float xx, float zz, float power, bool toHead=false, bool playSound = true) {
		dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);

		float dist = Mathf.Clamp(dir.magnitude, 0, 25);
		// Example: power 1 gives -7 + 12 = 5 as the base lift, and low power clamps it to 0.
		float height = Mathf.Clamp(-7 + (power * 12), 0, 15);

		if (dist > 15)
			height += Mathf.Clamp(dist - 15, 0, 15);
		if (toHead)
			height += 8;

		// Worked case: target 20 away, power 1, not to head: height becomes 5 + 5 = 10 and power
		// becomes 20 + 18 - 7.5 = 30.5, so more lift costs horizontal speed.
		power = power * 20 + dist * 0.9f - height * 0.75f;

		dir.Normalize();

		setAcceleration(dir.x * power, height, dir.z * power);

		if (playSound) {
			Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
		}
	}

	public void passHigh(float xx, float zz, float power) {
		dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);

		dir.Normalize();

		// Example: power 1 gives 18 horizontal and 28 vertical speed.
		setAcceleration(dir.x * power * 18, 25 + (power * 3), dir.z * power * 18);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
	}

	public void passHeader(float xx, float zz) {
		dir = new Vector3(xx - transform.position.x, 0, zz - transform.position.z);

		float dist = dir.magnitude;

		dir.Normalize();

		// Example: a target 10 away gives power 12.5 and vertical speed 25; distances under about
		// 2.9 still get the minimum of 5.
		float power = Mathf.Clamp(dist * 1.05f + 2, 5, 35);

		setAcceleration(dir.x * power, 24 + dist*0.1f, dir.z * power);

		Game.PlayRecordableAudioClip(audioClipBallKick, Vector3.zero, 0.25f);
	}

	void FixedUpdate() {
		// no physics calculations during playback
		if (Game.playbackModeActive)
			return;

		// Uses the game's own delta time, so a paused or scaled game also scales flyTime.
		flyTime += Game.deltaTime;
		if (fixedPos != Vector3.zero) {
			rigid_.isKinematic = true;

			float maxSpeed = 0.2f;
			// Height moves 0.2 per step toward fixedHeight and stops within 0.2 of it; from 0
			// toward 1 it goes 0.2, 0.4, 0.6, 0.8 and stays at 0.8.
			if (fixedPos.y < fixedHeight-maxSpeed) fixedPos.y += maxSpeed;
			else if (fixedPos.y > fixedHeight+maxSpeed) fixedPos.y -= maxSpeed;

			transform.position = fixedPos;

			// The movement since the previous step, from pos3dPrev, sets dir and rolls the ball
			// visually, because a kinematic body gets no physical spin.
			float moveX = fixedPos.x - pos3dPrev.x;
			float moveZ = fixedPos.z - pos3dPrev.z;
			dir = new Vector3(moveX, 0, moveZ);
			dir.Normalize();
			transform.Rotate(moveZ * 150, 0, -moveX * 150);
		} else {
			// Returns the body to physics once fixedPos has been cleared.
			if (rigid_.isKinematic) rigid_.isKinematic = false;

			// speed here is still the value from the previous step, since it is recomputed below.
			if (speed > 15) {
				rigid_.AddTorque(accZ * 5 * (speed - 3), 0, -accX * 5 * (speed - 3), ForceMode.Impulse);
			}
			// The ground is treated as y = 0, and the ball is pushed back up if it sinks below it.
			if (transform.position.y < 0)
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);	// boden, hard coded :)
		}

		shadow1.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
		shadow2.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
		
		shadow1.rotation = shadowRot1;
		shadow2.rotation = shadowRot2;

		// speed check
		Vector2 horizontalVelocity = new Vector2(rigid_.velocity.x, rigid_.velocity.z);
		// Only horizontal velocity counts, so a ball falling straight down has speed 0.
		speed = horizontalVelocity.magnitude;
		if (speed > HardShot)
			trailTargetColor = new Color(0.9f, 0.3f, 0.3f);
		else
			trailTargetColor = Color.white;

		// trail
		TrailRenderer tr = GetComponent<TrailRenderer>();
		// Moves the trail color 8% per step toward the target color, so color changes fade in.
		Color col = Color.Lerp(tr.material.color, trailTargetColor, 0.08f);
		// The trail is hidden once game.out_ is set and game.timer passes 0.75; otherwise alpha is
		// 0 up to speed 2 and reaches full at speed 22.
		if (game.out_ != 0 && game.timer > 0.75f) {
			tr.material.color = new Color(col.r, col.g, col.b, 0);
		} else {
			tr.material.color = new Color(col.r, col.g, col.b, Mathf.Clamp01(speed * 0.05f - 0.1f));
		}

		// prevision
		doPreviews();

		// Stored last, so the next step's rolling motion and the bounce damping in
		// OnCollisionEnter see this step's values.
		pos3dPrev = transform.position;
		accPrev = new Vector2(accX, accZ);
	}

	void OnCollisionEnter(Collision other) {
		if (other.gameObject.name.StartsWith("Pole")) {
			Game.PlayRecordableAudioClip(audioClipBallPole, Vector3.zero, Mathf.Clamp01(speed * 0.1f));	// 1pol aufprall
			hitPole = true;
		} else if (flyTime > 0.1f && Mathf.Abs(rigid_.velocity.y) > 5 && other.gameObject.name == "LawnPhysic") {
			Game.PlayRecordableAudioClip(audioClipBallBounce, Vector3.zero, Mathf.Clamp01(Mathf.Abs(rigid_.velocity.y) * 0.1f));		// 1aufsetzen

			bounce = true;
			// On fast bounces the horizontal velocity is set to 60% of the previous step's value,
			// not the velocity after the contact.
			if (speed > 10) {
				grasParticle.transform.position = new Vector3(transform.position.x, 0, transform.position.z);
				grasParticle.transform.rotation = Quaternion.Euler(300, 0, 0);
				grasParticle.Play();
                accX = accPrev.x * 0.6F;
                accZ = accPrev.y * 0.6F;
			}
		} else if (other.gameObject.name.StartsWith("NetBack")) {
			Game.PlayRecordableAudioClip(audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed * 0.05f));	// 1net front

			// Expects the NetBack object's parent to carry a Goal component.
			other.gameObject.transform.parent.GetComponent<Goal>().NetHit(this);
		} else if (other.gameObject.name == "Net") {
			Game.PlayRecordableAudioClip(audioClipBallNet, Vector3.zero, Mathf.Clamp01(speed * 0.1f));	// 1net back
		}
	}

	/// <summary>
	/// Projects a straight ground line along the current horizontal velocity with no gravity or
	/// drag; each step adds velocity/60, so the last entry lies 59/60 of one second's travel ahead.
	/// </summary>
	void doPreviews() {
		// prevision
		preview[0] = new Vector3(x, 0, z);
		float xx = accX / PREV_STEPS;
		float zz = accZ / PREV_STEPS;
		for (int j = 1; j < PREV_STEPS; j++) {
			preview[j] = preview[j - 1] + new Vector3(xx, 0, zz);
		}
	}

	void OnDrawGizmos () {
	}

	/// <summary>
	/// Calls must pair true with false; a second true call would overwrite the saved trail and
	/// kinematic state.
	/// </summary>
	public void OnPlayback(bool playbackMode) {
		if (playbackMode) {
			playbackTrailWasEnabled = GetComponent<TrailRenderer> ().enabled;
			playbackWasKinematic = GetComponent<Rigidbody> ().isKinematic;
			GetComponent<TrailRenderer> ().enabled = false;
			GetComponent<Rigidbody> ().isKinematic = true;
		} else {
			GetComponent<TrailRenderer> ().enabled = playbackTrailWasEnabled;
			GetComponent<Rigidbody> ().isKinematic = playbackWasKinematic;
		}
	}

	public void DisableBallKinematic() {
	}
}
