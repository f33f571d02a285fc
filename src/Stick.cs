/*
 * Drives one footballer, either a field player or a goalkeeper, on each physics step. It clamps
 * the stick's logical position to the pitch, moves the transform, turns the rig gradually toward a
 * target angle, advances the active action and draws the shadow and control arrow. The do* methods
 * start actions: each clears every action counter and the timer through resetStats, sets its own
 * counter and switches the Animator state. Anim then advances that counter with timer each step
 * and returns to standing when the matching clip ends. The role setter keeps one of four character
 * rigs, destroys the others and recolors the one it keeps from the team profile.
 */
using UnityEngine;

public class Stick : MonoBehaviour {
	
	[Header("Assembling")]
	public GameEngineAnimatedCharacter animatedCharacterPlayer;		// set in inspector
	public GameEngineAnimatedCharacter animatedCharacterGoalie;		// set in inspector
	public GameEngineAnimatedCharacter animatedCharacterPlayerGirl;	// set in inspector
	public GameEngineAnimatedCharacter animatedCharacterGoalieGirl;	// set in inspector

	// set these in inspector
	public Transform visualParts;
	public Transform shadow1;
	public Transform shadow2;
	public Transform control;
	public Transform arrow;
	public Transform bodyCollider;
	
	// set at Awake
	protected SpriteRenderer spriteRendererArrow;
	protected SpriteRenderer spriteRendererControl;
	protected Animator animator;
	/// <summary>
	/// The rig currently driven by the Animator, Anim and Rotations; the role setter replaces the
	/// Awake default.
	/// </summary>
	[HideInInspector] public GameEngineAnimatedCharacter animatedCharacter;

	[Header("Configuration")]
	public int KI;
	public Game.Team team;				// Team1 or Team2

	[HideInInspector] public bool playbackAnimatorWasEnabled;

	Game.Role _role;					// Goal or Player
	public Game.Role role {
		get	{ return _role; }
		set {
			// Needs team to be set first, because team chooses both the selected team and the
			// teamColors entry. The Animator is disabled while its avatar is swapped, then
			// re-enabled and rebound so it binds to the bones of the rig that is kept.
			animator.enabled = false;

			TeamDefinition td = null;
			int colorIndex = 0;
			PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;
			if (team == Game.Team.Team1) {
				td = playerProfile.selectedTeam1;
				colorIndex = playerProfile.teamColors[0];
			} else {
				td = playerProfile.selectedTeam2;
				colorIndex = playerProfile.teamColors[1];
			}

			// animation type
			if (value == Game.Role.Goal) {
				if (td.isWoman) {
					animatedCharacter = animatedCharacterGoalieGirl;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				} else {
					animatedCharacter = animatedCharacterGoalie;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
				}
			} else {
				if (td.isWoman) {
					animatedCharacter = animatedCharacterPlayerGirl;
					DestroyImmediate(animatedCharacterPlayer.gameObject);
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				} else {
					animatedCharacter = animatedCharacterPlayer;
					DestroyImmediate(animatedCharacterGoalieGirl.gameObject);
					DestroyImmediate(animatedCharacterPlayerGirl.gameObject);
					DestroyImmediate(animatedCharacterGoalie.gameObject);
				}
			}

			// set character
			animator.avatar = animatedCharacter.avatar;
			animator.enabled = true;
			animator.Rebind();
			
			// is woman?
			isWoman = td.isWoman;

			_role = value;

			// change color 
			Color pants = Color.black, shirt = Color.black, socks = Color.black;
			// Indices 0 and 1 use the team's two stored kits and 2 and 3 use computed
			// alternatives; any other index leaves pants, shirt and socks black.
			if (colorIndex == 0) {
				pants = td.colPants1;
				shirt = td.colShirt1;
				socks = td.colSocks1;					
			}
			else if (colorIndex == 1) {
				pants = td.colPants2;
				shirt = td.colShirt2;
				socks = td.colSocks2;					
			}
			else if (colorIndex == 2) {
				td.CalcAlternativeColor1(out pants, out shirt, out socks);
			}
			else if (colorIndex == 3) {
				td.CalcAlternativeColor2(out pants, out shirt, out socks);
			}
			// role reads _role, which is already assigned above, so the goalie flag reflects the
			// new value.
			ChangeCharacterColor.SetColor(animatedCharacter, pants, shirt, socks, role == Game.Role.Goal);
		}
	}

	[Header("State")]
	public float speed;
	public bool active;
	public bool isWoman;
	/// <summary>
	/// Makes Anim pick the Walk animation and the 0.1 speed factor instead of 0.18, unless dontWalk
	/// is also set.
	/// </summary>
	public bool dontRun;				// just do 30% speed
	/// <summary>
	/// When set, Anim treats the target as reached and the stick stands or stops.
	/// </summary>
	public bool dontMove;
	/// <summary>
	/// Forces running even when defend or dontRun would choose walking.
	/// </summary>
	public bool dontWalk;
	/// <summary>
	/// While set, SetRot3d ignores new targets and rot3d keeps its value.
	/// </summary>
	public bool rotationFixed;
	
