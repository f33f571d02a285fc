/// <summary>
/// One party mode player. Everything, the name too, lives in storage under "PartyMode_Player<index>_",
/// so the values survive scene loads and restarts.
/// </summary>
public class PartyPlayer
{
	public int index;

	public PartyPlayer(int index)
	{
		this.index = index;
	}

	GameEnginePropertyList plist
	{
		get { return GameEngineSingleton<GameEngineStorage>.Instance.plist; }
	}

	string Key(string key)
	{
		return "PartyMode_Player" + index + "_" + key;
	}

	int Get(string key)
	{
		return plist.getInt(Key(key), 0);
	}

	void Set(string key, int value)
	{
		plist.setInt(Key(key), value);
	}

	// An empty name is no name: the player is "PLAYER <index + 1>".
	public string playerName
	{
		get { return plist.getString(Key("Name"), "PLAYER " + (index + 1)); }
		set { if (value == "") plist.Remove(Key("Name")); else plist.setString(Key("Name"), value); }
	}

	public bool isEnabled
	{
		get { return Get("Enabled") == 1; }
		set { Set("Enabled", value ? 1 : 0); }
	}

	public bool toPlay
	{
		get { return Get("ToPlay") == 1; }
		set { Set("ToPlay", value ? 1 : 0); }
	}

	public int lastRoundPlayed { get { return Get("LastRoundPlayed"); } set { Set("LastRoundPlayed", value); } }
	public int wonRounds { get { return Get("WonRounds"); } set { Set("WonRounds", value); } }
	public int lostRounds { get { return Get("LostRounds"); } set { Set("LostRounds", value); } }
	public int goalsSelfRound { get { return Get("GoalsSelfRound"); } set { Set("GoalsSelfRound", value); } }
	public int goalsOtherRound { get { return Get("GoalsOtherRound"); } set { Set("GoalsOtherRound", value); } }
	public int goalsSelfTotal { get { return Get("GoalsSelfTotal"); } set { Set("GoalsSelfTotal", value); } }
	public int goalsOtherTotal { get { return Get("GoalsOtherTotal"); } set { Set("GoalsOtherTotal", value); } }

	/// <summary>
	/// Clears the stats; whether the player is enabled and the name stay.
	/// </summary>
	public void Reset()
	{
		toPlay = false;
		lastRoundPlayed = wonRounds = lostRounds = 0;
		goalsSelfRound = goalsOtherRound = goalsSelfTotal = goalsOtherTotal = 0;
	}
}
