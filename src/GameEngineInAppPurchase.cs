using UnityEngine;

/// <summary>
/// In-app purchases: offered, but there is no store here, so nothing is ever bought or restored.
/// </summary>
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>
{
	public bool ShouldShowInApps()
	{
		return true;
	}

	public void RestorePurchases()
	{
		Debug.Log("GameEngineInAppPurchase: no store, no purchases restored");
	}
}