	// position
	public Vector3 basePos;
	/// <summary>
	/// Logical position: Anim and the do* methods write it, and Position copies it to the transform
	/// on the next step.
	/// </summary>
	public Vector3 pos3d;
	public Vector3 runTo;
	/// <summary>
	/// x holds the world X direction and y holds the world Z direction, normalized.
	/// </summary>
	public Vector2 runDir;
	public Vector3 posShadow;
	public float rot3d;					// target angle of the player
	public float rot3dnow;				// currently shown angle, turns towards rot3d
	/// <summary>
	/// Degrees per fixed step that rot3dnow moves toward rot3d; doStand sets it to 10.
	/// </summary>
	public float rot3dspeed;
	/// <summary>
	/// World units per fixed step added along runDir.
	/// </summary>
	public float curSpeed;
	public float interceptCnt;
	
	// situation of character
	public float defend;
	/// <summary>
	/// Action counters: zero is idle and nonzero is active, and several use values 1 and 2 as
	/// phases. Anim checks them in a fixed order (faint, trip, slide, goaljump, standup, receive,
	/// kick, pass, chearJump, dance, throwin, waitMs), so only the first active one runs.
	/// </summary>
	public int run;
	public int faint;
	public int standup;
	public int chearJump;
	public int dance;
	/// <summary>
	/// Compared with timer * 100, so a value of 50 pauses until timer passes 0.5.
	/// </summary>
	public int waitMs;
	public int trip;
	public int goaljump;
	public int pass;
	public int kick;
	public int throwin;
	public int slide;
	public int receive;
	public int jump;
	public int chear;
	public bool holdingBall;
	
	// timers
	public float timer;
	public float timerEvalRun;
	/// <summary>
	/// Never reset here; drives the pulsing alpha of the pass-target marker.
	/// </summary>
	public float life;
	public Vector3 basePosOrg;
	/// <summary>
	/// Peak height of the dive arc, set by doGoalJump.
	/// </summary>
	public float goaljumpHeight;		// [0.0, 2.25]
	
	// more reference
	Ball ball;
	Game game;
	ParticleSystem grasParticleRun;
	string gizmo;
	Vector3 scaleArrow;
	Joypad joypad;
	/// <summary>
	/// Raised in OnCollisionEnter and lowered in OnCollisionExit; while it is nonzero, Position
	/// follows the Rigidbody for X and Z.
	/// </summary>
	int colliding;		// how many elements is the player colliding with
	
	[Header("Audio Clips")]
	public AudioClip audioClipGrunt1;
	public AudioClip audioClipGrunt2;
	public AudioClip audioClipGrunt3;
	public AudioClip audioClipPain;
	public AudioClip audioClipGrunt1girl;
	public AudioClip audioClipGrunt2girl;
	public AudioClip audioClipGrunt3girl;
	public AudioClip audioClipPaingirl;

	// Animation States
	public enum AnimationState {
		Unknown   = -1,
		Stand     =  0,
		Run       =  1,
		Walk      =  2,
		Kick      =  3,
		Header    =  4,
		ThrowIn   =  5,
		StandUp   =  6,
		Tackle    =  7,
		Stumble   =  8,
		BodyBlock =  9,
		Slide     = 10,
		ChearJump = 11,
		Dance     = 12,
	};
	/// <summary>
	/// Last state requested through SetAnimationState; it is Unknown after Awake, so the first
	/// request always goes through.
	/// </summary>
	public AnimationState animationState;
	
	/// <summary>
	/// Needs scene objects named "Ball" and "Game". The body collider starts off, so the Rigidbody
	/// starts kinematic.
	/// </summary>
	void Awake () {
		animatedCharacter = animatedCharacterPlayer;
		animator = GetComponent<Animator>();
		animationState = AnimationState.Unknown;
		spriteRendererArrow = arrow.GetComponent<SpriteRenderer>();
		spriteRendererControl = control.GetComponent<SpriteRenderer>();
		ball = GameObject.Find("Ball").GetComponent<Ball>();
		game = GameObject.Find("Game").GetComponent<Game>();
		grasParticleRun = visualParts.FindChild("GrasParticleRun").GetComponent<ParticleSystem>();
		SetBodyColliderActive( false );
	}
	
	// Use this for initialization
	void Start () {
		basePosOrg = basePos;
		
		// scales of the arrow
        scaleArrow = arrow.transform.localScale;
        
        // joypads
        joypad = game.joypad;
	}
	
	/// <summary>
	/// True in both faint phases, the whole span in which the ragdoll owns the body.
	/// </summary>
	public bool isPhysics() {
		return faint != 0;
	}
	
	public bool IsConcentrated() {
		return game.isGameRunning;
	}
	
	public void FixedUpdate () {

		// Timers keep advancing in playback mode; only the simulation steps below are skipped.
		this.timer += Game.deltaTime;
		this.timerEvalRun += Game.deltaTime;
		this.life += Game.deltaTime;
		
		if (!Game.playbackModeActive) {
			// Position applies the pos3d that Anim produced on the previous step, so movement
			// computed now reaches the transform on the next step.
			Player();
			Position();
			Rotations();
			Anim();
			LookAt();
			DrawShadowsArrows();
		}
	}
	
