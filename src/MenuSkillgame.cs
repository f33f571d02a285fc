using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// End of the skill game run: the goals and the time (penalties included), then back to the menus.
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
