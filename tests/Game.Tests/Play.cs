using System.IO;

// Starts the game through the console player, as a user would.
static class Play
{
	public static GamePlayer Boot(string dataDir = null, string platform = "Android")
	{
		dataDir ??= Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		// a new run of the game: HomeMain's static start menu is as at launch
		HomeMain.SetStartupMenuDefaultSetting();
		return new GamePlayer(dataDir, platform);
	}

	// Boot -> Demo -> Title -> Home
	public static GamePlayer Home(string dataDir = null)
	{
		GamePlayer p = Boot(dataDir);
		foreach (string line in new[] { "wait 2", "tap demo", "wait 2", "tap title", "wait 3" })
		{
			p.Do(line);
		}
		return p;
	}
}
