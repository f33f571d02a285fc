using UnityEngine;

/// <summary>
/// Remote app config: there is no server, so appConfig stays empty and
/// appConfigDownloadedEvent never fires.
/// </summary>
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
	public static event System.Action appConfigDownloadedEvent;

	public GameEnginePropertyList appConfig = new GameEnginePropertyList();

	public void CheckForDownload(string reason)
	{
		Debug.Log("GameEngineAppConfig: no config server (" + reason + ")");
	}
}