	public void Player() {
		
		// remove every boundaries outside field
        pos3d.x = Mathf.Clamp(pos3d.x, -Game.MAXX, Game.MAXX);
        runTo.x = Mathf.Clamp(runTo.x, -Game.MAXX, Game.MAXX);
        if (role == Game.Role.Goal) {
            runTo.x = Mathf.Clamp(runTo.x, -44.325f, 44.325f);		// (53-7.32-1.355)
        }
		if (game.start != 0 && game.end == 0) {
            pos3d.z = Mathf.Clamp(pos3d.z , -Game.MAXZ, Game.MAXZ);
            runTo.z = Mathf.Clamp(runTo.z , -Game.MAXZ, Game.MAXZ);
        }
	}
	
	// all player's position settings	
	public void Position() {
		
		if (!animatedCharacter.isRagdoll) {

			// Without contacts the transform is placed directly at pos3d. Otherwise physics
			// resolves X and Z, and only the height is forced.
			if (colliding == 0) {
				transform.position = pos3d;
			} else {
				// don't force cooliding players above ground!
				transform.position = new Vector3(transform.position.x, pos3d.y, transform.position.z);

				// update my data together with collided X/Z
				pos3d = new Vector3(GetComponent<Rigidbody>().position.x, pos3d.y, GetComponent<Rigidbody>().position.z);
				
				// update runDir!
				GetComponent<Rigidbody>().velocity = new Vector3(runDir.x * 10, 0, runDir.y * 10);

				// if I have the ball: update target!
				bool hasControl = game.HasCtrl(this.KI, true);
				// update so player stops at hit!
				if (hasControl) {
					// player is allowed to update runTo, as the joystick IS pressed
					if (joypad.joy.x == 0f) {
						// runTo is replaced only when both stick axes are exactly zero; the stick
						// then stops where the collision left it.
						if (joypad.joy.y == 0f) {
							runTo = pos3d;
						}
					}
				}
			}
		} else {
			// During the ragdoll pos3d follows the pelvis, so the shadow and a later stand-up
			// start where the body lies.
			pos3d = animatedCharacter.bodyPelvis.position;
		}
	}
	
	// all 3d settings of sprite
	public void Rotations() {
		
		// avoid "overlap", keep angles < 180
		while(Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow > 0 ) rot3dnow -= 360f;
		while(Mathf.Abs(rot3dnow - rot3d) > 180f && rot3dnow < 0 ) rot3dnow += 360f;
		
		// animated rotation
		if (Mathf.Abs(rot3dnow - rot3d) >= rot3dspeed ) {
			rot3dnow += (rot3dnow < rot3d ? rot3dspeed : -rot3dspeed);
		} else {
			rot3dnow = rot3d;
		}
		
		if (!animatedCharacter.isRagdoll) {
			// The rig faces rot3dnow + 90 around Y; doStandUp undoes this offset with -90.
			animatedCharacter.transform.rotation = Quaternion.Euler(0f, rot3dnow + 90f, 0f);
		}
	}
	
	// rotations
	public void LookAt() {

		this.runTo.y = 0.0f;
		
		// During faint, stand-up, cheer jump, trip and slide the angle target is left alone, so
		// the body keeps its heading.
		if( isPhysics() || this.standup != 0 || this.chearJump != 0 || this.trip != 0 || this.slide != 0 ) {
			return;
		}
		
		// look at target?
		Vector3 lookAt = ball.transform.position;
		
		// but if there's a special action
		if (goaljump != 0) {
			// A goal dive faces the origin and a dance faces (0, 0, -100).
			lookAt.Set(0, 0, 0);
		} else if (dance != 0) {
			lookAt.Set(0, 0, -100);
		} else if (run != 0 || throwin != 0 || isPhysics()) {
			// While running or throwing in, the stick faces runTo; with a nonzero defend it keeps
			// facing the ball while moving.
			if (defend == 0f) {
				lookAt.Set(runTo.x, 0, runTo.z);
			}
		}
		
		this.SetRot3d(lookAt);
		
	}
	
	public void SetRot3d(Vector3 lookAt) {
		if (this.rotationFixed) {
			return;
		}
		
		// -57.29578 is minus the radians-to-degrees factor. A target along +X gives 0. A target
		// along +Z gives -90, which the +90 in Rotations turns into Euler Y 0, Unity's +Z facing.
		this.rot3d = -57.29578f * Mathf.Atan2(lookAt.z - this.pos3d.z, lookAt.x - this.pos3d.x);
	}
	
