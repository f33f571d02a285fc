using Xunit;

public class StartTests : Play
{
	[Fact]
	public void MainMenuShowsAtStart()
	{
		// Five frames are enough for the main menu to appear.
		Assert.Contains("menu: MenuMain", Do("frames 5", "show"));
		Assert.Contains("GameEngine: Active build configuration: Android", log.ToString());
	}
}
