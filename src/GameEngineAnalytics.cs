/*
 * Writes an analytics event as one Debug.Log line; for example, event "start" with mode=1, action
 * "tap" and label "go" gives "GameEngineAnalytics: start mode=1 (tap: go)".
 */
using UnityEngine;
using System.Collections.Generic;

// Analytics events: logged, no service here.
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
	public void LogEvent(string eventName, Dictionary<string, object> parameters, string action = null, string label = null)
	{
		string text = "GameEngineAnalytics: " + eventName;
		foreach(KeyValuePair<string, object> parameter in parameters)
		{
			text += " " + parameter.Key + "=" + parameter.Value;
		}
		if(action != null)
		{
			text += " (" + action + ": " + label + ")";
		}
		Debug.Log(text);
	}
}
