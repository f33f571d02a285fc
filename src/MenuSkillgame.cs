using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// End of the skill game run: the goals and the time (penalties included), the time sent to the skill
// game leaderboard, then back to the menus.
public class MenuSkillgame : Menu
{
	public Text labelGoals;
	public Text labelTime;

	Game game;

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		game = GameObject.Find("Game").GetComponent<Game>();
		labelGoals.text = "" + game.stat_score[1];
		labelTime.text = game.getTimeAsString();
		GameEngineSingleton<GameEngineGameCenter>.Instance.ReportScore(Defs.leaderboardSkillgame, game.getTimeAsInt());
	}

	public void OnBackToMenuClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(true);
		Game.SetPause(false);
		game.RemoveDelegates();
		StartCoroutine(LoadMenu());
	}

	IEnumerator LoadMenu()
	{
		yield return null;
		Application.LoadLevel("Menu");
	}
}
