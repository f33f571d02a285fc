/// <summary>
/// Graphics quality chosen in the options, kept in storage (High until chosen).
/// </summary>
public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	public int GetQualityLevel()
	{
		return GameEngineSingleton<GameEngineStorage>.Instance.plist.getInt("QualityLevel", (int)QualityLevel.High);
	}

	public QualityLevel GetQualityLevelEnum()
	{
		return (QualityLevel)GetQualityLevel();
	}

	public void SetQualityLevel(int level)
	{
		GameEngineSingleton<GameEngineStorage>.Instance.plist.setInt("QualityLevel", level);
		GameEngineSingleton<GameEngineStorage>.Instance.Save();
	}
}
