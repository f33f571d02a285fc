/// <summary>
/// Remote patch list (e.g. "Global/LatestVersion_Android"): there is no server, so plist stays
/// empty and nothing is downloading or downloaded.
/// </summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
	public GameEnginePropertyList plist = new GameEnginePropertyList();
	public bool isDownloading = false;
	public bool hasDownloaded = false;
}
