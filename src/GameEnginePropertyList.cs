/*
 * Stores every value as a string and parses it on read. The typed getters fall back to the default
 * only when the key is absent; a stored value that does not parse throws. addInt reads 0 for a
 * missing key, so addInt("a", 3) on an empty list stores "3".
 */
using System.Collections.Generic;

/// <summary>
/// Key/value store of the engine: values kept as text under keys such as "Global/LatestVersion".
/// </summary>
public class GameEnginePropertyList
{
	public Dictionary<string, string> values = new Dictionary<string, string>();

	public string getString(string key, string defaultValue)
	{
		string value;
		return values.TryGetValue(key, out value) ? value : defaultValue;
	}

	public int getInt(string key, int defaultValue)
	{
		string value;
		return values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
	}

	public bool getBool(string key, bool defaultValue)
	{
		string value;
		return values.TryGetValue(key, out value) ? bool.Parse(value) : defaultValue;
	}

	public void setString(string key, string value)
	{
		values[key] = value;
	}

	public void setInt(string key, int value)
	{
		values[key] = value.ToString();
	}

	public void setBool(string key, bool value)
	{
		// bool.ToString gives "True" or "False", which bool.Parse in getBool reads back.
		values[key] = value.ToString();
	}

	public void addInt(string key, int value)
	{
		setInt(key, getInt(key, 0) + value);
	}

	public void Remove(string key)
	{
		values.Remove(key);
	}
}
