using UnityEngine;

// Achievements: logged, no game service here.
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
	public void UnlockAchievement(string achievementId)
	{
		Debug.Log("GameEngineGameCenter: achievement unlocked " + achievementId);
	}
}
