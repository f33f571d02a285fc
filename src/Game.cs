/*
 * Runs one football match as a Unity component. Start builds the pitch, spawns and places the
 * sticks, and picks the first restart for the selected mode. Each Update then calls moveCamera,
 * gameStarters, checkBall, changeControl, handlePenalty, updateSticks, updateTime and
 * endPeriodAndGame in that order. Shared integer fields carry state between them: hasBall, hadBall
 * and getBall index the stick array, while goal, out_, kickoff, goalkick, corner, throwin, foul
 * and penalty mark which stoppage is pending and for which team. checkBall flags goals and outs,
 * gameStarters turns them into a prepare method, SpecialAI takes the restart, and GameAI,
 * Intercept, GoForBall and Defend run open play.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Collections.Generic;

/// <summary>
/// Stick indices 0 to 10 form Team1 and 11 upward form Team2. Within each team, offset 0 is the
/// keeper and offset 9 (stick 9 or 20) takes kickoffs and penalties. Most methods depend on this
/// fixed layout through team offsets of 0 or 11.
/// </summary>
public class Game : Photon.MonoBehaviour
{
    /// <summary>
    /// Role values are compared by size, Goal 1 &lt; Def 2 &lt; Mid 3 &lt; Off 4. DoShotPass uses
    /// this to prefer passing to the same or a more forward role. The end-of-period walk-off delay
    /// also grows with the value.
    /// </summary>
    public enum Role { Goal = 1, Def, Mid, Off };
    /// <summary>
    /// Team values double as array indices. The stat_ and pref_ arrays have three entries and use
    /// only 1 and 2, and 3 minus a team number gives the other team.
    /// </summary>
    public enum Team { NotSet = 0, Team1 = 1, Team2 };
    /// <summary>
    /// Out values are stored in out_ and then copied into goalkick, corner or throwin. A trailing 1
    /// or 2 names the team awarded the restart, so Goalkick1, Corner1 and Throwin1 go to Team1.
    /// ThrowinDone marks a throw already released, and PenaltyMiss marks a missed shootout kick.
    /// </summary>
    public enum Out { Goalkick1 = 1, Goalkick2, Corner1 = 10, Corner2, Throwin1 = 20, Throwin2, ThrowinDone = 24, PenaltyMiss = 30 };
    public enum Reason { Goal = 0, OutGoal, OutCorner, OutThrowin, Foul, HalfTime, GameEnd, Goalie }
    /// <summary>
    /// Selects the clip in PlayWhistle: GameEnd plays the end clip, KickOff the first whistle clip,
    /// and Intervention a random one.
    /// </summary>
    public enum Whistle { KickOff = 0, Intervention, GameEnd }

    /// <summary>
    /// Ratio of the last frame time to a 60 fps frame, so increments scaled by it advance at the
    /// same pace at any frame rate. At 30 fps it is 2.
    /// </summary>
    public static float deltaTimeFactor               { get { return deltaTime / 0.01666666666666670f; } }
    public static float deltaTime                     { get { return Time.deltaTime; } }

    /// <summary>
    /// Rows and columns of the distance lookup table. At 0.1 units per cell it covers axis gaps up
    /// to 44.9.
    /// </summary>
    public const int    distanceTableSize             = 450;
    /// <summary>
    /// Assigned in Start from the scene object named Recorder. The static PlayRecordableAudioClip
    /// depends on it being set.
    /// </summary>
    public static Recorder recorder = null;


    /// <summary>
    /// Rolling text kept by Log and trimmed to about twenty lines; Start empties it.
    /// </summary>
    static    string logText          = string.Empty;
    /// <summary>
    /// Per-team skill factors indexed by team number 1 or 2, computed in Start from team ratings
    /// and difficulty; entry 0 is unused. The AI compares them with random numbers, so higher
    /// values make success more likely.
    /// </summary>
    float[] pref_goalie               = new float[3];		    /* keeper */
    float[] pref_defense              = new float[3];		    /* defense */
    float[] pref_offense              = new float[3];		    /* offense */

    /// <summary>
    /// All players, sized by the sticks field. Entry 0 is the scene object and the rest are copies
    /// of it.
    /// </summary>
    Stick[] stick;
    Ball  ball;
    PlayerProfile pp                      = null;     // PlayerProfile
    public Hud hud                        = null;

    /// <summary>
    /// Number of sticks to create. Loops and fixed indices elsewhere address sticks up to 21, so
    /// the team layout needs at least 22.
    /// </summary>
    public int sticks                                   = 0;
    /// <summary>
    /// Current period: 1 and 2 are the halves, 3 and 4 the overtime halves. From 5 on, the period
    /// advances by one with each shootout kick.
    /// </summary>
    public int period                                   = 0;
    /// <summary>
    /// When true, a draw after period 2 leads into periods 3 and 4, and a draw after period 4 leads
    /// to a shootout. Start sets it for quick games outside party mode and for season knockout
    /// rounds.
    /// </summary>
    public bool overtime                                = false;
    /// <summary>
    /// Match clock in units of 3600 per game minute, so the first half ends at 45 * 3600. In the
    /// skill game it counts 60 units per real second instead.
    /// </summary>
    public static float time;        //60 * 90
    /// <summary>
    /// Clock units added per 60 fps frame of running play: 90 divided by the chosen match length.
    /// With a length of 4 it is 22.5, so a 45-minute half of 162000 units lasts 162000 / (22.5 *
    /// 60) = 120 real seconds.
    /// </summary>
    public float timeStep;           //90/x
    /// <summary>
    /// Added minutes for the current period; 0 means not drawn yet. updateTime draws the value when
    /// regular time is reached and ends the period once the clock passes regular time plus this
    /// value.
    /// </summary>
    public int timeAdd                                  = 0;
    /// <summary>
    /// side is -1 in odd periods and 1 in even ones; Team1 attacks the +x goal while it is -1. goal
    /// is 0, or the number of the team that has just scored.
    /// </summary>
    public int	side                    = 0, goal       = 0;
    /// <summary>
    /// Pending out-of-play restart as an Out value, 0 while the ball is live.
    /// </summary>
    public int out_                     = 0;
    /// <summary>
    /// start becomes 1 once the kickoff whistle has blown for the current period, and the clock
    /// runs only then. end counts frames since the period ended and is 0 during play.
    /// </summary>
    public int	start                   = 0, end        = 0;
    /// <summary>
    /// Match-end stage: 0 still playing, 1 just ended and waiting for the one-time result handling,
    /// 2 waiting two seconds, 3 after the stats screen.
    /// </summary>
    public int endMatch                 = 0;
    /// <summary>
    /// Winning team once the match is decided; stays NotSet on a draw.
    /// </summary>
    public Team won                                     = Team.NotSet;
    /// <summary>
    /// Pitch geometry in world units. The goal lines lie at x = ±HALFX and the touchlines at z =
    /// ±HALFZ. BLOCKX and BLOCKZ are the grid step most AI distances are measured in.
    /// </summary>
    public const float HALFX					        = 45f;
    public const float HALFZ					        = 25f;
    public const float BLOCKX					        = 5f;
    public const float BLOCKZ					        = 5f;
    public const float MAXX						        = 53f;
    public const float MAXZ						        = 31f;
    /// <summary>
    /// Margin beyond a touchline before checkBall gives a throw-in.
    /// </summary>
    public const float BALLD                            = 0.25f;
    /// <summary>
    /// Goal box: GOALX is how far the goal reaches behind the line, GOALY the bar height and GOALZ
    /// half the goal width. A ball inside all three counts as a goal.
    /// </summary>
    public const float GOALX                            = 2.3f;
    public const float GOALY                            = 3.000f;
    public const float GOALZ                            = 3.75f;
    /// <summary>
    /// Point where the ball last left play. The restart methods use its x and the sign of its z to
    /// place ball and players.
    /// </summary>
    public Vector3 outPos						        = Vector3.zero;
    /// <summary>
    /// timer is the general stoppage timer, reset by most state changes and compared against the
    /// waiting times in gameStarters, the intro and the restarts. timerSound paces the crowd
    /// sounds.
    /// </summary>
    public float timer          						= 0f, timerSound	= 0f;
    public float life		            				= 0f;
    /// <summary>
    /// Recording waits until one second after a kickoff has been prepared.
    /// </summary>
    public float timeSincePrepareKickoff                = 0f;
    bool skipIntro                                      = false;
    /// <summary>
    /// Current intro stage; 0 means the intro is over and normal updates run.
    /// </summary>
    public int intro            						= 0;
    /// <summary>
    /// Team taking the pending kickoff, 0 when none. goalkick, corner and throwin hold the Out
    /// value of their pending restart in the same way.
    /// </summary>
    public int kickoff          						= 0;
    public int goalkick         						= 0, corner    = 0;
    public int throwin          						= 0;
    /// <summary>
    /// penalty is the kicking team (1 or 2). penaltyStep is the stage of the kick: 0 lining up, 1
    /// waiting for the kick, 2 and higher counting frames after it. shootout is the running kick
    /// number, 0 outside a shootout.
    /// </summary>
    public int penalty          						= 0, penaltyStep    = 0, shootout  = 0;
    /// <summary>
    /// Team number of the player whose slide caused a foul in the box. gameStarters turns it into a
    /// penalty for the other team.
    /// </summary>
    public int foul             						= 0;
    /// <summary>
    /// Stick controlled by each joypad, -1 for none. Slots 0 to 3 are players. Slot 4 is written
    /// when no human owns the acting stick, because HasCtrl sets currentJoypad to 4 in that case.
    /// </summary>
    public int[] hasCtrl;
    /// <summary>
    /// hasBall is the stick in possession, or -1. hadBall is the last holder and is kept after a
    /// pass or shot. getBall is the intended receiver of a pass or the keeper facing a shot, or -1.
    /// </summary>
    public int hasBall, hadBall                         = 0, getBall        = 0;
    /// <summary>
    /// Last stick to touch the ball. checkBall uses it to choose between goal kick and corner and
    /// to decide which team throws in.
    /// </summary>
    public int lastTouch			                    = 0;
    /// <summary>
    /// lastPass is the passer of the ball just received and enables buffered one-touch passes.
    /// passTarget is recomputed each frame as the teammate on the human passer's aim line.
    /// </summary>
    public int lastPass                                 = 0, passTarget     = 0;
    /// <summary>
    /// Countdown until the ball carrier picks a new dribble direction; RunWithBall resets it to
    /// 0.333 seconds.
    /// </summary>
    public float evalRun          					    = 0f;
    /// <summary>
    /// Seconds since the last control switch. In single-player games changeControl may switch to a
    /// better-placed stick once it reaches 2.
    /// </summary>
    public float evalCtrl         					    = 0f;
    /// <summary>
    /// Phase of the dribble touch in radians. Its sine sets how far ahead of the carrier
    /// DribbelBall places the ball.
    /// </summary>
    public float dribbel          					    = 0f;
    /// <summary>
    /// Seconds the current holder has kept the ball. It raises shot and pass height and the chance
    /// that the AI releases the ball.
    /// </summary>
    public float timeBall         					    = 0f;
    /// <summary>
    /// Delay before the keeper facing a shot starts moving; RunReceive counts it down.
    /// </summary>
    public float goalieDelay    					    = 0f;
    /// <summary>
    /// Stick that celebrates after a shootout kick, -1 when none.
    /// </summary>
    public int chearer                                  = -1;
    /// <summary>
    /// Celebration picked at each kickoff for the next goal, 0 to 3. 0 means single random cheers.
    /// </summary>
    public int goalChearType                            = 0;

    /// <summary>
    /// Mode flags copied once in Start from the selected game mode definition.
    /// </summary>
    bool isTutor                                        = false;
    bool isFastGame                                     = false;
    bool isSpace                                        = false;
    bool isShootout                                     = false;
    bool isSeason                                       = false;
    bool isParty                                        = false;
    bool isSkillgame                                    = false;
    bool isMultiplayer                                  = false;
    bool isRecordingSupported                           = false;

    /// <summary>
    /// World point of the last ended touch in auto-run mode, or zero when there was none this
    /// frame.
    /// </summary>
    Vector3 touchEndNodeSpace                           = Vector3.zero;

    /// <summary>
    /// Copy of the touch point that survives the per-frame clearing, used later to aim shots,
    /// penalties and keeper dives.
    /// </summary>
    Vector3 touchEndNodeSpaceSaved                      = Vector3.zero;
    /// <summary>
    /// Team1 stick within 5 units of the touch point, or -1.
    /// </summary>
    int touchEndPassTo                                  = 0;
    /// <summary>
    /// Remembered run target per joypad. When the stick is released, the controlled player keeps
    /// running to it; a zero vector means stand still.
    /// </summary>
    Vector2[] joyRunTo                                  = new Vector2[5];
    /// <summary>
    /// True while a pass meant for a header is in flight. RunReceive then uses the kick animation
    /// and DoHeaderShot finishes the attempt.
    /// </summary>
    bool header                                         = false;
    /// <summary>
    /// Button (1 or 2, 0 for none) that started the current set piece, and how long it was held.
    /// Both are latched so the taker can first walk to the ball.
    /// </summary>
    int lastButtonPushed                                = 0;
    float lastButtonTime                                = 0f;
    /// <summary>
    /// Target of the current throw-in, fixed when the throw starts and used once the animation
    /// reaches its release phase.
    /// </summary>
    float throwinPassX                                  = 0f;
    float throwinPassZ                                  = 0f;
    int throwinPassTo                                   = 0;
    public Joypad joypad;
    /// <summary>
    /// Achievement id held until prepareKickoff unlocks it. Only the latest value set is kept.
    /// </summary>
    string unlockAchievementAtNextKickoff               = string.Empty;
    /// <summary>
    /// Sum and count of frame times during running play, averaged into the fps analytics event at
    /// match end.
    /// </summary>
    float deltaTimeForAnalyticsSum                      = 0f;
    int deltaTimeForAnalyticsCount                      = 0;

    /// <summary>
    /// Return values of RunWithBall read by DoShotPass; 0 means keep dribbling.
    /// </summary>
    static int PASS_                                    = 1;
    static int SHOT_                                    = 2;

    #region STATISTICS
    /// <summary>
    /// Per-team statistics indexed by team number 1 or 2. stat_ball counts frames of possession,
    /// not seconds.
    /// </summary>
    [HideInInspector]
    public int[] stat_score, stat_ball, stat_shots, stat_passes, stat_passok, stat_corner, stat_penalty;

    #endregion

    #region CAMERA
    /* _____________________________________________________________________________
        CAMERA
     * __________________________________________________________________________ */
    public Camera mainCamera = null;
    /// <summary>
    /// Views used during a goal celebration. Start hides them, and moveCamera moves the main camera
    /// to the transform of one of them.
    /// </summary>
    public Camera cameraGoal1 = null;
    public Camera cameraGoal2 = null;
    CameraMove cameraMove;
    /// <summary>
    /// Sideways lead of the main camera ahead of the ball, kept within ±12.
    /// </summary>
    float cameraShiftX  = 0f;

    #endregion

    #region DISTANCE TABLE
    /// <summary>
    /// Lengths precomputed for axis gaps in steps of 0.1; InitDistanceTable fills it and distance
    /// reads it.
    /// </summary>
    float [,] distanceTable;
    #endregion

    [Header("Audio Clips")]
    public AudioClip audioClipCrowdExcite;
    public AudioClip[] audioClipWhistle;
    public AudioClip audioClipWhistleEnd;
    public AudioClip audioClipCrowdFew;
    public AudioClip audioClipCrowdGoal;
    public AudioClip audioClipCrowdAuuu;
    public AudioClip audioClipCrowdDrums;
    public AudioClip audioClipCrowdSing;
    public AudioClip audioClipGlittergun;
    public AudioSource audioSourceDance;

    public GameModeDefinition defaultGameModeDefinition;

    /// <summary>
    /// Registers the clip with the recorder when the mode supports recording, so a replay can play
    /// it again. Then plays it as a one-shot at the world origin.
    /// </summary>
    public static void PlayRecordableAudioClip(AudioClip clip, Vector3 pos, float volume = 1f)
    {
        if (GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.recordingSupported)
        {
            recorder.RecordAudioClip(clip, volume);
        }
        AudioSource.PlayClipAtPoint(clip, Vector3.zero, volume);
    }

    /// <summary>
    /// Reverses the two subscriptions made in Start. Static events keep a reference to this object
    /// until it is removed.
    /// </summary>
    public void RemoveDelegates() 
    {
        GameEngineAds.OnShowInterstitial    -= OnShowInterstitial;
        GameEngineInput.onControllerDisconnected -= OnControllerDisconnected;
    }

    /// <summary>
    /// Opens the pause menu when an interstitial ad is about to be shown.
    /// </summary>
    public void OnShowInterstitial()
    {
        Debug.Log("+++ will show ads");
        hud.ShowPauseMenu(true);
    }

    /// <summary>
    /// Shows a blocking dialog that asks the player to reconnect the controller.
    /// </summary>
    public void OnControllerDisconnected()
    {
        hud.ShowTutorDialog("CONTROLLER DISCONNECTED", "Please reconnect the controller and continue with OK.", false);
    }

    #region MENU_CONTROLLER

    /// <summary>
    /// While true, Update skips all match logic so that the recorder's playback controls the scene.
    /// </summary>
    public static bool playbackModeActive = false;
    /// <summary>
    /// Pause is global: a time scale of 0 makes Time.deltaTime 0, which freezes every timer here.
    /// IsPause reads the same value.
    /// </summary>
    static public void SetPause(bool pause) { Time.timeScale = pause ? 0f : 1f;    }
    static public bool IsPause()            { return Time.timeScale == 0f;         }
    bool recordedFrame                                  = false;

    /// <summary>
    /// Frees unused assets and forces a garbage collection before the match starts.
    /// </summary>
    void Awake()
    {
        recordedFrame = false;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Real minutes of a whole match for each pp.time option. The Time analytics field reports this
    /// value, and timeStep is derived from it.
    /// </summary>
    public static readonly float[] timings = new float[] { 4f, 6f, 8f, 16f , 2f};

    // Use this for initialization
    void Start()
    {
        // The order of Start matters. The profile must be loaded before the mode flags are read,
        // the chosen location sets the pitch, sticks must exist before preparePeriod places them,
        // and the distance table must be filled before any AI call to distance.
        recorder                    = GameObject.Find("Recorder").GetComponent<Recorder>();
        joypad                      = GameObject.Find("Hud").GetComponent<Joypad>();

        GameEngineSingleton<GameEngine>.Initialize();
        GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();

        GameEngineAds.OnShowInterstitial        += OnShowInterstitial;
        GameEngineInput.onControllerDisconnected+= OnControllerDisconnected;

        pp                                      = GameEngineSingleton<PlayerProfile>.Instance;
        GameEngineSingleton<GameEngine>.Instance.location = "Game";

	    // Five slots: four joypads plus slot 4 for sticks no human owns.
	    hasCtrl                                 = new int[]{-1,-1,-1,-1,-1};
	    
	    // Fallback when the scene is started without the menu: forces a single-player skill game
	    // at level 3 with the intro skipped.
	    if (pp.selectedGameModeDefinition == null)
	    {
		    Debug.Log("*** test without menu ***");

		    if (pp.selectedGameModeDefinition == null)
		    {
			    pp.selectedGameModeDefinition = defaultGameModeDefinition;
		    }

		    pp.selectedGameModeDefinition = pp.gameModeDefinitions.Find(x => x.name.Contains("Skillgame"));
		    pp.demo     = false;
		    pp.level    = 3;
		    pp.autoRun  = false;
		    pp.time     = 0;
		    skipIntro = true;
		    pp.players                      = 1;
		    pp.playersTeam[0]               = Team.Team1;
	    }

        // These flags stay fixed for the whole match.
        isTutor                                 = pp.selectedGameModeDefinition.gameMode == GameMode.Tutorial;
        isFastGame                              = pp.selectedGameModeDefinition.gameMode == GameMode.QuickGame;
        isSpace                                 = pp.selectedGameModeDefinition.gameMode == GameMode.Space;
        isShootout                              = pp.selectedGameModeDefinition.gameMode == GameMode.Shootout;
        isSeason                                = pp.selectedGameModeDefinition.gameMode == GameMode.Season;
        isParty                                 = pp.selectedGameModeDefinition.partyMode;
        isSkillgame                             = pp.selectedGameModeDefinition.gameMode == GameMode.Skillgame;
        isMultiplayer                           = pp.players > 1;
        isRecordingSupported                    = pp.selectedGameModeDefinition.recordingSupported;

        // One Game Play analytics event per mode; quick games are split into party, multiplayer
        // and single play.
        if(isFastGame)
        {
            if(isParty)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play", 
                    new Dictionary<string, object>() { { "Type", "Quick Game Party" } }, "Play", "Quick Game Party");
            }
            else if(isMultiplayer)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
                    new Dictionary<string, object>() { { "Type", "Quick Game Multiplayer" } }, "Play", "Quick Game Multiplayer");
            }
            else
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
                    new Dictionary<string, object>() { { "Type", "Quick Game" } }, "Play", "Quick Game");
            }
        }

        if(isTutor) GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
            new Dictionary<string, object>() { { "Type", "Tutorial" } }, "Play", "Tutorial");
        
        if(isShootout) GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
            new Dictionary<string, object>() { { "Type", "Shootout" } }, "Play", "Shootout");
        
        if(isSkillgame) GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
            new Dictionary<string, object>() { { "Type", "Skillgame" } }, "Play", "Skillgame");


        if (isSeason)
        {
            if (pp.selectedGameModeDefinition.seasonDefinition.isEM)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
                    new Dictionary<string, object>() { { "Type", "EM" } }, "Play", "EM");
            }

            if (pp.selectedGameModeDefinition.seasonDefinition.isLeague)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
                    new Dictionary<string, object>() { { "Type", "League" } }, "Play", "League");
            }

            if (pp.selectedGameModeDefinition.seasonDefinition.isSeason)
            {
                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Play",
                    new Dictionary<string, object>() { { "Type", "Season" } }, "Play", "Season");
            }
        }

        if(isFastGame || isTutor || isSeason)
        {
            string diff = "Easy";
            // Maps pp.level 0 to 3 onto difficulty names; any other value is logged as Easy.
            switch(pp.level)
            {
                case 1:
                    diff = "Normal";
                    break;
                case 2:
                    diff = "Hard";
                    break;
                case 3:
                    diff = "Pro";
                    break;
            }

            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Game Settings", new Dictionary<string, object>() {
                { "Running", pp.autoRun ? "Automatic" : "Manual" },
                { "Time", (int)timings[pp.time] + " min" },
                { "Difficulty", diff },
                { "Players", "" + GameEngineSingleton<PlayerProfile>.Instance.players + " players" }
            });
        }

	    // Tutorial, shootout and skill game always start without the intro.
	    if(isTutor || isShootout || isSkillgame)
	    {
		    skipIntro = true;
	    }

        // Defaults to the first two team definitions when no pairing was chosen.
        if(pp.selectedTeam1 == null)
        {
            pp.selectedTeam1 = pp.teamDefinitions[0];
            pp.selectedTeam2 = pp.teamDefinitions[1];
        }

        // Pitch location number. (team no mod 5) + 1 gives 1 to 5 from the home team, or from the
        // away team when pp.homeMatch is false; team no 12 gives 3. The skill game forces 10 and
        // space mode 0.
        int no                                  = (pp.selectedTeam1.no % 5) + 1;
        if (pp.homeMatch == false)
            no = (pp.selectedTeam2.no % 5) + 1;
        if(isSkillgame)
        {
           no = 10;
        }
        else if (isSpace) 
        { 
            no = 0; 
        }

        GameObject locationsRoot                = GameObject.Find("Locations");
        Location[] locations                    = locationsRoot.transform.GetComponentsInChildren<Location>(true);
        Transform field                         = null;
        // Hides every location. For the chosen one, its sprite (the object itself, or its first
        // child) becomes the field source and is hidden too, because the pitch is redrawn from
        // tiles below.
        foreach (Location location in locations)
        {
            if (location.no == no)
            {
                if (location.transform.childCount == 0)
                {
                    field = location.transform;
                    location.gameObject.SetActive(false);
                }
                else
                {
                    field = location.transform.GetChild(0);
                    location.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
                location.gameObject.SetActive(false);
        }

        // Splits the field sprite into 20 by 10 tiles that share its texture. For a field 100
        // units long, each tile is 5 wide and tile x = 0 is centred at -50 + 2.5 = -47.5. Each
        // tile is scaled up by 0.01 so neighbours overlap slightly.
        const int cx = 20; 
        const int cy = 10;
        SpriteRenderer spriteRenderer           = field.GetComponent<SpriteRenderer>();
        float fieldX                            = spriteRenderer.sprite.bounds.size.x * field.localScale.x;
        float fieldXDelta                       = fieldX / cx;
        float fieldY                            = spriteRenderer.sprite.bounds.size.y * field.localScale.y;
        float fieldYDelta                       = fieldY / cy;
        for(int x = 0; x < cx; x++)
        {
            for(int y = 0; y < cy; y++)
            {
                GameObject fieldPart            = new GameObject("Field." + x + "." + y);
                fieldPart.transform.SetParent(locationsRoot.transform);
                fieldPart.transform.position    = new Vector3(-fieldX * 0.5f + fieldXDelta * 0.5f + x * fieldXDelta, 
                                                        field.position.y, 
                                                        -fieldY * 0.5f + fieldYDelta * 0.5f + y * fieldYDelta);
                fieldPart.transform.rotation    = Quaternion.Euler(90f, 0f, 0f);
                fieldPart.transform.localScale  = new Vector3(field.localScale.x + 0.01f, field.localScale.y + 0.01f, field.localScale.z + 0.01f);
                fieldPart.AddComponent<SpriteRenderer>();
                SpriteRenderer spriteRendererPart = fieldPart.GetComponent<SpriteRenderer>();
                spriteRendererPart.sortingOrder = spriteRenderer.sortingOrder;
                // Tile rectangle in the sprite's pixel space; x counts columns and y counts rows
                // from the bottom-left corner.
                float part_width                = spriteRenderer.sprite.rect.width / cx;
                float part_height               = spriteRenderer.sprite.rect.height / cy;
                Rect rect                       = new Rect(x * part_width, y * part_height, part_width, part_height);
                spriteRendererPart.sprite       = Sprite.Create(spriteRenderer.sprite.texture, rect, new Vector2(0.5f, 0.5f));
                spriteRendererPart.material     = spriteRenderer.material;
            }
        }

        // Stick 0 is the scene object; the others are instantiated from it and then given their
        // own index, team and facing.
        stick                                   = new Stick[sticks];
        stick[0]                                = GameObject.Find("Stickman").GetComponent<Stick>();

        for (int t = 0; t < sticks; t++)
        {
            if (t != 0)
            {
                stick[t]                        = Instantiate(stick[0]);
            }
            stick[t].KI                         = t;
            // Staggers the life and AI-evaluation timers by 0.015 s per stick, so stick 10 starts
            // 0.15 s behind stick 0 and the evaluations fall on different frames.
            stick[t].life       	            = t * 0.015f;
		    stick[t].timerEvalRun 	            = t * 0.015f;
		    // Indices 0 to 10 join Team1 facing 0 degrees; the rest join Team2 facing 180.
		    stick[t].team 		                = (t <= 10  ? Team.Team1 : Team.Team2);
		    stick[t].rot3d                      = (stick[t].team == Team.Team1 ? 0 : 180);
		    // Every stick plays in normal modes. Space, tutorial and skill game enable only the
		    // listed subset, and updateSticks parks the inactive ones off the pitch every frame.
		    stick[t].active                     = (isSpace == false && isTutor == false && isSkillgame == false);
            if (isSpace)
            {
                if (t == 0  || t == 2 || t == 3 || t == 8 || t == 9 || 
                    t == 11 || t == 13 || t == 14 || t == 19 || t == 20)
                {
                    stick[t].active             = true;
                }
            }
            if (isTutor)
            {
                if (t == 5 || t == 6 || t == 8 || t == 9 || t == 10 || t == 11 || t == 13 || t == 14)
                {
                    stick[t].active             = true;
                }
            }
            if (isSkillgame && t == 9)
            {
                stick[t].active                 = true;
            }
            stick[t].name                       = "Stickman/" + stick[t].team + "/KI:" + stick[t].KI;
		    stick[t].doStand();

            // Registers each stick's transforms with the recorder so a replay can restore them.
            if (isRecordingSupported)
            {
                recorder.AddObject(stick[t].transform, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(stick[t].visualParts, RecordObject.RecordFlags.RecordDefaults);
                recorder.AddObject(stick[t].arrow, RecordObject.RecordFlags.RecordRotationY | RecordObject.RecordFlags.RecordTargetPoint);
                recorder.AddObject(stick[t].control, RecordObject.RecordFlags.RecordRotationY | RecordObject.RecordFlags.RecordTargetPoint);
            }
	    }

        ball                                    = GameObject.Find("Ball").GetComponent<Ball>();
        cameraMove                              = mainCamera.GetComponent<CameraMove>();
        // The camera starts 1.4 times further up and back than its base position for the intro.
        cameraMove.transform.position           = new Vector3(0f, cameraMove.basePos.y * 1.4f, cameraMove.basePos.z * 1.4f);

        cameraGoal1.gameObject.SetActive(false);
        cameraGoal2.gameObject.SetActive(false);


        pref_goalie                             = new float[3];
        pref_defense                            = new float[3];
        pref_offense                            = new float[3];
        // Skill factor = rating / 100 * 0.6 + a difficulty base of 0.2, 0.25, 0.38 or 0.5. A
        // keeper rating of 80 on HARD gives 0.48 + 0.38 = 0.86.
        float pref_random                       = 0.2f; // EASY
        if (pp.level == 1) pref_random          = 0.25f; // NORMAL
        if (pp.level == 2) pref_random          = 0.38f; // HARD
        if (pp.level == 3) pref_random          = 0.50f; // PRO
        pref_goalie[1]                          = 0.0f + (pp.selectedTeam1.goal / 100f) * 0.6f + pref_random;
        pref_defense[1]                         = 0.0f + (pp.selectedTeam1.defense / 100f) * 0.6f + pref_random;
        pref_offense[1]                         = 0.0f + (pp.selectedTeam1.offense / 100f) * 0.6f + pref_random;
        pref_goalie[2]                          = 0.0f + (pp.selectedTeam2.goal / 100f) * 0.6f + pref_random;
        pref_defense[2]                         = 0.0f + (pp.selectedTeam2.defense / 100f) * 0.6f + pref_random;
        pref_offense[2]                         = 0.0f + (pp.selectedTeam2.offense / 100f) * 0.6f + pref_random;

        // Overtime is possible in single quick games, and in seasons only when SeasonManager
        // reports a knockout phase for Team1.
        overtime = (isFastGame && !isParty) || 
            (isSeason && GameEngineSingleton<SeasonManager>.Instance.isKOPhase(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1) );

        GameEngineSingleton<GameEngineAudio>.Instance.audioListener = GetComponent<AudioListener>();
        GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.volume = 1.0f;

        logText                                 = string.Empty;
                    
        // Statistics are reset for the new match; entry 0 of each array is unused.
        stat_score                              = new int[3];
        stat_ball                               = new int[3];
        stat_shots                              = new int[3];
        stat_passes                             = new int[3];
        stat_passok                             = new int[3];
        stat_corner                             = new int[3];
        stat_penalty                            = new int[3];

        // Assumes the intro will play; skipIntro turns it off below.
        intro                                   = 1;

        // timeStep has to be set before the clock first runs, and the distance table filled before
        // any AI call.
        timeStep                                = 90f / (timings[pp.time]);
        InitDistanceTable();

        // preparePeriod moves from period 0 to 1 and sets sides, roles and base positions. The
        // first restart then depends on the mode.
        preparePeriod();
        hud.ShowPenaltyScore(false);

        if(isSkillgame)
        {
            prepareSkillgame();
        }
        else
        if (!isShootout)
        {
            prepareKickoff();
        }
        else
        {
            // SHOOTOUT STARTS IN PERIOD 5 !!
            period = 5;
            // Period 5 gives preparePenalty an odd period, so Team1 takes the first kick. Players
            // are then snapped straight onto their lineup spots.
            preparePenalty();
            hud.ShowPenaltyScore(true);
            shootout = 1;

            foreach (Stick s in stick)
            {
                s.basePos = s.pos3d = s.runTo;
            }
        }

        // Without the intro, every player starts on its base spot and the team flags are removed.
        if (skipIntro)
        {
            intro = 0;
            foreach (Stick s in stick)
            {
                s.pos3d = s.basePos;
            }
            GameObject.Find("TeamFlagLeft").SetActive(false);
            GameObject.Find("TeamFlagRight").SetActive(false);
        }

        // Ragdoll parts, ball, both shadows and the camera are added to the recorder, so a replay
        // restores the full scene.
        if(isRecordingSupported)
        {
            // ADD TO RECORDER
            for (int t = 0; t < sticks; t++)
            {
                foreach (Rigidbody r in stick[t].animatedCharacter.ragdollBodyParts)
                    recorder.AddObject(r.transform, RecordObject.RecordFlags.RecordDefaults);
            }
            // ball
            recorder.AddObject(ball.transform, RecordObject.RecordFlags.RecordPosition | RecordObject.RecordFlags.RecordRotation | RecordObject.RecordFlags.RecordScale);
            recorder.AddObject(ball.shadow1.transform, RecordObject.RecordFlags.RecordDefaults);
            recorder.AddObject(ball.shadow2.transform, RecordObject.RecordFlags.RecordDefaults);
            // cameras
            recorder.AddObject(mainCamera.transform, RecordObject.RecordFlags.RecordDefaults);
        }
    }

    /// <summary>
    /// True while any set piece or shootout is pending. GameAI and Intercept are then skipped, and
    /// the clock runs at its slow stoppage pace.
    /// </summary>
    public bool isSpecial   { get { return kickoff != 0 || goalkick != 0 || corner != 0 || throwin != 0 || foul != 0 || penalty != 0 || shootout != 0;} }
    /// <summary>
    /// Open play: no set piece, no out and no goal pending.
    /// </summary>
    public bool isGameRunning   { get { return !isSpecial && out_ == 0 && goal == 0; } }

    /// <summary>
    /// Exactly one of intro, skill game or match logic runs each frame; playback suspends the match
    /// logic.
    /// </summary>
    void Update()
    {
        timer               += deltaTime;
        timerSound          += deltaTime;
        life                += deltaTime;
        timeSincePrepareKickoff += deltaTime;

        // In auto-run mode the on-screen controls are hidden and touches drive passing and
        // shooting.
        if (pp.autoRun)
        {
            joypad.showControls = false;
            getAutoRunTouch();
        }

        if (intro != 0)
        {
            doIntro();
        }
        else if (isSkillgame)
        {
            showSkillgameInfo();
            moveCamera();
            updateSkillgame();
        }
        else if(playbackModeActive == false)
        {
            if (isTutor) ShowTutor();
            else if(pp.level == 0 && !isShootout) ShowEasyGameInfo();

            // The call order is relied on. gameStarters acts on goal and out flags that checkBall
            // set in the previous frame. changeControl runs before the AI reads HasCtrl.
            // updateTime follows the stick updates, so a stoppage set this frame already slows the
            // clock.
            moveCamera();
		    gameStarters();
		    checkBall();
            changeControl();
            handlePenalty();
            updateSticks();
            updateTime();
		    endPeriodAndGame();
            // Frames are recorded only one second after kickoff preparation and while not paused;
            // LateUpdate then advances the recorder.
            if (isRecordingSupported && IsPause() == false && timeSincePrepareKickoff >= 1f)
            {
                recordedFrame = true;
                recorder.Record(Game.time, deltaTime);
            }
        }
        else
        {
            // RECORDER PLAYBACK !!
        }
    }

    /// <summary>
    /// Ball placement for dribbling runs at the physics rate.
    /// </summary>
    void FixedUpdate()
    {
        DribbelBall();
    }

    public void LateUpdate()
    {
        // Moves the recorder to a new frame only after a frame was recorded during this Update.
        if (recordedFrame && isRecordingSupported)
        {
            recordedFrame = false;
            recorder.RecordNextFrame();
        }
    }

    /// <summary>
    /// Makes the holder faint and leaves the ball loose with no receiver; the stoppage timer
    /// restarts.
    /// </summary>
    public void TestPhysic()
    {
        if (hasBall != -1)
        {
            stick[hasBall].doFaint();
            getBall                             = -1;
            hadBall                             = hasBall;
            hasBall                             = -1;
            timer								= 0f;
        }
    }

    Ball[] balls                                = null;
    int testBall                                = 0;
    int testInx                                 = 0;

    void Tests()
    {
        cameraMove.Follow(ball.gameObject, 0f, cameraMove.basePos.y, cameraMove.basePos.z);

        if (balls == null)
        {
            balls                               = new Ball[32];
            balls[0]                            = ball;

            for (int t = 1; t < 32; t++)
            {
                balls[t]                        = Instantiate(ball);
            }
            for (int t = 1; t < 16; t++)
            {
                balls[t].reset(-30, 0f, -10f + t * 1.5f);
            }

            for (int t = 16; t < 32; t++)
            {
                balls[t].reset(-25, 0f, -10f + (t - 16) * 1.5f);
            }
        }

        if (life >= 1.2f && testBall < 32)
        {
            balls[testBall++].shotTo(-45, rnd(-2.2f, 2.2f), 1.8f, false, false);
            life                                = 0f;
        }
    }

    /// <summary>
    /// Entering playback saves the current object states and switches sticks and ball to playback;
    /// leaving restores them. The static flag is set last, and Update reads it from the next frame
    /// on.
    /// </summary>
    public void OnPlayback(bool playbackMode)
    {
        if (playbackMode == true)
        {
            recorder.SaveObjects();
            for (int t = 0; t < sticks; t++)
            {
                stick[t].OnPlayback(playbackMode);
            }
            this.ball.OnPlayback(playbackMode);

            audioSourceDance.Stop();
        }
        else
        {
            recorder.RestoreObjects();
            for (int t = 0; t < sticks; t++)
            {
                stick[t].OnPlayback(playbackMode);
            }
            this.ball.OnPlayback(playbackMode);
        }

        playbackModeActive = playbackMode;
    }

    /// <summary>
    /// Picks one camera behaviour per frame, in priority order: winner celebration, penalty or
    /// shootout, goal view, then following the ball with a lead.
    /// </summary>
    void moveCamera()
    {
        // During a kickoff the lead halves every frame, so a lead of 12 drops below 0.1 after
        // seven frames.
        if (kickoff != 0)
        {
            cameraShiftX                        *= 0.5f;
        }
        else if (hadBall != -1)
        {
            // For a Team1 carrier running back toward its own goal, the lead shrinks to a quarter
            // each frame. Otherwise it grows by 0.5 per frame toward the carrier team's attacking
            // side and is clamped below.
            float shift                         = side * -1;
            if ((stick[hadBall].team == Team.Team1 && shift > 0 && stick[hadBall].runDir.x < 0)
                || (stick[hadBall].team == Team.Team1 && shift < 0 && stick[hadBall].runDir.x > 0))
            {
                cameraShiftX                    *= 0.25f;

            }
            else
            {
                cameraShiftX                    += ((stick[hadBall].team == Team.Team1) ? 0.5f : -0.5f) * shift;
            }
        }

        cameraShiftX                            = Mathf.Clamp(cameraShiftX, -12f, 12f);

        // Two seconds after the match is decided, the camera follows stick 6 or 17 of the winning
        // team.
        if (won != Team.NotSet && timer > 2f)
        {
            cameraMove.Follow((won == Team.Team1 ? stick[6].gameObject : stick[17].gameObject), 0f, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (penalty != 0 || shootout != 0 || won != Team.NotSet)
        {
            cameraMove.Follow(ball.gameObject, 0f, cameraMove.basePos.y, cameraMove.basePos.z);
        }
        else if (goal != 0)
        {
            // Once the normal follow is active, the camera moves to a goal camera. cameraGoal2 is
            // used whenever the goal went in at the +x end, which means Team1 in odd periods or
            // Team2 in even ones.
            if (cameraMove.follow != null)
            {
                Camera cam                      = (goal == 1 && side == -1) || (goal == 2 && side == 1) ? cameraGoal2 : cameraGoal1;
                cameraMove.TransformTo(cam.transform);
            }
        }
        else
        {
            cameraMove.Follow(ball.gameObject, cameraShiftX, cameraMove.basePos.y, cameraMove.basePos.z);
        }
    }

    /// <summary>
    /// Leaving the pitch is judged only while the ball is live (no goal, out, period end or
    /// throw-in pending), so each stoppage is detected once.
    /// </summary>
    void checkBall()
    {
        if (goal == 0 && out_ == 0 && end == 0 && throwin == 0)
        {
            // -1 is replaced by 0 so that stick[lastTouch] below always indexes a valid stick.
            if (hadBall != -1)
            {
                lastTouch					    = hadBall;
            }
            if (lastTouch == -1)
            {
                lastTouch					    = 0;
            }

            // Once the ball is 0.375 past a goal line, it is a goal when inside the goal's depth,
            // width and height; otherwise it is out.
            if (Mathf.Abs(ball.x) > HALFX + 0.375f)
            {
                if (Mathf.Abs(ball.x) <= (HALFX + GOALX) && Mathf.Abs(ball.z) <= GOALZ && ball.y <= GOALY)
                {
                    if (shootout == 0)
                    {
                        // In normal play the end decides the scorer: with side -1 Team1 attacks
                        // +x, so a ball at x > 0 is a Team1 goal. In a shootout the kicking team
                        // scores.
                        goal                = (side == -1 && ball.x > 0f) || (side == 1 && ball.x < 0f) ? 1 : 2;
                    }
                    else
                    {
                        goal                = penalty;
                    }
                    timerSound              = 0f;
                }
                else if (shootout == 0)
                {
                    // Goal kick or corner depends on the last touch. At the end Team1 attacks, a
                    // Team1 touch gives Team2 a goal kick (2) and a Team2 touch gives Team1 a
                    // corner (10); the other end mirrors this with 1 and 11. With side 1 and a
                    // Team2 touch past x = -45, out_ becomes 10.
                    if (side == -1 && ball.x > 0f)
                    {
                        out_                = (stick[lastTouch].team == Team.Team1 ? 2 : 10);
                    }
                    if (side == -1 && ball.x < 0f)
                    {
                        out_                = (stick[lastTouch].team == Team.Team2 ? 1 : 11);
                    }

                    if (side == 1 && ball.x < 0f)
                    {
                        out_                = (stick[lastTouch].team == Team.Team1 ? 2 : 10);
                    }
                    if (side == 1 && ball.x > 0f)
                    {
                        out_                = (stick[lastTouch].team == Team.Team2 ? 1 : 11);
                    }
                }

                // Corners get an immediate whistle.
                if (out_ == 10 || out_ == 11)
                {
                    PlayWhistle(Whistle.KickOff);
                }
            }

            // Beyond a touchline, the team that did not touch last throws in: Throwin2 (21) after
            // a Team1 touch, Throwin1 (20) otherwise. This test runs after the goal-line test, so
            // its value is kept when both apply.
            if (ball.z > HALFZ + BALLD || ball.z < -HALFZ - BALLD)
            {
                if (shootout == 0)
                {
                    out_                    = (stick[lastTouch].team == Team.Team1 ? 21 : 20);
                }
            }

            // Space mode has no outs; the ball simply stays in play.
            if (isSpace)
            {
                out_                        = 0;
            }

            // Freezes every stick and records where the ball left play; gameStarters later starts
            // the restart.
            if (out_ != 0 || goal != 0)
            {
                timer							= 0f;
                outPos							= new Vector3(ball.x, 0f, ball.z);

                for (int t = 0; t < sticks; t++)
                {
                    stick[t].dontRun            = true;
                }

                // Penalty goals are credited to the kicking team, so shootout goals count in the
                // same stat_score entries as match goals.
                if (goal != 0)
                {
                    if (penalty == 1)
                    {
                        stat_score[1]++;
                        // Achievements count only in single-player matches outside demo, tutorial,
                        // shootout, party and skill modes. They are stored here and unlocked at
                        // the next kickoff.
                        if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer && !isSkillgame)
                        {
                            unlockAchievementAtNextKickoff = Defs.achievementPenaltyGoal;
                        }
                    }
                    else if (penalty == 2)
                    {
                        stat_score[2]    += 1;
                    }
                    else if (goal == 1)
                    {
                        stat_score[1]++;
                        if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer && !isSkillgame)
                        {
                            // Only Team1's first, third and fifth goal in a match set an
                            // achievement.
                            if (stat_score[1] == 1)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievementFirstGoal;
                            }
                            else if (stat_score[1] == 3)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievement3GoalsInGame;
                            }
                            else if (stat_score[1] == 5)
                            {
                                unlockAchievementAtNextKickoff = Defs.achievement5GoalsInGame;
                            }
                        }
                    }
                    else if (goal == 2)
                    {
                        stat_score[2]    += 1;
                    }

                    // Party results are saved to storage right after each goal.
                    if (isParty)
                    {
                        if (goal == 1)
                        {
                            pp.partyPlayer.goalsSelfRound++;
                            pp.partyPlayer.goalsSelfTotal++;
                        }
                        else if (goal == 2)
                        {
                            pp.partyPlayer.goalsOtherRound++;
                            pp.partyPlayer.goalsOtherTotal++;
                        }
                        GameEngineSingleton<GameEngineStorage>.Instance.Save();
                    }

                    if (isSpace)
                    {
                        PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                    }
                    else if(!isTutor)
                    {
                        PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero);

                        // The dance music plays one second after a goal, except during shootouts,
                        // and is registered with the recorder.
                        if(!isShootout && shootout == 0)
                        {
                            audioSourceDance.PlayDelayed(1f);
                            recorder.RecordAudioClip(audioSourceDance.clip, 1f);
                        }	
                    }

                }
                if (out_ == 1 || out_ == 2)
                {
                    if (!isTutor && !isSpace)
                    {
                        PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero);
                    }
                }
            }
        }

        // Hitting the post in open play makes the ball loose, with no holder or receiver;
        // lastTouch keeps the last holder.
        if (ball.hitPole && isGameRunning)
        {
            ball.hitPole                        = false;
            if(isTutor == false && !isSpace)
            {
                PlayRecordableAudioClip(audioClipCrowdAuuu, Vector3.zero);
            }

            if (hadBall != -1)
            {
                lastTouch                       = hadBall;
            }
            getBall                             = -1;
            hasBall                             = -1;
            hadBall                             = -1;
        }
    }

    /// <summary>
    /// Moves every pending stoppage forward once per frame: goal celebration to kickoff, out to
    /// restart, foul to penalty, kickoff to whistle, and penalty lineup to kick. Each branch waits
    /// on timer, and some also accept a press from the team taking the restart.
    /// </summary>
    void gameStarters()
    {
        // Called for its side effect: sets joypad.currentJoypad to the pad that owns the holder,
        // or to 4.
        HasCtrl(hasBall);
        if (goal != 0 && end == 0)
        {
            if (timer > 2f)
            {
                endCam(Reason.Goal);
            }

            Team onlyTeam = Team.NotSet;
            if (HasPlayers(Team.Team1) && HasPlayers(Team.Team2))
            {
                // 3 - goal swaps 1 and 2, so after a Team1 goal only Team2's player can restart.
                onlyTeam = (Team)(3 - goal);
            }

            // After a goal, play continues after 15 s, or earlier once the conceding side presses.
            // onlyTeam stays NotSet unless both teams have human players, so then any player may press.
            if (timer > 15f || (timer > 1f && joypad.ButtonPush(0, true, onlyTeam)))
            {
                endCam(Reason.Goal);

                // In a shootout, handlePenalty continues the kick sequence, so no kickoff is
                // prepared.
                if (shootout == 0)
                {
                    prepareKickoff();
                }
            }
        }

        if (out_ != 0 && end == 0)
        {
            // Throw-ins restart after 1 second and goal kicks and corners after 3, or after at
            // least 1 second when a player of the awarded team presses.
            float   maxTime = (out_ == 20 || out_ == 21) ? 1f : 3f;
            Team onlyTeam   = Team.NotSet;
            // Out values 1, 10 and 20 are Team1 restarts; every other value is treated as Team2's.
            if (out_ == 1 || out_ == 10 || out_ == 20)
            {
                onlyTeam    = Team.Team1;
            }
            else
            {
                onlyTeam    = Team.Team2;
            }

            if (timer > maxTime || (timer > 1f && joypad.ButtonPush(0, true, onlyTeam)))
            {
                if (out_ == 1 || out_ == 2)
                {
                    endCam(Reason.OutGoal);
                    prepareGoalkick();
                }
                else if (out_ == 10 || out_ == 11)
                {
                    endCam(Reason.OutCorner);
                    prepareCorner();
                }
                else if (out_ == 20 || out_ == 21)
                {
                    endCam(Reason.OutThrowin);
                    prepareThrowin();
                }
            }
        }

        if (foul != 0 && end == 0)
        {
            // The foul whistle blows once, because a timer between 0.25 and 0.75 is pushed 0.5
            // ahead, past the window. After 2.5 seconds the team that did not commit the foul gets
            // a penalty.
            if (timer > 0.25f && timer < 0.75f)
            {
                timer                          += 0.5f;
                PlayWhistle(Whistle.Intervention);
            }
            if (timer > 1f)
            {
                endCam(Reason.Foul);
            }
            if (timer > 2.5f)
            {
                penalty                             = (foul == 1 ? 2 : 1);
                preparePenalty();
            }
        }

        // In the tutorial, a Team2 attack that reaches x < -15 is cancelled with a new kickoff.
        if (isTutor && hadBall != -1 && stick[hadBall].team == Team.Team2 && ball.x < -15f)
        {
            prepareKickoff();
        }

        if (kickoff != 0 || penalty != 0)
        {
            if (timer > 0.9f)
            {
                startCam();
            }
        }

        // The kickoff whistle blows once: when the timer enters 1 to 1.5 s it jumps to 1.5 and
        // start is set. Buttons are cleared so an earlier press does not take the kick.
        if (kickoff != 0 && timer >= 1f && timer < 1.5f)
        {
            timer							= 1.5f;
            start							= 1;
            joypad.ButtonReset(0);
            PlayWhistle(Whistle.KickOff);
        }

        // From the second period on, a press before the whistle snaps every player onto its run
        // target.
        if (period > 1 && kickoff != 0 && start == 0 && joypad.ButtonPush(0, true, Team.NotSet))    //Patch
        {
            foreach (Stick t in stick)
            {
                t.pos3d                         = t.runTo;
            }
        }

        if (kickoff != 0 || goalkick != 0 || corner != 0 || throwin != 0 || penalty != 0)
        {
            // The restart timer stays at 0 until the taker is within 0.5 of its spot.
            if (distToRunTo(hasBall) > 0.5f)
            {
                timer						    = 0f;
            }

            // Presses are ignored in the first half second, for two seconds when no human owns the
            // taker, and before the kickoff whistle. After that, button1 is set to PUSH_END in a
            // demo, for an AI taker, or after a ten-second wait.
            if ((!pp.demo && timer <= 0.5f) || (!HasCtrl(hasBall) && timer <= 2f) || (start == 0 && penalty == 0))
            {
                joypad.ButtonReset(0, false);
                touchEndNodeSpace               = Vector3.zero;
            }
            else if (pp.demo || !HasCtrl(hasBall) || timer > 10f)
            {
                joypad.button1					= Joypad.PUSH_END;
            }
        }

        // Penalty lineup: presses are swallowed and the timer held at 0 until stick 0 or 11 and
        // the stick nine indices later (9 or 20) reach their spots. Then penaltyStep 1 allows the
        // kick, and the whistle sounds in that frame only.
        if (penalty != 0 && penaltyStep == 0)
        {
            joypad.ButtonReset(0, false);
            touchEndNodeSpace			        = Vector3.zero;
            
            int p1							    = (penalty == 1 ? 0 : 11);
            int p2							    = p1 + 9;

            if (distToRunTo(p1) < 0.5f && distToRunTo(p2) < 0.5f)
            {
                penaltyStep					    = 1;
            }

            if (penaltyStep == 1)
            {
                PlayWhistle(Whistle.KickOff);
            }
            timer							    = 0f;
            out_							    = 0;
        }
    }

    /// <summary>
    /// Convenience overload that whistles at the origin.
    /// </summary>
    void PlayWhistle(Whistle whistle)
    {
        PlayWhistle(whistle, Vector3.zero);
    }

    void PlayWhistle(Whistle whistle, Vector3 point)
    {
        switch (whistle)
        {
            case Whistle.GameEnd:
                PlayRecordableAudioClip(audioClipWhistleEnd, point);
                break;
            case Whistle.KickOff:
                PlayRecordableAudioClip(audioClipWhistle[0], point);
                break;
            case Whistle.Intervention:
                // Intervention whistles use clip 0 one time in ten; otherwise a random clip from
                // index 1 to Length - 2, because the int Range excludes its upper bound.
                int whistleIndex                = 0;
                if (GameEngineMath.GetRandomBool(90))
                {
                    whistleIndex                = UnityEngine.Random.Range(1, audioClipWhistle.Length - 1);
                }
                PlayRecordableAudioClip(audioClipWhistle[whistleIndex], point);
                break;
        }
    }

    /// <summary>
    /// For each human player whose stick is not the pending receiver, hands control to the
    /// best-placed outfield teammate after two seconds or on a short tap of button 1. The lowest
    /// score wins: distance to the ball, plus extra for sticks on the wrong side of the ball and
    /// for sticks wider than it.
    /// </summary>
    void changeControl()
    {
        pp                                      = GameEngineSingleton<PlayerProfile>.Instance;
        for (int t = 0; t < pp.players; t++)
        {
            if(pp.playersTeam[t] == Team.NotSet)
            {
                continue;
            }

            // Control stays put while this player's stick is the receiver of a pass.
            if (hasCtrl[t] == getBall)
            {
                continue;
            }

            joypad.currentJoypad                = t;


            bool buttonShort                    = false;
            // A press counts as a short tap when released after 1/30 to 0.5 seconds, and only
            // after the kickoff whistle.
            if (start != 0 && joypad.ButtonPushEnd(1))
            {
                buttonShort                     = (joypad.buttonPressTime > 0.0333f) && (joypad.buttonPressTime < 0.5f);
            }

            // In multiplayer this timer never advances, so control moves only by a tap or by the
            // SetCtrl calls on passes and restarts.
            if(!isMultiplayer)
            {
                evalCtrl                        += deltaTime;
            }

            // No switch happens while this player already controls the ball holder.
            if (hasBall != hasCtrl[t])
            {
                if (evalCtrl >= 2f || buttonShort)
                {
                    if (penalty == 0)
                    {
                        // curShift is +1 when this player's team attacks +x.
                        float curShift          = side * -1;
                        if (pp.playersTeam[t] == Team.Team2) curShift = -curShift;

                        float minDist           = 9999f;
                        int newCtrl             = -1;

                        int teamOffset          = (pp.playersTeam[t] == Team.Team1 ? 0 : 11);
                        // Only outfield sticks 1 to 10 of the player's team are candidates. A tap
                        // skips every stick already controlled, the current one included, so
                        // control moves to another stick when one is free.
                        for (int s = 1 + teamOffset; s < 11 + teamOffset; s++)
                        {
                            if (!stick[s].active || (buttonShort && HasCtrl(s, false)))
                                continue;

                            float dist          = distToBall(s);
                            // Example: the opponent holds the ball at x = 0 and this team attacks
                            // +x. A stick at x = 10 and 10 away scores 10 + 45 = 55, while one at
                            // x = -12 and 12 away scores 12, so the stick behind the ball wins.
                            // When the own team has the ball, sticks less than 5 ahead of it get
                            // 25 extra.
                            if (hasBall != -1)
                            {
                                if (stick[hasBall].team != pp.playersTeam[t])
                                {
                                    if ((stick[s].pos3d.x * curShift) > (ball.x * curShift) && dist > 1f)
                                    {
                                        dist    += 45f;
                                    }
                                }
                                else
                                {
                                    if ((stick[s].pos3d.x * curShift) < (ball.x * curShift + BLOCKX))
                                    {
                                        dist    += 25f;
                                    }
                                }
                            }
                            // Sticks wider than the ball get twice their z gap added, which
                            // favours sticks between the ball and the centre line.
                            if (Mathf.Abs(stick[s].pos3d.z) > Mathf.Abs(ball.z))
                            {
                                dist            += Mathf.Abs(stick[s].pos3d.z - ball.z) * 2;
                            }
                            if (dist < minDist)
                            {
                                minDist         = dist;
                                newCtrl         = s;
                            }
                        }

                        if (newCtrl != -1)
                        {
                            SetCtrl(newCtrl, t);
                        }
                        // A tap that triggered a switch is consumed, except in auto-run mode.
                        if (!pp.autoRun && buttonShort)
                        {
                            joypad.ButtonReset(0, false);
                        }
                    }
                }
            }
        }
    }

    // Penalty
    void handlePenalty()
    {
        // Runs every frame after the kick (penaltyStep 2 and higher). It checks for a keeper
        // block, ends a normal penalty once it is resolved, and in a shootout chooses who
        // celebrates and starts the next kick.
        if (penalty != 0 && penaltyStep >= 2)
        {
            penaltyStep++;
            // The defending keeper: index 11 when Team1 kicks, 0 when Team2 kicks.
            int keeper                  = (penalty == 1 ? 11 : 0);
            bool bounce                 = false;

            // KEEPER ---------------------------------------------

            if (!bounce
                && Mathf.Abs(stick[keeper].pos3d.x - ball.x) < 0.4f
                && Mathf.Abs(stick[keeper].pos3d.z - ball.z) < 1.25f)
            {
                // A keeper within 0.4 in x and 1.25 in z of the ball blocks it. A ball still
                // heading outward toward the goal is sent back at a fifth of its x acceleration.
                if ((ball.x > 0f && ball.accX > 0f) || (ball.x < 0f && ball.accX < 0f))
                {
                    ball.accX                 *= -0.2f;
                }

                bounce                          = true;

                // The stop sound plays only until a celebrant is chosen.
                if(chearer == -1)
                {
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                }
            }

            // ------------------------------------------------------
            // KATER
            // ------------------------------------------------------
            if (chearer == -1 && shootout != 0)
            {
                // A shootout kick is settled once the ball has flown one second, gone in, been
                // blocked, gone out, or crossed x = 45.5. A miss becomes out_ PenaltyMiss, so
                // updateTime's shootout check sees every kick as either a goal or an out.
                if (ball.flyTime >= 1f || goal != 0 || bounce || out_ != 0 || ball.x > HALFX + 0.5f)
                {
                    if (goal == 0)
                    {
                        PlayRecordableAudioClip(audioClipCrowdGoal, Vector3.zero);
                        out_                    = (int)Out.PenaltyMiss;
                    }

                    // (shootout - 1) / 2 is the round: kicks 1 and 2 are round 0, kicks 3 and 4
                    // round 1.
                    hud.SetPenaltyResult(penalty, goal != 0,  (shootout - 1) / 2);

                    // The kicker (9 or 20) celebrates a goal and the defending keeper (11 or 0) a
                    // miss. chearer stops being -1, so this branch runs once per kick.
                    if(goal != 0)
                    {
                        chearer                 = (penalty == 1 ? 9 : 20);
                    }
                    else
                    {
                        chearer                 = (penalty == 1 ? 11 : 0);
                    }
                    timer                       = 0f;
                    // A non-keeper celebrant walks back to its base spot.
                    if (stick[chearer].role != Role.Goal)
                    {
                        if (shootout != 0)
                        {
                            RunToBase(chearer);
                        }
                        else
                        {
                            stick[chearer].runTo.z -= 10f;
                            for (int t = 0; t < sticks; t++)
                            {
                                if (goal != 0 && (int)stick[t].team == penalty && stick[t].role != Role.Goal)
                                {
                                    stick[t].runTo       = stick[chearer].pos3d;
                                    stick[t].runTo.z    -= 5f;
                                }
                                else
                                {
                                    RunToBase(t);
                                }
                            }
                        }
                    }
                }
            }

            // Torschuss
            if (shootout == 0)
            {
                // A normal penalty returns to open play once the ball has flown a second, hit the
                // post or been blocked.
                if (ball.flyTime >= 1f || ball.hitPole || bounce)
                {
                    joypad.Reset();
                    penalty                     = 0;
                }
            }

            // Start next Penalty Shootout
            if (shootout != 0 && ball.flyTime > 2.8f)
            {
                // A new shootout kick starts once the ball has flown 2.8 seconds. period++
                // switches the kicking team through preparePenalty's parity, and shootout counts
                // the kicks.
                period++;
                preparePenalty();
                shootout++;
            }
        }
    }

    /// <summary>
    /// Runs per-stick behaviour for the frame, chosen by match state: parking inactive sticks,
    /// celebrations, restarts or open play. Chasing the loose ball and pressing the holder follow
    /// for all sticks.
    /// </summary>
    void updateSticks()
    {
        // Recomputed every frame; it stays -1 unless a human holds the ball outside a penalty.
        passTarget                              = -1;
        if (HasCtrl(hasBall) && penalty == 0)
        {
            passTarget                          = StickOnUserPassline(hasBall);
        }

        // fixedPos is cleared every frame, and whoever holds the ball must set it again. If it was
        // still set when a stoppage began, the ball is first released along its direction with
        // acceleration 20.
        if (ball.fixedPos != Vector3.zero)
        {
            if (out_ != 0 || goal != 0)
            {
                ball.setAcceleration(ball.dir.x * 20, 0, ball.dir.z * 20);
            }
        }
        ball.fixedPos                           = Vector3.zero;

        for (int t = 0; t < sticks; t++)
        {
            // Inactive sticks stand in a staggered row near z = -30, shifted for the tutorial and
            // space modes, with their run target on their own position.
            if (!stick[t].active)
            {
                int[] way                   	= new int[] { 4, 1, 8, 3, 6, 3, 7, 2, 9, 5, 4, 8, 3, 7, 1, 4, 6, 2, 9, 5, 2, 3, 0, 0, 0 };
                stick[t].pos3d.x				= -18.2f + t * 5f * 0.35f - way[t] * 5f * 0.02f;
                stick[t].pos3d.z				= -30f + way[t] * 5f * 0.02f + (isTutor ? 1.75f : (isSpace ? -1.75f : 0f));
                stick[t].runTo					= stick[t].pos3d;
                stick[t].doStand();
            }
            else
            {
                if (intro != 0)
                {
                    continue;
                }

                // While a shootout celebrant is set, only that stick cheers, on about one frame in
                // ten.
                if (chearer != -1)
                {
                    if (t == chearer && CCRANDOM_0_1() < 0.1f)
                    {
                        stick[t].doChear(0);
                    }
                }
                else if (goal != 0)
                {
                    // Goal celebration: every four seconds stick 0 triggers a crowd sound. The
                    // scorers' outfield sticks run to random spots near the goal end and cheer,
                    // while the conceding team and the keepers walk home.
                    if (!isTutor)
                    {
                        if (t == 0 && timerSound > 4f)
                        {
                            timerSound          = 0f;

                            if(isSpace)
                            {
                                PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                            }
                            else
                            {
                                PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                            }
                        }

                        stick[t].dontRun            = false;
                        if ((int)stick[t].team == goal && stick[t].role != Role.Goal)
                        {
                            // life restarts each second, so a celebrating stick picks a new spot
                            // once per second. Spots lie near x = ±37.5 and z = -10, spread by ±5
                            // in x and ±2.5 in z by the sine of the stick index. A stick within 5
                            // of its spot plays the chosen celebration.
                            if (stick[t].life > 1f)
                            {
                                stick[t].life       = 0f;
                                stick[t].runTo.Set((ball.x < 0 ? -HALFX + BLOCKX * 1.5f : HALFX - BLOCKX * 1.5f) + Mathf.Sin(stick[t].KI) * 5f * 1f,
                                                    0, -BLOCKZ * 2f + Mathf.Sin(stick[t].KI * 1.2f) * 5f * 0.5f);

                                if (goalChearType != 0 && distToRunTo(t) < 5f)
                                {
                                    stick[t].doChear(goalChearType);
                                }
                            }

                            if (goalChearType == 0 && CCRANDOM_0_1() < 0.035f)
                            {
                                stick[t].doChear(0);
                            }
                        }
                        else
                        {
                            stick[t].dontRun        = true;
                            stick[t].defend         = 0f;
                            RunToBase(t);
                        }
                    }
                    else
                    {
                        stick[t].dontRun            = true;
                        stick[t].defend             = 0f;
                        RunToBase(t);
                    }
                }
                else if (end != 0)
                {
                    continue;
                }
                else
                {
                    // Normal play: set-piece logic during restarts, GameAI otherwise while the
                    // ball is in, and Intercept for any stick that is not busy in an animation.
                    if (isSpecial)
                    {
                        SpecialAI(t);
                    }
                    else if (out_ == 0)
                    {
                        GameAI(t);
                    }

                    if (!isSpecial && stick[t].faint == 0 && stick[t].trip == 0 && stick[t].standup == 0 && stick[t].goaljump == 0 && stick[t].pass == 0 && stick[t].kick == 0 && stick[t].throwin == 0)
                    {
                        Intercept(t);
                    }
                }
            }
        }

        // AI GETS BALL
        if (!isSpecial && out_ == 0 && goal == 0 && end == 0 && hasBall == -1)
        {
            // Chasing a loose ball and pressing the holder are decided once per frame for all
            // sticks, after the per-stick AI.
            GoForBall();
        }
        if (!isSpecial && out_ == 0 && goal == 0 && end == 0 && hasBall != -1)
        {
            Defend();
        }
    }

    /// <summary>
    /// Counts possession, advances the clock, ends periods after added time, decides shootouts and
    /// paces crowd chants.
    /// </summary>
    void updateTime()
    {
        // Possession is counted in frames for the last holder's team, from the kickoff whistle
        // until the period ends.
        if (hadBall != -1 && start > 0 && end == 0)
        {
            stat_ball[(int)stick[hadBall].team]++;
        }

        // The clock stops before the kickoff whistle, after the period, in the tutorial, during
        // shootouts and while paused. Running play adds timeStep per 60 fps frame; stoppages add
        // 1, which is 60 units, or one game second per real second.
        if (start == 0 || end != 0 || isTutor || shootout != 0 || IsPause())
        {
            time                           = time;
        }
        else if(isGameRunning)
        {
            time                           += timeStep * Game.deltaTimeFactor;
            deltaTimeForAnalyticsSum       += deltaTime;
            deltaTimeForAnalyticsCount++;
        }
        else
        {
            time                           += 1f * Game.deltaTimeFactor;
        }

        // At 45:00 in period 1 the added minutes are drawn: (int)(1 + r * 3.99) gives 1 to 4. When
        // the clock reaches 45 plus those minutes, the period ends with a kickoff whistle and all
        // pending restarts are cleared.
        if (period == 1 && end == 0 && time >= (45f + timeAdd) * 3600)
        {
            if (timeAdd == 0)
            {
                timeAdd                     = (int)(period + CCRANDOM_0_1() * 3.99f);
            }
            else
            {
                end                         = 1;
                timer                       = 0f;
                kickoff                     = goalkick = corner = throwin = foul = penalty = 0;
                time                        = (45f + timeAdd) * 3600;
                PlayWhistle(Whistle.KickOff);
            }
        }

        // Periods 2 to 4 end regularly at 90, 105 and 120 minutes. Period 2 adds 2 to 5 minutes,
        // the overtime periods 1 to 2.
        float[] flTime                      = new float[] { 0, 45, 90, 105, 120 };
        if (period >= 2 && period <= 4 && end == 0 && time >= (flTime[period] + timeAdd) * 3600)
        {
            if (timeAdd == 0)
            {
                if (period == 2)
                {
                    timeAdd                 = (int)(period + CCRANDOM_0_1() * 3.99f);
                }
                else
                {
                    timeAdd                 = (int)(1 + CCRANDOM_0_1() * 1.99f);
                }
            }
            else
            {
                end                         = 1;
                timer                       = 0f;
                timerSound                  = 0f;
                kickoff                     = goalkick = corner = throwin = foul = penalty = 0;
                time                        = (flTime[period] + timeAdd) * 3600;

                // The match ends after period 2 unless overtime is on and the score is level, and
                // after period 4 unless it is still level. A level score with overtime gets only
                // the kickoff whistle and continues through endPeriodAndGame; period 3 always
                // continues.
                if (!overtime || (period == 2 && stat_score[1] != stat_score[2]) || (period == 4 && stat_score[1] != stat_score[2]))
                {
                    PlayWhistle(Whistle.GameEnd);
                    endMatch                = 1;
                }
                else
                {
                    PlayWhistle(Whistle.KickOff);
                }
            }
        }

        // Shootout check after each kick while its goal or out flag is set. Kick n is Team1's when
        // odd. After it Team1 has diff1 = 5 - (n + 1) / 2 kicks left and Team2 diff2 = 5 - n / 2.
        // After kick 7 these are 1 and 2, so a 4 - 1 score ends it because Team1's lead of 3
        // exceeds Team2's two remaining kicks.
        if (period >= 5)
        {
            if (goal != 0 || out_ != 0)
            {
                bool decided                = false;
                if (shootout >= 6 && shootout <= 9)
                {
                    int diff1               = 5 - (shootout + 1) / 2;
                    int diff2               = 5 - (shootout + 0) / 2;

                    if ((stat_score[1] > (stat_score[2] + diff2))      || (stat_score[2] > (stat_score[1] + diff1)))
                    {
                        decided                 = true;
                    }
                }
                // From kick 10 on, the shootout ends after any pair of kicks that leaves the
                // scores unequal.
                if ((shootout >= 10 && shootout % 2 == 0) || decided)
                {
                    if (stat_score[1] != stat_score[2])
                    {
                        PlayRecordableAudioClip(audioClipWhistleEnd, Vector3.zero);
                        shootout                = 0;
                        this.end                = 1;
                        penalty                 = 0;
                        penaltyStep             = 0;
                        timer                   = 0f;
                        timerSound              = 0f;
                        endMatch                = 1;
                    }
                }
                // The post flag is cleared on every check, so a post hit never ends shootout open
                // play.
                ball.hitPole                    = false;
            }
        }

        // A crowd chant after 5 s and drums after 20 s of timerSound each play once, because
        // timerSound is pushed one second past its window. The cycle restarts after 30 s.
        if (end == 0 && !isTutor)
        {
            if (timerSound > 5f && timerSound < 6f)
            {
                timerSound++;
                PlayRecordableAudioClip(audioClipCrowdSing, Vector3.zero);
            }
            else if (timerSound > 20f     && timerSound < 21f)
            {
                timerSound++;
                PlayRecordableAudioClip(audioClipCrowdDrums, Vector3.zero);
            }
            else if (timerSound > 30f)
            {
                timerSound                      = 0f;
            }
        }
    }

    /// <summary>
    /// Handles the end of the match once, the end-of-period walk-off, and the break that leads into
    /// the next period or the shootout.
    /// </summary>
    void endPeriodAndGame()
    {
        // endMatch moves to 2 immediately, so this block runs once: winner, score submission,
        // trophies, achievements, season results and fps analytics.
        if (endMatch == 1)
        {
            endMatch++;

            if (stat_score[1] > stat_score[2])
            {
                won                             = Team.Team1;
            }
            else if (stat_score[2] > stat_score[1])
            {
                won                             = Team.Team2;
            }
            else
            {
                won                             = Team.NotSet;
            }

            // Scores are submitted only for Team1 wins in single-player play outside demo,
            // tutorial, shootout and party modes.
            if (won == Team.Team1 && !pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer)
            {
                GameEngineSingleton<SeasonManager>.Instance.submitScoreAndAchievement(pp.selectedTeam1, pp.selectedTeam2, stat_score[1] - stat_score[2], pp.level);
            }

            // Trophies for quick, space and shootout games record Winner only when Team1 won;
            // draws and losses count as Runner.
            if (isFastGame || isSpace || isShootout)
            {
                if (!isMultiplayer)
                {
                    GameEngineSingleton<SeasonManager>.Instance.saveTrophy(pp.selectedGameModeDefinition, pp.selectedTeam1, (won == Team.Team1 ? SeasonManager.Trophy.Winner : SeasonManager.Trophy.Runner));
                }
            }

            if (!pp.demo && !isTutor && !isShootout && !isParty && !isMultiplayer)
            {
                // Possession percentage, rounded. For example, 700 against 300 frames gives 70,
                // which unlocks the achievement. If both counts are 0, total is 0 and the float
                // division yields NaN.
                float total                     = stat_ball[1] + stat_ball[2];
                float h1                        = stat_ball[1];
                int p                           = (int)((h1 / total) * 100f + 0.5f);
                if (p >= 70)
                {
                    GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(Defs.achievementBallPossession);
                }
            }

            if (isSeason)
            {
                GameEngineSingleton<SeasonManager>.Instance.simuRound(pp.selectedGameModeDefinition.seasonDefinition, pp.selectedTeam1, pp.selectedTeam2, won,
                    stat_score[1], stat_score[2]);
            }

            if(deltaTimeForAnalyticsCount != 0)
            {
                // Average fps rounded down to a multiple of 5: a mean frame time of 0.0175 s gives
                // 57, then 55.
                int fps = (int)((1.0f / (deltaTimeForAnalyticsSum / deltaTimeForAnalyticsCount)));
                fps /= 5;
                fps *= 5;

                GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Quality", new Dictionary<string, object> { { "AvgFPS", "" + fps + " FPS" }, { "Quality", "Quality " + GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevel() } });
            }
        }

        // Two seconds after the end of the match, the stats screen is shown once.
        if (endMatch == 2 && timer > 2f)
        {
            endMatch++;
            endCam(Reason.GameEnd);
            hud.ShowStatsAfterGame();
        }
        // end counts frames since the period ended; the walk-off below is staggered by it.
        if (end != 0)
        {
            end++;

            if (timerSound > 3f)
            {
                timerSound                      = 0f;

                if (isSpace)
                {
                    PlayRecordableAudioClip(audioClipCrowdFew, Vector3.zero);
                }
                else
                {
                    PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                }
            }
        }

        // Half-time and overtime breaks: after 10 s, or after 1 s with a press, the next period
        // starts with a kickoff, or with a shootout from period 5 on.
        if (period >= 1 && end != 0 && endMatch == 0)
        {
            if ((timer > 10f || (timer > 1f && joypad.ButtonPush(0, true, Team.NotSet))))
            {
                endCam(Reason.HalfTime);
                preparePeriod();

                if (period <= 4)
                {
                    prepareKickoff();
                }
                else                
                {
                    preparePenalty();
                    hud.ShowPenaltyScore(true);
                    shootout                    = 1;
                }
                end                             = 0;
                start                           = 0;

                // After preparePeriod, period 2 means the second half and period 3 the first
                // overtime half; a full-screen ad is requested at both.
                if (period == 2 || (overtime && period == 3))
                {
                    GameEngineSingleton<GameEngine>.Instance.location = "HalfTime";
                    Adunion4Unity.Instance.ShowFullScreenAd("19");
                }
            }
        }

        if (end != 0)
        {
            for (int t = 0; t < sticks; t++)
            {
                if (!stick[t].active)
                {
                    continue;
                }

                stick[t].defend                 = 0f;

                // At half time every stick walks off, and at full time the losing team does
                // (everyone on a draw), toward the -z side in turn. Stick t leaves after 15 + role
                // * 10 + t * 10 frames, so midfielder 5 waits 15 + 30 + 50 = 95 frames.
                if (period == 1 || stick[t].team != won)
                {
                    stick[t].dontRun            = true;
                    if (end > 15 + (int)stick[t].role * 10 + t * 10)
                    {
                        if (!isSpace)
                        {
                            if (Mathf.Abs(stick[t].pos3d.x) < 5f)
                            {
                                stick[t].runTo.Set(0, 0, -10f * 5f - t * 5f * 0.25f);
                            }
                            else
                            {
                                stick[t].runTo.Set(0, 0, -5.5f * 5f - t * 5f * 0.25f);
                            }
                        }
                        else
                        {
                            stick[t].runTo.Set(-9.1f + t * 5f * 0.18f, 0f, -11.7f);
                        }
                    }
                }
                else if (period >= 2 && won != Team.NotSet)
                {
                    // The winners keep running to new spots around the centre once per second and
                    // cheer at random.
                    stick[t].dontRun            = false;

                    if (stick[t].team == won)
                    {
                        if (stick[t].life > 1f)
                        {
                            stick[t].life       = 0f;
                            stick[t].runTo.Set(Mathf.Sin(stick[t].KI) * 5f * 0.75f, 0f,
                                                -5f + Mathf.Sin(stick[t].KI * 1.2f) * 5f * 0.75f);
                        }

                        if (CCRANDOM_0_1() < 0.035f)
                        {
                            stick[t].doChear(0);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves to the next period. Sets the clock to the period's start, flips the sides, places both
    /// teams beyond the -z touchline, and gives them jittered run targets on the formation. Roles
    /// are set in the first period, and speeds always follow the skill factors.
    /// </summary>
    void preparePeriod()
    {
        intro                                   = (isTutor || isSpace || isSkillgame == true ? 0 : 1);
        if (period != 0)
        {
            intro                               = 0;
        }

        // Formation as x, z pairs for indices 0 to 10, laid out for Team1 when side is -1; Team2
        // uses the mirrored x. The keeper's x is recomputed as -44, or -43.5 in space mode.
        float[] formation                       = new float[]{0,0 , -27.5f, -16f , -30f, -5f , -30f, 5f , -27.5f, 16f , -17.5f, -14f , -15f, 0 , -17.5f, 14f , -5f, -12.5f , -5f, 0 , -5f, 12.5f };
        formation[0]                            = -5f * (isSpace ? 8.7f : 8.8f) ;

        Role[] formationRoles                   = new Role[] { Role.Goal, Role.Def, Role.Def, Role.Def, Role.Def, Role.Mid, Role.Mid, Role.Mid, Role.Off, Role.Off, Role.Off };
        float[] flTime                          = new float[] { 0, 45, 90, 105, 120 };
        if (period <= 4)
        {
            // A new period starts at the previous regular end: 0, 45:00, 90:00, 105:00 or 120:00.
            // From period 5 on, the clock is left as it is.
            time                                = flTime[period] * 3600;
        }

        period                                  +=  1;
        // Odd periods get side -1 and even periods side 1, so the teams switch ends every period.
        side                                    = (period % 2 == 1 ? -1 : 1);
        joypad.Reset();
        timeAdd                                 = 0;

        for (int t = 0; t < 11; t++)
        {
            // Both teams start outside the pitch beyond z = -42 and walk in to their run targets.
            stick[t].pos3d.Set(11.85f, 0, -42.5f - t * 5f * 0.2f);
            stick[t + 11].pos3d.Set(-11.85f, 0, -45f - t * 5f * 0.2f);

            if (isSpace && period == 1)
            {
                stick[t].pos3d.Set(-1.8f -             t * 5f * 0.09f, 0f,  0f +       t * 5f * 0.2f);
                stick[t + 11].pos3d.Set(1.8f +         t * 5f * 0.09f, 0f,  0f -       t * 5f * 0.2f); 
            }

            // Outfield run targets get up to ±2 of jitter; keepers get none. basePos keeps the
            // exact formation spot.
            float jitter                        = 2f;
            if (t == 0 || t == 11)
            {
                jitter                          = 0f;
            }

            if (period == 1)
            {
                stick[t].role                   = formationRoles[t];
                stick[t + 11].role              = formationRoles[t];
            }

            // Team1's x is the formation x times -side. In period 1 a defender at -27.5 stays at
            // -27.5; in period 2 it moves to 27.5.
            stick[t].runTo.Set(-formation[t * 2] * side + CCRANDOM_MINUS1_1() * jitter, 0,
                                formation[t * 2 + 1] + CCRANDOM_MINUS1_1() * jitter);
            stick[t + 11].runTo.Set(formation[t * 2] * side + CCRANDOM_MINUS1_1() * jitter, 0,
                                formation[t * 2 + 1] + CCRANDOM_MINUS1_1() * jitter);

            stick[t].basePos.Set(-formation[t * 2] * side, 0, formation[t * 2 + 1]);
            stick[t + 11].basePos.Set(formation[t * 2] * side, 0, formation[t * 2 + 1]);
        }

        for (int t = 0; t < sticks; t++)
        {
            // Speed = 0.8 + factor * 0.2, so a defense factor of 0.68 gives 0.936. Difficulty 0
            // takes 0.15 off, difficulty 3 adds 0.10.
            if(stick[t].role == Role.Def || stick[t].role == Role.Mid)
            {
                stick[t].speed              = 0.8f + pref_defense[(int)stick[t].team] * 0.2f;
            }
            else if(stick[t].role == Role.Off)
            {
                stick[t].speed              = 0.8f + pref_offense[(int)stick[t].team] * 0.2f;
            }
            else
            {
                stick[t].speed              = 1.0f;
            }

            if (pp.level == 0) stick[t].speed -= 0.15f;
            if (pp.level == 3) stick[t].speed += 0.10f;
        }
    }

    /// <summary>
    /// Resets the field for a kickoff, unlocks any deferred achievement, clears every pending
    /// restart and restarts the recorder.
    /// </summary>
    void prepareKickoff()
    {
        audioSourceDance.Stop();
        timeSincePrepareKickoff                 = 0f;
        if (!string.IsNullOrEmpty(unlockAchievementAtNextKickoff))
        {
            GameEngineSingleton<GameEngineGameCenter>.Instance.UnlockAchievement(unlockAchievementAtNextKickoff);
            unlockAchievementAtNextKickoff      = string.Empty;
        }
        recorder.Reset();

        for (int t = 0; t < sticks; t++)
        {
            stick[t].doStand();
            stick[t].dontRun                    = false;
            stick[t].defend                     = 0f;
            RunToBase(t);
            // After a goal, players are placed at their base targets at once instead of walking
            // there.
            if (goal != 0)
            {
                stick[t].pos3d.Set(stick[t].runTo.x, 0f, stick[t].runTo.z);
            }
        }

        float shift                             = side * -1;
        // Team1 kicks off in odd periods (goal 0 and side -1), after a Team2 goal, and always in
        // the tutorial; otherwise Team2 does. The kicker 9 waits on the spot with 8 beside it, and
        // Team2's 20 stands 12.5 back in its own half.
        if (goal == 0 && side == -1 || goal == 2 || isTutor)
        {
            stick[9].runTo.Set(0.25f * -BLOCKX * shift, 0, 0f);
            stick[8].runTo.Set(0.15f * -BLOCKX * shift, 0, -1.1f * BLOCKZ);

            stick[20].runTo.Set(HALFZ * 0.5f * shift, 0, 0f);

            if (isSpace)
            {
                stick[20].runTo.Set(BLOCKX * 3.5f * shift, 0f, 0.5f * BLOCKZ);
                stick[19].runTo.Set(BLOCKX * 3.7f * shift, 0f, -0.7f * BLOCKZ);
            }

            hasBall                             = 9;
            hadBall                             = hasBall;
            getBall                             = -1;
            kickoff                             = 1;
            SetCtrl(hasBall);
        }
        else if (goal == 0 && side == 1 || goal == 1)
        {
            stick[20].runTo.Set(0.25f * BLOCKX * shift, 0, 0f);
            stick[19].runTo.Set(0.15f * BLOCKX * shift, 0, -1.1f * BLOCKZ);

            stick[9].runTo.Set(-HALFZ * 0.5f * shift, 0, 0f);

            if (isSpace)
            {
                stick[9].runTo.Set(-BLOCKX * 3.5f * shift, 0f, 0.5f * BLOCKZ);
                stick[8].runTo.Set(-BLOCKX * 3.7f * shift, 0f, -0.7f * BLOCKZ);
            }

            hasBall                             = 20;
            hadBall                             = hasBall;
            getBall                             = -1;
            kickoff                             = 2;
            SetCtrl(hasBall);
        }

        // Control is rebuilt: human players on Team1 get the first free sticks of 9, 8, 10, 7 in
        // that order, and Team2 players those of 20, 21, 19, 18.
        hasCtrl                                 = new int[]{ -1, -1, -1, -1, -1 };
        SetCtrls(new int[] { 9, 8, 10, 7 });
        SetCtrls(new int[] { 20, 21, 19, 18 });

        ball.reset(0, 0, 0);

        if (goal != 0)
        {
            cameraMove.Reset();
        }

        goal                                    = 0;
        out_                                    = 0;
        goalkick                                = corner = throwin = 0;
        penalty                                 = penaltyStep = 0;
        timer                                   = 0;

        // The int Range excludes 4, so this yields 0 to 3.
        goalChearType                           = Mathf.Clamp(UnityEngine.Random.Range(0, 4), 0, 3);
    }

    /// <summary>
    /// Places a goal kick for the team in out_: 1 means Team1's keeper (0) kicks and 2 means
    /// Team2's keeper (11).
    /// </summary>
    void prepareGoalkick()
    {
        for (int t = 0; t < sticks; t++)
        {
            stick[t].dontRun                    = false;
            stick[t].defend                     = 0f;
            RunToBase(t);
        }

        float shift                             = side * -1;
        // The ball goes 6 units off centre, on the side where it went out. It is placed at x = -40
        // * shift for out_ 1 and +40 * shift for out_ 2, so a Team1 goal kick in period 1 is at
        // (-40, ±6).
        float spotZ                             = (outPos.z > 0 ? 1 : -1) * 5 * 1.2f;

        if (out_ == 1)
        {
            ball.reset(-(HALFX - BLOCKX) * shift, 0f, spotZ);
            stick[0].runTo.Set(-(HALFX - 0.5f) * shift, 0f, spotZ * 0.9f);

            hasBall                             = 0;
            hadBall                             = hasBall;
            SetCtrl(hasBall);
        }
        else if (out_ == 2)
        {
            ball.reset((HALFX - BLOCKX) * shift, 0f, spotZ);
            stick[11].runTo.Set((HALFX - 0.5f) * shift, 0f, spotZ * 0.9f);

            hasBall                             = 11;
            hadBall                             = hasBall;
            SetCtrl(hasBall);
        }

        // goalkick keeps the Out value; SpecialAI uses it to pick random receivers from the
        // correct team.
        goalkick                                = out_;
        goal                                    = 0;
        out_                                    = 0;

        timer                                   = 0;

        chearer                                 = -1;
    }

    /// <summary>
    /// Places both teams for a corner by role and puts the taker next to the corner spot. The
    /// taking team's human also receives a defender's stick on the other team.
    /// </summary>
    void prepareCorner()
    {
        float shift                             = side * -1;
        // shift is the attacking direction of the team taking the corner.
        if (out_ == 11)
        {
            shift                               = -shift;
        }

        for (int t = 0; t < sticks; t++)
        {
            stick[t].dontRun                    = false;
            stick[t].defend                     = 0f;

            if (stick[t].role == Role.Goal)
            {
                RunToBase(t);
            }
            else
            {
                // Outfield players move along x from base by role. The attacking team shifts 42.5,
                // 47.5 or 40 for Def, Mid and Off, the defending team 10 or 15 toward the same
                // goal, then each gets ±2 of jitter. A Team1 defender based at -27.5 heads to
                // about 15 for a corner in period 1.
                float rx                        = 0f;

                #region Attacking
                // Attacking

                float bx                        = HALFX - BLOCKX * 0.5f;

                if ((stick[t].team == Team.Team1 && out_ == (int)Game.Out.Corner1 ) || (stick[t].team == Team.Team2 && out_ == (int)Game.Out.Corner2))
                {
                    if (stick[t].role == Role.Def)
                    {
                        rx                      = bx * shift;
                    }

                    if (stick[t].role == Role.Mid)
                    {
                        rx                      = (bx + BLOCKX) * shift;
                    }

                    if (stick[t].role == Role.Off)
                    {
                        rx                      = (bx - BLOCKX * 0.5f) * shift;
                    }
                }
                #endregion
                #region Defending
                // Defending
                if ((stick[t].team == Team.Team1 && out_ == (int)Game.Out.Corner2 ) || (stick[t].team == Team.Team2 && out_ == (int)Game.Out.Corner1))
                {
                    if (stick[t].role == Role.Def)
                    {
                        rx                      = (BLOCKX * 2) * shift;
                    }

                    if (stick[t].role == Role.Mid)
                    {
                        rx                      = (BLOCKX * 3) * shift;
                    }

                    if (stick[t].role == Role.Off)
                    {
                        rx                      = (BLOCKX * 3) * shift;
                    }
                }
                #endregion

                float gap                       = BLOCKZ*0.4f;
                float runX                      = stick[t].basePos.x + CCRANDOM_MINUS1_1() * gap + rx;
                float runZ                      = stick[t].basePos.z + CCRANDOM_MINUS1_1() * gap;
                stick[t].runTo.Set(runX, 0, runZ);
            }
        }

        // The corner spot is z = ±24.5 on the side the ball went out. The taker is 7 for +z and 5
        // for -z (9/8 in space, 6/5 in the tutorial), plus 11 for Team2.
        float spotZ                             = (outPos.z > 0 ? 1 : -1) * 5 * 4.9f;
        int taker                               = (spotZ > 0 ? 7 : 5);
        if (isSpace)
        {
            taker                               = (spotZ > 0 ? 9 : 8);
        }
        else if (isTutor)
        {
            taker                               = (spotZ > 0 ? 6 : 5);
        }

        if (out_ == 11)
        {
            taker                               += 11;
        }

        shift                                   = side * -1;
        if (out_ == (int)Game.Out.Corner1)
        {
            ball.reset((HALFX - 0.5f) * shift, 0, spotZ);
            stick[taker].runTo.Set((HALFX + 0.5f) * shift, 0, spotZ * 1.1f);

            hasBall                             = taker;
            hadBall                             = hasBall;
            SetCtrl(hasBall);
            // A human defending the corner gets one of its defenders: 13 or 14 for Team2, 2 or 3
            // for Team1, by side of the spot.
            SetCtrl(spotZ < 0 ? 13 : 14);
        }
        else if (out_ == (int)Game.Out.Corner2)
        {
            ball.reset(-(HALFX - 0.5f) * shift, 0, spotZ);
            stick[taker].runTo.Set(-(HALFX + 0.5f) * shift, 0, spotZ * 1.1f);

            hasBall                             = taker;
            hadBall                             = hasBall;
            SetCtrl(hasBall);
            SetCtrl(spotZ < 0 ? 2 : 3);
        }

        corner                                  = out_;
        goal                                    = 0;
        out_                                    = 0;

        timer                                   = 0;

        chearer                                 = -1;
    }

    /// <summary>
    /// Shifts every outfield player toward the point where the ball went out, sends the nearest
    /// eligible teammate to the touchline and puts the ball on it.
    /// </summary>
    void prepareThrowin()
    {
        for (int t = 0; t < sticks; t++)
        {
            stick[t].dontRun                    = false;
            stick[t].defend                     = 0f;

            if (stick[t].role == Role.Goal)
            {
                RunToBase(t);
            }
            else
            {
                // The lateral shift is the gap from the team's reference midfielder (6 or 17) to
                // the out point, capped at ±40, or ±15 when both lie in the same half. Midfielders
                // take 80% of it, defenders 70%, forwards all of it.
                float rx                        = outPos.x;
                int index                       = 6;
                if (stick[t].team == Team.Team2)
                {
                    index                       += 11;
                }
                rx                              = outPos.x - stick[index].basePos.x;
                int waySize                     = 8;
                if ((outPos.x < 0 && stick[index].basePos.x < 0) || (outPos.x > 0 && stick[index].basePos.x > 0))
                {
                    waySize                     = 3;
                }
                if (rx > BLOCKX * waySize)
                {
                    rx                          = BLOCKX * waySize;
                }
                if (rx < -BLOCKX * waySize)
                {
                    rx                          = -BLOCKX * waySize;
                }
                if (stick[t].role == Role.Mid)
                {
                    rx                          *= 0.8f;
                }
                else if (stick[t].role == Role.Def)
                {
                    rx                          *= 0.7f;
                }


                // The throwing team moves 5 toward the touchline where the ball went out,
                // opponents 2.5 away from it. Targets within 5 of a touchline are pulled back by
                // 5.
                float rz                        = 0f;

                if ((stick[t].team == Team.Team1 && out_ == (int)Game.Out.Throwin1) || (stick[t].team == Team.Team2 && out_ == (int)Game.Out.Throwin2))
                {
                    rz                          = BLOCKZ;
                }
                else
                {
                    rz                          = -BLOCKZ * 0.5f;
                }

                if (outPos.z < 0)
                {
                    rz                          = -rz;
                }

                float gap                       = BLOCKZ * 0.4f;
                float runX                      = stick[t].basePos.x + CCRANDOM_MINUS1_1() * gap + rx;
                float runZ                      = stick[t].basePos.z + CCRANDOM_MINUS1_1() * gap + rz;

                if (runZ > HALFZ - BLOCKZ)
                {
                    runZ                        -= BLOCKZ;
                }
                else if (runZ < -HALFZ + BLOCKZ)
                {
                    runZ                        += BLOCKZ;
                }

                stick[t].runTo.Set(runX, 0, runZ);
            }
        }

        // The spot is on the touchline at z = ±30 at the x where the ball left; the ball starts at
        // 95% of that z.
        float spotX                             = outPos.x;
        float spotZ                             = (outPos.z > 0 ? 1 : -1) * 5 * 6;

        // Example: for Throwin1 sticks 1 to 7 are scanned and the nearest active one takes the
        // throw.
        int firstIndex                          = (out_ == (int)Game.Out.Throwin1 ? 1 : 12);
        float bestDist                          = 9999f;
        int taker                               = -1;
        // The taker is the nearest active player among indices 1..7 of the team. If none of them
        // is active, taker stays -1.
        for (int t = firstIndex; t < firstIndex + 7; t++)
        {
            if (!stick[t].active)
            {
                continue;
            }

            float d                             = distance(spotX, spotZ, stick[t].pos3d.x, stick[t].pos3d.z);
            if (d < bestDist)
            {
                bestDist                        = d;
                taker                           = t;
            }
        }

        stick[taker].runTo.Set(spotX, 0, spotZ);

        ball.reset(spotX, 0, spotZ * 0.95f);

        hasBall                                 = taker;
        hadBall                                 = hasBall;
        SetCtrl(hasBall);

        throwin                                 = out_;
        goal                                    = 0;
        out_                                    = 0;

        timer                                   = 0;
    }

    /// <summary>
    /// Sets up either a foul penalty or the next shootout kick: places every player, the kicker,
    /// the defending keeper and the ball, and gives control of kicker and keeper to their teams'
    /// players.
    /// </summary>
    void preparePenalty()
    {
        int n                                   = 1;
        // After a foul, n points the kick at the goal the kicking team attacks. Non-keepers keep
        // their z and stand at x = 25.5 when within 7.5 of the centre line, otherwise at 29, each
        // ±0.45. Defenders of the kicking team stand at 20.
        if (foul != 0)
        {
            penalty                             = (foul == 1 ? 2 : 1);
            if (penalty == 1 && side == 1)
                n = -1;
            if (penalty == 2 && side == -1)
                n = -1;

            for (int t = 0; t < sticks; t++)
            {
                if (stick[t].role == Role.Goal)
                {
                    continue;
                }

                float d                         = (Mathf.Abs(stick[t].runTo.z) < 5f * 1.5f ? 5.1f : 5.8f);
                if ((int)stick[t].team == penalty && stick[t].role == Role.Def)
                {
                    d                           = 4f;
                }

                stick[t].runTo.x                = (5f * d + CCRANDOM_MINUS1_1() * 5f * 0.09f) * n;
            }
        }
        else
        {
            // Shootout kicks alternate by period parity, Team1 on odd periods. Both teams line up
            // in rows between x = 23.5 and 28.5, Team1 on +z and Team2 on -z. n stays 1, so every
            // kick goes to the +x goal.
            penalty                             = (period % 2 == 1 ? 1 : 2);

            for (int t = 0; t < 11; t++)
            {
                stick[t].runTo.Set(23.5f + t * 5f * 0.1f + CCRANDOM_MINUS1_1() * 5f * 0.1f, 0, GOALZ + t * 5f * 0.19f + CCRANDOM_MINUS1_1() * 5f * 0.05f);
                stick[t + 11].runTo.Set(23.5f + t * 5f * 0.1f + CCRANDOM_MINUS1_1() * 5f * 0.1f, 0, -GOALZ - t * 5f * 0.19f + CCRANDOM_MINUS1_1() * 5f * 0.05f);
            }
        }

        // The kicker (9 or 20) waits 4 behind the ball at 35n. The other team's keeper stands at
        // 44n, one unit inside the goal line.
        int kater                               = (penalty == 1 ? 0 : 11);
        int hasKater                            = 9 + kater;
        stick[hasKater].runTo.Set(31f * n, 0f, 0f);
        stick[11 - kater].runTo.Set(44f * n, 0, 0f);
        ball.reset(35f * n, 0f, 0f);

        for (int t = 0; t < sticks; t++)
        {
            stick[t].dontRun                    = false;
            stick[t].defend                     = 0f;
        }
        hasBall                                 = hasKater;
        hadBall                                 = hasBall;
        // Both kicker and defending keeper are offered to their teams' players, so in multiplayer
        // one player shoots and the other dives.
        if (penalty == 1)
        {
            SetCtrl(hasKater);
            SetCtrl(11);
        }
        else
        {
            SetCtrl(hasKater);
            SetCtrl(0);
        }

        foul                                    = 0;
        goal                                    = 0;
        out_                                    = 0;
        timer                                   = 0;

        penaltyStep                             = 0;
        chearer                                 = -1;
    }
    #endregion
    #region AI
    /* _____________________________________________________________________________
        __AI__
     * __________________________________________________________________________ */
    int StickOnUserPassline(int who)
    {
        // Finds the teammate the human is aiming at. Auto-run returns the touched player.
        // Otherwise it probes nine points along the normalised joystick, each 2.5 + u * 0.1
        // further than the last, so they lie at 2.6, 5.3, 8.1 and on up to 27 units. The first
        // sweep accepts a teammate within 1 + u of a probe, the second within 2.5 * u; the first
        // hit in index order wins, else -1.
        if (pp.autoRun)
        {
            return touchEndPassTo;
        }

        // A neutral stick normalises to zero, so every probe stays on the passer and the
        // lowest-index teammate within the radius is returned.
        Vector2 lineShift                       = joypad.joy;
        lineShift.Normalize();
        float startDist                         = 1f * 1f * BLOCKX * 0.5f;
        float incDist                           = 1f * 1f * BLOCKX * 0.02f;
        float radiusStep                        = 1f;
        float wideRadiusStep                    = 2.5f;

        for (int t = 0; t < 2; t++)
        {
            float shiftX                        = stick[who].pos3d.x;
            float shiftZ                        = stick[who].pos3d.z;
            for (int u = 1; u < 10; u++)
            {
                shiftX                          += lineShift.x * (startDist + u * incDist);
                shiftZ                          += lineShift.y * (startDist + u * incDist);
                float radius                    = (t == 0 ? radiusStep + (radiusStep * u) : wideRadiusStep * u);

                float minDist                   = 9999f;
                int teamOffset                  = (stick[who].team == Team.Team1 ? 0 : 11);
                for (int r = 0 + teamOffset; r < 11 + teamOffset; r++)
                {
                    if (r == who || !stick[r].canRun()) continue;

                    float dist                  = distance(shiftX, shiftZ, stick[r].pos3d.x, stick[r].pos3d.z);
                    if (dist < radius)
                    {
                        minDist                 = dist;
                        return r;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks a random point within ±2.5 of base (exactly base for keepers). The target changes only
    /// when it differs by more than 5 in x or z, so a stick already near home is not sent back and
    /// forth.
    /// </summary>
    void RunToBase(int who)
    {
        float gap                               = (stick[who].role == Role.Goal ? 0 : BLOCKX * 0.5f);
        float x                                 = stick[who].basePos.x + CCRANDOM_MINUS1_1() * gap;
        float z                                 = stick[who].basePos.z + CCRANDOM_MINUS1_1() * gap;

        if (Mathf.Abs(stick[who].runTo.x - x) > BLOCKX || Mathf.Abs(stick[who].runTo.z - z) > BLOCKX)
        {
            stick[who].runTo.Set(x, 0, z);
        }
    }

    /// <summary>
    /// Turns the last ended touch into a world point by raycasting from the main camera. Selects
    /// the first Team1 stick, other than player 0's, within 5 units of that point.
    /// </summary>
    void getAutoRunTouch()
    {
        touchEndNodeSpace                       = Vector3.zero;
        touchEndPassTo                          = -1;
        foreach (Touch touch in GameEngineSingleton<GameEngineInput>.Instance.touches)
        {
            if (touch.phase != TouchPhase.Ended)
            {
                continue;
            }

            Camera cam                          = cameraMove.GetComponent<Camera>();
            Ray ray                             = cam.ScreenPointToRay(touch.position);
            RaycastHit hit;
            Physics.Raycast(ray, out hit);

            touchEndNodeSpace                   = hit.point;

            for (int t = 0; t < 11; t++)
            {
                if (!stick[t].active || t == hasCtrl[0])
                {
                    continue;
                }

                if (distance(stick[t].pos3d.x, stick[t].pos3d.z, touchEndNodeSpace.x, touchEndNodeSpace.z) < 5f)
                {
                    touchEndPassTo              = t;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Handles set pieces for one stick per call: kickoff, goal kick, corner, throw-in and penalty.
    /// Each branch acts only for the holder. When button 0 is released, the button used and the
    /// press time are latched in lastButtonPushed and lastButtonTime, and the taker walks to the
    /// ball and plays it once close enough. The method returns after a set piece is handled.
    /// </summary>
    void SpecialAI(int who)
    {
        HasCtrl(hasBall);
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }

        int b                                   = (int)stick[who].team;
        int offset                              = (b == 1 ? 0 : 11);
        int upFieldSticks                       = (b == 1 ? 11 : 0);

        #region Autorun
        // autorun
        if (pp.autoRun)
        {
            // In auto-run mode any touch counts as a release of button 2, and the touch point is
            // kept for aiming.
            if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)    // Patch
            {
                joypad.button2                  = Joypad.PUSH_END;
                touchEndNodeSpaceSaved          = touchEndNodeSpace;

            }
        }
        #endregion
        #region Kickoff
        // Anstoß
        if (who == hasBall && joypad.ButtonPushEnd(0) && kickoff != 0)
        {
            // The kickoff is always a short pass to stick 8 or 19, and control follows the ball to
            // the receiver for the kicker's pad.
            int player                          = kickoff == 1 ? 8 : 19;
            ball.passTo(stick[player].pos3d.x, stick[player].pos3d.z, 1f, false, true);
            stat_passes[(int)stick[hasBall].team]++;
            stick[hasBall].doPass();

            kickoff                             = 0;
            getBall                             = player;
            hadBall                             = hasBall;
            hasBall                             = -1;
            SetCtrl(getBall, joypad.currentJoypad);
            joypad.ButtonReset(0, false);
            return;
        }
        #endregion

        #region Goalkick
        // Abstoß
        if (who == hasBall && goalkick != 0)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if(lastButtonPushed == 0)
                {
                    // 1 when button 1 caused the release, else 2.
                    lastButtonPushed            = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime              = joypad.buttonPressTime;
                }

                stick[hasBall].runTo            = new Vector3(ball.x, 0.0f, ball.z);

                hadBall                         = hasBall;
                if (Mathf.Abs(stick[hasBall].pos3d.x - ball.x) < 0.5f)
                {
                    int player                  = hasBall;

                    // A human picks a long clearance with button 2, or a pass to the aim line
                    // otherwise. The AI clears half the time and otherwise picks a random active
                    // teammate from indices 1 to 10 of its team.
                    if(HasCtrl(hasBall))
                    {
                        if(lastButtonPushed == 2)
                        {
                            player              = -1;
                        }
                        else
                        {
                            player              = StickOnUserPassline(who);
                        }
                    }
                    else if (CCRANDOM_0_1() < 0.5f)
                    {
                        player                  = -1;
                    }
                    else
                    {
                        while (player == hasBall || !stick[player].active)
                        {
                            player              = (int)(CCRANDOM_0_1() * 9.99f) + (goalkick == 1 ? 1 : 12);
                        }
                    }

                    if (player != -1)
                    {
                        // Height is 0.9 to 1.1, plus up to 0.5 from the press: (time / 0.666) *
                        // 0.5, so a 0.333 s press adds 0.25.
                        float high              = 0.9f + CCRANDOM_0_1() * 0.2f;
                        if (!pp.autoRun && HasCtrl(hasBall))
                        {
                            high                += Mathf.Min(0.5f, (lastButtonTime / 0.666f) * 0.5f);
                        }
                        else
                        {
                            high                += CCRANDOM_0_1() * 0.5f;
                        }

                        ball.passTo(stick[player].pos3d.x, stick[player].pos3d.z, high, true, true);
                        stat_passes[(int)stick[hasBall].team]++;
                    }
                    else
                    {
                        // A human clearance flies 30 units along the joystick from the ball; the
                        // AI aims at the halfway line x = 0 at a random z within ±18.75. A failed
                        // aim-line search also ends up here.
                        float high              = 1.3f;
                        if (!pp.autoRun && HasCtrl(hasBall))
                        {
                            float shiftX        = ball.x + joypad.joy.x * BLOCKX * 6;
                            float shiftZ        = ball.z + joypad.joy.y * BLOCKZ * 6;

                            high                += Mathf.Min(0.5f, (lastButtonTime / 0.666f) * 0.5f);

                            ball.passHigh(shiftX, shiftZ, high);
                        }
                        else
                        {
                            high                += CCRANDOM_0_1() * 0.5f;
                            ball.passHigh(0, CCRANDOM_MINUS1_1() * HALFZ * 0.75f, high);
                        }
                    }
                    stick[hasBall].doPass();

                    goalkick                    = 0;
                    lastButtonPushed            = 0;
                    getBall                     = player;
                    hadBall                     = hasBall;
                    hasBall                     = -1;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }
        #endregion
        #region Corner
        // Eckstoß
        if (who == hasBall && corner != 0)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if (lastButtonPushed == 0)
                {
                    lastButtonPushed = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime = joypad.buttonPressTime;
                }

                // A header cross is chosen by button 2 for Team1 corners, and with chance 3 in 4
                // for Team2 corners.
                if ((corner == (int)Game.Out.Corner1 && joypad.ButtonPushEnd(2)) || (corner == (int)Game.Out.Corner2 && (UnityEngine.Random.value < 0.75f)))
                {
                    header                      = true;
                }
                stick[hasBall].runTo            = new Vector3(ball.x, 0.0f, ball.z);

                hadBall                         = hasBall;
                if (distToBall(hasBall) < 0.5f)
                {
                    int player                  = hasBall;
                    // Header target: among sticks 5 to 10 of the taking team that are within 15 of
                    // the goal line, the one nearest the centre line.
                    if (header)
                    {
                        float bestDist          = 9999f;
                        for (int t = offset + 5; t <= offset + 10; t++)
                        {
                            float dist          = Mathf.Abs(stick[t].pos3d.z);
                            if (dist < bestDist && stick[t].pos3d.x * shift > HALFX - BLOCKX * 3)
                            {
                                bestDist        = dist;
                                player          = t;
                                header          = true;
                            }
                        }
                    }
                    else if (!pp.autoRun && HasCtrl(hasBall))
                    {
                        player                  = StickOnUserPassline(who);
                        if (player != -1 && Mathf.Abs(stick[player].pos3d.z) < 15f)
                        {
                            header              = true;
                        }
                    }
                    else
                    {
                        // The AI picks a random active player from indices 5 to 10 of its team;
                        // (int)(r * 5.99) spans 0 to 5.
                        while (player == hasBall || !stick[player].active)
                        {
                            player              = (int)(CCRANDOM_0_1() * 5.99f)
                                                    + (corner == (int)Game.Out.Corner1 ? 5 : 16);
                        }
                    }

                    if (player != -1)
                    {
                        // Receivers more than 12.5 from the centre line get a low pass, nearer
                        // ones a header cross.
                        if (Mathf.Abs(stick[player].pos3d.z) > HALFZ * 0.5f)
                        {
                            ball.passTo(stick[player].pos3d.x, stick[player].pos3d.z, 0.7f + CCRANDOM_0_1() * 0.2f, true, true);
                        }
                        else
                        {
                            ball.passHeader(stick[player].pos3d.x, stick[player].pos3d.z);
                        }
                        stat_passes[(int)stick[hasBall].team]++;
                    }
                    else
                    {
                        // Without a target the ball goes 15 units along the joystick. With a
                        // neutral stick, the z aim is nudged 1.5 toward the centre line.
                        float shift2Z           = 0;
                        if (joypad.joy.x == 0f)
                        {
                            if (joypad.joy.y == 0f)
                            {
                                shift2Z         = (ball.z < 0 ? 0.1f : -0.1f);
                            }
                        }

                        float shiftX            = stick[hasBall].pos3d.x + (joypad.joy.x) * BLOCKX * 3;
                        float shiftz            = stick[hasBall].pos3d.z + (joypad.joy.y + shift2Z) * BLOCKZ * 3;
                        ball.passTo(shiftX, shiftz, 0.7f + CCRANDOM_0_1() * 0.2f, true, true);
                    }
                    stick[hasBall].doPass();

                    stat_corner[(int)stick[hasBall].team]++;
                    corner                      = 0;
                    lastButtonPushed            = 0;
                    getBall                     = player;
                    hadBall                     = hasBall;
                    hasBall                     = -1;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }
        #endregion
        #region Throwin
        // Seiteneinwurf
        if (who == hasBall && throwin != 0 && throwin != (int)Out.ThrowinDone
               && distToBall(hasBall) < 1.65f)
        {
            // While the taker is within 1.65 of the ball, the ball is pinned midway between its
            // hands each frame.
            ball.fixedPos                       = new Vector3(
            (stick[hasBall].animatedCharacter.transformLeftHand.position.x + stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
            ball.y,
            (stick[hasBall].animatedCharacter.transformLeftHand.position.z + stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);
            ball.fixedHeight                    = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;

            if (throwin == (int)Out.Throwin1 || throwin == (int)Out.Throwin2)
            {
                stick[hasBall].holdingBall      = true;
            }
        }

        if (who == hasBall && throwin != 0)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if(lastButtonPushed == 0)
                {
                    lastButtonPushed            = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime              = joypad.buttonPressTime;
                    throwinPassTo               = 0;

                    if (HasCtrl(hasBall))
                    {
                        throwinPassTo           = StickOnUserPassline(who);
                    }
                    else
                    {
                        // AI throw target: random active teammates from 1 to 10 are tried until
                        // one lies within 5 * passGap. The allowed distance starts at 20 and
                        // widens by 0.5 per try.
                        float dist              = 999f;
                        float passGap           = 4f;
                        while (dist > BLOCKX * passGap)
                        {
                            throwinPassTo       = hasBall;
                            while (throwinPassTo == hasBall || !stick[throwinPassTo].active)
                            {
                                throwinPassTo   = (int)(CCRANDOM_0_1() * 9.99f) + (throwin == (int)(Out.Throwin1) ? 1 : 12);
                            }
                            dist                = dist2Sticks(hasBall, throwinPassTo);
                            passGap             += 0.1f;
                        }
                    }

                    if (throwinPassTo != -1)
                    {
                        throwinPassX            = stick[throwinPassTo].pos3d.x;
                        throwinPassZ            = stick[throwinPassTo].pos3d.z;
                    }
                    else
                    {
                        float shift2Z           = 0;
                        if (joypad.joy.x == 0f)
                        {
                            if (joypad.joy.y == 0f)
                            {
                                shift2Z         = (ball.z < 0 ? 0.1f : -0.1f);
                            }
                        }

                        throwinPassX            = stick[hasBall].pos3d.x + (joypad.joy.x) * BLOCKX * 3;
                        throwinPassZ            = stick[hasBall].pos3d.z + (joypad.joy.y + shift2Z) * BLOCKZ * 3;

                        // A free throw aimed past a goal line gets x 0; one aimed past a touchline
                        // gets z 0.
                        if (Mathf.Abs(throwinPassX) > HALFX)
                        {
                            throwinPassX        = 0f;
                        }
                        else if (Mathf.Abs(throwinPassZ) > HALFZ)
                        {
                            throwinPassZ        = 0f;
                        }
                    }

                    // The thrower steps 5 in x toward the target and to z = ±26, just outside its
                    // touchline, then starts the throw animation.
                    stick[hasBall].runTo.x      +=
                            new Vector2(throwinPassX - stick[hasBall].pos3d.x,
                                        throwinPassZ - stick[hasBall].pos3d.z).normalized.x * BLOCKX * 1;
                    stick[hasBall].runTo.z      = (stick[hasBall].pos3d.z < 0f ? -BLOCKZ : BLOCKZ) * 5.2f;
                    stick[hasBall].doThrowin();
                    stick[hasBall].holdingBall  = false;
                }

                // The ball leaves when the throw animation reaches phase 2.
                if (stick[hasBall].throwin == 2)
                {
                    ball.passTo(throwinPassX, throwinPassZ, 0.7f + CCRANDOM_0_1() * 0.2f, false, false);
                    stat_passes[(int)stick[hasBall].team]++;
                    getBall                     = throwinPassTo;
                    hadBall                     = hasBall;
                    hasBall                     = -1;
                    throwin                     = (int)Out.ThrowinDone;
                    SetCtrl(getBall, joypad.currentJoypad);
                }
                startCam();
                return;
            }
        }

        // After the throw, SpecialAI does nothing for any stick until the ball is back inside the
        // touchlines and the thrower's animation has ended.
        if (throwin == (int)Out.ThrowinDone)
        {
            if (Mathf.Abs(ball.z) < HALFZ && stick[hadBall].throwin == 0)
            {
                throwin                         = 0;
                lastButtonPushed                = 0;
            }
            return;
        }

        #endregion

        #region Penalty
        // Elfmeter
        if (penalty == 1 && timer < 0.5f)
        {
            // Presses in the first half second of a Team1 penalty are discarded.
            joypad.ButtonReset(0, false);
        }

        // Penalty kick, possible once the lineup in gameStarters has set penaltyStep to 1.
        if (who == hasBall && penalty != 0 && penaltyStep == 1)
        {
            if (joypad.ButtonPushEnd(0) || lastButtonPushed != 0)
            {
                if(lastButtonPushed == 0)
                {
                    lastButtonPushed            = joypad.ButtonPushEnd(1) ? 1 : 2;
                    lastButtonTime              = joypad.buttonPressTime;
                }

                stick[hasBall].runTo            = new Vector3(ball.x, 0.0f, ball.z);
                hadBall                         = hasBall;
                startCam();
                if (distToBall(hasBall) < 0.5f)
                {
                    penaltyStep                 = 2;

                    // A human's button 1 gives a placed pass toward goal; button 2 gives a shot.
                    bool shot                   = true;
                    float z;
                    float height                = 0.7f;

                    stat_penalty[b]++;

                    if(HasCtrl(hasBall))
                    {
                        if(lastButtonPushed == 1)
                        {
                            shot                = false;
                        }

                        // Press length adds up to 0.8 height. Above 1.3 total, the aim widens by
                        // 1.5 and a shot gets 75% more lift.
                        height                  += Mathf.Min(0.8f, (lastButtonTime / 0.666f) * 0.8f);

                        if(!pp.autoRun)
                        {
                            // Aim z is joystick y * 1.2, ±0.2, times GOALZ, so a full deflection
                            // aims 4.5 from the centre, beyond the post at 3.75.
                            z                   = (joypad.joy.y * 1.2f + CCRANDOM_MINUS1_1() * 0.2f) * GOALZ;
                        }
                        else
                        {
                            z                   = ((touchEndNodeSpaceSaved.z > 0 ? 1f : -1f) * 0.7f
                                                    + 0.3f * CCRANDOM_0_1()) * GOALZ;
                            height              += 0.2f + CCRANDOM_0_1() * 0.5f;
                            shot                = true;
                        }
                    }
                    else
                    {
                        // The AI places 30% of kicks. With chance pref_offense / 1.5 it aims at
                        // 3.375, just inside a post, on a random side; otherwise anywhere between
                        // the posts. Height is 0.9 to 1.4.
                        if (CCRANDOM_0_1() < 0.3f)
                        {
                            shot                = false;
                        }
                        if (CCRANDOM_0_1() * 1.5 < pref_offense[b])
                        {
                            z                   = 3.375f;
                            if (CCRANDOM_0_1() > 0.5f)
                            {
                                z               = -z;
                            }
                        }
                        else
                        {
                            z                   = GOALZ * CCRANDOM_MINUS1_1();
                        }

                        height                  += 0.2f + CCRANDOM_0_1() * 0.5f;
                    }

                    // Example: a 0.6 s press gives 0.7 + 0.72 = 1.42, so an aim of 2 becomes 3.
                    bool     extraHeight        = false;
                    if (height > 1.3f)
                    {
                        z                       *= 1.5f;
                        extraHeight             = shot;
                    }

                    // The goal aimed at is the one on the ball's side of the halfway line.
                    shift                       = ball.x < 0 ? -1 : 1;
	
                    if (shot)
                    {
                        ball.shotTo(HALFX * shift, z, height, false, false);
                        if(extraHeight)
                        {
                            ball.accY           *= 1.75f;
                        }
                        stick[hasBall].doKick(false);
                    }
                    else
                    {
                        ball.passTo(HALFX * shift, z, height, false, true);
                        stick[hasBall].doPass();
                    }
                    getBall                     = -1;
                    hadBall                     = hasBall;
                    hasBall                     = -1;
                    joypad.buttonPressTime      = 0f;
                    lastButtonPushed            = 0;


                    // The defending keeper dives as the ball is struck. A human keeper dives to
                    // the joystick z. The AI stays central for a slow, low, central placed kick;
                    // otherwise it dives to 0.5 to 1 GOALZ, to -z 40% of the time, to +z 40%, or
                    // to a fifth of that near the centre 20%, regardless of the aim.
                    int keeper                  = (penalty == 1 ? 11 : 0);
                    if(HasCtrl(keeper))
                    {
                        if (!pp.autoRun)
                        {
                            z                   = Mathf.Min(joypad.joy.y, 1f) * GOALZ;
                        }
                        else
                        {
                            z                   = ((touchEndNodeSpaceSaved.z > 0 ? 1f : -1f) * 0.7f
                                + 0.3f * CCRANDOM_0_1()) * GOALZ;
                        }
                    }
                    else
                    {
                        bool middle             = false;
                        if (height < 0.8f && Mathf.Abs(z) < 0.8f && !shot)
                            middle              = true;

                        z                       = (0.5f + CCRANDOM_0_1() * 0.5f) * GOALZ;
                        float miss              = CCRANDOM_0_1();
                        if (middle)
                        {
                            z                   = 0;
                        }
                        else if (miss < 0.4f)
                        {
                            z                   = -z;
                        }
                        else if (miss > 0.6f)
                        {
                            z                   = z;
                        }
                        else
                        {
                            z                   *= 0.2f;
                        }
                    }
                    stick[keeper].runTo.z       = z;
                    stick[keeper].doGoalJump(2.25f);
                }
                return;
            }
        }
        #endregion
    }
    /// <summary>
    /// Open-play AI for one stick: positioning without the ball, dribbling and releasing it,
    /// finishing headers, receiving passes, and keeper goal-line cover.
    /// </summary>
    void GameAI(int who)
    {
        int doPass                              = 0;
        if (who != hasBall && who != getBall)
        {
            RunNoBall(who);
        }
        if (who == hasBall)
        {
            doPass                              = RunWithBall(who);
        }
        if (who == hasBall)
        {
            DoShotPass(who, doPass);
        }
        if (header && getBall != -1)
        {
            DoHeaderShot(getBall);
        }
        if (who == getBall)
        {
            RunReceive(who);
        }

        // Keepers watch the goal line only while no pass or shot has a receiver.
        if (getBall == -1 && stick[who].role == Role.Goal)
        {
            CheckGoalLine(who);
        }
    }

    /// <summary>
    /// Positions a stick without the ball. Keepers shadow the ball along their line, outfield
    /// sticks slide within role bands relative to the ball, forwards respect an offside-like line,
    /// and a human's stick overrides the target.
    /// </summary>
    void RunNoBall(int who)
    {
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }
        int b                                   = (int)stick[who].team;
        int offset                              = (b == 1 ? 0 : 11);
        int upFieldSticks                       = (b == 1 ? 11 : 0);

        float wx                                = stick[who].pos3d.x * shift;
        float wz                                = stick[who].pos3d.z;

        if (hasBall == -1 || stick[hasBall].team == stick[who].team)
        {
            stick[who].defend                   = 0f;
        }

        // The keeper re-evaluates every 0.15 s: he stays on base x and steps 1.5 toward the ball's
        // side when it is wider than 5, or 3 when the ball is within 7.5 of a goal line.
        if (stick[who].role == Role.Goal && stick[who].timerEvalRun > 0.15f)
        {
            stick[who].timerEvalRun             -= 0.15f;
            if (stick[who].goaljump == 0 && stick[who].standup == 0)
            {
                stick[who].runTo.x              = stick[who].basePos.x;
                float factor                    = 0.3f;

                if (Mathf.Abs(ball.x) > HALFX - BLOCKX * 1.5f)
                {
                    factor                      = 0.6f;
                }

                if (ball.z > BLOCKZ)
                {
                    stick[who].runTo.z          = BLOCKZ * factor;
                }
                else if (ball.z < -BLOCKZ)
                {
                    stick[who].runTo.z          = -BLOCKZ * factor;
                }
                else
                {
                    stick[who].runTo.z          = 0;
                }
            }
        }
        else if (stick[who].role != Role.Goal && stick[who].timerEvalRun > 0.3f)
        {
            // Every 0.3 s an outfield stick recomputes its target in attack coordinates, where x
            // grows toward the goal its team attacks.
            stick[who].timerEvalRun             -= 0.3f;
            #region RunDirect
            // RunDirect
            float bx                            = ball.x * shift;
            float bz                            = ball.z;

            bool sameTeam                       = false;
            bool otherTeam                      = false;
            if (hadBall != -1)
            {
                sameTeam                        = stick[who].team == stick[hadBall].team;
                otherTeam                       = !sameTeam;
            }

            stick[who].dontWalk                 = false;
            float width                         = 20f;
            float shiftX                        = 0;
            float shiftTo                       = 0;

            // Random forward offset of up to 5; it is negated when defending and raised by 5 or 10
            // for attacking midfielders and forwards.
            float xOffset                       = CCRANDOM_0_1() * BLOCKX;

            // shiftX and shiftTo bound the x band for each role: deep for defenders and higher for
            // forwards, and further forward when the own team has the ball.
            if (otherTeam)
            {
                xOffset                         *= -1;
                // Defending
                if (stick[who].role == Role.Def)
                {
                    shiftX                      = -BLOCKX * 6;
                    shiftTo                     = -BLOCKX * 4;
                }
                if (stick[who].role == Role.Mid)
                {
                    shiftX                      = -BLOCKX * 4;
                    shiftTo                     = -BLOCKX;
                }
                if (stick[who].role == Role.Off)
                {
                    shiftX                      = -BLOCKX * 2;
                    shiftTo                     = BLOCKX;
                }
            }
            else if (sameTeam)
            {
                if (stick[who].role == Role.Def)
                {
                    shiftX                      = -BLOCKX * 6;
                    shiftTo                     = 0;
                }
                if (stick[who].role == Role.Mid)
                {
                    xOffset                     += BLOCKX;
                    shiftX                      = -BLOCKX * 3;
                    shiftTo                     = BLOCKX * 3;
                }
                if (stick[who].role == Role.Off)
                {
                    xOffset                     += BLOCKX * 2;
                    shiftX                      = -BLOCKX;
                    shiftTo                     = HALFZ;
                }
            }

            if (otherTeam || sameTeam)
            {
                // Target x = own x + (ball x / 20) * band width + offset, clamped into the band
                // plus offset. Example: an attacking midfielder at -5 with the ball at 10 and
                // offset 7 gets -5 + 15 + 7 = 17, which exceeds 15 and becomes 15 + 7 = 22.
                float x                         = (wx + (bx / width) * (shiftTo - shiftX) + xOffset);
                if (x > shiftTo)
                {
                    x                           = shiftTo + xOffset;
                }
                if (x < shiftX)
                {
                    x                           = shiftX + xOffset;
                }
                // The target changes only when the current one leaves a tolerance window: wider
                // forward for the team in possession, wider backward for the defending team, which
                // keeps sticks from jittering.
                if ((sameTeam && (stick[who].runTo.x * shift < x - BLOCKX || stick[who].runTo.x * shift > x + BLOCKX * 4))
                || (otherTeam && (stick[who].runTo.x * shift < x - BLOCKX * 4 || stick[who].runTo.x * shift > x + BLOCKX)))
                {
                    stick[who].runTo.x          = x * shift;
                }
            }

            // Forwards act as if held by an offside line. They may not pass the deepest of
            // opponents 1 to 4, or the halfway line when all of those are in their own half,
            // unless the ball is loose beyond that line or a teammate carries it further.
            if (stick[who].role == Role.Off)
            {
                float maxX                      = 0;
                for (int t = upFieldSticks + 1; t < upFieldSticks + 5; t++)
                {
                    float checkEnemy            = stick[t].pos3d.x * shift;
                    if (checkEnemy > maxX)
                    {
                        maxX                    = checkEnemy;
                    }
                }
                if (hasBall == -1 && ball.x * shift > maxX)
                {
                    maxX                        = 999f;
                }
                if (hadBall != -1 && stick[hadBall].team == stick[who].team)
                {
                    float checkEnemy            = stick[hadBall].pos3d.x * shift;
                    if (checkEnemy > maxX)
                    {
                        maxX                    = checkEnemy;
                    }
                }

                if (stick[who].runTo.x * shift > maxX)
                {
                    stick[who].runTo.x          = (maxX - 0.5f) * shift;
                }
            }

            #endregion
            #region Rundirect Z
            // RundirectZ
            if (distToBall(who) < width)
            {
                // Near the ball, runZ = own z + (ball z / 50) * 15, kept within 7.5 of base z, and
                // retargeted only when more than 2.5 off.
                width                           = 50f;
                float farZ                      =  stick[who].basePos.z - BLOCKZ * 1.5f;
                float nearZ                     =  stick[who].basePos.z + BLOCKZ * 1.5f;

                float runZ                      = wz + (bz / width) * (nearZ - farZ);
                if (runZ > nearZ)
                {
                    runZ                        = nearZ;
                }
                if (runZ < farZ)
                {
                    runZ                        = farZ;
                }

                float goZ                       = stick[who].runTo.z;
                if (goZ < runZ - BLOCKX * 0.5f || goZ > runZ + BLOCKX * 0.5f)
                {
                    stick[who].runTo.z          = runZ;
                }
            }
            else
            {
                // Away from the ball, the stick drifts back to within 2.5 of its base z.
                float goZ                       = stick[who].runTo.z;
                float normalZ                   = stick[who].basePos.z + CCRANDOM_MINUS1_1() * BLOCKZ * 0.5f;
                if (goZ < normalZ - BLOCKX * 0.5f || goZ > normalZ + BLOCKX * 0.5f)
                {
                    stick[who].runTo.z          = normalZ;
                }
            }
            #endregion
        }

        #region Rundirect
        // RundirectPlayer
        if (stick[who].role != Role.Goal && HasCtrl(who) && kickoff == 0 && !pp.autoRun)
        {
            // A human steers directly: the target lies 12.5 along the joystick, and a point 1.25
            // along it is remembered. After release the stick runs to that point, or stops if none
            // is stored.
            if (joypad.joy.x != 0 || joypad.joy.y != 0)
            {
                float shiftX                    = (stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f);
                float shiftZ                    = (stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f);
                stick[who].runTo.Set(shiftX, 0.0f, shiftZ);

                joyRunTo[joypad.currentJoypad]  = new Vector2(stick[who].pos3d.x + joypad.joy.x * BLOCKX * 0.25f,
                                                    stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 0.25f);
            }
            else if(joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
            {
                stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0.0f, joyRunTo[joypad.currentJoypad].y);
                stick[who].dontWalk             = false;
            }
            else
            {
                stick[who].runTo                = stick[who].pos3d;
            }
        }
        #endregion
    }

    /// <summary>
    /// Decides each frame what the holder does. Returns SHOT_ or PASS_ when the AI chooses to
    /// release, otherwise steers the dribble. For a human holder the stick steers, and DoShotPass
    /// ignores the returned value.
    /// </summary>
    int RunWithBall(int who)
    {
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }
        int b                                   = (int)stick[who].team;
        int offset                              = (b == 1 ? 0 : 11);
        int upFieldSticks                       = (b == 1 ? 11 : 0);

        float wx                                = stick[who].pos3d.x * shift;
        float wz                                = stick[who].pos3d.z;

        int doPass                              = 0;
        // Decisions pause while the holder is receiving or kicking.
        if (stick[hasBall].receive == 0 && stick[hasBall].kick == 0)
        {
            timeBall                            += deltaTime;
            stick[hasBall].dontWalk             = true;
            evalRun                             -= deltaTime;


            // With chance pref_offense / 4 the AI shoots from 17.5 to 22.5 units into the
            // attacking half instead of 25 to 30.
            bool runAhead                       = (CCRANDOM_0_1() <= pref_offense[b] / 4f);
            float dist                          = BLOCKX * ((runAhead ? 3f + 0.5f : 5) + CCRANDOM_0_1());
            // A keeper with the ball releases it, by pass or clearance at even odds, after 1.5 s
            // or once he is more than 5 from his goal line.
            if (stick[hasBall].role == Role.Goal)
            {
                if (timeBall > 1.5f || Mathf.Abs(wx) < HALFX - BLOCKX)
                {
                    if (UnityEngine.Random.value < 0.5f)
                    {
                        doPass                  = PASS_;
                    }
                    else
                    {
                        doPass                  = SHOT_;
                    }
                }
            }
            else if (evalRun <= 0f && wx > dist && wx < HALFX - BLOCKX * 0.5f && Mathf.Abs(wz) < BLOCKZ * 3)
            {
                // Shots need the holder past that distance, at least 2.5 short of the goal line
                // and within 15 of the centre line.
                doPass                          = SHOT_;
            }
            else if (evalRun <= 0f && CCRANDOM_0_1() * ((int)stick[hasBall].role * 1f) < timeBall)
            {
                // Pass chance grows with holding time (role times a random number below timeBall):
                // a defender holding for 1 s passes with chance 0.5. A pass is chosen only when a
                // teammate is further forward or the holder is wide near the goal.
                for (int other = offset; other < offset + 11; other++)
                {
                    if (other == who || !stick[other].active) continue;
                    if (stick[other].pos3d.x * shift > wx)
                    {
                        doPass                  = PASS_;
                        break;
                    }
                }

                if (wx >= HALFX - BLOCKX * 2 && Mathf.Abs(wz) > BLOCKX * 3.0f)
                {
                    doPass                      = PASS_;
                }
            }
            else if (evalRun <= 0f && wx > HALFX - BLOCKX * 3)
            {
                doPass                          = PASS_;
            }
            else if (evalRun <= 0f)
            {
                // New dribble direction every 0.333 s.
                evalRun                         = 0.333f;
                // Candidate directions as x, z pairs, where x points toward the attacked goal.
                // They run from straight ahead to straight back and end with the 999 marker.
                int[] directions                = new int[] {
                    30,0
	                ,29,5	,29,-5
	                ,26,10	,26,-10
	                ,22,15	,22,-15
	                ,17,21	,17,-21
	                ,10,27	,10,-27
	                ,0,30	,0,-30
	                ,-22,15	,-22,-15
	                ,-30,0
                    ,999, 999};
                #region rotate if needed (because bottom is the goal)
                // Beyond x = 25 into the attacking half, the candidate set is rotated by 0.5 rad,
                // or by 1 rad beyond 35, toward the centre line.
                if (wx > HALFZ)
                {
                    float rot                   = 0.5f;
                    if (wx > HALFX - BLOCKX * 2)
                    {
                        rot                     = 1f;
                    }

                    if (wz > 0)
                    {
                        rot                     *= -1;
                    }
                    for (int t = 0; directions[t] != 999; t += 2)
                    {
                        float cx                = directions[t];
                        float cz                = directions[t + 1];

                        directions[t]           = (int)(Mathf.Cos(rot) * cx - Mathf.Sin(rot) * cz);
                        directions[t + 1]       = (int)(Mathf.Sin(rot) * cx + Mathf.Cos(rot) * cz);
                    }
                }
                else
                {
                    // Elsewhere the z parts are biased by the run direction and mirrored on the +z
                    // side, so positive table z points toward the centre line.
                    int new_zrot                = (int)(stick[hasBall].runDir.y * 5 * 0.25f);
                    for (int t = 0; directions[t] != 999; t += 2)
                    {
                        if (wz > 0)
                        {
                            directions[t + 1]   -= new_zrot;
                            directions[t + 1]   *= -1;
                        }
                        else
                        {
                            directions[t + 1]   += new_zrot;
                        }
                    }
                }
                #endregion
                // Past 10, 20 or 35 units forward for Def, Mid and Off, directions with more than
                // 17 forward are skipped and wider angles remain.
                bool goForward                  = false;
                if ((stick[hasBall].role == Role.Def && wx > BLOCKX * 2)
                || (stick[hasBall].role == Role.Mid && wx > BLOCKX * 4)
                || (stick[hasBall].role == Role.Off && wx > BLOCKX * 7))
                {
                    goForward                   = true;
                }
                int takeDir                     = -1;
                for (int t = 0; directions[t] != 999; t += 2)
                {
                    // Each direction is probed 0.165 units per table unit away (4.95 straight
                    // ahead). It is kept if the probe stays inside the pitch margins and no
                    // opponent closer to the probe than to the holder is within 3.5 of it.
                    float runX                  = directions[t] * 5 * 0.033f;
                    float runZ                  = directions[t + 1] * 5 * 0.033f;

                    if (goForward && directions[t] > 17)
                    {
                        continue;
                    }

                    if (Mathf.Abs(wx + runX) > HALFX - BLOCKX * 0.5f)
                    {
                        continue;
                    }

                    if (Mathf.Abs(wz + runZ) > HALFZ - BLOCKZ * 0.5f)
                    {
                        continue;
                    }

                    float minDist               = 9999f;
                    for (int o = upFieldSticks; o < upFieldSticks + 11; o++)
                    {
                        float checkDist         = distance(wx + runX, wz + runZ, stick[o].pos3d.x * shift, stick[o].pos3d.z);
                        if (checkDist < minDist && dist2Sticks(hasBall, o) > checkDist)
                        {
                            minDist             = checkDist;
                        }
                    }
                    if (minDist > BLOCKX * 0.7f)
                    {
                        takeDir                 = t;
                        break;
                    }
                }

                if (takeDir != -1)
                {
                    float offsetZ               = 0.0f;
                    // Above level 0, the carrier sidesteps 5 in z away from the closer of the
                    // opponents directly ahead within 2.5; the sidestep is halved at level 1 and
                    // reduced by a quarter at level 2.
                    if (pp.level != 0)
                    {
                        float nearDist          = 9999f;
                        float farDist           = 9999f;
                        for (int u = upFieldSticks +1; u < upFieldSticks + 11; u++)
                        {
                            float checkDist     = stick[u].pos3d.x * shift - wx;
                            if (checkDist > 0f && checkDist < BLOCKX * 0.5f)
                            {
                                float c         = stick[hasBall].pos3d.z - stick[u].pos3d.z;
                                if (c < 0f && Mathf.Abs(c) < nearDist)
                                {
                                    nearDist    = Mathf.Abs(c);
                                }
                                if (c > 0f && c < farDist)
                                {
                                    farDist     = c;
                                }
                            }
                        }
                        if (nearDist < farDist && nearDist < BLOCKX)
                        {
                            offsetZ             = -BLOCKX;
                        }
                        else if (farDist < nearDist && farDist < BLOCKX)
                        {
                            offsetZ             = BLOCKX;
                        }

                        if (pp.level == 1)
                        {
                            offsetZ             *= 0.5f;
                        }
                        else if (pp.level == 2)
                        {
                            offsetZ             *= 0.75f;
                        }
                    }
                    // The run target lies 0.25 units per table unit away, 7.5 straight ahead.
                    stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + directions[takeDir] * shift * 5 * 0.05f, 0f,
                        stick[hasBall].pos3d.z + directions[takeDir + 1] * 5 * 0.05f + offsetZ);
                }
                else
                {
                    // When every direction is blocked, the holder passes.
                    doPass                      = PASS_;
                }
            }

            // A keeper left to the AI, or in auto-run mode, steps 5 forward whenever evalRun runs
            // out; an auto-run human keeper stops at x = -40.
            if (stick[hasBall].role == Role.Goal && stick[hasBall].goaljump == 0)
            {
                // keeper auto running !!
                // ADD some time to give user time to run to position
                if (pp.autoRun || !HasCtrl(hasBall))
                {
                    if (evalRun < 0f)
                    {
                        stick[hasBall].runTo.Set(stick[hasBall].pos3d.x + BLOCKX * shift, 0, stick[hasBall].pos3d.z);
                        if (pp.autoRun && HasCtrl(hasBall) && stick[hasBall].runTo.x > -HALFX + BLOCKX)
                        {
                            stick[hasBall].runTo.x = -HALFX + BLOCKX;
                        }
                    }
                }
            }
        }

        // DRIBBEL !!
        if (stick[hasBall].receive != 0)
            {
                // Dribble phase: a receive resets it to π/2. It then rises 10 per second up to π
                // and, while running, wraps back by π with a touch sound, about one touch every
                // 0.31 s.
                dribbel                         = Mathf.PI / 2f;
            }
            else if (dribbel <= Mathf.PI)
            {
                dribbel                         += deltaTime * 10;
            }
            else if (stick[hasBall].run != 0)
            {
                dribbel                         -= Mathf.PI;
                if (stick[hadBall].curSpeed > 0.1f)
                {
                    PlayRecordableAudioClip(ball.audioClipBallKick, Vector3.zero, 0.3f);
                }
            }

        // During a keeper's dive, the ball is held midway between his hands.
        if (isGameRunning && stick[hasBall].role == Role.Goal && stick[hasBall].goaljump != 0)
        {
            ball.fixedPos                         = new Vector3(
                (stick[hasBall].animatedCharacter.transformLeftHand.position.x + stick[hasBall].animatedCharacter.transformRightHand.position.x) * 0.5f,
                ball.y,
                (stick[hasBall].animatedCharacter.transformLeftHand.position.z + stick[hasBall].animatedCharacter.transformRightHand.position.z) * 0.5f * 0.98f);
            ball.fixedHeight                      = (stick[hasBall].animatedCharacter.transformLeftHand.position.y + stick[hasBall].animatedCharacter.transformRightHand.position.y) * 0.5f;
        }


        // Human dribble steering. While button 0 is held, the remembered target is 90 units out
        // along the stick, otherwise 2.5.
        if (!pp.autoRun && stick[hasBall].receive == 0 && stick[hasBall].kick == 0 && stick[hasBall].goaljump == 0 && HasCtrl(who))
        {
            if (joypad.joy.x != 0 || joypad.joy.y != 0 || joypad.ButtonPushStart(0))
            {
                if (!joypad.ButtonPushAfterStart(0))
                {
                    float shiftX                = (stick[who].pos3d.x + joypad.joy.x * BLOCKX * 2.5f);
                    float shiftZ                = (stick[who].pos3d.z + joypad.joy.y * BLOCKZ * 2.5f);

                    stick[who].runTo.Set(shiftX, 0.0f, shiftZ);
                    float factor                = joypad.ButtonPush(0, false, Team.NotSet) ? BLOCKX * 18 : BLOCKX * 0.5f;
                    joyRunTo[joypad.currentJoypad]
                                =  new Vector2(stick[who].pos3d.x + joypad.joy.x * factor,
                                                stick[who].pos3d.z + joypad.joy.y * factor);
                }
                else if(joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
                {
                    stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0f, joyRunTo[joypad.currentJoypad].y);
                    stick[who].dontWalk         = false;
                }
                else
                {
                    stick[who].runTo            = stick[who].pos3d;
                }
            }
            else if(joyRunTo[joypad.currentJoypad].x != 0 || joyRunTo[joypad.currentJoypad].y != 0)
            {
                stick[who].runTo.Set(joyRunTo[joypad.currentJoypad].x, 0f, joyRunTo[joypad.currentJoypad].y);
                stick[who].dontWalk             = false;
            }
            else
            {
                stick[who].runTo                = stick[who].pos3d;
            }
        }

        return doPass;
    }

    /// <summary>
    /// Keeps the ball in front of a running, receiving or kicking holder. The target is the average
    /// of the ball's position and a point 0.6 to 1.2 ahead along rot3dnow, so the ball eases toward
    /// it. A keeper's ball between the posts stays 0.45 inside the goal line.
    /// </summary>
    void DribbelBall()
    {
        // DRIBBEL !!
        if (isGameRunning && hasBall != -1)
        {
            if (stick[hasBall].run != 0 || stick[hasBall].receive != 0 || stick[hasBall].pass != 0 || stick[hasBall].kick != 0)
            {
                float dribbelDist               = 0.6f;
                float baseRunT                  = CC_DEGREES_TO_RADIANS(stick[hasBall].rot3dnow);
                ball.fixedPos                   = new Vector3(
                    (ball.x + stick[hasBall].pos3d.x
                        + Mathf.Cos(baseRunT) * (dribbelDist + Mathf.Sin(dribbel) * dribbelDist))
                        * 0.5f,
                    ball.y,
                    (ball.z + stick[hasBall].pos3d.z
                        - Mathf.Sin(baseRunT) * (dribbelDist + Mathf.Sin(dribbel) * dribbelDist))
                        * 0.5f
                    );
                ball.fixedHeight                = 0.375f;
                if (stick[hasBall].role == Role.Goal && Mathf.Abs(ball.fixedPos.z) < GOALZ)
                {
	                const float xLimit = HALFX - 0.45f;
	                ball.fixedPos.x                 = Mathf.Clamp(ball.fixedPos.x, -xLimit, xLimit);
                }
            }
        }
    }

    /// <summary>
    /// Performs the release chosen by RunWithBall or by the human: a two-step shot, a long high
    /// ball when out of range, or a pass with lead and spread. For each it sets the receiver and
    /// control.
    /// </summary>
    void DoShotPass(int who, int doPass)
    {
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }
        int b                                   = (int)stick[who].team;
        int offset                              = (b == 1 ? 0 : 11);
        int upFieldSticks                       = (b == 1 ? 11 : 0);

        float wx                                = stick[who].pos3d.x * shift;
        float wz                                = stick[who].pos3d.z;

        // For a human holder, the AI's choice is discarded and the buttons decide.
        if (HasCtrl(hasBall))
        {
            doPass                              = 0;
            if (!pp.autoRun)
            {
                if (joypad.ButtonPushEnd(0) && stick[hasBall].canRun())
                {
                    if (joypad.ButtonPushEnd(1))
                    {
                        doPass                  = PASS_;
                    }
                    else if (joypad.ButtonPushEnd(2))
                    {
                        doPass                  = SHOT_;
                    }
                    joypad.ButtonReset(0, false);
                }
                // A press within the last second counts again when the ball came from a teammate's
                // pass, which gives one-touch play; its press time is restored for the height.
                if (joypad.lastButtonPushed != 0 && joypad.timeSinceLastButtonPushed <= 1f)
                {
                    if (lastPass != -1 && lastPass != hasBall && stick[lastPass].team == stick[hasBall].team)
                    {
                        if (joypad.lastButtonPushed == 1)
                        {
                            doPass              = PASS_;
                        }
                        else if (joypad.lastButtonPushed == 2)
                        {
                            doPass              = SHOT_;
                        }
                        if (joypad.lastButtonPushed != 0)
                        {
                            joypad.buttonPressTime = joypad.lastButtonPressTime;
                        }
                    }
                    joypad.ButtonReset(0, false);
                }
            }
            else if (touchEndNodeSpace.x != 0 || touchEndNodeSpace.y != 0)    // Patch
            {
                // In auto-run mode, a touch beyond the attacked goal line means shoot, and a touch
                // on a teammate means pass.
                if ((shift == 1 && touchEndNodeSpace.x > HALFX) || (shift == -1 && touchEndNodeSpace.x < -HALFX))
                {
                    doPass                      = SHOT_;
                }
                else if (touchEndPassTo != -1)
                {
                    doPass                      = PASS_;
                }
                touchEndNodeSpaceSaved          = touchEndNodeSpace;
            }
        }

        // A shot takes two steps: the kick animation starts (as a volley when the ball is higher
        // than 2.4), and 0.1 s into it the ball is struck.
        if (doPass == SHOT_ && stick[hasBall].kick == 0)
        {
            stick[hasBall].doKick(ball.y > GOALY - 0.6f);
        }
        else if (stick[hasBall].kick != 0 && stick[hasBall].timer > 0.1f)
        {
            float shiftX                        = HALFX * shift;
            float shiftZ                        = 0;
            if (HasCtrl(hasBall))
            {
                if (!pp.autoRun)
                {
                    // Joystick y * 1.75 is clamped to ±1 and then times 3.375, so a deflection of
                    // 0.57 already aims just inside a post.
                    shiftZ                      = Mathf.Clamp(joypad.joy.y * 1.75f, -1f, 1f) * GOALZ * 0.9f;
                }
                else
                {
                    shiftZ                      = ((touchEndNodeSpaceSaved.z > 0 ? 1f : -1f) * 0.6f
                                                    + 0.3f * CCRANDOM_MINUS1_1()) * GOALZ;
                }
            }
            else if (CCRANDOM_0_1() * 1.5f < pref_offense[b])
            {
                // With chance pref_offense / 1.5 the AI aims at 3.375 on its own side of the
                // centre line, switching posts 30% of the time; otherwise anywhere between the
                // posts.
                shiftZ                          = 3.375f;
                if (wz < 0f)
                {
                    shiftZ                      = -shiftZ;
                }
                if (CCRANDOM_0_1() > 0.7f)
                {
                    shiftZ                      = -shiftZ;
                }
            }
            else
            {
                shiftZ                          = GOALZ * CCRANDOM_MINUS1_1();
            }

            // dist is a tenth of the distance to the goal mouth and scales the spread.
            float dist                          = distance(stick[hasBall].pos3d.x, stick[hasBall].pos3d.z, shiftX, shiftZ);
            dist                                *= 0.1f;

            // Height is 0.8 + holding time, capped at force = 0.8 + 0.6 * pref_offense, plus up to
            // 0.5 from the press, or from holding time for the AI.
            float high                          = 0.8f + timeBall * 1f;
            float force                         = 0.8f + pref_offense[b] * 0.6f;
            if (high > force)
            {
                high                            = force;
            }

            if (HasCtrl(hasBall) && !pp.autoRun)
            {
                high                            += Mathf.Min(0.5f, (joypad.buttonPressTime / 0.666f) * 0.5f);
            }
            else
            {
                high                            += Mathf.Clamp(timeBall * 0.25f, 0f, 0.5f);
            }

            // Spread: the aim z moves by up to ±dist * (1.5 - pref) * high. From 20 units with
            // pref 0.8 and high 1.2 that is ±2 * 0.84 = ±1.68.
            float random                        = (1.5f - pref_offense[b]) * high;

            // A carrier running toward its own goal shoots 25% lower.
            bool sticksToWrongSide              = false;
            if (b == 1)
            {
                if ((stick[hasBall].runDir.x < -0.1f && side < 0) || (stick[hasBall].runDir.x > 0.1f && side > 0))
                {
                    sticksToWrongSide           = true;
                }
            }
            if (b == 2)
            {
                if ((stick[hasBall].runDir.x > -0.1f && side < 0) || (stick[hasBall].runDir.x < 0.1f && side > 0))
                {
                    sticksToWrongSide           = true;
                }
            }
            // A real shot needs the ball within 30 of the goal line, except in the skill game.
            if (Mathf.Abs(ball.x - shiftX) < BLOCKX * 6 || isSkillgame)
            {
                if (sticksToWrongSide)
                {
                    high                        *= 0.75f;
                }

                bool overGoal                   = false;
                // Over-the-bar chance rises with distance: 0 at 3 blocks and 1 at 10 blocks from the
                // line, applied only for heights above 1.2.
                float overGoalChance            = (Mathf.Abs(ball.x - shiftX) - BLOCKX * 3) / (BLOCKX * 7);
                if (high > 1.2f && rnd(0f, 1f) < overGoalChance)
                {
                    overGoal                    = true;
                }
                if(isSkillgame)
                {
                    overGoal                    = false;
                }
                float shiftZ2                   = shiftZ + CCRANDOM_MINUS1_1() * dist * random;
                ball.shotTo(shiftX, shiftZ2, high, false, overGoal);
                stat_shots[(int)stick[hasBall].team]++;
                if (!isTutor && !isSpace)
                {
                    PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
                }

                // The opposing keeper becomes the receiver after a delay of 0.1 plus up to (1.2 -
                // his goalie factor) * 0.2, and 0.1 more in 5% of shots. A factor of 0.8 gives up
                // to 0.18 s before the extra.
                int keeper                      = (b == 1 ? 11 : 0);
                getBall                         = keeper;
                hadBall                         = hasBall;
                hasBall                         = -1;

                goalieDelay                     = 0.1f + CCRANDOM_0_1() * (1.2f - pref_goalie[3 - b]) * 0.2f;
                if (CCRANDOM_0_1() > 0.95f)
                {
                    goalieDelay                 += 0.1f;
                }

            }
            else
            {
                // Beyond 30 from the goal line the kick becomes a high ball: 27.5 units along the
                // joystick for a human, or forward with a random z for the AI.
                float highDirX                  = shift;
                float highDirZ                  = UnityEngine.Random.value * 0.75f;
                if (HasCtrl(hasBall))
                {
                    // A neutral stick points straight forward.
                    if (joypad.joy.x == 0)
                    {
                        if (joypad.joy.y == 0)
                        {
                            joypad.joy          = new Vector2(shift, joypad.joy.y);
                        }
                    }
                    highDirX                    = joypad.joy.x;
                    highDirZ                    = joypad.joy.y;
                }
                float highToX                   = stick[hasBall].pos3d.x + (highDirX) * BLOCKX * 5.5f;
                float highToZ                   = stick[hasBall].pos3d.z + (highDirZ) * BLOCKZ * 5.5f;

                ball.passHigh(highToX, highToZ, high);

                getBall                         = -1;
                hadBall                         = hasBall;
                hasBall                         = -1;
            }
            if (stick[hadBall].role == Role.Goal)
            {
                endCam(Reason.Goalie);
                startCam();
            }
        }

        // Pass: picks a receiver, starts the pass animation, then plays the ball with lead and
        // spread.
        if (doPass == PASS_ && hasBall != -1)
        {
            int checkPass                       = -1;
            header                              = false;
            // More than 20 into the attacking half and wider than 15, the pass becomes a header
            // cross when the AI passes or the human pushes toward the middle. The target is the
            // stick from 5 to 10 nearest the centre line within 15 of the goal line.
            if (stick[hasBall].pos3d.x * shift > BLOCKX * 4
                && Mathf.Abs(stick[hasBall].pos3d.z) > BLOCKZ * 3)
            {
                bool towardMiddle               = (stick[hasBall].pos3d.z < 0
                                                    && joypad.joy.y > 0.5f)
                                                    || (stick[hasBall].pos3d.z > 0
                                                    && joypad.joy.y < -0.5f);
                if (!HasCtrl(hasBall) || towardMiddle)
                {
                    float bestDist              = 9999f;
                    for (int t = offset + 5; t <= offset + 10; t++)
                    {
                        if (t == hasBall || !stick[t].active) continue;
                        float dist              = Mathf.Abs(stick[t].pos3d.z);
                        if (dist < bestDist && stick[t].pos3d.x * shift > HALFX - BLOCKX * 3)
                        {
                            bestDist            = dist;
                            checkPass           = t;
                            header              = true;
                        }
                    }
                }
            }

            if (checkPass == -1 && HasCtrl(hasBall))
            {
                checkPass                       = StickOnUserPassline(who);
            }
            else if (checkPass == -1)
            {
                // AI receiver: among teammates level with or ahead of the holder and of the same
                // or a more forward role, the nearest beyond 3.75. With a run-ahead roll, the
                // furthest below 40 instead.
                float minDist                   = 9999f;
                float maxDist                   = 0.0f;
                bool runAhead                   = CCRANDOM_0_1() <= pref_offense[b] / 2f 
                                                    && stick[hasBall].role != Role.Off;

                for (int t = offset + 1; t < offset + 11; t++)
                {
                    if (t == who || !stick[t].active) continue;

                    if (stick[hasBall].role == Role.Off || stick[t].role >= stick[hasBall].role || runAhead)
                    {
                        if (stick[t].pos3d.x * shift >= wx)
                        {
                            float diff          = dist2Sticks(who, t);
                            if (!runAhead && diff < minDist && diff > 3.75f)
                            {
                                minDist         = diff;
                                checkPass       = t;
                            }
                            else if (runAhead && diff > maxDist && diff < BLOCKZ * 8)
                            {
                                maxDist         = diff;
                                checkPass       = t;
                            }
                        }
                    }
                }
            
				// Fallback: the nearest teammate whose role is at most one step more forward than
				// the holder's.
				if (checkPass == -1)
				{
					minDist                         = 9999f;
					for (int t = offset + 1; t < offset + 11; t++)
					{
						if (t == who || !stick[t].active) continue;

						if ((int)stick[t].role <= (int)stick[hasBall].role + 1)
						{
							float diff          = dist2Sticks(who, t);
							if (diff < minDist)
							{
								minDist         = diff;
								checkPass       = t;
							}
						}
					}
				}
            }

	        
            stick[hasBall].doPass();

            // Press bonus up to 0.75, reached after a 0.666 s press.
            float pressHeight                   = Mathf.Min(0.75f, (joypad.buttonPressTime / 0.666f) * 0.75f);
            if (checkPass != -1)
            {
                // dist is a quarter of the pass length and scales both the lead and the spread.
                float dist                      = dist2Sticks(hasBall, checkPass);
                dist                            *= 0.25f;

                float high                      = 0.4f + timeBall * 1f;
                float force                     = 0.6f + pref_offense[b] * 0.5f;
                if (stick[hasBall].role == Role.Goal)
                    force                       = 0.7f;
                if (high > force)
                {
                    high                        = force;
                }

                // Spread factor 0.5 for human passes, 1.5 - pref_offense for the AI.
                float random                    = 1.5f - pref_offense[b];
                if (HasCtrl(hasBall) && !pp.autoRun)
                {
                    random                      = 0.5f;
                    high                        += pressHeight;
                }
                else
                {
                    high                        += Mathf.Clamp(timeBall * 0.25f, 0f, 0.5f);
                }

                // Lead ahead of the receiver: dist * 2.5 / high toward the attacked goal, a
                // quarter of that for mostly sideways passes, capped at ±10. A 20-unit forward
                // pass at height 1 gives 5 * 2.5 = 12.5, capped to 10.
                float ahead                     = 0f;
                if (!header)
                {
                    ahead                       = dist * shift * 2.5f / high;
                    if (Mathf.Abs(ball.x - stick[checkPass].pos3d.x) < Mathf.Abs(ball.z - stick[checkPass].pos3d.z))
                    {
                        ahead                   *= 0.25f;
                    }
                    ahead                       = Mathf.Clamp(ahead, -BLOCKX * 2, BLOCKX * 2);
                }

                float shiftX                    = stick[checkPass].pos3d.x + CCRANDOM_MINUS1_1() * dist * random + ahead;
                float shiftZ                    = stick[checkPass].pos3d.z + CCRANDOM_MINUS1_1() * dist * random;
                if (!header)
                {
                    ball.passTo(shiftX, shiftZ, high, false, true);
                }
                else
                {
                    ball.passHeader(shiftX, shiftZ);
                }

                stat_passes[(int)stick[hasBall].team]++;
            }
            else
            {
                // Without a receiver, a human passes 15 units along the joystick; the AI plays 5
                // forward toward the centre line.
                float shiftX, shiftZ, high      = 0.7f + CCRANDOM_0_1() * 0.2f;
                if (HasCtrl(hasBall))
                {
                    shiftX                      = ball.x + (joypad.joy.x) * BLOCKX * 3;
                    shiftZ                      = ball.z + (joypad.joy.y) * BLOCKZ * 3;
                    high                        += pressHeight;
                }
                else
                {
                    shiftX                      = stick[hasBall].pos3d.x + (5 * shift);
                    shiftZ                      = CCRANDOM_MINUS1_1() * 5f * 0.25f;
                }
                ball.passTo(shiftX, shiftZ, high, false, true);
            }
            // getBall may be -1 here, which leaves a loose ball for GoForBall; SetCtrl ignores -1.
            getBall                             = checkPass;
            hadBall                             = hasBall;
            hasBall                             = -1;
            SetCtrl(getBall, joypad.currentJoypad);

            if (stick[hadBall].role == Role.Goal)
            {
                endCam(Reason.Goalie);
                startCam();
            }
        }
    }

    /// <summary>
    /// Finishes a header cross. Needs the receiver 0.3 s into his header animation, within 1 of the
    /// ball, with the ball between 2.7 and 4.5 high. Aiming follows the shot rules, and the header
    /// goes down with chance pref_offense / 1.2.
    /// </summary>
    void DoHeaderShot(int who)
    {
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }
        int b                                   = (int)stick[who].team;
        int offset                              = (b == 1 ? 0 : 11);
        int upFieldSticks                       = (b == 1 ? 11 : 0);

        float wx                                = stick[who].pos3d.x * shift;
        float wz                                = stick[who].pos3d.z;

        if (stick[who].kick == 2 && stick[who].timer > 0.3f && distToBall(who) < 1f && ball.y > GOALY - 0.3f && ball.y < GOALY + 1.5f)
        {
            float shiftX                        = HALFX * shift;
            float shiftZ                        = 0;
            if (!pp.autoRun && HasCtrl(who))
            {
                shiftZ                          = Mathf.Clamp(joypad.joy.y * 1.75f, -1f, 1f) * GOALZ * 0.9f;
            }
            else if (CCRANDOM_0_1() * 1.5f < pref_offense[b])
            {
                shiftZ                          = 3.375f;
                if (wz < 0f)
                {
                    shiftZ                      = -shiftZ;
                }
                if (CCRANDOM_0_1() > 0.7f)
                {
                    shiftZ                      = -shiftZ;
                }
            }
            else
            {
                shiftZ                          = GOALZ * CCRANDOM_MINUS1_1();
            }

            bool headedDown                     = CCRANDOM_0_1() * 1.2f < pref_offense[b];
            ball.shotTo(shiftX, shiftZ, 1.2f, headedDown, false);
            stat_shots[(int)stick[who].team]++;
            if (!isTutor && !isSpace)
            {
                PlayRecordableAudioClip(audioClipCrowdExcite, Vector3.zero);
            }

            int keeper                          = (b == 1 ? 11 : 0);
            getBall                             = keeper;
            hadBall                             = who;
            hasBall                             = -1;

            goalieDelay                         = 0.1f + CCRANDOM_0_1() 
                                                    * (1.2f - pref_goalie[3 - b]) * 0.2f;
            if (CCRANDOM_0_1() > 0.95f)
            {
                goalieDelay                     += 0.1f;
            }

            header                              = false;
        }

        // A cross that bounced after flying a second no longer counts as a header.
        if (ball.flyTime > 1f && ball.bounce)
        {
            header                              = false;
        }
    }

    /// <summary>
    /// Moves the designated receiver toward the best predicted ball point. The keeper catches or
    /// parries shots, and an outfield receiver starts a receive or header animation and takes
    /// possession on contact.
    /// </summary>
    void RunReceive(int who)
    {
        int shift                               = -side;
        if (stick[who].team == Team.Team2)
        {
            shift                               = -shift;
        }
        int b                                   = (int)stick[who].team;

        float wx                                = stick[who].pos3d.x * shift;
        float wz                                = stick[who].pos3d.z;

        if (out_ == 0)
        {
            float dist                          = 999f;
            int usePrev                         = -1;
            // Every fifth predicted ball position is scored.
            for (int t = 0; t < Ball.PREV_STEPS; t += 5)
            {
                float d                         = distance(stick[getBall].pos3d.x,
                                                    stick[getBall].pos3d.z,
                                                    ball.preview[t].x,ball.preview[t].z);
                if (stick[getBall].role == Role.Goal)
                {
                    // For the keeper: the step before the ball crosses the goal line or first
                    // comes within 1.25. If that happens at step 0, usePrev is -1 and he does not
                    // move.
                    if (Mathf.Abs(ball.preview[t].x) > HALFX || d < 1.25f)
                    {
                        usePrev                 = t - 1;
                        break;
                    }
                }
                else
                {
                    float iGoal                 = Mathf.Abs(stick[getBall].pos3d.x - ball.preview[t].x);
                    float iSide                 = Mathf.Abs(stick[getBall].pos3d.z - ball.preview[t].z);
                    // Outfield cost: distance plus ten times the z gap, plus 5 when a fast ball
                    // (over 15) would be met behind the receiver on a mostly lengthwise path.
                    d                           += iSide * 10;

                    if (ball.preview[t].x * shift < stick[getBall].pos3d.x * shift
                        && iGoal > iSide && ball.speed > 15f)
                    {
                        d                       += 5;
                    }

                    if (d < dist)
                    {
                        dist                    = d;
                        usePrev                 = t;
                    }
                }
            }

            if (stick[getBall].role == Role.Goal)
            {
                goalieDelay                     -= deltaTime;
                if (goalieDelay <= 0f && usePrev >= 0)
                {
                    // After the delay the keeper moves to the chosen point, at least 0.75 inside
                    // his goal line and within 5 of the centre line, and dives when the point is
                    // fewer than 25 steps ahead.
                    stick[getBall].runTo.Set(ball.preview[usePrev].x, 0f, ball.preview[usePrev].z);
                    stick[getBall].dontWalk     = true;
                    float goalLineMargin        = 0.75f;
                    
                    stick[getBall].runTo.x      = Mathf.Clamp(stick[getBall].runTo.x,
                                                    -HALFX + goalLineMargin,
                                                    HALFX - goalLineMargin);
                    stick[getBall].runTo.z      = Mathf.Clamp(stick[getBall].runTo.z,
                                                    -BLOCKZ,
                                                    BLOCKZ);
                    
                    if (usePrev < 25)
                    {
                        stick[getBall].doGoalJump(0);
                    }
                }

                if (distToBall(getBall) < 1f && ball.y < GOALY + 0.6f)
                {
                    bool caught                 = false;
                    // A ball below the bar is caught when slower than 35, or with chance 0.4 *
                    // goalie factor. Otherwise 90% of shots are parried; the rest keep their
                    // course.
                    if (ball.speed < 35f || CCRANDOM_0_1() < pref_goalie[b] * 0.4f)
                    {
                        if (ball.y < GOALY)
                        {
                            ball.accX           = 0f;
                            ball.accY           = 0f;
                            ball.accZ           = 0f;
                            getBall             = -1;
                            lastPass            = -1;
                            hasBall             = who;
                            hadBall             = who;
                            SetCtrl(hasBall);
                            caught              = true;
                        }
                    }
                    if (!caught && CCRANDOM_0_1() < 0.9f)
                    {
                        float iRndX             = rnd(-0.2f, 0.2f);
                        float iRndZ             = rnd(-0.2f, 0.2f);

                        // Parries: with chance factor - 0.1 the ball is pushed back out three
                        // times in four (x reversed at 0.3, z thrown outward), or else tipped up
                        // with upward acceleration 25. Otherwise it is deflected sideways or
                        // slowed to a quarter.
                        bool middle             = CCRANDOM_0_1() < pref_goalie[b] - 0.1f;
                        if (middle)
                        {
                            if (CCRANDOM_0_1() < 0.75f)
                            {
                                ball.accX       *= -0.3f + iRndX;
                                if (ball.z < 0f)
                                    ball.accZ   = -Mathf.Abs(ball.accX) - iRndZ;
                                else
                                    ball.accZ   = Mathf.Abs(ball.accX) + iRndZ;
                                ball.accY       *= 1.2f + rnd(-0.2f, 0.2f);
                            }
                            else
                            {
                                ball.accX       *= 0.3f;
                                ball.accZ       *= 0.3f;
                                ball.accY       = 25f;
                            }
                        }
                        else
                        {
                            bool away           = CCRANDOM_0_1() < pref_goalie[b] - 0.1f;
                            if (away)
                            {
                                ball.accX       *= 0.1f + iRndX;
                                ball.accZ       *= 1.2f - iRndZ;
                            }
                            else
                            {
                                ball.accX       *= 0.25f + iRndX;
                                ball.accZ       *= 0.25f + iRndZ;
                            }
                            ball.accY           *= 1.2f + rnd(-0.2f, 0.2f);
                        }
                        lastTouch               = who;
                        getBall                 = -1;
                        hasBall                 = -1;
                        hadBall                 = -1;
                    }
                    if (HasCtrl(who))
                    {
                        joypad.ButtonReset(0, false);
                    }

                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    timeBall                    = 0;
                    evalRun                     = 0;
                }
            }
            else
            {
                // An outfield receiver walks when the meeting point is fewer than 20 steps ahead.
                stick[getBall].runTo.Set(ball.preview[usePrev].x, 0f, ball.preview[usePrev].z);
                stick[getBall].dontWalk         = (usePrev < 20);

                if (stick[getBall].receive == 0 && stick[getBall].kick == 0)
                {
                    bool catchBall              = false;
                    // A receive or header starts when predicted step 5 or 10 (also 15 for headers)
                    // is within 1. A human starts a header by pressing.
                    for (int t = (header ? 15 : 10); t > 0; t -= 5)
                    {
                        if (distance(stick[getBall].pos3d.x,
                                stick[getBall].pos3d.z,
                                ball.preview[t].x,
                                ball.preview[t].z) < 1f)
                        {
                            catchBall           = true;
                        }
                    }

                    if (header && !pp.autoRun && HasCtrl(getBall))
                    {
                        catchBall               = joypad.ButtonPushStart(0);
                    }

                    if (catchBall)
                    {
                        bool jump               = ball.y > GOALY;

                        if (header)
                        {
                            stick[getBall].doKick(header);
                        }
                        else
                        {
                            stick[getBall].doReceive(jump);
                        }
                    }
                }

                // Possession once within 1, below 4.5 and in the receive animation: a jumping
                // receiver stops the ball, others damp it to a tenth with reversed x and z.
                if (distToBall(getBall) < 1f && ball.y < GOALY + 1.5f && stick[getBall].receive > 0)
                {
                    if (stick[getBall].jump > 0)
                    {
                        ball.accX               = 0f;
                        ball.accY               = 0f;
                        ball.accZ               = 0f;
                    }
                    else
                    {
                        ball.accX               *= -0.1f;
                        ball.accY               = 0f;
                        ball.accZ               *= -0.1f;
                    }
                    if (stick[getBall].role != Role.Goal)
                    {
                        stat_passok[(int)stick[getBall].team]++;
                    }

                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                    getBall                     = -1;
                    // The passer is remembered so the receiver's buffered press can play
                    // one-touch.
                    lastPass                    = hadBall;
                    hasBall                     = who;
                    hadBall                     = who;
                    timeBall                    = 0;
                    evalRun                     = 0;
                    SetCtrl(hasBall);
                }
            }
        }
    }

    /// <summary>
    /// When the predicted path crosses the goal line within 4.5 of the centre, the keeper runs to
    /// the step before it.
    /// </summary>
    void CheckGoalLine(int who)
    {
        int use                                 = -1;
        for (int t = 0; t < Ball.PREV_STEPS; t += 5)
        {
            if (Mathf.Abs(ball.preview[t].x) > HALFX && Mathf.Abs(ball.preview[t].z) < 5.0f*0.9f)
            {
                use                             = t - 1;
                break;
            }
        }

        if (use >= 0)
        {
            stick[who].runTo.Set(ball.preview[use].x, 0f, ball.preview[use].z);
        }
    }

    /// <summary>
    /// Handles contact between a stick and a ball it does not hold: tackles, fouls, interceptions
    /// and deflections. It also starts AI and human slide tackles on the holder.
    /// </summary>
    void Intercept(int who)
    {
        // Applies only to sticks other than the holder's team, and only while the ball is flying
        // more than 0.25 s or moving at 40 or more.
        bool passReady                          = ((hasBall != who
                                                    && (hasBall == -1 || stick[who].team != stick[hasBall].team))
                                                    && (ball.flyTime > 0.25f || ball.speed >= 40f));
        if (!passReady)
        {
            return;
        }

        // Normal Intercept Ball
        float inter                             = 1.0f;
        // A stick waiting on its spot gets more reach while the holder dawdles: 1 + timeBall *
        // 0.5, so 2.5 after 3 seconds.
        if (distToRunTo(who) < 0.5f && timeBall > 2f)
        {
            inter                               += timeBall * BLOCKX * 0.1f;
        }


        if (distToBall(who) <= inter)
        {
            stick[who].interceptCnt             += deltaTime;
        }
        else if (stick[who].interceptCnt > 0f)
        {
            stick[who].interceptCnt             -= deltaTime;
        }
        // Contact means within 1 of the ball or of the holder.
        bool receiveBall                        = distToBall(who) <= 1f 
                                                    || (hasBall != -1 && dist2Sticks(who, hasBall) <= 1f);

        if (receiveBall && ball.y < GOALY + 0.375f)
        {
            #region intercept ball
            // No challenge on a keeper holding the ball in his area for less than 5 s, or on a
            // keeper's kick in its first second.
            if (hasBall != -1 && stick[hasBall].role == Role.Goal 
                && Mathf.Abs(stick[hasBall].pos3d.x) >= HALFX - BLOCKX * 2 && timeBall < 5f)
            {
                return;
            }
            if (hadBall != -1 && stick[hadBall].role == Role.Goal && ball.flyTime < 1f)
            {
                return;
            }
            // Tackling a dribbler needs time near the ball: interceptCnt must reach (3 - level) *
            // 0.0333 s, which is 0.1 s at level 0 and none at level 3. The exception is a fast
            // ball, a slide, or a stick told to defend.
            if (hasBall != -1 && ball.speed < 40f && stick[who].slide == 0 
                && stick[who].defend == 0f && stick[who].interceptCnt < (3-pp.level) * 0.0333f)
            {
                return;
            }


            // Counts sticks already in physics mode. The holder faints only from an early slide
            // while at most two are; otherwise he trips.
            int countPhysicSticks               = 0;
            for (int t = 0; t < 22; t++)
                countPhysicSticks               += (stick[t].isPhysics() ? 1 : 0);

            if (hasBall != -1)
            {
                if (stick[who].slide > 0 && stick[who].timer < 0.3f && countPhysicSticks <= 2)
                {
                    stick[hasBall].doFaint();
                }
                else
                {
                    stick[hasBall].doTrip(true);
                }

                // A slide on a holder inside the box he attacks (|x| > 30.5, |z| < 14.5) is a foul
                // for the tackler's team 90% of the time, except in space and tutorial modes.
                bool cards                      = !isSpace && !isTutor && CCRANDOM_0_1() < 0.9f;
                if (stick[who].slide != 0 && cards
                    && Mathf.Abs(stick[hasBall].pos3d.x) > 30.5f
                    && Mathf.Abs(stick[hasBall].pos3d.z) < 14.5f)
                {
                    if ((stick[hasBall].team == Team.Team1 && side == -1 && ball.x > 0f)
                        || (stick[hasBall].team == Team.Team1 && side == 1 && ball.x < 0f)
                        || (stick[hasBall].team == Team.Team2 && side == -1 && ball.x < 0f)
                        || (stick[hasBall].team == Team.Team2 && side == 1 && ball.x > 0f))
                    {
                        foul                    = (int)stick[who].team;
                        timer                   = 0f;
                    }
                }
                PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
            }

            // A slow ball reaching a stick that is not already receiving, or any ball reaching a
            // keeper, is stopped and taken. A slide knocks it loose instead.
            if (ball.speed < 40f && stick[who].receive == 0 || stick[who].role == Role.Goal)
            {
                if (stick[who].slide == 0 && !isSkillgame)
                {
                    bool jump                   = ball.y > GOALY && !(stick[who].role == Role.Goal);
                    stick[who].doReceive(jump);
                }
                ball.accZ                       = ball.accX = ball.accY = 0f;

                // A stopped ball is moved to 1 inside the goal line.
                if (ball.x >= HALFX)
                {
                    ball.x                      = HALFX - 1;
                }
                if (ball.x <= -HALFX)
                {
                    ball.x                      = -HALFX + 1;
                }
                // A sliding stick does not gain possession; the ball is left loose.
                if (stick[who].slide == 0)
                {
                    getBall                     = -1;
                    lastPass                    = -1;
                    hasBall                     = who;
                    hadBall                     = who;
                    SetCtrl(hasBall);
                    if (HasCtrl(who) && stick[who].role == Role.Goal)
                    {
                        joypad.ButtonReset(0, false);
                    }
                }
                else
                {
                    getBall                     = -1;
                    hasBall                     = -1;
                    hadBall                     = -1;
                    if (HasCtrl(who))
                    {
                        joypad.ButtonReset(0, false);
                    }
                }

                if(stick[who].slide == 0)
                {
                    PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
                }
            }
            else if (stick[who].slide == 0 && hadBall != -1 
                && stick[hadBall].team != stick[who].team)
            {
                // A fast ball hitting an opponent of the last holder knocks the stick down and
                // bounces back at about a fifth of its speed.
                if(countPhysicSticks < 2)
                {
                    stick[who].doFaint();
                }
                else
                {
                    stick[who].doTrip(true);
                }
                float random                    = CCRANDOM_MINUS1_1() / 10.0f;
                ball.accX                       *= -0.2f + random;
                ball.accZ                       *= 0.2f;
                ball.accY                       *= 1.2f;
                lastTouch                       = who;
                getBall                         = -1;
                hasBall                         = -1;
                hadBall                         = -1;
                PlayRecordableAudioClip(ball.audioClipBallStop, Vector3.zero);
            }

            // Any contact restarts the holder's timers and ends the stick's pressing.
            timeBall                            = 0;
            evalRun                             = 0;
            if (stick[who].defend != 0f)
            {
                joypad.ButtonReset(0, false);
                stick[who].defend               = 0f;
            }
            #endregion
        }
        else if (hasBall != -1 && !HasCtrl(who)
                && stick[who].role != Role.Goal
                && CCRANDOM_0_1() < pref_defense[(int)stick[who].team] / 33.3f)
        {
            #region rolling ball
            // AI slide: checked each frame with chance pref_defense / 33.3, about 2% for 0.68.
            // Never at level 0, a third less often at level 1, and rarely near a goal line, less
            // so the more penalties that team has taken.
            float cont                          = CCRANDOM_0_1();
            if (pp.level == 0
                || (pp.level == 1 && cont < 0.33f)
                || (Mathf.Abs(stick[who].pos3d.x) > HALFX - BLOCKX * 3 && cont < 0.8f + (stat_penalty[(int)stick[who].team] * 0.1f)))
            {
                return;
            }

            // Slides in when the holder is 2.5 to 3.2 away, aiming just ahead of the holder's run.
            float distToEnemy                   = dist2Sticks(who, hasBall);
            if (stick[who].canRun() && ball.y < GOALY - 0.3f && distToEnemy > BLOCKX * 0.5f
                && distToEnemy < BLOCKX * 0.64f)
            {
                stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * BLOCKX * 0.3f,
                                    0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * BLOCKX * 0.12f);
                stick[who].doSlide();
            }
            #endregion
        }
        else if (hasBall != -1 && HasCtrl(who)
                && joypad.ButtonPush(2, false, Team.NotSet)
                && stick[who].canRun())
        {
            #region human user does rolling
            // A human slides while button 2 is held.
            stick[who].runTo.Set(stick[hasBall].pos3d.x + stick[hasBall].runDir.x * BLOCKX * 0.3f,
                                0, stick[hasBall].pos3d.z + stick[hasBall].runDir.y * BLOCKX * 0.12f);
            stick[who].doSlide();
            joypad.ButtonReset(0, false);
            #endregion
        }
    }

    /// <summary>
    /// Sends the nearest free stick of each team toward the ball (preview index 0, its current
    /// position). A keeper chases only when nearer than the other team's chaser, and only while the
    /// ball is within 0.9 of the goal lines.
    /// </summary>
    void GoForBall()
    {
        float minDistHome                       = 999f;
        int whoHome                             = 0;
        int useHome                             = 0;

        for (int t = 0; t < 11; t++)
        {
            if (!stick[t].canRun()) continue;

            float dist                          = distance(
                stick[t].pos3d.x,
                stick[t].pos3d.z,
                ball.preview[useHome].x,
                ball.preview[useHome].z
                );

            if (dist < minDistHome)
            {
                minDistHome                     = dist;
                whoHome                         = t;
            }
        }

        float minDistGuest                      = 999f;
        int whoGuest                            = 0;
        int useGuest                            = 0;

        for (int t = 11; t < 22; t++)
        {
            if (!stick[t].canRun()) continue;
            float dist                          = distance(
                stick[t].pos3d.x,
                stick[t].pos3d.z,
                ball.preview[useGuest].x,
                ball.preview[useGuest].z
                );

            if (dist < minDistGuest)
            {
                minDistGuest                    = dist;
                whoGuest                        = t;
            }
        }

        // keeper ?
        if (stick[whoHome].role == Role.Goal && minDistHome > minDistGuest)
        {
            whoHome                             = -1;
        }
        if (stick[whoGuest].role == Role.Goal && minDistGuest > minDistHome)
        {
            whoGuest                            = -1;
        }

        //  speedfactor
        float speedFactor                       = ball.speed / 70;
        // A pass receiver who is slower than the ball's speed / 70 is not sent chasing; RunReceive
        // already steers him.
        if (whoHome != -1 && whoHome == getBall && stick[whoHome].role != Role.Goal
            && speedFactor > stick[whoHome].curSpeed)
        {
            whoHome                             = -1;
        }
        if (whoGuest != -1 && whoGuest == getBall && stick[whoGuest].role != Role.Goal
            && speedFactor > stick[whoGuest].curSpeed)
        {
            whoGuest                            = -1;
        }

        if (whoHome != -1 && Mathf.Abs(ball.preview[useHome].x) < HALFX + 0.9f)
        {
            stick[whoHome].runTo.Set(ball.preview[useHome].x, 0, ball.preview[useHome].z);
            stick[whoHome].dontWalk             = true;
        }

        if (whoGuest != -1 && Mathf.Abs(ball.preview[useGuest].x) < HALFX + 0.9f)
        {
            if (pp.level == 0 && hasBall != -1 && !HasCtrl(whoGuest))
            {
                return;
            }
            stick[whoGuest].runTo.Set(ball.preview[useGuest].x, 0, ball.preview[useGuest].z);
            stick[whoGuest].dontWalk            = true;
        }

    }

    /// <summary>
    /// Chooses one opponent of the holder to press and sets his run target in front of the holder,
    /// closing in as pressure builds.
    /// </summary>
    void Defend()
    {
        stick[hasBall].defend                   = 0f;
        // No pressing of a keeper holding the ball in his area for less than 5 seconds.
        if (stick[hasBall].role == Role.Goal && Mathf.Abs(stick[hasBall].pos3d.x) > HALFX - BLOCKX * 2 && timeBall < 5f)
        {
            return;
        }

        float minDist                           = 999f;
        int defender                            = -1;

        int offset                              = 0;
        if (stick[hasBall].team == Team.Team1)
            offset                              = 11;
        int shift                               = -side;
        if (stick[hasBall].team == Team.Team2)
        {
            shift                               = -shift;
        }

        float px                                = stick[hasBall].pos3d.x * shift;
        float pz                                = stick[hasBall].pos3d.z;
        int from                                = 1;

        // The keeper is included only when an outfield holder is in front of goal (|x| > 37.5, |z|
        // < 5.75).
        if (Mathf.Abs(px) > 37.5f && Mathf.Abs(pz) < BLOCKZ*1.15f && stick[hasBall].role != Role.Goal)
        {
            from                                = 0;
        }

        // First choice: the nearest opponent standing between the holder and 15 units ahead in the
        // holder's attacking direction. Otherwise the nearest one anywhere.
        for (int t = offset + from; t < offset + 11; t++)
        {
            if (!stick[t].canRun()) continue;
            if (stick[t].pos3d.x * shift < px || stick[t].pos3d.x * shift > px + BLOCKX * 3)
            {
                continue;
            }
            float dist                          = dist2Sticks(hasBall, t);
            if (dist < minDist)
            {
                minDist                         = dist;
                defender                        = t;
            }
        }

        if (defender == -1)
        {
            minDist                             = 999f;
            for (int t = offset + from; t < offset + 11; t++)
            {
                if (!stick[t].canRun()) continue;
                float dist                      = dist2Sticks(hasBall, t);
                if (dist <= minDist)
                {
                    minDist                     = dist;
                    defender                    = t;
                }
            }
        }

        // A human defender presses only while button 1 is held (always in auto-run); otherwise
        // Team1's sticks stop pressing.
        if (HasCtrl(defender))
        {
            if (!joypad.ButtonPush(1, false, Team.NotSet) && !pp.autoRun)
            {
                for (int t = 0; t < 11; t++)
                {
                    stick[t].defend             = 0f;
                }
                return;
            }
        }
        else
        {
            if (defender == -1)
            {
                return;
            }

            // An AI defender starting to press first clears everyone's pressure. At level 0 he
            // waits until the holder has had the ball 5 s, at level 1 he presses only half the
            // time, and he commits only with chance pref_defense / 1.5.
            if (stick[defender].defend == 0f)
            {
                for (int t = 0; t < 22; t++)
                {
                    stick[t].defend             = 0f;
                }

                if (stick[defender].role != Role.Goal)
                {
                    if (
                        (pp.level == 0 && timeBall < 5f) ||
                        (pp.level == 1 && CCRANDOM_0_1() < 0.5f))
                    {
                        return;
                    }

                    if (CCRANDOM_0_1() * 1.5f > pref_defense[(int)stick[defender].team])
                    {
                        return;
                    }
                }
            }
        }

        // Pressure builds at 1 per second (2 at level 3), and 1 more for midfielders and defenders
        // from level 2.
        stick[defender].defend                  += (pp.level == 3 ? 2f : 1f) * deltaTime;

        if ( pp.level == 3)
        {
            stick[defender].dontWalk            = true;
        }
        if ( pp.level >= 2 && stick[defender].role == Role.Mid)
        {
            stick[defender].defend              += deltaTime;
        }
        else if ( pp.level >= 2 && stick[defender].role == Role.Def)
        {
            stick[defender].defend              += deltaTime;
            stick[defender].dontWalk            = true;
        }

        // Distance kept in front of the holder shrinks as pressure builds: 5 * (1 - defend / 2.5),
        // at least 0.05. With 1.25 of pressure the defender stands 2.5 ahead, within x = ±42.75.
        float gapFraction                       = 1f - stick[defender].defend / 2.5f;
        if (gapFraction < 0.01f)
        {
            gapFraction                         = 0.01f;
        }

        float wx                                = Mathf.Clamp(
                                                    (stick[hasBall].pos3d.x + (5 * shift) * gapFraction),
                                                    -(HALFX - 2.25f),
                                                    (HALFX - 2.25f));

        stick[defender].runTo.Set(wx, 0f, stick[hasBall].pos3d.z * 0.98f);
    }
    #endregion
    #region Intro
    /* _____________________________________________________________________________
        __INTRO__
     * __________________________________________________________________________ */
    bool userQuit                               = false;

    /// <summary>
    /// Advances a state and restarts timer, so each stage's wait counts from its start.
    /// </summary>
    void nextStep(ref int state)
    {
        state                                   += 1;
        timer                                   = 0f;
    }

    /// <summary>
    /// Lines both teams up near z = -5 for the intro: Team1 from x = -16 rightward and Team2 from
    /// 16 leftward, 1.25 apart. Skipped in space mode.
    /// </summary>
    void prepareStartup()
    {
        for (int t = 0; t < 11; t++)
        {
            if (!isSpace)
            {
                stick[t].pos3d.Set((-3.2f + t * 0.25f + CCRANDOM_MINUS1_1() * 0.02f) * 5f, 0f, (-1f + CCRANDOM_MINUS1_1() * 0.03f) * 5f);
                stick[t + 11].pos3d.Set((3.2f - t * 0.25f + CCRANDOM_MINUS1_1() * 0.02f) * 5f, 0f, (-1f + CCRANDOM_MINUS1_1() * 0.03f) * 5f);

                stick[t].runTo                  = stick[t].pos3d;
                stick[t + 11].runTo             = stick[t + 11].pos3d;
            }
        }
    }

    /// <summary>
    /// Intro as a numbered state machine: each block compares intro with a running step count, and
    /// nextStep moves on and resets the timer. The stages are setup, crowd, camera left, glitter,
    /// Team1 cheers, pause, camera right, mirrored glitter, Team2 cheers, pause, flag fade,
    /// kickoff.
    /// </summary>
    void doIntro()
    {
        int step                                = 1;
	
        if (intro == step++)        //1
        {
            cameraMove.Follow(ball.gameObject, 0f, cameraMove.basePos.y, cameraMove.basePos.z);

            prepareStartup();

            foreach (Stick s in stick)
            {
                s.rot3d                         = s.rot3dnow = 90f;
                s.rotationFixed                 = true;
            }

            GameObject goFlag                   = GameObject.Find("TeamFlagLeft");
            if(pp.selectedTeam1.logo != null)
                    GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam1.logo, goFlag.GetComponent<SkinnedMeshRenderer>().material);
            goFlag                              = GameObject.Find("TeamFlagRight");
            if (pp.selectedTeam2.logo != null)
                GameEngineMisc.SpriteFromAtlasToMaterial(pp.selectedTeam2.logo, goFlag.GetComponent<SkinnedMeshRenderer>().material);

            nextStep(ref intro);
        }		

        if (intro == step++ && timer > 1.8f)
        {
            AudioSource.PlayClipAtPoint(audioClipCrowdExcite, Vector3.zero);
            nextStep(ref intro);
        }

        if (intro == step++)
        {
            cameraMove.Follow(ball.gameObject, -10f, cameraMove.basePos.y * 0.8f, cameraMove.basePos.z * 0.75f);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 1.5f)
        {
            ParticleSystem gun              = GameObject.Find("Glitter").GetComponent<ParticleSystem>();
            gun.Play();

            AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 0.4f)
        {
            for (int t = 0; t < 3; t++)
            {
                // The int rnd excludes its maximum, so three random sticks from 0 to 9 jump.
                stick[rnd(0, 10)].doChearJump();
            }
            AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 1.5f)
        {
            nextStep(ref intro);
        }

        if (intro == step++)
        {
            cameraMove.Follow(ball.gameObject, +10f, cameraMove.basePos.y * 0.8f, cameraMove.basePos.z * 0.75f);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 1.5f)
        {
            ParticleSystem gun              = GameObject.Find("Glitter").GetComponent<ParticleSystem>();
            gun.transform.position          = new Vector3(-gun.transform.position.x, gun.transform.position.y, gun.transform.position.z);
            gun.transform.rotation          = Quaternion.Euler(gun.transform.rotation.eulerAngles.x, gun.transform.rotation.eulerAngles.y - 10f, gun.transform.rotation.eulerAngles.z);
            gun.Play();
            AudioSource.PlayClipAtPoint(audioClipGlittergun, Vector3.zero);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 0.4f)
        {
            for (int t = 0; t < 3; t++)
            {
                stick[rnd(11, 22)].doChearJump();
            }
            AudioSource.PlayClipAtPoint(audioClipCrowdGoal, Vector3.zero);
            nextStep(ref intro);
        }

        if (intro == step++ && timer > 1.7f)
        {
            nextStep(ref intro);
        }

        // Presses during the first second are cleared so an earlier press does not skip.
        if (intro <= 2 && timer < 1f)
        {
            joypad.ButtonReset(0);
        }
        
        // A press from stage 2 on jumps to the fade stage and snaps everyone to base. In the same
        // frame the fade and the final stage both run, because userQuit skips the last wait.
        if (intro >= 2 && intro < step && joypad.ButtonPush(0, true, Team.NotSet))
        {
            userQuit                            = true;
            intro                               = step;
            timer                               = 1f;
            foreach (Stick t in stick)
            {
			    t.pos3d                         = t.runTo = t.basePos;
            }
        }

        if (intro == step++)
        {
            cameraMove.Follow(ball.gameObject, 0f, cameraMove.basePos.y, cameraMove.basePos.z);

            GameObject goFlag                   = GameObject.Find("TeamFlagRight");
            StartCoroutine(FadeOut(0f, goFlag, goFlag.GetComponent<SkinnedMeshRenderer>().material));
            StartCoroutine(FadeOut(0f, goFlag.GetComponentInChildren<SpriteRenderer>()));
            goFlag                              = GameObject.Find("TeamFlagLeft");
            StartCoroutine(FadeOut(0f, goFlag, goFlag.GetComponent<SkinnedMeshRenderer>().material));
            StartCoroutine(FadeOut(0f, goFlag.GetComponentInChildren<SpriteRenderer>()));

            foreach (Stick s in stick)
            {
                s.dontRun                       = false;
                s.rotationFixed                 = false;
            }

            nextStep(ref intro);
        }

        // 0.9 - 0.8 leaves a 0.1 s wait after the fade starts.
        if ((intro == step++ && timer > 0.9f - 0.8f) || userQuit)
        {
            intro                               = 0;
            timer                               = 0f;
            prepareKickoff();

            if(userQuit)
            {
                foreach (Stick t in stick)
                {
                    t.pos3d                     = t.runTo;
                }
            }
        }
    }
    #endregion
    #region Tutor
    /* _____________________________________________________________________________
        __TUTOR__
     * __________________________________________________________________________ */
    void ShowTutor()
    {
        // Shows the tutorial cards in order, each after half a second of timer once the game is no
        // longer paused. The last appears when Team2 first has the ball.
        if (timer > 0.5f && tutorShown == 0)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.welcome);
        }
        else if (timer > 0.5f && IsPause() == false && tutorShown == 1)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info1);
        }
        else if (timer > 0.5f && IsPause() == false && tutorShown == 2)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info2);
        }
        else if (hasBall != -1 && stick[hasBall].team == Team.Team2 && tutorShown == 3)
        {
            tutorShown++;
            hud.ShowTutor(Hud.TutorInfo.info3);
        }
    }

    int tutorShown                              = 0;
    #endregion
	#region Easy Game
    /* _____________________________________________________________________________
        __EASY GAME__
     * __________________________________________________________________________ */
    void ShowEasyGameInfo()
    {
        // Shows the easy-game card once, half a second into play.
        if (timer > 0.5f && easyShown == 0)
        {
            easyShown++;
            hud.ShowTutor(Hud.TutorInfo.easyGame);
        }
    }

    int easyShown                               = 0;
    #endregion
    #region Skill Game
    /* _____________________________________________________________________________
        __Skillgame__
     * __________________________________________________________________________ */
    int skillgameNext                           = 1;
    /// <summary>
    /// Skill game state: current level count, index of the current ball spot, step of the attempt,
    /// goal flags for the three ball objects, and the active level.
    /// </summary>
    int skillgameLevel                          = 0;
    int skillgameBall                           = 0;
    int skillgameStep                           = 0;
    bool[] skillgameGoal                        = new bool[3];
    Skillgame skillgame                         = null;
    Transform[] skillgameBallPositions          = null;
    Ball[] skillBalls                           = null;
    Ball evaluateBall                           = null;
    bool skillgameStarted                       = false;

    /// <summary>
    /// Skill game setup: stick 9 is placed at (10, 0) with its collider on, inactive sticks go to z
    /// = -100, and the first level and its first ball spot are loaded.
    /// </summary>
    void prepareSkillgame()
    {
        stick[9].pos3d.Set(10f, 0f, 0f);
        stick[9].runTo = stick[9].basePos = stick[9].pos3d;
        stick[9].SetBodyColliderActive(true);
        
        for (int t = 0; t < sticks; t++)
        {
            if (!stick[t].active)
            {
                stick[t].pos3d.z             = -100f;
                stick[t].runTo               = stick[t].pos3d;
                stick[t].basePos             = stick[t].pos3d;
            }
        }
        hasBall                              = -1;
        hadBall                              = hasBall;
        SetCtrl(9);

        skillgameStep                        = 0;
        goal                                 = 0;
        GameObject goGames                   = GameObject.Find("Skillgames");
        Skillgame[] skillgames               = goGames.transform.GetComponentsInChildren<Skillgame>(true);
        // Only Skillgame objects marked firstGame stay active. The last one found becomes the
        // current level, and the others follow through nextGame.
        foreach (Skillgame skill in skillgames)
        {
            skill.gameObject.SetActive(skill.firstGame);

            if(skill.firstGame)
            {
                this.skillgame               = skill;
            }
        }

        // Three ball objects: the main ball is re-placed for each attempt, and the two copies
        // carry shots already taken.
        skillBalls                           = new Ball[3];
        skillBalls[0]                        = ball;
        for (int i = 1; i < 3; i++)
        {
            skillBalls[i]                     = Instantiate(ball);
            skillBalls[i].shadow1             = Instantiate(ball.shadow1);
            skillBalls[i].shadow2             = Instantiate(ball.shadow2);
        }

        setNextLevel(skillgame);
        ball.reset(skillgameBallPositions[skillgameBall].position.x, skillgameBallPositions[skillgameBall].position.y, skillgameBallPositions[skillgameBall].position.z);
    }

    /// <summary>
    /// Step 0 waits for the player to take the ball and starts the clock. Step 1 waits 0.25 s after
    /// the shot, copies the flying ball into a spare object and puts the main ball on the next
    /// spot. Step 2 waits 0.5 s, or 2 s after the last spot, then either rearms or finishes the
    /// level with penalties.
    /// </summary>
    void updateSkillgame()
    {
        if(skillBalls == null)
        {
            return;
        }

        if(this.skillgame == null )
        {
            if(skillgameLevel > 0)
            {
                showSkillgameResult();
            }

            return;
        }
 
        // The clock adds 60 units per real second once the first ball is taken.
        if(skillgameStarted)
            time                            += 1f * Game.deltaTimeFactor;

        // Normal Stick AI
        for (int i = 0; i < sticks; i++)
        {
            if (!stick[i].active)
            {
                stick[i].pos3d.z             = -100f;
                stick[i].runTo               = stick[i].pos3d;
                stick[i].doStand();
            }
            else
            {
                GameAI(i);
                Intercept(i);
            }
        }

        if(skillgameStep == 0 && hasBall != -1)
        {
            skillgameStep                   = 1;
            skillgameStarted                = true;
            timer                           = 0f;
        }

        if(skillgameStep == 1 && hasBall == -1 && timer > 0.25f)
        {
            hud.warningText.gameObject.SetActive(false);
            skillgameStep                   = 2;
            timer                           = 0f;
            skillgameBall++;
            // The advanced index selects the spare ball that carries on the shot; a null entry
            // means no spot is left.
            if(skillgameBallPositions[skillgameBall] != null)
            {
                int oldBall                 = skillgameBall;

                skillBalls[oldBall].transform.position      = ball.transform.position;
                skillBalls[oldBall].transform.rotation		= ball.transform.rotation;
                skillBalls[oldBall].GetComponent<Rigidbody>().velocity  = ball.GetComponent<Rigidbody>().velocity;

                ball.reset(skillgameBallPositions[skillgameBall].position.x,
                    skillgameBallPositions[skillgameBall].position.y,
                    skillgameBallPositions[skillgameBall].position.z);
            }
        }

        // Each of the three ball objects is credited once per level for entering the +x goal.
        for (int i = 0; i < 3; i++)
        {
            if( ( skillBalls[i].x > HALFX + 0.375f && skillBalls[i].x <= HALFX + GOALX) 
                && Mathf.Abs(skillBalls[i].z) <= GOALZ 
                && skillBalls[i].y <= GOALY
                && skillgameGoal[i] == false)
            {
                skillgameGoal[i]                = true;
                stat_score[1]++;
            }
        }

        float maxWaitingTime                    = (skillgameBallPositions[skillgameBall] == null ? 2f : 0.5f);
        if (skillgameStep == 2 && timer > maxWaitingTime)
        {
            // Each of the three ball objects not credited adds 5 seconds, which is 300 clock units
            // at 60 per second.
            if (skillgameBallPositions[skillgameBall] == null)
            {
                // Timepenalty
                int penaltySeconds              = 0;

                if(!skillgameGoal[0])
                {
                    penaltySeconds              += 5;
                }

                if (!skillgameGoal[1])
                {
                    penaltySeconds              += 5;
                }

                if (!skillgameGoal[2])
                {
                    penaltySeconds              += 5;
                }

                if(penaltySeconds > 0)
                {
                    time                        += penaltySeconds * 60f;
                    hud.warningText.gameObject.SetActive(true);
                    hud.warningText.text        = "+" + penaltySeconds + " Seconds Penalty";
                }

                skillgame.gameObject.SetActive(false);
                skillgame                       = skillgame.nextGame;

                // With no next level, the next call to updateSkillgame shows the result, because
                // skillgameLevel is still positive.
                if (this.skillgame == null)
                {
                    return;
                }

                setNextLevel(skillgame);
                ball.reset(skillgameBallPositions[skillgameBall].position.x,
                    skillgameBallPositions[skillgameBall].position.y,
                    skillgameBallPositions[skillgameBall].position.z);
            }
            timer                               = 0f;
            skillgameStep                       = 0;
        }
    }

    /// <summary>
    /// Activates a level and reads its BallPos (1) to BallPos (9) children in order, stopping at
    /// the first missing one, so unused entries stay null and mark the end.
    /// </summary>
    void setNextLevel(Skillgame skillgame)
    {
        skillgame.gameObject.SetActive(true);
        skillgameBallPositions              = new Transform[9];
        for (int i = 0; i < 9; i++)
        {
            Transform ballPos = skillgame.transform.FindChild("BallPos (" + (i + 1).ToString() + ")");
            if (ballPos == null)
                break;
            skillgameBallPositions[i]       = ballPos;
        }
        skillgameLevel++;
        skillgameBall = 0;

        for (int i = 0; i < 3; i++)
        {
            skillgameGoal[i]                = false;
            if(i != 0)
            {
                skillBalls[i].reset(-HALFX, 0f, 0f);
            }
        }        
    }

    /// <summary>
    /// Shows the skill game instructions once, half a second into the first level.
    /// </summary>
    void showSkillgameInfo()
    {
        if (skillgameLevel == 1 && timer > 0.5f && skillgameLevel == skillgameNext)
        {
            skillgameNext                       += 1;
            hud.ShowTutorDialog("SKILL GAME", "Complete the levels as fast as possible.\nGet the ball, shoot a goal, get the next ball, ...\nMissing the goal leads to a 5 second penalty!", false);
        }
    }

    /// <summary>
    /// Level -1 stops further result calls; the player is stopped and the menu is opened.
    /// </summary>
    void showSkillgameResult()
    {
        skillgameLevel = -1;
        stick[9].runTo = stick[9].pos3d;
        hud.ShowSkillgameMenu();
    }
    #endregion

    /// <summary>
    /// Formats time / 60 truncated to hundredths: 1234 units give 20.5666, shown as 20.56.
    /// </summary>
    public string getTimeAsString()
    {
        float gameTime                          = Game.time / 60f;
        int timeAsInt                           = (int)(gameTime * 100f);
        gameTime                                = timeAsInt / 100f;
        return string.Format("{0:0.00}", gameTime);
    }

    /// <summary>
    /// Same value as an integer in hundredths: 1234 units give 2056.
    /// </summary>
    public int getTimeAsInt()
    {
        float gameTime                          = Game.time / 60f;
        return (int)(gameTime * 100f);
    }

    #region Util
    /* _____________________________________________________________________________
        Util
     * __________________________________________________________________________ */
    public float distToRunTo(Stick stick)
    {
        return distance(stick.pos3d.x, stick.pos3d.z, stick.runTo.x, stick.runTo.z);
    }
    /// <summary>
    /// -1 yields 0, so callers can pass hasBall without checking it first.
    /// </summary>
    float distToRunTo(int who)
    {
        if (who == -1)
        {
            return 0;
        }

        return distToRunTo(stick[who]);

    }
    public float dist2Sticks(Stick who, Stick check)
    {
        return distance(who.pos3d.x, who.pos3d.z, check.pos3d.x, check.pos3d.z);
    }
    float dist2Sticks(int who, int check)
    {
        return dist2Sticks(stick[who], stick[check]);
    }
    public float distToBall(int who)
    {
        return distToBall(stick[who]);
    }
    public float distToBall(Stick who)
    {
        return distance(who.pos3d.x, who.pos3d.z, ball.x, ball.z);
    }
    public float distToPos(Stick who, Vector3 pos)
    {
        return distance(who.pos3d.x, who.pos3d.z, pos.x, pos.z);
    }

    /// <summary>
    /// Fills cell (i, j) with the length of (0.1 i, 0.1 j).
    /// </summary>
    void InitDistanceTable()
    {
        distanceTable                           = new float[distanceTableSize, distanceTableSize];
        for (int i = 0; i < distanceTableSize; i++)
        {
            for (int j = 0; j < distanceTableSize; j++)
            {
                distanceTable[i, j] = new Vector2(i * 0.1f, j * 0.1f).magnitude;
            }
        }
    }

    /// <summary>
    /// Approximates planar distance from the table. Each axis gap is truncated to 0.1 and capped at
    /// 44.9, and once the x gap hits the cap the z gap is forced to it too, giving about 63.5. Gaps
    /// of 3.27 and 4.05 read cell 32, 40 and return sqrt(3.2² + 4.0²) ≈ 5.12.
    /// </summary>
    public float distance(float x1, float z1, float x2, float z2)
    {
        const int MAX_DISTANCE_FACTOR_X10       = distanceTableSize - 1;
        int xI                                  = (int)(Mathf.Min((int)(Mathf.Abs(x1 - x2) * 10), MAX_DISTANCE_FACTOR_X10));
        int zI                                  = (int)(Mathf.Min((int)(Mathf.Abs(z1 - z2) * 10), MAX_DISTANCE_FACTOR_X10));
        if (MAX_DISTANCE_FACTOR_X10 == xI)
        {
            zI                                  = MAX_DISTANCE_FACTOR_X10;
        }
        return distanceTable[xI, zI];
    }


    /// <summary>
    /// The float overload can return max itself.
    /// </summary>
    public float rnd(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }
    /// <summary>
    /// The int overload never returns max.
    /// </summary>
    public int rnd(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }


    public float CCRANDOM_0_1()
    {
        return UnityEngine.Random.Range(0f, 1f);
    }
    public float CCRANDOM_MINUS1_1()
    {
        return UnityEngine.Random.Range(-1f, 1f);
    }

    float CC_DEGREES_TO_RADIANS(float deg)
    {
        return deg * Mathf.Deg2Rad;
    }
    #endregion


    /// <summary>
    /// Appends a line; when more than 20 newlines follow the first character, the oldest line is
    /// dropped, one line per call.
    /// </summary>
    public static void Log(string txt)
    {
        // test more then 20 lines
        int lineCount                           = 0;
        logText                                 = logText + txt + "\n";
        int newlineIndex                        = 0;
        while (newlineIndex != -1)
        {
            newlineIndex                        = logText.IndexOf('\n', newlineIndex + 1);
            if (newlineIndex != -1)
                lineCount++;
        }
        if (lineCount > 20)
        {
            logText                             = logText.Substring(logText.IndexOf('\n') + 1);
        }
    }

    #region Coroutines
    /* _____________________________________________________________________________
        Coroutines
     * __________________________________________________________________________ */

    IEnumerator FadeOut(float waitTime, SpriteRenderer sprite)
    {
        // Shows the sprite at full alpha, waits, then fades it at 2 alpha per second and disables
        // it, about 0.5 s from full.
        sprite.color                            = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
        sprite.enabled                          = true;

        yield return new WaitForSeconds(waitTime);

        while (sprite.color.a > 0.05f)
        {
            sprite.color                        = new Color(sprite.color.r, sprite.color.g, sprite.color.b,
                                                    Mathf.Clamp01(sprite.color.a - deltaTime * 2f));
            yield return null;
        }

        sprite.enabled                          = false;
    }

    /// <summary>
    /// Same fade on a material; the object is deactivated at the end.
    /// </summary>
    IEnumerator FadeOut(float waitTime, GameObject go, Material material)
    {
        material.color                          = new Color(material.color.r, material.color.g, material.color.b, 1f);

        yield return new WaitForSeconds(waitTime);

        while (material.color.a > 0.05f)
        {
            material.color                      = new Color(material.color.r, material.color.g, material.color.b,
                                                    Mathf.Clamp01(material.color.a - deltaTime * 2f));
            yield return null;
        }

        go.SetActive(false);
    }
    #endregion

    #region HasCtrl
    /* _____________________________________________________________________________
        HasCtrl
     * __________________________________________________________________________ */
    void SetCtrl(int who, bool resetJoy = true)
    {
        // Gives the stick to the first joypad whose player is on its team. Does nothing for -1, in
        // demo mode, or when the stick already has a controller.
        if(resetJoy)
        {
            joypad.buttonPressTime              = 0f;
        }
        if (who == -1 || pp.demo)
        {
            return;
        }

        // check if already set
        if (CtrlUsed(who))
        {
            return;
        }

        // who's team?
        int useJoypad                           = -1;
        // Only pads 0 to 3 are searched; with no player on the stick's team, nothing changes.
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == stick[who].team)
            {
                useJoypad                       = i;
                break;
            }
        }

        if (useJoypad == -1)
        {
            return;
        }

        SetCtrl(who, useJoypad, resetJoy);
    }
    /// <summary>
    /// Assigns a specific pad. Clears that pad's remembered run target and restarts the two-second
    /// auto-switch count. With player 4 it writes the spare slot, which CtrlUsed and HasCtrl never
    /// read.
    /// </summary>
    void SetCtrl(int who, int player, bool resetJoy = true)
    {
        if (resetJoy)
        {
            joyRunTo[player]                    = Vector2.zero;
            joypad.buttonPressTime = 0f;
        }
        if (who == -1 || pp.demo)
        {
            return;
        }

        // Reset before the ownership check, so even a refused assignment restarts the count.
        evalCtrl                                = 0;
        // vergeben ?
        if (CtrlUsed(who))
        {
            return;
        }

        hasCtrl[player]                         = who;
    }

    /// <summary>
    /// Each listed stick goes to the first player of its team not yet served in this call. With two
    /// Team1 players, the first gets the first free stick and the second the next one.
    /// </summary>
    void SetCtrls(int[] list)
    {
        Team[] players                          = new Team[pp.playersTeam.Length];
        pp.playersTeam.CopyTo(players, 0);

        foreach (int t in list)
        {

            if (!CtrlUsed(t))
            {
                for (int z = 0; z < players.Length; z++)
                {
                    if (stick[t].team == players[z])
                    {
                        hasCtrl[z]              = t;
                        players[z]              = Team.NotSet;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks only at pads 0 to 3.
    /// </summary>
    bool CtrlUsed(int who)
    {
        for (int i = 0; i < 4; i++)
        {
            if (hasCtrl[i] == who)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports whether a human pad controls the stick. By default it also sets currentJoypad to
    /// that pad, or to 4 when none does, which later SetCtrl calls rely on.
    /// </summary>
    public bool HasCtrl(int check, bool setCurrentJoypad = true)
    {
        if (setCurrentJoypad)
        {
            joypad.currentJoypad                = 4;
        }

        if (check == -1)
        {
            return false;
        }

        for (int i = 0; i < 4; i++)
        {
            if(pp.playersTeam[i] == Team.NotSet)
            {
                continue;
            }
            if (hasCtrl[i] == check)
            {
                if (setCurrentJoypad)
                {
                    joypad.currentJoypad        = i;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any of pads 0 to 3 plays for the team.
    /// </summary>
    public bool HasPlayers(Team team)
    {
        for (int i = 0; i < 4; i++)
        {
            if (pp.playersTeam[i] == team)
            {
                return true;
            }
        }

        return false;
    }

    #endregion
	#region Access Members

    /* _____________________________________________________________________________
        ACCESS
     * __________________________________________________________________________ */    
    public Stick HasBall()
    {
        // Null while the ball is loose.
        if (hasBall == -1)
        {
            return null;
        }
        else
        {
            return stick[hasBall];
        }
    }

    /// <summary>
    /// Exchanges two values through references.
    /// </summary>
    public static void Swap<T>(ref T lhs, ref T rhs)
    {
        T temp                                  = lhs;
        lhs                                     = rhs;
        rhs                                     = temp;
    }

    public static float angleDiff(Stick stick, float point1x, float point1y, float point2x, float point2y)
    {
        return Vector2.Angle(new Vector2(point1x - stick.pos3d.x, point1y - stick.pos3d.z),
                             new Vector2(point2x - stick.pos3d.x, point2y - stick.pos3d.z));
    }
    #endregion

    #region Cameras
    /* _____________________________________________________________________________
        Cameras
     * __________________________________________________________________________ */

    public void startCam()
    {
    }
    public void endCam(Reason reason)
    {
    }
    #endregion
}
