using System;
using System.IO;
using Xunit;

// Starts the game through the console player, as a user would.
static class Play
{
	/// <summary>
	/// A random folder per call, so tests never share a save unless they pass the same folder.
	/// </summary>
	public static string NewDir() => Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());

	public static GamePlayer Boot(string dataDir = null, string platform = "Android")
	{
		// a new run of the game: HomeMain's static start menu is as at launch
		HomeMain.SetStartupMenuDefaultSetting();
		return new GamePlayer(dataDir ?? NewDir(), platform);
	}

	// Boot -> Demo (the save set up as given once it is loaded) -> Title -> Home
	public static GamePlayer Home(Action<SaveData> setup = null, string dataDir = null, string platform = "Android")
	{
		GamePlayer p = Boot(dataDir, platform);
		// The 2 s lets the save load before setup changes it.
		p.Do("wait 2");
		setup?.Invoke(SaveDataManager.GetSaveData());
		foreach (string line in new[] { "tap demo", "wait 2", "tap title", "wait 3" })
		{
			p.Do(line);
		}
		return p;
	}

	// Taps and waits past the change (menus close and open in 0.5 s each).
	public static string Tap(GamePlayer p, string name, string wait = "1.2")
	{
		// A tap that works prints nothing; anything else is the reason it failed.
		Assert.Equal("", p.Do("tap " + name));
		p.Do("wait " + wait);
		return p.Do("show");
	}

	public static string Text(TextTag tag, params object[] args) => string.Format(MasterDBManager.GetLocalText(tag), args);
}
