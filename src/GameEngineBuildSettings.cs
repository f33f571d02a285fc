using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The build's configurations (data asset Resources/GameEngineBuildSettings); the one named
/// activeConfigurationName is the one the game runs with.
/// </summary>
public class GameEngineBuildSettings : ScriptableObject
{
	public string activeConfigurationName;
	public List<GameEngineBuildConfiguration> configurations = new List<GameEngineBuildConfiguration>();

	public static GameEngineBuildSettings getPrefab()
	{
		return Resources.Load<GameEngineBuildSettings>("GameEngineBuildSettings");
	}

	// Null when no configuration has the active name.
	public GameEngineBuildConfiguration GetActiveConfiguration()
	{
		return configurations.Find(x => x.configurationName == activeConfigurationName);
	}
}
