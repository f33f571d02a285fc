/*
 * Boots the game as a singleton on the engine's Awake. It sets the frame rate, keeps the screen
 * awake, loads the active build configuration and then initializes each subsystem in a fixed
 * order. After that it polls the screen every 0.1 s and raises screenPropertiesChanged on any
 * change. Both configuration properties load lazily through GetBuildConfiguration. Resuming the
 * app asks for an app config check, setting location raises locationChangedEvent, and the rating
 * prompt is skipped on Amazon.
 */
using UnityEngine;
using System.Collections.Generic;

[Prefab]
public class GameEngine : GameEngineSingleton<GameEngine>
{
	public string affiliatePHGLinkParameter;

	
	/// <summary>
	/// needed on quit to prevent "setting up threads" errror "app teminating" that was caused by
	/// GameEngineMisc.LoadImage() GameEngineAssets mechanism
	/// </summary>
	public static bool isQuitting = false;
	
	private static GameEngineBuildConfiguration _buildConfiguration;
	public static GameEngineBuildConfiguration buildConfiguration
	{
		// Loads on first read, so code running before Awake still gets the configuration; if none
		// is active it stays null, and every later read tries again and logs the error again.
		get { if (_buildConfiguration == null) { GetBuildConfiguration(); } return _buildConfiguration; }
	}
	
	
	public static GameConfiguration _gameConfiguration;
	public static GameConfiguration gameConfiguration
	{
		// GetBuildConfiguration only does work while _buildConfiguration is null, so once a build
		// configuration exists, a null game configuration is never looked up again.
		get { if(GameEngine._gameConfiguration == null) { GetBuildConfiguration(); } return GameEngine._gameConfiguration; }
	}
	
	public string _location;
	
	public static event System.Action<string> locationChangedEvent;
	
	
	private void OnApplicationQuit()
	{
		isQuitting = true;
	}
	
	
	
	private void OnAppConfigDownloaded()
	{
		// put here your serialization stuff:
	}
	

	
	private static void GetBuildConfiguration()
	{
		if(_buildConfiguration == null)
		{
			GameEngineBuildSettings prefab = GameEngineBuildSettings.getPrefab();
			_buildConfiguration = prefab.GetActiveConfiguration();
			if(_buildConfiguration == null)
			{
				Debug.LogError("GameEngine: Build error. No configuration active or missing. Built with: '" + prefab.activeConfigurationName + "'");
			}
			else
			{
				// _buildConfiguration is already set here, so this getter returns it without
				// calling back into this method.
				Debug.Log("GameEngine: Active build configuration: " + GameEngine.buildConfiguration.configurationName);
				_gameConfiguration = GameEngine.buildConfiguration.gameConfiguration;
			}
		}
	}
	
	
	public static event System.Action screenPropertiesChanged;
	private int prevScreenWidth;
	private int prevScreenHeight;
	/// <summary>
	/// Last seen screen values, first recorded at the end of Awake and compared on each poll by
	/// CheckScreenProperties.
	/// </summary>
	private ScreenOrientation prevScreenOrientation;
	
	
	void Awake()
	{
        Debug.Log("+++ gameEngine awake");
        Adunion4Unity.Instance.ShowFullScreenAd("10");

        Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Done early because the log line below reads appName from the configuration.
		GetBuildConfiguration();
        GameEngineDebugSupport.Initialize();
        Caching.CleanCache();

        Debug.Log ("GameEngine: Initializing '" + GameEngine.buildConfiguration.appName + "'...");
		
		// Init global objects:
		GameEngineAnalytics.Initialize();
		GameEngineAnalyticsUnity.Initialize();
		// Analytics are initialized just above, before the App Start event carrying the game
		// version is logged.
		GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("App Start", new Dictionary<string, object>(){ {"Version", GameEngine.buildConfiguration.gameVersion} });
		
		GameEngineAppConfig.Initialize();
		
		GameEngineStorage.Initialize();
		GameEngineQuality.Initialize();
        GameEngineInAppPurchase.Initialize();
		GameEngineAds.Initialize();
		GameEngineGameCenter.Initialize();
		GameEngineNewsfeed.Initialize();
		
		// App config loaded: Init scripts, configure, display:
		GameEngineAppConfig.appConfigDownloadedEvent += this.OnAppConfigDownloaded;
		
		GameEngineInput.Initialize();
		
		GameEngineRecord.Initialize();
		
		
		prevScreenWidth = Screen.width;
		prevScreenHeight = Screen.height;
		prevScreenOrientation = Screen.orientation;
		// The method is called by its name, so renaming CheckScreenProperties silently stops the
		// polling; the first call comes after 0.1 s, then one every 0.1 s.
		this.InvokeRepeating("CheckScreenProperties", 0.1f, 0.1f);
	}
	
	public void CheckScreenProperties()
	{
		// A change in width, height or orientation fires the event once, and the new values then
		// become the baseline, so one rotation fires once rather than on every poll.
		if(Screen.width != prevScreenWidth || Screen.height != prevScreenHeight || prevScreenOrientation != Screen.orientation)
		{
			if(GameEngine.screenPropertiesChanged != null)
			{
				GameEngine.screenPropertiesChanged();
			}
			
			prevScreenWidth = Screen.width;
			prevScreenHeight = Screen.height;
			prevScreenOrientation = Screen.orientation;
		}
	}
	
	
	void Start ()
	{
	
	}
	
	
	
	void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus == false)
		{
			// check for app config, can change location
			GameEngineAppConfig.Instance.CheckForDownload("App Resume");
		}
	}
	
	
	
	// Affiliate
	
	
	public string MakeAffiliateLink(string url)
	{
		// put your logic here regarding which link to add:
		string extension = null;
		
		if(extension == null)
		{
			Debug.Log ("GameEngine: Affiliate link '" + url + "'");
		}
		return url;
	}
	
	
	
	public string location
	{
		get
		{
			return _location;
		}
		
		set
		{
			_location = value;
			
			// Fires on every assignment, even when the value is unchanged; with no handlers
			// attached nothing is called.
			if(locationChangedEvent != null)
			{
				locationChangedEvent(_location);
			}
		}
	}
	
	public static void ResetAskToRateApp()
	{
		Prime31.EtceteraAndroid.resetAskForReview();
	}
	
	public void AskToRateApp(bool now = false)
	{
		// No prompt at all on the Amazon platform. With now set, the review dialog opens at once;
		// otherwise the deferred call decides when to show it, using the numbers passed to it.
		if(GameEngineSingleton<GameEngineDevice>.Instance.platform != GameEngineDevice.Platform.Amazon)
		{
			if(now)
			{
				Prime31.EtceteraAndroid.askForReviewNow("Please support us and rate this game!", "If you like this game please rate it 5 stars to keep free updates coming, thanks!", false);
	        }
	        else
	        {
				Prime31.EtceteraAndroid.askForReview(2, 1, 5, "Please support us and rate this game!", "If you like this game please rate it 5 stars to keep free updates coming, thanks!", false);
	        }
		}
	}
}
