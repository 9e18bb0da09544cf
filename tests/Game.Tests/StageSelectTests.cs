/*
 * Drives a scripted player through the home screen's story and stage-select flows, checking both
 * the rendered screen text and the save data. Each test builds a player with Play.Home, sometimes
 * editing the save first, then issues commands such as tap, wait, touch, back and show, where show
 * returns the screen as text. Assertions read the save after the command that should have changed
 * it, so stamina, stage ID and story state are checked step by step.
 */
using UnityEngine;
using Xunit;
using static Play;

public class StageSelectTests
{
	/// <summary>
	/// Fetched on every use, so each assertion sees the save as it stands after the latest command.
	/// </summary>
	static SaveData Save => SaveDataManager.GetSaveData();

	/// <summary>
	/// Marks story 1 as read; the story test shows this is what brings the stage 1 button onto the
	/// home screen.
	/// </summary>
	static GamePlayer AtStage1() => Play.Home(s => s.GetStory(1).SetEnd());

	[Fact]
	public void YesSpendsTheStagesStaminaAndStartsTheStage()
	{
		GamePlayer p = AtStage1();
		int max = Save.GetStaminaMax();
		Assert.Equal(max, Save.GetStamina());
		p.Do("tap stage");
		p.Do("wait 1");
		string window = p.Do("show");
		Assert.Contains(Text(TextTag.STAGE_NAME, 1), window);
		// The window text shows the stage's stamina cost as 5, which the stamina check after yes
		// relies on.
		Assert.Contains(Text(TextTag.HOME_MENU_STAGESELECT_STAMINA_TEXT, 5), window);
		// The stage's experience value sits alone on an indented line of the window text.
		Assert.Contains("\n  " + StageUtil.CalcStageExp(1) + "\n", window);
		Assert.Contains(Text(TextTag.HOME_MENU_PARTY_NO, 1), window);

		p.Do("tap yes");
		// Stamina drops by the 5 shown in the window, and the save records stage 1 as the stage
		// being played.
		Assert.Equal(max - 5, Save.GetStamina());
		Assert.Equal(1, Save.stageID);
		p.Do("wait 3");
		Assert.StartsWith("Stage\n", p.Do("show"));
	}

	[Fact]
	public void TooLittleStaminaOffersRecoveryWhosePurchaseIsDeclined()
	{
		// Leaves exactly 4 stamina, one less than the stage's cost of 5, so yes cannot start it.
		GamePlayer p = Play.Home(s => { s.GetStory(1).SetEnd(); s.UseStamina(s.GetStamina() - 4); });
		p.Do("tap stage");
		p.Do("wait 1");
		p.Do("tap yes");
		p.Do("wait 1");
		string offer = p.Do("show");
		// The player stays on the home screen, and the recovery offer appears instead of the
		// stage.
		Assert.StartsWith("Home\n", offer);
		Assert.Contains(Text(TextTag.HOME_MENU_STAGESELECT_CONFIRM_RECOVERY_STAMINA_TEXT), offer);
		Assert.Equal(4, Save.GetStamina());

		// the recovery offer's yes: the billing stand-in declines the purchase
		p.Do("tap yes");
		p.Do("wait 1");
		string after = p.Do("show");
		Assert.DoesNotContain(Text(TextTag.HOME_MENU_STAGESELECT_CONFIRM_RECOVERY_STAMINA_TEXT), after);
		Assert.DoesNotContain(Text(TextTag.HOME_MENU_STAGESELECT_RECOVERY_STAMINA_TEXT), after);
		Assert.Equal(4, Save.GetStamina());

		// the stage window is still open; no closes it and the stage button takes taps again
		Assert.Contains("[yes]", after);
		p.Do("tap no");
		p.Do("wait 1");
		string closed = p.Do("show");
		Assert.DoesNotContain("[yes]", closed);
		Assert.Contains("  [stage]\n", closed);
		Assert.StartsWith("Home\n", closed);
	}

	[Fact]
	public void StoryLinesAdvanceOnTouchAndTheReadStoryOpensStage1()
	{
		string dir = NewDir();
		GamePlayer p = Play.Home(null, dir);
		string home = p.Do("show");
		Assert.Contains("[story]", home);
		Assert.DoesNotContain("[stage]", home);

		// the story's BGM starts only after the home BGM has faded out
		AudioSource bgm = SoundManager.GetInstance().GetComponents<AudioSource>()[0];
		string homeClip = bgm.clip.name;
		bool faded = false;
		p.Do("tap story");
		// Polls in 0.05-second steps, at most 60 times, until the clip changes, recording whether
		// the volume dipped below the saved BGM volume meanwhile.
		for (int i = 0; i < 60 && bgm.clip.name == homeClip; i++)
		{
			faded |= bgm.volume < Save.volumeBGM;
			p.Do("wait 0.05");
		}
		Assert.True(faded);
		Assert.EndsWith(MasterDBManager.GetSoundBGMFileName("BGM_STORY01"), bgm.clip.name);
		Assert.True(bgm.isPlaying);
		var lines = MasterDBManager.GetStoryTalkMastList(1);
		// One touch per talk line; the story counts as read only after the last line is touched.
		for (int i = 0; i < lines.Count; i++)
		{
			string screen = p.Do("show");
			Assert.Contains(lines[i].nameEN + "\n  " + lines[i].textEN, screen);
			Assert.False(Save.GetStory(1).isEnd);
			p.Do("touch");
			p.Do("wait 0.1");
		}
		Assert.True(Save.GetStory(1).isEnd);
		p.Do("wait 2");
		string back = p.Do("show");
		Assert.Contains("  [stage]\n  1\n", back);
		Assert.DoesNotContain(lines[0].textEN, back);
		Assert.Equal("BGM_HOME", SoundManager.GetCurrentBGMTag());

		// kept in the save: the next start shows stage 1 at once
		p = Play.Home(null, dir);
		Assert.Contains("  [stage]\n  1\n", p.Do("show"));
	}

	[Fact]
	public void SkipEndsTheStoryAndTheNextButtonAppears()
	{
		// stage 1 cleared (tutorial over): story 2 (after stage 1) is the newest button
		GamePlayer p = Play.Home(s => { s.GetStory(1).SetEnd(); s.ClearStage(1, SaveData.Stage.Eval.B); s.GetTutorial().SetTutorialEnd(); });
		string before = p.Do("show");
		Assert.Contains("[story#2]", before);
		Assert.DoesNotContain("[story#3]", before);

		p.Do("tap story");
		p.Do("wait 2");
		Assert.Contains(MasterDBManager.GetStoryTalkMastList(2)[0].textEN, p.Do("show"));
		p.Do("tap skip");
		Assert.True(Save.GetStory(2).isEnd);
		p.Do("wait 2");

		// story 3 (before stage 2) opens; stage 2 waits for it
		string after = p.Do("show");
		Assert.Contains("[story#3]", after);
		Assert.DoesNotContain("[stage#", after);
		Assert.False(Save.GetStory(3).isEnd);
	}

	[Fact]
	public void BackClosesTheStageWindowThenQuits()
	{
		GamePlayer p = AtStage1();
		p.Do("tap stage");
		p.Do("wait 1");
		// With the stage window open, back closes it and returns empty text instead of quitting.
		Assert.Equal("", p.Do("back"));
		p.Do("wait 1");
		Assert.DoesNotContain("[yes]", p.Do("show"));
		Assert.False(Engine.QuitRequested);

		// With nothing left open, a second back ends the game.
		Assert.Equal("the game quit", p.Do("back"));
		Assert.True(p.Ended);
	}
}