	// animate arrow and shadow
	public void DrawShadowsArrows() {
		
		// draw shadows
		posShadow = pos3d;
        // A Y of 0.01 keeps the shadows, marker and arrow just above the ground while the body
        // jumps.
        posShadow.y = 0.01f;
        visualParts.position = posShadow;
        
        PlayerProfile playerProfile = GameEngineSingleton<PlayerProfile>.Instance;

		// draw arrow
        bool hasControl = game.HasCtrl(this.KI, true);
		// The marker shows only outside demo and auto-run, with no match end or goal pending, and
		// only for the controlled stick or the current pass target.
		spriteRendererControl.enabled =
				!playerProfile.demo &&
				!playerProfile.autoRun &&
				game.endMatch == 0 && game.goal == 0 &&
				(hasControl || this.KI == game.passTarget);
		spriteRendererArrow.enabled = spriteRendererControl.enabled && hasControl;

        // override color if many players
        if (playerProfile.players > 1 && hasControl) {
	       	// Each joypad index from 0 to 3 gets its own color; any other index keeps the previous
	       	// color.
	       	if (joypad.currentJoypad == 0) {
				spriteRendererArrow.color = Color.red;
				spriteRendererControl.color = Color.red;
		       	}
	       	if (joypad.currentJoypad == 1) {
				spriteRendererArrow.color = Color.blue;
				spriteRendererControl.color = Color.blue;
				}
	       	if (joypad.currentJoypad == 2) {
				spriteRendererArrow.color = Color.green;
				spriteRendererControl.color = Color.green;
	    		}
		    if (joypad.currentJoypad == 3) {
				spriteRendererArrow.color = Color.yellow;
				spriteRendererControl.color = Color.yellow;
		        }
        } else {
			spriteRendererArrow.color = Color.white;
			spriteRendererControl.color = Color.white;
        }
        
        // during kickoff, only marked player should show blue controll-selection
        if (game.kickoff != 0) {
			if (this.KI == game.passTarget && playerProfile.players == 1) {
				spriteRendererControl.enabled = false;
			}
			spriteRendererArrow.enabled = false;
        }
		
		if (spriteRendererControl.enabled )
		{
			if (this.KI == game.passTarget) {
		    	// The pass target's alpha swings between 0 and 0.8 at 20 radians per second of
		    	// life; other markers stay at 0.4.
		    	spriteRendererControl.color = new Color(spriteRendererControl.color.r, spriteRendererControl.color.g, spriteRendererControl.color.b, 0.4f + Mathf.Sin(life * 20) * 0.4f);
			} else {
		    	spriteRendererControl.color = new Color(spriteRendererControl.color.r, spriteRendererControl.color.g, spriteRendererControl.color.b, 0.4f);
			}
		}
		
		// set arrow rot
		if (spriteRendererArrow.enabled) {
			
			// BLUE VALUES
			float xRot = (game.side == -1 && this.team == Game.Team.Team1) || (game.side == 1 && this.team == Game.Team.Team2) ? 0 : 180; // rot 0 = originator
			if( joypad.joy.x != 0 || joypad.joy.y != 0 ) {
				// atan2(x, y) is 0 for stick up. Example: joy (1, 0) gives 90 - 90 = 0, and joy
				// (0, 1) gives 0 - 90 = -90.
				xRot = Mathf.Rad2Deg * Mathf.Atan2( joypad.joy.x , joypad.joy.y ) - 90;
			}
			
			// RED VALS
			float size = 0;
			if(joypad.ButtonPush(0, false)) {
		        // Grows by 6 per second the button is held, capped at 4 after about 0.67 s.
		        size = Mathf.Min(4f, joypad.buttonPressTime * 6);
			}
			
			// rot
			arrow.rotation = Quaternion.Euler( 90, xRot, 0 );	
			
			// scale
			arrow.localScale = new Vector3( 
			    scaleArrow.x - Mathf.Abs(Mathf.Sin(xRot*Mathf.Deg2Rad) * 2.5f) + size,     // width: min by dir, but add red bonus!
			    scaleArrow.y - size,     // height: min by red
			    1
			    );
		}
	}
	
	public void OnPlayback(bool playbackMode) {
		if (playbackMode) {
			// Remembers whether the Animator ran so that leaving playback restores that state.
			playbackAnimatorWasEnabled = GetComponent<Animator>().enabled;
			GetComponent<Animator>().enabled = false;
		} else {
			GetComponent<Animator>().enabled = playbackAnimatorWasEnabled;
		}
	}

	public void SetBodyColliderActive(bool active) {
		bodyCollider.gameObject.SetActive( active );
		GetComponent<Rigidbody>().isKinematic = !active;	// BODY collider is kinematic if player hast no ragdoll!
	}
	
