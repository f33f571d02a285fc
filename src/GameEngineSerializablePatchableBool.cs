using System;

// A bool set in a data asset.
[Serializable]
public class GameEngineSerializablePatchableBool
{
	public bool value;
}
