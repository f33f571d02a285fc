using UnityEngine;
using UnityEngine.UI;

// The "Game" scene: the match (Game, ball, the player template, stadiums, goals, cameras), the Hud
// with its menus, and the scenery around the pitch.
static class GameScene
{
	public static void Build()
	{
		Kit.Begin();
		Game game = Kit.Add<Game>("Game");
		game.gameObject.AddComponent<AudioListener>();
		game.sticks = 22;
		game.defaultGameModeDefinition = Resources.Load<GameModeDefinition>("GameModes/GameModeQuickGame");
		game.audioClipWhistle = new AudioClip[3];
		Kit.Add<MenuManager>("MenuManager");
		Kit.Add<Recorder>("Recorder");

		// Hud: a canvas with the score board, the touch joypad and the match menus.
		Hud hud = Kit.Add<Hud>("Hud", null, true);
		hud.canvas = hud.gameObject.AddComponent<Canvas>();
		game.joypad = hud.gameObject.AddComponent<Joypad>();
		game.joypad.canvas = hud.canvas;
		// The touch joypad as a phone shows it, in pixels (the Hud sits at the screen's lower left
		// corner): the stick at the lower left, button 1 at the lower right under button 2.
		game.joypad.joyBack = Pad("joyBack", hud.transform, 180f, 180f, 240f);
		game.joypad.joyFront = Pad("joyFront", game.joypad.joyBack.transform, 0f, 0f, 100f);
		game.joypad.button1go = Pad("button1go", hud.transform, 1160f, 100f, 160f);
		game.joypad.button2go = Pad("button2go", hud.transform, 1160f, 280f, 160f);
		foreach (string name in new[] { "Name (1)", "Name (2)", "Score (1)", "Score (2)", "Time" })
			Kit.Add<Text>(name, hud.transform, true);
		Kit.Add<Text>("Seperator", hud.transform, true).text = ":";
		MenuPause pause = Kit.Menu<MenuPause>("MenuPause");
		pause.goals = new Text[2];
		pause.possession = new Text[2];
		pause.shots = new Text[2];
		pause.passes = new Text[2];
		pause.passesCompleted = new Text[2];
		pause.corners = new Text[2];
		pause.penalties = new Text[2];
		MenuRecord record = Kit.Menu<MenuRecord>("MenuRecord");
		record.sliderPosition = Kit.New("sliderPosition", record.transform, true).AddComponent<Slider>();
		record.sliderPosition.onValueChanged.AddPersistentListener(record.PlaybackSeek);
		Kit.Menu<MenuSeasonDone>("MenuSeasonDone");
		Kit.Menu<MenuSkillgame>("MenuSkillgame");

		// Cameras: the main one follows the play inside the pitch bounds; goal and top views.
		CameraMove move = View("Main Camera", new Vector3(0f, 110f, -175f), 32f, 0f).gameObject.AddComponent<CameraMove>();
		move.basePos = move.transform.position;
		move.maxLeft = Bound("CameraMaxLeft", -60f, 0f);
		move.maxRight = Bound("CameraMaxRight", 60f, 0f);
		move.maxBottom = Bound("CameraMaxBottom", 0f, -38f);
		move.maxTop = Bound("CameraMaxTop", 0f, 38f);
		game.mainCamera = record.cameraFollow = move.GetComponent<Camera>();
		game.cameraGoal1 = record.cameraGoalLeft = View("CameraGoalLeft", new Vector3(-30f, 6f, -14f), 10f, -110f);
		game.cameraGoal2 = record.cameraGoalRight = View("CameraGoalRight", new Vector3(30f, 6f, -14f), 10f, 110f);
		record.cameraTop = View("CameraTop", new Vector3(0f, 120f, 0f), 90f, 0f);
		record.cameraTop.gameObject.SetActive(false);

		Ball ball = Kit.Add<Ball>("Ball");
		Rigidbody body = ball.gameObject.AddComponent<Rigidbody>();
		body.mass = 0.45f;
		// The project's gravity is a project setting the first commit lacks: this value and the drag are
		// worked out from the game's kicks, which were tuned for it. With them a header pass
		// (Ball.passHeader) lands within a unit of its target 3 to 31 units away, and a shot from the
		// penalty spot (Ball.shotTo) crosses the goal line under the bar (Game.GOALY).
		Physics.gravity = new Vector3(0f, -50f, 0f);
		body.drag = 0.3f;
		body.angularDrag = 1f;
		ball.gameObject.AddComponent<TrailRenderer>();
		Stickman();

		// Stadiums: the Location with the number Game picks shows its pitch.
		Transform locations = Kit.Go("Locations").transform;
		foreach (int no in new[] { 0, 1, 2, 3, 4, 5, 10 })
		{
			Location location = Kit.Add<Location>("Location " + no, locations);
			location.no = no;
			SpriteRenderer pitch = Kit.New("Pitch", location.transform, false).AddComponent<SpriteRenderer>();
			pitch.sprite = Sprite.Create(new Texture2D { name = "Pitch" }, new Rect(0f, 0f, 1060f, 620f), new Vector2(0.5f, 0.5f));
			pitch.transform.localScale = new Vector3(10f, 10f, 1f);
		}

		// Skill game levels, each with three ball places on the way to the right goal.
		Transform games = Kit.Go("Skillgames").transform;
		float[,] places = { { 15f, 25f, 35f }, { 20f, 28f, 36f }, { 12f, 24f, 36f } };
		Skillgame previous = null;
		for (int i = 0; i < 3; i++)
		{
			Skillgame level = Kit.Add<Skillgame>("Skillgame " + (i + 1), games);
			level.firstGame = i == 0;
			if (previous != null)
				previous.nextGame = level;
			previous = level;
			for (int n = 0; n < 3; n++)
				Kit.New("BallPos (" + (n + 1) + ")", level.transform, false).transform.localPosition = new Vector3(places[i, n], 0f, 0f);
		}

		Kit.Add<Goal>("GoalLeft").transform.position = new Vector3(-Game.HALFX, 0f, 0f);
		Kit.Add<Goal>("GoalRight").transform.position = new Vector3(Game.HALFX, 0f, 0f);
		Bande bande = Kit.Add<Bande>("Bande");
		bande.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "Bande" } };
		for (int i = 0; i < 4; i++)
		{
			FlagWave flag = Kit.Add<FlagWave>("CornerFlag (" + (i + 1) + ")");
			flag.transform.position = new Vector3(i % 2 == 0 ? -Game.MAXX : Game.MAXX, 0f, i < 2 ? -Game.MAXZ : Game.MAXZ);
			flag.startAngle = i * 90;
		}
		foreach (string name in new[] { "TeamFlagLeft", "TeamFlagRight" })
		{
			GameObject flag = Kit.Go(name);
			flag.AddComponent<SkinnedMeshRenderer>();
			Kit.New("Logo", flag.transform, false).AddComponent<SpriteRenderer>();
			flag.transform.position = new Vector3(name.EndsWith("Left") ? -12f : 12f, 0f, 0f);
		}
		Kit.Add<ParticleSystem>("Glitter").transform.position = new Vector3(-30f, 0f, 35f);
		Kit.Add<ParticleSystem>("GrasParticle");
		Kit.Add<DestroyIfRuntime>("EditorOnly");

		Kit.Wire();
	}

	static GameObject Pad(string name, Transform parent, float x, float y, float size)
	{
		GameObject go = Kit.Go(name, parent, true);
		go.transform.localPosition = new Vector3(x, y, 0f);
		((RectTransform)go.transform).sizeDelta = new Vector2(size, size);
		return go;
	}

	static Camera View(string name, Vector3 position, float pitch, float yaw)
	{
		Camera c = Kit.Add<Camera>(name);
		c.transform.position = position;
		c.transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
		return c;
	}

	static GameObject Bound(string name, float x, float z)
	{
		GameObject go = Kit.Go(name);
		go.transform.position = new Vector3(x, 0f, z);
		go.AddComponent<MeshRenderer>();
		return go;
	}

	// The player template that Game copies for all 22 players: four character models (one kept by
	// role and team), shadows, markers, and the Animator with the states Stick plays.
	static void Stickman()
	{
		Stick stick = Kit.Add<Stick>("Stickman");
		stick.gameObject.AddComponent<Rigidbody>().useGravity = false;
		stick.gameObject.AddComponent<Animator>().runtimeAnimatorController = Controller();
		stick.animatedCharacterPlayer = Kit.Character("Player", stick.transform, 4);
		stick.animatedCharacterGoalie = Kit.Character("Goalie", stick.transform, 5);
		stick.animatedCharacterPlayerGirl = Kit.Character("PlayerGirl", stick.transform, 4);
		stick.animatedCharacterGoalieGirl = Kit.Character("GoalieGirl", stick.transform, 5);
		stick.visualParts = Kit.New("VisualParts", stick.transform, false).transform;
		Kit.New("GrasParticleRun", stick.visualParts, false).AddComponent<ParticleSystem>();
		stick.shadow1 = Kit.New("Shadow1", stick.visualParts, false).transform;
		stick.shadow2 = Kit.New("Shadow2", stick.visualParts, false).transform;
		stick.control = Kit.New("Control", stick.visualParts, false).AddComponent<SpriteRenderer>().transform;
		stick.arrow = Kit.New("Arrow", stick.visualParts, false).AddComponent<SpriteRenderer>().transform;
		stick.arrow.localScale = new Vector3(3.5f, 5f, 1f);
	}

	static RuntimeAnimatorController Controller()
	{
		RuntimeAnimatorController c = new RuntimeAnimatorController { name = "Stickman" };
		State(c, "Stand", 2f, true);
		State(c, "Run", 0.7f, true);
		State(c, "Walk", 1f, true);
		State(c, "Kick", 0.6f, false);
		State(c, "Header", 0.8f, false);
		State(c, "ThrowIn", 1.2f, false).events.Add(new AnimationEvent { time = 0.5f, functionName = "throwInReleaseBallEvent" });
		State(c, "StandUpBack", 1.5f, false);
		State(c, "StandUpFront", 1.5f, false);
		State(c, "Tackle", 1f, false);
		State(c, "Stumble", 1f, false);
		State(c, "BodyBlock", 1f, false);
		State(c, "Slide", 1f, false);
		State(c, "ChearJump", 1f, false);
		for (int i = 1; i <= 3; i++)
			State(c, "Dancing" + i, 3f, false);
		IdleStateMachineBehaviour idle = ScriptableObject.CreateInstance<IdleStateMachineBehaviour>();
		idle.parameterName = "IdleAnimation";
		idle.states = new int[4];
		c.behaviours.Add(idle);
		return c;
	}

	static AnimatorStateData State(RuntimeAnimatorController c, string name, float length, bool loop)
	{
		AnimatorStateData s = new AnimatorStateData { name = name, length = length, loop = loop, exitState = loop ? null : "Stand" };
		c.states.Add(s);
		return s;
	}
}
