// Debug helpers of the engine: none are used by this game.
public class GameEngineDebugSupport : GameEngineSingleton<GameEngineDebugSupport>
{
}
