/*
 * Runs the options screen for graphics quality, sound and purchase restore. Each change is written
 * to the engine's quality or audio singleton, after which UpdateOptions recolors the buttons so
 * that the current choice uses the active color. On open the colors are refreshed and the
 * restore-purchases panel is shown or hidden. Back returns through MenuManager.BackMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOptions : Menu
{
	public Image imageQualityLow;
	public Image imageQualityMedium;
	public Image imageQualityHigh;
	public Image imageSoundOn;
	public Image imageSoundOff;
	private MenuManager menuManager;
	public Color colorInactiveSettingsButton;
	public Color colorActiveSettingsButton;
	public Transform panelRestorePurchases;
	
	public override void Awake()
	{
		base.Awake();
		menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
	}
	
	public override void OnMenuOpen()
	{
		base.OnMenuOpen();
		
		UpdateOptions();
		
		// The panel is hidden when in-app purchases should not be shown or when the app config
		// flag is true. False is passed as the second argument of the flag lookup.
		if(!GameEngineSingleton<GameEngineInAppPurchase>.Instance.ShouldShowInApps() || GameEngineSingleton<GameEngineAppConfig>.Instance.appConfig.getBool("Pricing/RemoveAdsInAppDisabled",false))
		{
			panelRestorePurchases.gameObject.SetActive(false);
		}
		else
		{
			panelRestorePurchases.gameObject.SetActive(true);
		}
	}
	
	public override void OnMenuClosed() {
		base.OnMenuClosed ();
	}
	
	public void UpdateOptions()
	{
		// All five buttons are reset to inactive first, so only the current choices end up
		// highlighted. A quality level other than Low, Medium or High leaves all three quality
		// buttons inactive.
		imageQualityLow.color = colorInactiveSettingsButton;
		imageQualityMedium.color = colorInactiveSettingsButton;
		imageQualityHigh.color = colorInactiveSettingsButton;
		
		imageSoundOn.color = colorInactiveSettingsButton;
		imageSoundOff.color = colorInactiveSettingsButton;
		
		if(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			imageSoundOff.color = colorActiveSettingsButton;
		}
		else
		{
			imageSoundOn.color = colorActiveSettingsButton;
		}
		
		if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Low)
		{
			imageQualityLow.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.Medium)
		{
			imageQualityMedium.color = colorActiveSettingsButton;
		}
		else if(GameEngineSingleton<GameEngineQuality>.Instance.GetQualityLevelEnum() == GameEngineQuality.QualityLevel.High)
		{
			imageQualityHigh.color = colorActiveSettingsButton;
		}				
	}
	
	public void OnQualityChanged(int quality)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		// The int goes straight to SetQualityLevel, which decides how it maps to a level.
		GameEngineSingleton<GameEngineQuality>.Instance.SetQualityLevel(quality);
		UpdateOptions();
	}
	
	public void OnAudioChanged(bool soundOn)
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		// A soundOn value of true unmutes. The music is then started or stopped to match the new
		// flag.
		GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio = !soundOn;
		
		UpdateOptions();

		if(GameEngineSingleton<GameEngineAudio>.Instance.muteAllAudio)
		{
			GameEngineSingleton<GameEngineAudio>.Instance.StopBackgroundMusic();
		}
		else
		{
			GameEngineSingleton<GameEngineAudio>.Instance.PlayBackgroundMusic();
		}
	}
	
	public void OnRestorePurchases()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		
		GameEngineSingleton<GameEngineInAppPurchase>.Instance.RestorePurchases();
	}
	
	public void OnBackClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click();
		menuManager.BackMenu();
	}
}
