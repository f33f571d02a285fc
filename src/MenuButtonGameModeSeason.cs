/*
 * Button that stores its game mode in the player profile and opens the season menu. Before that,
 * it may request a full-screen ad chosen by the mode's seasonsMenuTitle.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButtonGameModeSeason : MenuButtonGameMode
{
    public MenuGameModeSeason menuGameModeSeason;
    public GameModeDefinition gameModeDefinition;

    public override void Start()
    {
        base.Start();
    }

    override public void OnClicked()
    {
         PlayAds(); 
        base.OnClicked();
        GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

        playerProfile.selectedGameModeDefinition = gameModeDefinition;
        menuManager.ShowMenu(menuGameModeSeason, true, -1f);
    }

    public void PlayAds()
    {
         Debug.Log("+++ MenuButtonGameModeSeason click: "+ gameModeDefinition.seasonsMenuTitle);
        // The match is exact and case-sensitive on the title. A title other than these three shows
        // no ad, but the menu still opens.
        if(gameModeDefinition.seasonsMenuTitle=="FRANCE 2016"){

           Adunion4Unity.Instance.ShowFullScreenAd("11");
        }else if(gameModeDefinition.seasonsMenuTitle=="Seasons"){
           Adunion4Unity.Instance.ShowFullScreenAd("12");
        }else if(gameModeDefinition.seasonsMenuTitle=="Leagues"){
           Adunion4Unity.Instance.ShowFullScreenAd("13");
        }
    }
}