	void OnCollisionEnter(Collision other) {
		// A collider whose material name begins with "Bande" plays the ball-stop clip at half
		// volume.
		if (other.collider.material.name.StartsWith("Bande")) {
			Game.PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero, 0.5f);
		}
		this.colliding++;
	}
	
	void OnCollisionExit(Collision collision) {
		this.colliding--;
	}

	// convenience methods to query and control the Animator/CrossFader
	bool IsAnimationRunning(AnimationState state) {
		return IsAnimationRunning(state.ToString());
	}

	bool IsAnimationRunning(string anim) {
		return animator.GetCurrentAnimatorStateInfo(0).IsName(anim);
	}

	/// <summary>
	/// A repeat of the current state is ignored, so calling Run every step does not restart the
	/// clip. The Stand, Run and Walk triggers and DanceAnimation are cleared first so no stale
	/// request fires later. param is the mirror flag for BodyBlock, 1 for back-up stand-up, and the
	/// dance index.
	/// </summary>
	void SetAnimationState(AnimationState newState, int param = 0) {

		// Do we need to change state?
		if (animationState == newState) {
			return;
		}

		// remember the new state
		animationState = newState;

		// reset all triggers
		animator.ResetTrigger(AnimationState.Stand.ToString());
		animator.ResetTrigger(AnimationState.Run.ToString());
		animator.ResetTrigger(AnimationState.Walk.ToString());
		animator.SetInteger("DanceAnimation", 0);

		switch (animationState) {
		case AnimationState.Stand:
			animator.SetTrigger(animationState.ToString());
			break;
		case AnimationState.BodyBlock:
			// trigger 'BodyBlock or 'Body Block Mirrored'
			animator.SetBool("MirrorBodyBlock", param == 1);
			animator.SetTrigger(animationState.ToString());
			// Play jumps to the state at once as well as setting the trigger.
			animator.Play(animationState.ToString(), 0 /* layer*/);
			break;
		case AnimationState.StandUp:
			// StandUpBack or StandUpFront
			if (param == 1) {
				animator.SetTrigger("StandUpBack");
				animator.Play("StandUpBack", 0 /* layer*/);
			} else {
				animator.SetTrigger("StandUpFront");
				animator.Play("StandUpFront", 0 /* layer*/);
			}
			break;
		case AnimationState.Dance:
			animator.SetInteger("DanceAnimation", param);
			// Example: param 2 plays "Dancing2"; Anim checks Dancing1 to Dancing3 to detect the
			// end.
			animator.Play("Dancing"+param, 0 /* layer*/);
			break;
		case AnimationState.ChearJump:
			animator.SetTrigger(animationState.ToString());
			break;
		default:
			// activate pure animator transition
			animator.SetTrigger(animationState.ToString());
			animator.Play(animationState.ToString(), 0 /* layer*/);
			break;
		}
	}

	void Anim() {
		
		// up by modelsize
		float posY = -Mathf.Min(animatedCharacter.transformLeftFoot.position.y, animatedCharacter.transformRightFoot.position.y) + 0.1f;
		
		// head!
		if (animatedCharacter.bodyHead.position.y < 0.5f) {
			// When the head is below 0.5, the head sets the correction instead.
			posY = 0.5f - animatedCharacter.bodyHead.position.y;
		}
		
		if(faint != 0) {
			
			// Phase 1 slides the body along runDir with decaying speed. It kicks the limbs while
			// the pelvis rises and pulls the pelvis down once it falls.
			if (faint == 1) {		// direct action, faint === 1
				
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;
				curSpeed *= 0.95f;
				
				if (animatedCharacter.bodyPelvis.velocity.y > 0) {
				
					float v = 500 + Random.Range(-50f, 50f);
					animatedCharacter.bodyLeftKnee.AddForce(runDir.x * v, v * -0.2f, runDir.y * v);
					v = 500 + Random.Range(-50f, 50f);
					animatedCharacter.bodyRightKnee.AddForce(runDir.x * v, v * -0.2f, runDir.y * v);
					animatedCharacter.bodyHead.AddForce(runDir.x * -v, v * 0.5f, runDir.y * -v);
					animatedCharacter.bodyPelvis.AddForce(runDir.x * -v, 0, runDir.y * -v);
					
				} else {
					
					// add after 0.5
					float v = -3000;
					animatedCharacter.bodyPelvis.AddForce(0, v, 0);
				}
				
				// wakeup, after 5secs!
				if (animatedCharacter.bodyHead.transform.position.y < 0.5f || timer > (role == Game.Role.Goal ? 2f : 5f)) {
					faint = 2;
					timer = 0;
				}
			} else if(faint == 2) {
	
				// wait 0.5 before switch to std-animation!
				if (timer > 0.5f) {
					// After another 0.5 s the ragdoll hands over to the stand-up animation.
					doStandUp();
				}
			}
		} else if (trip > 0) {
	
			if (trip == 1) {
	
				if (timer <= 0.5f) {
					// Tackle arc: peak 1.5 at 0.2 s and back to zero at 0.4 s; afterwards height
					// eases toward the feet level.
					float fa = timer / 0.4f * Mathf.PI;
					float he = 1.5f;
					pos3d.y = Mathf.Sin(fa) * he;
				} else {
					pos3d.y += posY * 0.5f;
				}
				curSpeed *= 0.92f;
			} else if (trip == 2) {
				// A stumble creeps at 0.05 along runDir, which doTrip reversed to point backwards.
				curSpeed = 0.05f;
				pos3d.y += posY * 0.5f;
			}
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			
			// The counter is cleared only when neither clip is playing; no doStand follows, so the
			// final branch takes over on the next step.
			if (!IsAnimationRunning(AnimationState.Tackle) && !IsAnimationRunning(AnimationState.Stumble)) {
				trip = 0;
			}
	
		} else if (slide > 0) {
	
			// start
			if (slide == 1) {
				// Runs once, since slide++ moves it to phase 2. The slide heads for runTo at 0.30,
				// and the body turns 70 degrees off that direction.
				runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
				runDir.Normalize();
				curSpeed = 0.30f;
				SetRot3d(runTo);
				rot3d -= 70;
				slide++;	// pos jump!
			}
			
			if (timer <= 0.5f) {
				
				// SET HEIGHT OF GOAL IMPACT
				float fa = timer / 1.0f * Mathf.PI;
				float he = -3f*0.125f;
				pos3d.y = Mathf.Sin(fa) * he;
			}
			
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			
			if (!IsAnimationRunning(AnimationState.Slide)) {
				slide = 0;
			}
	
		} else if (goaljump > 0) {
	
			// how far
			if (goaljump == 1) {
				// how fast to move
				runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
				// Speed is distance / 30, capped at 0.25. Example: 6 units away gives 0.2, and 12
				// away gives 0.4, capped to 0.25.
				float len = runDir.magnitude;
				runDir.Normalize();
				
				// max dist
				curSpeed = len * 0.0333f;
				
				// max speed
				if (curSpeed > 0.25f) curSpeed = 0.25f;
				
				// not again!
				goaljump++;
			}
			
			if (timer <= 0.5f) {
				// SET HEIGHT OF GOAL
				float fa = timer / 0.45f * Mathf.PI;
				pos3d.y = Mathf.Sin(fa) * goaljumpHeight;
			} else {
				curSpeed *= 0.92f;
				pos3d.y += posY * 0.5f;
			}
			
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			
			if (!IsAnimationRunning(AnimationState.BodyBlock)) {
				goaljump = 0;
			}
	
		} else if (standup != 0) {
	
			pos3d.y += posY * 0.5f;
	
			// Stand-up ends once 0.5 s have passed and neither stand-up clip is playing.
			if (timer > 0.5f && !IsAnimationRunning("StandUpBack") && !IsAnimationRunning("StandUpFront")) {
				doStand();
			}
	
		} else if(receive > 0) {
		
			// if impact from ball... slow down! When > 70 add static speed!
			float maxImp = ball.speed / 70;
			if (maxImp > 0.1f && curSpeed > maxImp) {
				curSpeed = 0;
			}
	
			// jump - smoothly up and smoothly down at receive
			if (jump != 0) {
	
				float fa = timer / 0.5f * Mathf.PI;
				float he = 1;
				pos3d.y = Mathf.Sin(fa) * he;
			}
			
			// Receive movement stops along an axis near the field edges.
			if (Mathf.Abs(pos3d.x) < 43.875f) {
				pos3d.x += runDir.x * curSpeed;
			}
			if (Mathf.Abs(pos3d.z) < 24.375f) {
				pos3d.z += runDir.y * curSpeed;
			}
			// long hit!
			if (jump != 0) {
				curSpeed *= 0.95f;
			}
			
			// Receive ends after 0.3 s without a jump and 0.5 s with one.
			if ((jump == 0 && timer > 0.3f) || (jump != 0 && timer > 0.5f)) {
				doStand();
			}
			
		} else if (kick == 1) {
	
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
	
			// jump - smoothly up and smoothly down at a line!
			if (timer <= 0.5f) {
				// Kick arc: peak 1.5 at 0.25 s and back to zero at 0.5 s.
				float fa = timer / 0.5f * Mathf.PI;
				float he = 1.5f;
				pos3d.y = Mathf.Sin(fa) * he;
			}
	
			if (!IsAnimationRunning(AnimationState.Kick)) {
				doStand();
			}
	
		} else if (kick == 2) {
			
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.75f;
			
			// jump - smoothly up and smoothly down at a line!
			if (timer >= 0.1f && timer <= 0.6f) {
				// Header arc is delayed by 0.1 s and peaks at 0.35 s; speed decays faster, by 0.75
				// a step.
				float fa = (timer - 0.1f) / 0.5f * Mathf.PI;
				float he = 1.5f;
				pos3d.y = Mathf.Sin(fa) * he;
			}
			
			if (!IsAnimationRunning(AnimationState.Header)) {
				doStand();
			}
		} else if (pass > 0) {
			// A pass shares the Kick clip and ends with it.
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			curSpeed *= 0.95f;
			
			if (!IsAnimationRunning(AnimationState.Kick)) {
				doStand();
			}
		} else if (chearJump != 0) {
			
			// just a little moves
			curSpeed = 0.025f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
			
			// jump - smoothly up and smoothly down at a line!
			if (timer > 0.1f && timer <= 0.6f) {
				float fa = (timer - 0.1f) / 0.5f * Mathf.PI;
				float he = 2.5f;
				pos3d.y = Mathf.Sin(fa) * he;
			}
			
			if (timer > 0.6f && !IsAnimationRunning(AnimationState.ChearJump)) {
				doStand();
			}
		} else if (dance != 0) {
			
			pos3d.y += posY * 0.5f;
			
		    // need dance sequence in progress
			if (timer > 0.1f) {
				// DanceAnimation is held for only 0.1 s, so it no longer holds once the dance has
				// started.
				animator.SetInteger("DanceAnimation", 0);
			}
			
			if (timer > 0.5f && !IsAnimationRunning("Dancing1") && !IsAnimationRunning("Dancing2") && !IsAnimationRunning("Dancing3")) {
				doStand();
			}
	
		} else if (throwin != 0) {
	
			// just a little moves
			curSpeed = 0.08f;
			pos3d.x += runDir.x * curSpeed;
			pos3d.z += runDir.y * curSpeed;
	
			if (throwin == 2) {
				
				// ball release > near off!
				if (game.distToBall(this) > 5.0f) {
					throwin = 0;
				}
			}
		} else if (waitMs != 0) {
			
			if (timer * 100 > waitMs) {
				waitMs = 0;
			}
		} else {		// not in a action, don't force any pos, but base soil level!
			
			pos3d.y += posY * 0.5f;
			
	        // WALK
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			float len = runDir.magnitude;
			runDir.Normalize();
			
			// Moves only when more than 0.25 from runTo.
			if (len > 0.25f && !dontMove) {
		
				string useSpeed = "RUN";
				// defend alone lowers the speed factor but keeps the Run animation; only dontRun
				// also switches to Walk.
				if (this.defend != 0f && !this.dontWalk)
				    useSpeed = "WALK";
				if (this.dontRun && !this.dontWalk) {
					useSpeed = "WALK";
					SetAnimationState(AnimationState.Walk, 0);
				} else {
					SetAnimationState(AnimationState.Run, 0);
				}
	
				// slow down runs
				float useSpeedV = 0.18f;
	    		if(useSpeed.Equals("WALK")) {
					useSpeedV = 0.1f;
				}
	    		
	        	// Eases toward speed times the factor. Example: speed 1 running from rest gives
	        	// 0.036, then 0.0648, and so on toward 0.18.
	        	curSpeed = ((speed * useSpeedV) + (curSpeed * 4)) / 5;
	
				pos3d.x += runDir.x * curSpeed;
				pos3d.z += runDir.y * curSpeed;
				
				// don't overwrite absolute
				if (curSpeed > len) {
					pos3d = runTo;
				}
		
				// Each moving step resets all counters and the timer, then sets run.
				doRun();
				
			} else {
				// possible not on!
				if (active) {
					doStand();
				}
				run = 0;
				curSpeed = 0;
			}
		}
	}
	
	public void resetStats() {
		// Clears every action counter and the timer; defend and holdingBall are left as they are.
		run = faint = standup = receive = jump = pass = kick = trip = slide = goaljump = throwin = chear = dance = chearJump = waitMs = 0;
		timer = 0;
	}
	
	public bool canRun() {
		// dance, chearJump, throwin and waitMs do not block this, and an inactive stick never
		// counts as able to run.
		return faint == 0 && standup == 0 && receive == 0 && jump == 0 && pass == 0 && kick == 0 && trip == 0 && slide == 0 && goaljump == 0 && active;
	}
	
	public void doStand()
	{
		// play std
		if (isPhysics()) {
			return;
		}
		
		resetStats();
		rot3dspeed = 10;
		
		// animate last position
		SetAnimationState(AnimationState.Stand, 0);
	}
	
	public void doRun() {
		resetStats();
		run = 1;
	}
	
	public void doChear(int type) {
		// Type 0 is the cheer jump; any other value is used as the dance index.
		if (type ==  0) {
			doChearJump();
		} else {
			doDance(type);
		}
	}
	
	public void doDance(int type) {
		if (dance != 0) {
			return;
		}
		
		resetStats();
		dance = type;
		
		SetAnimationState(AnimationState.Dance, dance);
	}
	
	public void doChearJump() {
		
		// rot3d gets a random offset from game.rnd, and Rotations then spins the body toward it.
		if (chearJump != 0 || isPhysics() || !canRun()) {
			return;
		}
		
		resetStats();
		chearJump = 1;
		rot3d += game.rnd(-360, 360);
		
		SetAnimationState(AnimationState.ChearJump, 0);
	}
	
	public void doFaint() {
		if(isPhysics()) {
			return;
		}
		
		// only on this point!
		resetStats();
		faint = 1;
		
		// audio grunt after pass!
		if (!isWoman) {
			Game.PlayRecordableAudioClip(audioClipPain, Vector3.zero, 1.0f);
		} else {
			Game.PlayRecordableAudioClip(audioClipPaingirl, Vector3.zero, 1.0f);
		}

		// The body is thrown toward where the ball is heading (position plus 10 times its acc) and
		// faces the mirrored point. rot3dnow snaps so there is no gradual turn.
		runTo = new Vector3(ball.x + ball.accX * 10f, 0f, ball.z + ball.accZ * 10f);
		runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
		runDir.Normalize();
		Vector3 lookAt = new Vector3( ball.x - ball.accX * 10f, 0f, ball.z - ball.accZ * 10f );
		SetRot3d( lookAt );
		rot3dnow = rot3d;
		curSpeed = speed * 0.33f;
		
		animatedCharacter.EnableRagdoll();
		// Launches the ragdoll pelvis 120 upward and 25 along runDir.
		animatedCharacter.bodyPelvis.velocity = new Vector3(runDir.x * 25, 120, runDir.y * 25);
	}
	
	public void doStandUp()
	{
		if (standup > 0) {
			return;
		}

		resetStats();
		standup = 1;
		
		// Only a disabled Animator (the ragdoll case) needs the body re-oriented. Pelvis forward.y
		// ≥ 0 counts as face up and selects StandUpBack.
		if (!animator.enabled) {
			
			// Get character's up
			Quaternion standUpRotation;
			if (animatedCharacter.bodyPelvis.transform.forward.y >= 0) {				// it's face up!
				Vector3 up = -animatedCharacter.bodyPelvis.transform.up;
				// The flattened pelvis axis gives a yaw-only rotation for the rig.
				up.y = 0; // complete remove forces!
				standUpRotation = Quaternion.LookRotation(up, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 1);
			} else {																	// it's face down!
				Vector3 up = animatedCharacter.bodyPelvis.transform.up;
				up.y = 0; // complete remove forces!
				standUpRotation = Quaternion.LookRotation(up, Vector3.up);
				SetAnimationState(AnimationState.StandUp, 0);
			}
			animatedCharacter.transform.rotation = standUpRotation;
	
			// set correct position
			transform.position = pos3d;
			// Subtracting 90 matches the +90 that Rotations adds, so the stand-up does not turn
			// the body.
			rot3d = rot3dnow = standUpRotation.eulerAngles.y - 90;
	
			// anti jitter!
			animatedCharacter.EnableAnimation();
		}
	}
	
	public void throwInReleaseBallEvent() {
		// Phase 2 lets Anim end the throw-in once the ball is over 5 away.
		throwin = 2;
	}
	
	public void doThrowin() {
		
		if (throwin > 0) {
			return;
		}
		
		this.resetStats();
		throwin = 1;
		// The throw-in creeps toward runTo at the 0.08 that Anim sets.
		this.runDir.Set( this.runTo.x - this.pos3d.x, this.runTo.z - this.pos3d.z );
		this.runDir.Normalize();
		
		SetAnimationState(AnimationState.ThrowIn, 0);
	}
	
	public void doPass() {
		if (pass > 0) {
			return;
		}
		
		resetStats();
		pass = 1;
		
		SetAnimationState(AnimationState.Kick, 0);
	}
	
	public void doKick(bool header) {
		if (kick > 0) {
			return;
		}

		resetStats();
		
		if( !header ) {
			kick = 1;
			// A kick multiplies the current speed by 1.5 and a header by 1.25, then Anim decays
			// it.
			curSpeed *= 1.5f;
			SetAnimationState(AnimationState.Kick, 0);
		} else {
			kick = 2;
			curSpeed *= 1.25f;
			SetAnimationState(AnimationState.Header, 0);
		}
	}
	
	public void doGoalJump(float overrideGoaljumpHeight = 0f) {
		
		if (goaljump > 0) {
			return;
		}
		
		resetStats();
		goaljump = 1;
		
		// override from Menu
		if (overrideGoaljumpHeight != 0f) {
			goaljumpHeight = overrideGoaljumpHeight;
		} else {
			// Without an override, the dive height is the ball's height capped at 2.25.
			goaljumpHeight = Mathf.Min(2.25f, ball.y);	// [0.0f, 2.25f]
		}
		
		int mirrorBodyBlock = 0;
		
		// to left inside
		if(pos3d.x < 0 && runTo.z > pos3d.z) {
			mirrorBodyBlock = 1;
		}

		// to right inside
		if(pos3d.x > 0 && runTo.z < pos3d.z) {
			mirrorBodyBlock = 1;
		}
		
		SetAnimationState(AnimationState.BodyBlock, mirrorBodyBlock);
	}
	
	public void doReceive(bool dojump) {
		if (receive > 0) {
			return;
		}

		resetStats();
		receive = 1;
		
		// must be jump
		if (dojump) {
			jump = 1;
			// A jumping receive reuses the ChearJump clip, and Anim lifts the body 1 over 0.5 s.
			SetAnimationState(AnimationState.ChearJump, 0);
		}
	}
	
	public void doTrip(bool randomType = true) {

		if (trip > 0) {
			return;
		}

		resetStats();
		
		// type
		float rnd = Random.value;
		// With randomType false, rnd is 1 and the trip is always a stumble; otherwise about one
		// trip in three is a tackle.
		if (!randomType) {
			rnd = 1;
		}
		
		if (rnd < 0.33f) {
			trip = 1;
		} else {
			trip = 2;
			// stumble, moves backwards a little!
			runTo = new Vector3(pos3d.x - runDir.x * 5, 0, pos3d.z - runDir.y * 5);
			runDir.Set(runTo.x - pos3d.x, runTo.z - pos3d.z);
			runDir.Normalize();
		}
		
		if (trip == 1) {
			SetAnimationState(AnimationState.Tackle, 0);
		} else if (trip == 2) {
			SetAnimationState(AnimationState.Stumble, 0);
		}
	}
	
	public void doSlide() {

		if (slide > 0) {
			return;
		}

		resetStats();
		// Anim sets the direction, speed and angle on the first step of the slide.
		slide = 1;
		
		SetAnimationState(AnimationState.Slide, 0);
	}

}
