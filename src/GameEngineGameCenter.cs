using UnityEngine;

// Achievements and leaderboard scores: logged, no game service here.
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
	public void UnlockAchievement(string achievementId)
	{
		Debug.Log("GameEngineGameCenter: achievement unlocked " + achievementId);
	}

	public void ReportScore(string leaderboardId, int score)
	{
		Debug.Log("GameEngineGameCenter: " + leaderboardId + " " + score);
	}
}
