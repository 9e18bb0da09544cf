/*
 * Checks the home footer. With the tutorial over, each footer menu opens with its title, and the
 * back key returns home. During the tutorial, buttons appear in stages as stage clears and story
 * reads are set in the save. On lists the footer buttons a screen shows. Menu finds the single
 * open HomeMenuTransition and returns its component of a given type.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Home shell: footer menus, back key, tutorial steps.
public class HomeTests
{
	/// <summary>
	/// The order On returns, so whole screens compare as arrays.
	/// </summary>
	static readonly string[] footer = { "home", "party", "upgrade", "shop", "dictionary", "gacha", "option" };

	// The footer buttons a tap reaches.
	static string[] On(string screen) => footer.Where(b => screen.Contains("  [" + b + "]\n")).ToArray();

	// The one menu open now, as the given component.
	static Component Menu(Type t) => Assert.Single(GameCanvas.canvas.GetComponentsInChildren<HomeMenuTransition>()).GetComponent(t);

	[Fact]
	public void FooterButtonsOpenTheirMenusWithTitlesAndBackReturnsHome()
	{
		GamePlayer p = Play.Home(s => s.GetTutorial().SetTutorialEnd());
		Assert.Equal(footer, On(p.Do("show")));
		var menus = new (string button, TextTag title, Type menu)[]
		{
			("party", TextTag.HOME_TITLE_PARTY, typeof(HomeMenuParty)),
			("upgrade", TextTag.HOME_TITLE_UPGRADE_UNIT, typeof(HomeMenuUpgradeUnit)),
			("shop", TextTag.HOME_TITLE_SHOP, typeof(HomeMenuShop)),
			("dictionary", TextTag.HOME_TITLE_DICTIONARY_PLAYER, typeof(HomeMenuDictionaryPlayer)),
			("gacha", TextTag.HOME_TITLE_GACHA, typeof(HomeMenuGacha)),
			("option", TextTag.HOME_TITLE_OPTION, typeof(HomeMenuOther)),
			("home", TextTag.HOME_TITLE_HOME, typeof(HomeMenuStageSelect002)),
		};
		// Each tap must show the title and leave exactly one menu, of the expected type; the list
		// ends on home.
		foreach (var m in menus)
		{
			Assert.Contains(Text(m.title), Play.Tap(p, m.button));
			Assert.NotNull(Menu(m.menu));
		}

		Play.Tap(p, "shop");
		// The back key from the shop lands on the home menu, the stage select.
		p.Do("back");
		p.Do("wait 1.2");
		Assert.Contains(Text(TextTag.HOME_TITLE_HOME), p.Do("show"));
		Assert.NotNull(Menu(typeof(HomeMenuStageSelect002)));
	}

	[Fact]
	public void TutorialOpensTheFooterStepByStep()
	{
		string dir = NewDir();
		// A fresh save shows only home.
		Assert.Equal(new[] { "home" }, On(Play.Home(null, dir).Do("show")));

		// Stage 1 cleared: gacha notice, only the gacha, its normal draw free
		GamePlayer p = Play.Home(s => s.ClearStage(1, SaveData.Stage.Eval.A), dir);
		string screen = p.Do("show");
		Assert.Contains(Text(TextTag.HOME_NOTICE_GACHA_TUTORIAL_TEXT), screen);
		Assert.Equal(new[] { "gacha" }, On(screen));
		// During the tutorial the normal draw costs 0.
		Assert.Contains("  [normal]\n  0\n", screen);
		// two notices stacked: each tap closes the topmost still open
		Assert.Equal("", p.Do("tap notice_close"));
		Assert.Equal("", p.Do("tap notice_close"));
		p.Do("wait 1.2");
		Assert.Contains("  [normal]\n", p.Do("show"));

		screen = Play.Tap(p, "normal");
		Assert.Contains(StageUtil.GetTextPlayerUnitName(2), screen);
		screen = Play.Tap(p, "ok", "3");
		Assert.True(SaveDataManager.GetSaveData().GetUnit(2).IsUnlock());
		// After the first draw, home, party and option are on.
		Assert.Equal(new[] { "home", "party", "option" }, On(screen));

		// Story 3 read: everything
		SaveDataManager.GetSaveData().GetStory(3).SetEnd();
		Assert.Equal(footer, On(Play.Tap(p, "home")));

		// Stage 2 cleared: the end notice with 100 gold
		p = Play.Home(s => s.ClearStage(2, SaveData.Stage.Eval.A), dir);
		screen = p.Do("show");
		Assert.Contains(Text(TextTag.HOME_NOTICE_TUTORIAL_END_TEXT), screen);
		SaveData save = SaveDataManager.GetSaveData();
		Assert.True(save.GetTutorial().isTutorialEnd);
		Assert.Equal(100, save.gold);
		Assert.Equal(footer, On(screen));
	}
}
