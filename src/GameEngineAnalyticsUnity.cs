// The engine's analytics service: no service here, GameEngineAnalytics logs the events.
public class GameEngineAnalyticsUnity : GameEngineSingleton<GameEngineAnalyticsUnity>
{
}
