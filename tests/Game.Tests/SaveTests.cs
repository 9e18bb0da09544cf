/*
 * Checks that the save file keeps play across restarts. Every field PlayALittle changes must be
 * read back identical. A save in an external subfolder is taken over while the main folder has
 * none. A store purchase unlocks a unit only once TestStore pays. A paid store refills stamina and
 * continues a lost battle. Json serializes the live save with JsonUtility, so whole saves compare
 * as strings.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class SaveTests
{
	static string HP(int hp, int max) => Text(TextTag.STAGE_TOWER_HP, hp, max);

	static string Json() => JsonUtility.ToJson(SaveDataManager.GetSaveData());

	// Every part of the save changed as play changes it.
	static void PlayALittle(SaveData s)
	{
		s.exp = 1234;
		s.gold = 567;
		s.volumeBGM = 0.25f;
		s.volumeSE = 0.5f;
		s.UseStamina(3);
		s.SetAdsWait();
		s.GetTower().Levelup(SaveData.Tower.Type.Attack);
		s.gachaResultList.AddRange(new[] { 5, 7 });
		s.GetUnit(2).Unlock();
		s.GetUnit(2).Levelup();
		s.GetUnit(2).Powerup();
		s.GetCurrentParty().SetUnitID(1, 2);
		// The party index changes before the second SetUnitID, so two parties differ from the
		// fresh save.
		s.ChangePartyIndexNext();
		s.GetCurrentParty().SetUnitID(4, 2);
		s.ClearStage(1, SaveData.Stage.Eval.B);
		s.PlayStage(2);
		s.GetStory(MasterDBManager.GetStoryMastList()[0].id).SetEnd();
		s.GetEnemy(3).Open();
		s.GetTutorial().SetTutorialEnd();
	}

	[Fact]
	public void ProgressIsReadBackWholeAtTheNextStart()
	{
		string dir = NewDir();
		GamePlayer p = Play.Boot(dir);
		string fresh = Json();
		PlayALittle(SaveDataManager.GetSaveData());
		// Saved before quit. The JSON taken after the save is the reference.
		SaveDataManager.Save();
		string saved = Json();
		p.Do("quit");

		// The check runs as Home's setup, right after the save loads and before any menu can
		// change it.
		p = Play.Home(s => Assert.Equal(saved, Json()), dir);
		// every part took part (the area never changes; debug data has no caller)
		JObject before = JObject.Parse(fresh), after = JObject.Parse(saved);
		foreach (JProperty part in before.Properties())
		{
			if (part.Name != "m_CurrAreaID" && part.Name != "m_DebugData")
			{
				// Each top-level field must differ from the fresh save, so a field that
				// PlayALittle leaves alone fails here, by name.
				Assert.False(JToken.DeepEquals(part.Value, after[part.Name]), part.Name);
			}
		}
		string home = p.Do("show");
		Assert.Matches(@"\[gold\][^\n]*\n  567\n", home);
	}

	[Fact]
	public void ASaveInTheOldFolderIsTakenOverOnlyWhileTheNewPlaceHasNone()
	{
		string old = NewDir();
		Play.Boot(old);
		PlayALittle(SaveDataManager.GetSaveData());
		SaveDataManager.Save();
		string saved = Json();

		string dir = NewDir();
		Directory.CreateDirectory(Path.Combine(dir, "external"));
		// The old save sits only in dir/external, and Boot takes it, writing dir/save.dat.
		File.Copy(Path.Combine(old, "save.dat"), Path.Combine(dir, "external", "save.dat"));
		Play.Boot(dir);
		Assert.Equal(saved, Json());
		Assert.True(File.Exists(Path.Combine(dir, "save.dat")));

		// Once the main save exists it wins, so gold 1 is read back, not the external copy's 567.
		SaveDataManager.GetSaveData().gold = 1;
		SaveDataManager.Save();
		Play.Boot(dir);
		Assert.Equal(1, SaveDataManager.GetSaveData().gold);
	}

	[Fact]
	public void AUnitPurchaseIsDeclinedUntilTheStorePaysThenTheUnitIsUnlockedAndKept()
	{
		string dir = NewDir();
		GamePlayer p = Play.Home(s => s.GetTutorial().SetTutorialEnd(), dir);
		Play.Tap(p, "dictionary", "1.5");
		// unit 12 in the Chick Book: locked, rank 2, for sale
		string bought = Text(TextTag.HOME_NOTICE_NEW_UNIT_TEXT);
		Assert.DoesNotContain(bought, Play.Tap(p, "unit#12", "0.5"));
		Assert.False(SaveDataManager.GetSaveData().GetUnit(12).IsUnlock());

		// With the store paying, the same tap unlocks the unit, and the restart shows it was
		// saved.
		TestStore.Pays = true;
		Assert.Contains(bought, Play.Tap(p, "unit#12", "0.5"));
		Assert.True(SaveDataManager.GetSaveData().GetUnit(12).IsUnlock());
		Play.Boot(dir);
		Assert.True(SaveDataManager.GetSaveData().GetUnit(12).IsUnlock());
	}

	[Fact]
	public void APaidStoreRestoresStaminaAndContinuesTheLostBattle()
	{
		// Stamina is left at 4.
		GamePlayer p = Play.Home(s => { s.GetStory(1).SetEnd(); s.UseStamina(s.GetStamina() - 4); });
		SaveData s = SaveDataManager.GetSaveData();
		TestStore.Pays = true;
		// stage 1 wants 5 stamina: the recovery offer's yes buys it
		foreach (string line in new[] { "tap stage", "wait 1", "tap yes", "wait 1", "tap yes", "wait 1" })
		{
			Assert.Equal("", p.Do(line));
		}
		Assert.Contains(Text(TextTag.HOME_MENU_STAGESELECT_RECOVERY_STAMINA_TEXT), p.Do("show"));
		Assert.Equal(s.GetStaminaMax(), s.GetStamina());

		// Another 100 s with no units loses the battle.
		foreach (string line in new[] { "tap ok", "wait 1", "tap yes", "wait 3", "wait 100" })
		{
			Assert.Equal("", p.Do(line));
		}
		string lost = p.Do("show");
		Assert.Contains(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), lost);
		Assert.Contains(HP(0, 1000), lost);

		p.Do("tap yes");
		p.Do("wait 1");
		Assert.Contains(Text(TextTag.STAGE_RESULT_CONTINUE_OK_TEXT), p.Do("show"));
		p.Do("tap ok");
		p.Do("wait 4");
		string resumed = p.Do("show");
		Assert.StartsWith("Stage\n", resumed);
		Assert.DoesNotContain(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), resumed);
		// The continue brings our tower back to the full 1000.
		Assert.Contains(HP(1000, 1000), resumed);
	}
}
