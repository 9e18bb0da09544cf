using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewPlayerGoesFromDemoThroughTitleToHome()
	{
		GamePlayer p = Play.Boot();
		p.Do("wait 2");
		string demo = p.Do("show");
		Assert.StartsWith("Demo", demo);
		Assert.Contains(MasterDBManager.GetLocalText(TextTag.DEMO_TEXT0001), demo);

		p.Do("tap demo");
		p.Do("wait 2");
		string title = p.Do("show");
		Assert.StartsWith("Title", title);
		Assert.Contains(MasterDBManager.GetLocalText(TextTag.TITLE_PROPE_TEXT), title);

		p.Do("tap title");
		p.Do("wait 3");
		string home = p.Do("show");
		Assert.StartsWith("Home", home);
		// HomeMain's first menu (the stage select) is open with its title
		Assert.Contains(MasterDBManager.GetLocalText(TextTag.HOME_TITLE_HOME), home);
		Assert.Contains("[home]", home);
		Assert.Equal("BGM_HOME", SoundManager.GetCurrentBGMTag());
	}

	[Fact]
	public void ActModeRunsInitAtOnceThenExitInitCheckExecOnChange()
	{
		var log = new List<string>();
		ActMode<int> act = null;
		act = new ActMode<int>((mode, id) =>
		{
			log.Add(mode + ":" + id);
			if (mode == 1 && id == ActMode.eActID.Check) act.ChangeReq(2);
		});
		act.Init(0);
		Assert.Equal(new[] { "0:Init" }, log);
		act.ChangeReq(1);
		act.Exec();
		// Check of mode 1 asked for a change: its Exec is skipped
		Assert.Equal(new[] { "0:Init", "0:Exit", "1:Init", "1:Check" }, log);
		act.Exec();
		Assert.Equal(new[] { "1:Exit", "2:Init", "2:Check", "2:Exec" }, log.GetRange(4, 4));
		Assert.Equal(1, act.GetPrevMode());
	}

	[Fact]
	public void UISetupReportsTheValueAsItStandsAtTapTime()
	{
		Play.Boot().Do("wait 0.1");
		var root = new GameObject("ui");
		new GameObject("btn").transform.SetParent(root.transform, false);
		root.transform.Find("btn").gameObject.AddComponent<Button>();
		var setup = root.AddComponent<UISetupObject>();
		setup.root = root.transform;
		setup.button.list = new List<UISetupPathValue> { new UISetupPathValue { path = "btn", key = "ok", value = "0" } };
		setup.button.Setup(setup.root);
		var got = new List<string>();
		setup.button.onClick = got.Add;
		setup.button.GetUISetupPathValue("ok").value = "7";
		setup.button.Setup(setup.root);
		setup.button.FindWithKey("ok").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "7" }, got);
	}

	[Fact]
	public void BgmAskedForDuringAFadeStartsAfterIt()
	{
		GamePlayer p = Play.Home();
		AudioSource bgm = SoundManager.GetInstance().GetComponents<AudioSource>()[0];
		string homeClip = bgm.clip.name;
		SoundManager.StopBGM(1.0f);
		SoundManager.PlayBGM("BGM_HOME_GACHA");
		p.Do("wait 0.5");
		Assert.Equal(homeClip, bgm.clip.name);
		Assert.True(bgm.volume < SaveDataManager.GetSaveData().volumeBGM);
		p.Do("wait 1");
		Assert.EndsWith(MasterDBManager.GetSoundBGMFileName("BGM_HOME_GACHA"), bgm.clip.name);
		Assert.True(bgm.isPlaying);
	}
}
