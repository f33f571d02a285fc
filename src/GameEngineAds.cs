/// <summary>
/// Ad state of the game: ads are never turned off here (nothing is bought). OnShowInterstitial
/// fires before a full-screen ad; the ad SDK here shows none.
/// </summary>
public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{
	public static event System.Action OnShowInterstitial;

	public bool adsDisabledPermanently = false;
	public bool adsDisabledTemporarly = false;
}
