using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

/// <summary>
/// The player's saved data: plist is read from Application.persistentDataPath/GameEngineStorage.json
/// when the storage starts and written there by Save.
/// </summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
	public enum InstallType
	{
		FREE,
		PAID
	}

	public GameEnginePropertyList plist = new GameEnginePropertyList();
	public InstallType appFirstInstallType = InstallType.FREE;

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "GameEngineStorage.json"); }
	}

	void Awake()
	{
		if(File.Exists(FilePath))
		{
			plist.values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
		}
	}

	public void Save()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(plist.values));
	}
}
