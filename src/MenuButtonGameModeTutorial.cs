/*
 * Starts a tutorial match from the current menu using the inspector-assigned teams. The match has
 * one human player on Team1, level 0, and colour 0 for both teams. Unlike the skill-game button,
 * it does not change the background music.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeTutorial : MenuButtonGameMode {
    public GameModeDefinition gameModeDefinition;
    public TeamDefinition team1;
    public TeamDefinition team2;

    public override void Start() {
        base.Start();
    }

    override public void OnClicked() {
        Debug.Log("+++ MenuButtonGameModeTutorial click");

        base.OnClicked();
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
        playerProfile.selectedGameModeDefinition = gameModeDefinition;
        playerProfile.demo = false;
        playerProfile.selectedTeam1 = team1;
        playerProfile.selectedTeam2 = team2;
        playerProfile.teamColors[0] = 0;
        // Both teams get colour index 0 here, unlike the skill game, which uses 0 and 1.
        playerProfile.teamColors[1] = 0;
        playerProfile.level = 0;
        playerProfile.autoRun = false;
        playerProfile.returnToMenuAfterGame = menuManager.CurrentMenu.name;
        playerProfile.players = 1;
        playerProfile.playersTeam[0] = Game.Team.Team1;
        playerProfile.playersTeam[1] = Game.Team.NotSet;
        playerProfile.playersTeam[2] = Game.Team.NotSet;
        playerProfile.playersTeam[3] = Game.Team.NotSet;
        menuManager.StartGame(menuManager.CurrentMenu);
    }
}
