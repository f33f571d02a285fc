/*
 * A serializable bundle of per-build settings: app identity, version, store link, feature flags
 * and a GameConfiguration that starts non-null.
 */
using System;

[Serializable]
public class GameEngineBuildConfiguration
{
	public string configurationName;
	public string appName;
	public string gameVersion;
	public string appStoreURL;
	public bool moreGamesSupported;
	public bool audioSettingSupported;
	public GameConfiguration gameConfiguration = new GameConfiguration();
}
