/*
 * Boots a new player and follows the start flow from demo to title to home, checking each screen's
 * heading and text and that home plays the home BGM.
 */
using Xunit;
using static Play;

public class StartTests
{
	[Fact]
	public void NewPlayerGoesFromDemoThroughTitleToHome()
	{
		GamePlayer p = Play.Boot();
		p.Do("wait 2");
		string demo = p.Do("show");
		Assert.StartsWith("Demo", demo);
		Assert.Contains(Text(TextTag.DEMO_TEXT0001), demo);

		p.Do("tap demo");
		p.Do("wait 2");
		string title = p.Do("show");
		Assert.StartsWith("Title", title);
		Assert.Contains(Text(TextTag.TITLE_PROPE_TEXT), title);

		p.Do("tap title");
		// The move from title to home gets 3 seconds, longer than the earlier steps.
		p.Do("wait 3");
		string home = p.Do("show");
		Assert.StartsWith("Home", home);
		// HomeMain's first menu (the stage select) is open with its title
		Assert.Contains(Text(TextTag.HOME_TITLE_HOME), home);
		Assert.Contains("[home]", home);
		Assert.Equal("BGM_HOME", SoundManager.GetCurrentBGMTag());
	}
}
