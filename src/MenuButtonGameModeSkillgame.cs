/*
 * Starts a skill game straight from the menu with fixed settings. The settings are one human
 * player on Team1, team 2 of the profile's team list against team 0, colours 0 and 1, and level 2.
 * The game then returns to the menu it was started from.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeSkillgame : MenuButtonGameMode {
    public UnityEngine.AudioClip audioClipBackgroundMusic;

    public GameModeDefinition gameModeDefinition;

    public override void Start() {
        base.Start();
    }

    override public void OnClicked() 
    {
        Debug.Log("+++ MenuButtonGameModeSkillgame click");

        base.OnClicked();
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        if (audioClipBackgroundMusic != null) {
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipBackgroundMusic;
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
        }

        playerProfile.selectedGameModeDefinition = gameModeDefinition;
        // Requires teamDefinitions to hold at least three entries; index 2 is the player's side
        // and index 0 the opponent.
        playerProfile.selectedTeam1 = playerProfile.teamDefinitions[2];
        playerProfile.selectedTeam2 = playerProfile.teamDefinitions[0];
        playerProfile.teamColors[0] = 0;
        playerProfile.teamColors[1] = 1;
        playerProfile.level = 2;
        playerProfile.demo = false;
        playerProfile.autoRun = false;
        // The current menu's name is stored before StartGame so the game can come back to this
        // menu afterwards.
        playerProfile.returnToMenuAfterGame = menuManager.CurrentMenu.name;

        playerProfile.players = 1;
        // The slot writes assume playersTeam has at least four entries. Only slot 0 is assigned a
        // team, matching players = 1.
        playerProfile.playersTeam[0] = Game.Team.Team1;
        playerProfile.playersTeam[1] = Game.Team.NotSet;
        playerProfile.playersTeam[2] = Game.Team.NotSet;
        playerProfile.playersTeam[3] = Game.Team.NotSet;

        menuManager.StartGame(menuManager.CurrentMenu);
    }
}
