// The menu listing the maker's other games (MenuMain asks the ad SDK for it instead).
public class GameEngineMoreGamesMenu : GameEngineMenu
{
}
