/*
 * Button that opens the quick-game menu for its mode. On click it first requests a full-screen ad,
 * with the ad id chosen by the mode's partyMode flag. It then plays the click sound, optionally
 * switches the background music, and stores the mode definition in the player profile before
 * showing menuGameMode.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuButtonGameModeQuickGame : MenuButtonGameMode
{
    public UnityEngine.AudioClip audioClipBackgroundMusic;

    public GameModeDefinition gameModeDefinition;
    public Menu menuGameMode;


    public override void Start() {
        base.Start();
    }

    override public void OnClicked()  
    {
        // Runs before everything else, so a null gameModeDefinition throws here and the menu is
        // never shown.
        PlayAds();

        base.OnClicked();
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        // With no clip assigned, the current background music keeps playing.
        if (audioClipBackgroundMusic != null) {
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.clip = audioClipBackgroundMusic;
            GameEngineSingleton<GameEngineAudio>.Instance.audioSourceBackground.Play();
        }

        playerProfile.selectedGameModeDefinition = gameModeDefinition;
        menuManager.ShowMenu(menuGameMode, true, -1f);
    }

    public void PlayAds()
    {
         Debug.Log("+++ MenuButtonGameModeQuickGame click: "+ gameModeDefinition.partyMode);
        // Party-mode definitions use one ad id and all others use the other.
        if(gameModeDefinition.partyMode){

           Adunion4Unity.Instance.ShowFullScreenAd("15");
        }else{
           Adunion4Unity.Instance.ShowFullScreenAd("14");
        }
    }
}
