using UnityEngine.UI;

// Shown after a season's last match ending with rank 1-3; Continue goes on to the stats screen.
public class MenuSeasonDone : Menu
{
	public Hud hud;
	public Text labelResult;

	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		string text;
		GameEngineSingleton<SeasonManager>.Instance.GetSeasonResult(GameEngineSingleton<PlayerProfile>.Instance.selectedGameModeDefinition.seasonDefinition, out text);
		labelResult.text = text;
	}

	public void OnContinueClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		hud.HideSeasonDoneMenu();
	}
}
