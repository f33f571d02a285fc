 /*
  * Base menu class that adds static licence and ad checks, each read from engine singletons. Each
  * check can be forced true by a static Test field set to 1. The menu lifecycle overrides only
  * forward to GameEngineMenu.
  */
 using UnityEngine;
using UnityEngine.UI;

public class Menu : GameEngineMenu {    

    private static int TestIsAPro = 0;
    private static int TestIsAdsDisabledTemp = 0;
    /// <summary>
    /// With this field at 1, IsFirstInstallFree returns true whatever the stored install type.
    /// </summary>
    private static int TestFirstInstallFree = 1;

    //PUBLIC

    public static bool IsFirstInstallFree {
        get {
            // True if the stored first-install type is FREE or the test flag is 1.
            return GameEngineSingleton<GameEngineStorage>.Instance.appFirstInstallType == GameEngineStorage.InstallType.FREE || TestFirstInstallFree == 1;
        }
    }
    public static bool IsAPro {
        get {
            return GameEngineSingleton<GameEngineAds>.Instance.adsDisabledPermanently || TestIsAPro == 1;
        }
    }
    public static bool IsAdsDisabledTemp {
        get {
            return GameEngineSingleton<GameEngineAds>.Instance.adsDisabledTemporarly || TestIsAdsDisabledTemp == 1;
        }
    }
    

    override public void OnMenuShow() {
        base.OnMenuShow();
    }

    override public void OnMenuOpen() {     
        base.OnMenuOpen();

    }

    override public void OnMenuClose() {       
        base.OnMenuClose();
    }

}
