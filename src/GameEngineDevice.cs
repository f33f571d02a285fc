/// <summary>
/// The device the game runs on: an Android build, not Amazon, not Android TV.
/// </summary>
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
	public enum Platform
	{
		Android,
		Amazon
	}

	public Platform platform = Platform.Android;

	public string platformReadableName
	{
		get { return platform.ToString(); }
	}

	public bool IsAndroidTV()
	{
		return false;
	}
}
