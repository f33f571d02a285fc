/// <summary>
/// Lists the game modes; each value's number is its position, so Tutorial is 0.
/// </summary>
public enum GameMode
{
	Tutorial,
	QuickGame,
	Space,
	Shootout,
	Season,
	Skillgame
}
