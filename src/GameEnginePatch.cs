using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// Patch list (e.g. "Global/LatestVersion_Android"): there is no server; its stand-in is the file
/// Application.persistentDataPath/GameEnginePatch.json of keys and values, read when the patch
/// starts (hasDownloaded then). Without the file plist stays empty.
/// </summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
	public GameEnginePropertyList plist = new GameEnginePropertyList();
	public bool isDownloading = false;
	public bool hasDownloaded = false;

	void Awake()
	{
		string path = Path.Combine(Application.persistentDataPath, "GameEnginePatch.json");
		if(File.Exists(path))
		{
			plist.values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
			hasDownloaded = true;
		}
	}
}
