/*
 * Turns touch and gamepad input into per-player button and stick state that gameplay code polls
 * each frame. A Joypad component owns five JoypadData slots. Slot 0 is the local player and the
 * only slot wired to the on-screen controls, slots 1 to 3 are other players, and slot 4 is marked
 * for replay. Each Update advances slot 0, then the slots for the remaining profile players, then
 * slot 4. The Joypad properties and query methods forward to whichever slot currentJoypad selects,
 * so callers pick a player by setting that index first.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds one player's input state. Each button is an int counter: 0 when idle, PUSH_START (1) on
/// the frame a press is seen, counting up while held, and PUSH_END (-1) on release. UpdateData then
/// walks it through -2, -3 and -4 before it returns to 0, so ButtonPushEnd stays true for four
/// updates.
/// </summary>
public class JoypadData
{
	public int button1;
	public int button2;
	public Vector2 joy;
	/// <summary>
	/// Seconds the current press has lasted. It is zeroed when either button starts and grows by
	/// deltaTime once for each held button per update.
	/// </summary>
	public float buttonPressTime;
	public int indexPlayer; // -1 watching replay, 0 local player, 1-3 multiplayer
    /// <summary>
    /// Set when the current press came from a gamepad button and cleared by a touch press. Only
    /// gamepad-started presses are ended by the gamepad button being up, so a held touch isn't
    /// cancelled by an idle gamepad. One flag covers both buttons.
    /// </summary>
    bool pushStartWithJoypad;
	/// <summary>
	/// True while the stick was outside the dead zone on the last update. This lets the update
	/// after release still enter the stick branch and zero joy instead of keeping the last value.
	/// </summary>
	bool runWithJoypad;
	public Joypad joypadVisuals;
	public int lastButtonPushed;
	public float lastButtonPressTime;
	public float timeSinceLastButtonPushed;

	public JoypadData ()
	{
	}

	public void Reset ()
	{
		button1 = button2 = 0;
		joy.Set (0f, 0f);
		buttonPressTime = 0f;
		lastButtonPushed = 0;
		lastButtonPressTime = 0f;
		timeSinceLastButtonPushed = 0f;
	}

	/// <summary>
	/// Order matters here. The on-screen controls are synced first, then release tails are aged and
	/// held counters incremented, and only then is new input read. A value set this frame (1 or -1)
	/// is therefore seen unchanged by callers until the next update.
	/// </summary>
	public void UpdateData ()
	{
		GameEngineInput gameInput = GameEngineSingleton<GameEngineInput>.Instance;

		// Update controls
		if (joypadVisuals != null) {
			joypadVisuals.joyBack.SetActive (joypadVisuals.showControls);
			joypadVisuals.button1go.SetActive (joypadVisuals.showControls);
			joypadVisuals.button2go.SetActive (joypadVisuals.showControls);

			// Returning here skips the aging as well, so the counters and joy stay frozen while
			// input is ignored.
			if (joypadVisuals.ignoreInput)
				return;
		}

		// Update button reset
		if (button1 <= Joypad.PUSH_END)
			ButtonResetInternal (1);
		if (button2 <= Joypad.PUSH_END)
			ButtonResetInternal (2);
		if (button1 >= Joypad.PUSH_START) {
			button1++;
			buttonPressTime += Game.deltaTime;
		}
		if (button2 >= Joypad.PUSH_START) {
			button2++;
			buttonPressTime += Game.deltaTime;
		}

		// The replay slot gets only the aging above and reads no device input.
		if (indexPlayer == -1)
			return;

		// Get touch input
		if (joypadVisuals != null) {
			const bool inputSupportTouch = true;

			if (inputSupportTouch) {
				foreach (Touch touch in gameInput.touches)
					HandleTouchInput (touch.position, touch.phase);
			}
		}

		// Update controls with joypad
		if (Mathf.Abs (gameInput.GetAxis ("Move Horizontal", indexPlayer)) > 0.01f ||
		    Mathf.Abs (gameInput.GetAxis ("Move Vertical", indexPlayer)) > 0.01f ||
		    runWithJoypad
		) {
			// Values under 0.2 are snapped to 0 as a dead zone. An axis of 0.15 yields 0, while
			// 0.5 passes through unchanged.
			joy.x = gameInput.GetAxis ("Move Horizontal", indexPlayer);
			joy.y = gameInput.GetAxis ("Move Vertical", indexPlayer);
			if (Mathf.Abs (joy.x) < 0.2)
				joy.x = 0f;
			if (Mathf.Abs (joy.y) < 0.2)
				joy.y = 0f;
			runWithJoypad = joy.x != 0f || joy.y != 0f;

			if (joypadVisuals != null) {
				RectTransform backrt = joypadVisuals.joyBack.GetComponent<RectTransform> ();
				// scale is half the background width in screen pixels. Dividing by scaleFactor
				// again puts the knob in canvas units at up to 90% of that radius: joy.x 1 on a
				// 200-wide background moves it 90 units right of centre.
				float scale = backrt.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
				RectTransform frontrt = joypadVisuals.joyFront.GetComponent<RectTransform> ();
				frontrt.localPosition = new Vector3 (joy.x * scale * 0.9f / joypadVisuals.canvas.scaleFactor, joy.y * scale * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
			}
		}

		// Update buttons with joypad
		bool passButton = gameInput.GetButton ("Pass", indexPlayer);
		bool passButtonDown = gameInput.GetButtonDown ("Pass", indexPlayer);
		// A gamepad release ends only presses the gamepad started, and only while the counter is
		// positive. A new press is accepted only from idle 0, so a press during the negative
		// release tail isn't registered.
		if (!passButton && button1 > 0 && pushStartWithJoypad)
			button1 = Joypad.PUSH_END;
		else if (passButtonDown && button1 == 0) {
			button1 = Joypad.PUSH_START;
			pushStartWithJoypad = true;
		}

		bool shootButton = gameInput.GetButton ("Shoot", indexPlayer);
		bool shootButtonDown = gameInput.GetButtonDown ("Shoot", indexPlayer);
		if (!shootButton && button2 > 0 && pushStartWithJoypad)
			button2 = Joypad.PUSH_END;
		else if (shootButtonDown && button2 == 0) {
			button2 = Joypad.PUSH_START;
			pushStartWithJoypad = true;
		}

		if (button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START)
			buttonPressTime = 0f;

		// lastButtonPushed records only the release frame, where the value is exactly -1. Button 1
		// wins if both end together, and lastButtonPressTime copies the shared press time.
		timeSinceLastButtonPushed += Game.deltaTime;

		if (button1 == Joypad.PUSH_END) {
			lastButtonPushed = 1;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0f;
		} else if (button2 == Joypad.PUSH_END) {
			lastButtonPushed = 2;
			lastButtonPressTime = buttonPressTime;
			timeSinceLastButtonPushed = 0f;
		}
	}

	/// <summary>
	/// Maps one touch to the controls in screen pixels, origin bottom-left. Button 1 spans the
	/// right 40% of the width, from the bottom up to the top edge of button1go. Button 2 is an
	/// equal-height strip directly above it. A touch in neither strip but inside the lower-left 60%
	/// by 60% drives the stick.
	/// </summary>
	void HandleTouchInput (Vector2 touchPos, TouchPhase touchPhase)
	{
		RectTransform rt1 = joypadVisuals.button1go.GetComponent<RectTransform> ();
		float buttonWidth = Screen.width * 0.4f;
		float buttonHeight = rt1.position.y + rt1.rect.height * 0.5f * joypadVisuals.canvas.scaleFactor;
		Rect button1Rect = new Rect (Screen.width - buttonWidth, 0f, buttonWidth, buttonHeight);
		Rect button2Rect = new Rect (Screen.width - buttonWidth, buttonHeight, buttonWidth, buttonHeight);

		if (button1Rect.Contains (touchPos)) {
			if (touchPhase == TouchPhase.Began) {
				button1 = Joypad.PUSH_START;
				pushStartWithJoypad = false;
			} else if (touchPhase == TouchPhase.Ended)
				button1 = Joypad.PUSH_END;
		} else if (button2Rect.Contains (touchPos)) {
			if (touchPhase == TouchPhase.Began) {
				button2 = Joypad.PUSH_START;
				pushStartWithJoypad = false;
			} else if (touchPhase == TouchPhase.Ended)
				button2 = Joypad.PUSH_END;
		} else if (new Rect (0, 0, Screen.width * 0.6f, Screen.height * 0.6f).Contains (touchPos)) {
			RectTransform backrt = joypadVisuals.joyBack.GetComponent<RectTransform> ();
			float scale = backrt.rect.width * 0.5f * joypadVisuals.canvas.scaleFactor;
			// Is it a touch end?
			if (touchPhase == TouchPhase.Ended)
				joy.Set (0f, 0f);
			else {
				// Get the background center in screen space.
				Vector3 backPos = backrt.TransformPoint (0f, 0f, 0f);
				// The offset from the background centre is zeroed under 10 scaled pixels, scaled
				// linearly inside the background radius, and clamped to unit length beyond it.
				// With scale 100, an offset of (50,0) gives (0.5,0) and (250,0) gives (1,0).
				joy = touchPos - (Vector2)backPos;
				float mag = joy.magnitude;
				if (mag < 10f * joypadVisuals.canvas.scaleFactor)
					joy.Set (0f, 0f);
				else if (mag < scale) {
					joy.Set (joy.x / scale, joy.y / scale);
				} else
					joy.Set (joy.x / mag, joy.y / mag);
			}

			RectTransform frontrt = joypadVisuals.joyFront.GetComponent<RectTransform> ();
			frontrt.localPosition = new Vector3 (joy.x * scale * 0.9f / joypadVisuals.canvas.scaleFactor, joy.y * scale * 0.9f / joypadVisuals.canvas.scaleFactor, 0f);
		}
	}

	/// <summary>
	/// Steps a released counter down by one per update and then to 0. For example, -3 passes the
	/// &gt;= -3 test and becomes -4, while -4 fails it and becomes 0.
	/// </summary>
	void ButtonResetInternal (int button)
	{
		// this will reset the button after the the button push from from down
		// to up. this cannot be done in 1 tick.
		if (button == 1)
			button1 = button1 >= Joypad.PUSH_END - 2 ? button1 - 1 : 0;
		if (button == 2)
			button2 = button2 >= Joypad.PUSH_END - 2 ? button2 - 1 : 0;
	}

	/// <summary>
	/// Passing 0 clears both buttons. Any value other than 0, 1 or 2 leaves the counters alone, but
	/// the last-release fields are cleared in every case.
	/// </summary>
	public void ButtonReset (int button)
	{
		if (button == 1 || button == 0)
			button1 = 0;
		if (button == 2 || button == 0)
			button2 = 0;
		lastButtonPushed = 0;
		lastButtonPressTime = 0f;
		timeSinceLastButtonPushed = 0f;
	}

	/// <summary>
	/// The queries take 1 or 2 for one button, and any other value tests either button. ButtonPush
	/// is true from the press frame on, ButtonPushAfterStart only from the next update,
	/// ButtonPushStart only on the press frame, and ButtonPushEnd through the four-update release
	/// tail.
	/// </summary>
	public bool ButtonPush (int button)
	{
		return (button == 1) ? button1 >= Joypad.PUSH_START : ((button == 2) ? button2 >= Joypad.PUSH_START : button1 >= Joypad.PUSH_START || button2 >= Joypad.PUSH_START);
	}

	public bool ButtonPushAfterStart (int button)
	{
		return (button == 1) ? (button1 > Joypad.PUSH_START) : ((button == 2) ? button2 > Joypad.PUSH_START : button1 > Joypad.PUSH_START || button2 > Joypad.PUSH_START);
	}

	public bool ButtonPushStart (int button)
	{
		return (button == 1) ? button1 == Joypad.PUSH_START : ((button == 2) ? button2 == Joypad.PUSH_START : button1 == Joypad.PUSH_START || button2 == Joypad.PUSH_START);
	}

	public bool ButtonPushEnd (int button)
	{
		return (button == 1) ? button1 <= Joypad.PUSH_END : ((button == 2) ? button2 <= Joypad.PUSH_END : button1 <= Joypad.PUSH_END || button2 <= Joypad.PUSH_END);
	}
}



/// <summary>
/// The properties below read and write the slot chosen by currentJoypad, and the last three are
/// read-only.
/// </summary>
[RequireComponent(typeof(Canvas))]
public class Joypad : MonoBehaviour
{
	public int button1 {
		get { return data[currentJoypad].button1; }
		set { data[currentJoypad].button1 = value; }
	}

	public int button2 {
		get { return data[currentJoypad].button2; }
		set { data[currentJoypad].button2 = value; }
	}

	public Vector2 joy {
		get { return data[currentJoypad].joy; }
		set { data[currentJoypad].joy = value; }
	}

	public float buttonPressTime {
		get { return data[currentJoypad].buttonPressTime; }
		set { data[currentJoypad].buttonPressTime = value; }
	}

	public int lastButtonPushed { get { return data[currentJoypad].lastButtonPushed; } }

	public float lastButtonPressTime { get { return data[currentJoypad].lastButtonPressTime; } }

	public float timeSinceLastButtonPushed { get { return data[currentJoypad].timeSinceLastButtonPushed; } }

	/// <summary>
	/// The aging logic depends on PUSH_START being positive and PUSH_END negative.
	/// </summary>
	public const int PUSH_START = 1;
	public const int PUSH_END = -1;

	public Canvas canvas;
	public GameObject joyBack;
	public GameObject joyFront;
	public GameObject button1go;
	public GameObject button2go;

	public bool showControls;
	public bool ignoreInput;
	/// <summary>
	/// Index into data used by every property and single-slot query, so it must stay within 0 to 4.
	/// </summary>
	public int currentJoypad;
	public JoypadData[] data = new JoypadData[5];

	/// <summary>
	/// Controls are hidden in demo or replay. Otherwise the stored ShowControls flag decides,
	/// defaulting to whether the device has touch; MenuPause toggles the same key with the same
	/// default.
	/// </summary>
	public void UpdateControls ()
	{
		if (GameEngineSingleton<PlayerProfile>.Instance.demo || Game.playbackModeActive) {
			showControls = false;
			return;
		}

		showControls = GameEngineSingleton<GameEngineStorage>.Instance.plist.getBool ("ShowControls", GameEngineSingleton<GameEngineInput>.Instance.hasTouch);
	}

	/// <summary>
	/// The slots must exist before Reset, because Reset and the properties dereference
	/// data[currentJoypad]. Slot i gets indexPlayer i, then slot 4 is overridden to -1.
	/// </summary>
	void Awake ()
	{
		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

		for (int i = 0; i < 5; i++) {
			this.data [i] = new JoypadData ();
			this.data [i].indexPlayer = i;
			this.data [i].Reset ();
		}
		this.data [0].joypadVisuals = this;
		this.data [4].indexPlayer = -1;

		Reset ();
		UpdateControls ();
	}

	void Update ()
	{
		data [0].UpdateData ();
		// Slots 1 to 3 update only for players counted in the profile.
		for (int player = 1; player < GameEngineSingleton<PlayerProfile>.Instance.players; player++)
			data [player].UpdateData ();
		data [4].UpdateData (); // watching replay
	}

	public void Reset ()
	{
		data [currentJoypad].Reset ();
		ignoreInput = false;
	}

	/// <summary>
	/// With allJoypads set, slots 0 up to the profile's player count are cleared; slot 4 is skipped
	/// unless that count reaches it.
	/// </summary>
	public void ButtonReset (int button, bool allJoypads = false)
	{
		if (!allJoypads)
			data [currentJoypad].ButtonReset (button);
		else {
			for (int i = 0; i < GameEngineSingleton<PlayerProfile>.Instance.players; i++)
				data [i].ButtonReset (button);
		}
	}

	/// <summary>
	/// With anyJoypad set, it scans each active player's slot, optionally only those whose
	/// playersTeam entry matches onlyTeam, and returns true on the first press found.
	/// </summary>
	public bool ButtonPush (int button, bool anyJoypad = false, Game.Team onlyTeam = Game.Team.NotSet)
	{
		PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

		if (!anyJoypad)
			return data [currentJoypad].ButtonPush (button);

		for (int player = 0; player < playerProfile.players; player++) {
			if (onlyTeam == Game.Team.NotSet || playerProfile.playersTeam [player] == onlyTeam) {
				if (data [player].ButtonPush (button))
					return true;
			}
		}
		return false;
	}

	public bool ButtonPushAfterStart (int button)
	{
		return data [currentJoypad].ButtonPushAfterStart (button);
	}

	public bool ButtonPushStart (int button)
	{
		return data [currentJoypad].ButtonPushStart (button);
	}

	public bool ButtonPushEnd (int button)
	{
		return data [currentJoypad].ButtonPushEnd (button);
	}
}
