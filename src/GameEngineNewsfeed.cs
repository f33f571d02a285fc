// News feed: no server here, nothing to show.
public class GameEngineNewsfeed : GameEngineSingleton<GameEngineNewsfeed>
{
}
