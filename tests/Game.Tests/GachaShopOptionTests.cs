/*
 * Checks home menus that spend or grant currency, and the settings. Gacha buttons turn on only
 * when exp or gold covers the price, and gacha results wait in the save until each is taken. The
 * ad pays and then starts a cooldown. Volume sliders are checked on SoundManager's sources and
 * after a restart. Screens are matched as the console player prints them: a button as "[name]",
 * with "(can't tap: ...)" when refused, and its price or value on the next line.
 */
using UnityEngine;
using Xunit;
using static Play;

// Gacha, shop (ad), options (volumes, restore).
public class GachaShopOptionTests
{
	[Fact]
	public void GachaButtonsAreOffWhileThePriceCannotBePaidAndEachDrawCharges()
	{
		GamePlayer p = Play.Home(s =>
		{
			s.GetTutorial().SetTutorialEnd();
			s.exp = 99999;
			s.gold = 999;
		});
		string screen = Play.Tap(p, "gacha");
		// Prices are normal 100000 exp, rare 100 gold and rare11 1000 gold. 99999 exp and 999 gold
		// are each one short, so only rare is on.
		Assert.Contains("  [normal] (can't tap: not interactable)\n  100000\n  [rare]\n  100\n  [rare11] (can't tap: not interactable)\n  1000\n", screen);

		SaveData save = SaveDataManager.GetSaveData();
		screen = Play.Tap(p, "rare");
		// One rare draw: 999 − 100 = 899 gold, and one result queued.
		Assert.Equal(899, save.gold);
		Assert.Single(save.gachaResultList);
		Assert.Contains("  [ok]\n", screen);

		// The next menu shows the prices as they stand
		save.exp = 100000;
		save.gold = 1000;
		// Both set to exactly the price, so after ok the reopened menu has every button on, and
		// drawing normal and rare11 spends both to 0.
		screen = Play.Tap(p, "ok", "2.5");
		Assert.Contains("  [normal]\n  100000\n  [rare]\n  100\n  [rare11]\n  1000\n", screen);
		p.Do("tap normal");
		p.Do("tap rare11");
		Assert.Equal(0, save.exp);
		Assert.Equal(0, save.gold);
		Assert.Equal(1 + 11, save.gachaResultList.Count);
	}

	[Fact]
	public void ResultsPowerUpOrTurnIntoExpAndWaitAcrossRestarts()
	{
		string dir = NewDir();
		GamePlayer p = Play.Home(s =>
		{
			s.GetTutorial().SetTutorialEnd();
			s.GetUnit(19).Unlock();
			s.GetUnit(5).Unlock();
			// Three results are queued: unit 2 is locked, while 19 and 5 are owned.
			s.gachaResultList.AddRange(new[] { 2, 19, 5 });
		}, dir);
		string retry = Text(TextTag.HOME_NOTICE_GACHA_RETRY_TEXT);
		// offered twice: at HomeMain's start and when its first menu is open
		Assert.Equal(2, p.Do("show").Split(retry).Length - 1);
		p.Do("tap ok");
		string screen = Play.Tap(p, "ok", "2");
		Assert.Contains(StageUtil.GetTextPlayerUnitName(2), screen);
		// A new unit cannot be turned into exp.
		Assert.Contains("  [exp] (can't tap: not interactable)\n", screen);
		Play.Tap(p, "ok");
		Assert.True(SaveDataManager.GetSaveData().GetUnit(2).IsUnlock());

		// Left before the rest: home offers them again
		p = Play.Home(null, dir);
		Assert.Contains(retry, p.Do("show"));
		p.Do("tap ok");
		screen = Play.Tap(p, "ok", "2");
		Assert.Contains(StageUtil.GetTextPlayerUnitName(19), screen);
		// An owned unit offers a level up from +0 to +1.
		Assert.Contains("  [lvup]\n  +0 → +1\n", screen);
		Play.Tap(p, "lvup");
		SaveData save = SaveDataManager.GetSaveData();
		// along the line: unit 1 evolves into 19
		Assert.Equal(1, save.GetUnit(19).additiveLevel);
		Assert.Equal(1, save.GetUnit(1).additiveLevel);

		Assert.Contains(StageUtil.GetTextPlayerUnitName(5), p.Do("show"));
		Play.Tap(p, "exp");
		// Taking exp adds unit 5's master sellExp and leaves its level, after which the queue is
		// empty.
		Assert.Equal(MasterDBManager.GetPlayerUnitMast(5).sellExp, save.exp);
		Assert.Equal(0, save.GetUnit(5).additiveLevel);
		Assert.Empty(save.gachaResultList);
		// the exp is kept across a restart
		Play.Boot(dir);
		Assert.Equal(MasterDBManager.GetPlayerUnitMast(5).sellExp, SaveDataManager.GetSaveData().exp);
	}

	[Fact]
	public void AdGivesFiveGoldThenWaitsFifteenMinutes()
	{
		// The ad pays 5 gold and the button shows a countdown of 14:5x, just under 15 minutes. A
		// restart on the same folder still shows it.
		string dir = NewDir();
		GamePlayer p = Play.Home(s => s.GetTutorial().SetTutorialEnd(), dir);
		Assert.Contains("  [ads]\n  " + Text(TextTag.HOME_MENU_SHOP_BUTTON_ADS), Play.Tap(p, "shop"));
		p.Do("tap ads");
		string screen = Play.Tap(p, "yes", "0.2");
		Assert.Equal(5, SaveDataManager.GetSaveData().gold);
		Assert.Contains(Text(TextTag.HOME_MENU_STAGESELECT_ADS_BUTTON_RESULT_TEXT), screen);
		Assert.Matches(@"\[ads\] \(can't tap: not interactable\)\n  14:5\d\n", screen);

		p = Play.Home(null, dir);
		Assert.Matches(@"\[ads\] \(can't tap: not interactable\)\n  14:5\d\n", Play.Tap(p, "shop"));
	}

	[Fact]
	public void VolumesSetTheSoundAndAreKept()
	{
		string dir = NewDir();
		GamePlayer p = Play.Home(s => s.GetTutorial().SetTutorialEnd(), dir);
		string screen = Play.Tap(p, "option");
		// Sliders print as <handle value>, both starting at 1; Android shows no restore button.
		Assert.Contains("  <Slider_bgm 1>\n  <Slider_se 1>\n", screen);
		Assert.DoesNotContain("[restore]", screen);
		p.Do("slide Slider_bgm 0.25");
		p.Do("slide Slider_se 0.5");
		// Index 0 is the BGM source and 1 the SE source, in the order SoundManager adds them.
		AudioSource[] sources = SoundManager.GetInstance().GetComponents<AudioSource>();
		Assert.Equal(new[] { 0.25f, 0.5f }, new[] { sources[0].volume, sources[1].volume });
		Play.Tap(p, "home");

		p = Play.Home(null, dir);
		Assert.Contains("  <Slider_bgm 0.25>\n  <Slider_se 0.5>\n", Play.Tap(p, "option"));
		sources = SoundManager.GetInstance().GetComponents<AudioSource>();
		Assert.Equal(new[] { 0.25f, 0.5f }, new[] { sources[0].volume, sources[1].volume });
	}

	[Fact]
	public void RestoreOnIPhoneReportsTheRestore()
	{
		// On the IPhonePlayer platform the option menu has the restore button.
		GamePlayer p = Play.Home(s => s.GetTutorial().SetTutorialEnd(), null, "IPhonePlayer");
		Play.Tap(p, "option");
		Assert.Contains(Text(TextTag.HOME_MENU_RESTORE_TEXT), Play.Tap(p, "restore", "0.2"));
	}
}
