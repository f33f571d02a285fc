/*
 * Singleton that stores nothing itself; on each access it reads the property list and the download
 * flags from GameEnginePatch's instance.
 */
using UnityEngine;

//alias for GameEnginePatch.cs
public class Patch : GameEngineSingleton<Patch>
{
	public GameEnginePropertyList plist
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.plist;
		}
	}
	
	public bool isDownloading
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.isDownloading;
		}
	}
	
	public bool hasDownloaded
	{
		get
		{
			return GameEngineSingleton<GameEnginePatch>.Instance.hasDownloaded;
		}
	}
}
