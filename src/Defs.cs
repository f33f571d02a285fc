/*
 * Holds shared settings: prefab resource paths, focus flash tuning, the UI palette, leaderboard
 * and achievement IDs, and the replay recording length. The non-const fields are static and
 * writable, so any code can change them at runtime.
 */
using UnityEngine;

public class Defs {

	// Set the following prefabs resource path to where those can be found in your game project
	public const string kGameConfigurationPrefab =	"";
	public const string kGameEngineAnalyticsPrefab = "";
	public const string kGameEngineInAppPurchasePrefab =  "";


	//
	// Constants
	//
	public const float kGameEngineFocusDefaultFlashMin = 0.3F;
	public const float kGameEngineFocusDefaultFlashSpeed =  6.0F;
	public const float kGameEngineFocusDefaultFlashMultiplier = 0.3F;

	/// <summary>
	/// Static and not readonly, so any reassignment is seen by every reader from then on.
	/// </summary>
	public static Color kGameEngineFocusDefaultColorNormal = new Color(1F, 1F, 1F, 1F);
	public static Color kGameEngineFocusDefaultColorFocus = Color.red;


	public static Color colorGreen = new Color(0.67F, 0.74F, 0.38F);
	public static Color colorYellow = new Color(0.98F, 0.57F, 0.21F);
	public static Color colorGray = new Color(0.42F, 0.42F, 0.42F);
	public static Color colorRed = new Color(1F, 0.0F, 0.0F);
	public static Color colorRedLight = new Color(0.5F, 0.16F, 0.16F);
	public static Color colorBlue = new Color(0.12F, 0.16F, 0.18F, 0.84F);


	/// <summary>
	/// Each leaderboard has two IDs, a general one and a second one for another store.
	/// </summary>
	public static string leaderboardWorldRankings = "LEADERBOARD_ID_WORLD_RANKINGS";
	public static string leaderboardWorldRankingsAmazon = "WorldRankings";
	public static string leaderboardSkillgame = "LEADERBOARD_ID_SKILLGAME";
	public static string leaderboardSkillgameAmazon = "Skillgame";

	// achievements
	public static string achievementFirstGoal =    		"ACHIEVEMENT_ID_FIRST_GOAL";
	public static string achievement3GoalsInGame =    	"ACHIEVEMENT_ID_3_GOALS_IN_GAME";
	public static string achievement5GoalsInGame = 	"ACHIEVEMENT_ID_5_GOALS_IN_GAME";
	public static string achievementFirstWin =       	"ACHIEVEMENT_ID_FIRST_WIN";
	public static string achievementPenaltyGoal =    	"ACHIEVEMENT_ID_PENALTY_GOAL";
	public static string achievementBallPossession = 	"ACHIEVEMENT_ID_BALL_POSSESSION";

	public static int recordTimeInSeconds = 10;
	/// <summary>
	/// Computed once when the type initializes, giving 600 frames at 60 per step; changing
	/// recordTimeInSeconds later does not update it.
	/// </summary>
	public static int recordFrames = recordTimeInSeconds*60;

}
