using System;

// An int set in a data asset.
[Serializable]
public class GameEngineSerializablePatchableInt
{
	public int value;
}
