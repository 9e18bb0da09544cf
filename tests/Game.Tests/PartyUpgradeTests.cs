/*
 * Drives the party, upgrade and dictionary menus with taps, drags and long presses, checking the
 * save after each step. Home ends the tutorial before the test's own setup, so every footer button
 * is on. Drag sends press, move and release, each of which must be accepted. After reads the text
 * printed under a button, such as a price or a sort name. Party reads the five slot unit IDs of
 * the current party, with 0 for an empty slot.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Party, unit and tower upgrade, dictionaries.
public class PartyUpgradeTests
{
	// At Home with the tutorial over (every footer button on), the save set up as given.
	static GamePlayer Home(Action<SaveData> setup) => Play.Home(s => { s.GetTutorial().SetTutorialEnd(); setup(s); });

	static void Drag(GamePlayer p, string from, string to)
	{
		Assert.Equal("", p.Do("press " + from));
		Assert.Equal("", p.Do("move " + to));
		Assert.Equal("", p.Do("release"));
	}

	// The line printed right after a button's handle.
	static string After(string show, string handle)
	{
		string[] l = show.Split('\n').Select(x => x.Trim()).ToArray();
		// FindIndex gives −1 for a missing handle, so this then returns the first line.
		return l[Array.FindIndex(l, x => x.StartsWith("[" + handle + "]")) + 1];
	}

	/// <summary>
	/// Slots 0 to 4 of whichever party is current.
	/// </summary>
	static int[] Party() => Enumerable.Range(0, 5).Select(SaveDataManager.GetSaveData().GetCurrentParty().GetUnitID).ToArray();

	[Fact]
	public void Party_DragJoinsSwapsLeaves_LastUnitStays_ArrowsAndLongPress()
	{
		GamePlayer p = Home(s => s.GetUnit(2).Unlock());
		string show = Play.Tap(p, "party", "1.5");
		Assert.Contains(Text(TextTag.HOME_MENU_PARTY_NO, 1), show);
		// the new unit's thumbnail and the footer show NEW; pressing the unit clears its own
		Assert.Equal(2, show.Split("  NEW\n").Length - 1);

		// Unit 2 dropped on slot 2 joins, giving 1,2. Slot 1 dropped on slot 2 swaps them, giving
		// 2,1. Slot 2 dropped on the unit list leaves, giving 2.
		Drag(p, "unit#2", "slot#2");
		Assert.Equal(1, p.Do("show").Split("  NEW\n").Length - 1);
		Assert.Equal(new[] { 1, 2, 0, 0, 0 }, Party());
		Drag(p, "slot#1", "slot#2");
		Assert.Equal(new[] { 2, 1, 0, 0, 0 }, Party());
		Drag(p, "slot#2", "unit#1");
		Assert.Equal(new[] { 2, 0, 0, 0, 0 }, Party());

		// the last unit cannot leave
		Assert.DoesNotContain(Text(TextTag.COMMON_CANCEL), p.Do("show"));
		Drag(p, "slot#1", "unit#1");
		Assert.Equal(new[] { 2, 0, 0, 0, 0 }, Party());
		Assert.Contains(Text(TextTag.COMMON_CANCEL), p.Do("show"));

		// three parties, round
		p.Do("tap right");
		Assert.Contains(Text(TextTag.HOME_MENU_PARTY_NO, 2), p.Do("show"));
		// Party 2 holds unit 1 alone. From index 1, two lefts go to 0 and then wrap to 2.
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Party());
		p.Do("tap left");
		p.Do("tap left");
		Assert.Equal(2, SaveDataManager.GetSaveData().GetCurrentPartyIndex());
		Assert.Contains(Text(TextTag.HOME_MENU_PARTY_NO, 3), p.Do("show"));

		// long press: the unit's details
		p.Do("press unit#2");
		// The description shows only after a 1 s hold, and the press and release leave the party
		// unchanged.
		Assert.DoesNotContain(StageUtil.GetTextPlayerUnitDescription(2), p.Do("show"));
		p.Do("wait 1");
		Assert.Contains(StageUtil.GetTextPlayerUnitDescription(2), p.Do("show"));
		p.Do("release");
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, Party());
	}

	[Fact]
	public void UnitUpgrade_SpendsExpToTheCap_UnlocksEvolution_SortCycles()
	{
		// The first step costs 100. Eight taps take level 1 to 9 and spend 6400, leaving 1699, one
		// short of the last step.
		GamePlayer p = Home(s => s.exp = 8099);
		string show = Play.Tap(p, "upgrade", "1.5");
		Assert.Equal(Text(TextTag.HOME_MENU_UPGRADE_EXP_VAL, 100), After(show, "upgrade#1"));

		for (int i = 0; i < 8; i++)
		{
			Assert.Equal("", p.Do("tap upgrade#1"));
		}
		SaveData save = SaveDataManager.GetSaveData();
		SaveData.Unit unit = save.GetUnit(1);
		Assert.Equal(9, unit.level);
		Assert.Equal(1699, save.exp);
		Assert.StartsWith("can't tap", p.Do("tap upgrade#1"));
		Assert.False(save.GetUnit(19).IsUnlock());

		// one more exp: the last level, and the evolved unit comes
		save.exp += 1;
		Assert.Equal("", p.Do("tap unit"));
		Assert.Equal("", p.Do("tap upgrade#1"));
		// At LEVEL_CAP unit 19 unlocks and the upgrade button goes.
		Assert.Equal(SaveData.LEVEL_CAP, unit.level);
		Assert.Equal(0, save.exp);
		Assert.True(save.GetUnit(19).IsUnlock());
		p.Do("wait 0.5");
		show = p.Do("show");
		Assert.Contains(Text(TextTag.HOME_NOTICE_UPGRADE_UNIT_EVOLUTION_TEXT), show);
		Assert.DoesNotContain("[upgrade#1]", show);
		p.Do("tap notice_close");

		var order = new[] { TextTag.HOME_UI_UNIT_SELECT_SORT_NEW, TextTag.HOME_UI_UNIT_SELECT_SORT_LEVEL, TextTag.HOME_UI_UNIT_SELECT_SORT_COST,
			TextTag.HOME_UI_UNIT_SELECT_SORT_RANK, TextTag.HOME_UI_UNIT_SELECT_SORT_EVOLUTION, TextTag.HOME_UI_UNIT_SELECT_SORT_ID };
		// Each tap moves to the next sort, and the label after it must follow this order.
		foreach (TextTag tag in order)
		{
			p.Do("tap sort");
			Assert.Equal(Text(tag), After(p.Do("show"), "sort"));
		}
	}

	[Fact]
	public void TowerUpgrade_TenParameters_StepCostAndCap_LongPressDescription()
	{
		GamePlayer p = Home(s =>
		{
			// Stamina goes to level 9 by eight level ups from 1. The 9 × 2500 + 2500 is spent by
			// the stamina and hpMax steps, leaving 4999, one short of the next 5000.
			for (int i = 1; i < 9; i++) s.GetTower().Levelup(SaveData.Tower.Type.Stamina);
			s.exp = 9 * 2500 + 2500 + 4999;
		});
		Play.Tap(p, "upgrade", "1.5");
		string show = Play.Tap(p, "change_tower", "1.5");
		for (int i = 0; i < 10; i++)
		{
			// The first parameter's handle is 0#1 and the others are 1 to 9; the line under each
			// is its name.
			Assert.Equal(StageUtil.GetTextTowerParamName((SaveData.Tower.Type)i), After(show, i == 0 ? "0#1" : i.ToString()));
		}
		SaveData save = SaveDataManager.GetSaveData();
		SaveData.Tower tower = save.GetTower();

		p.Do("tap 9");
		Assert.Equal("", p.Do("tap upgrade#1"));
		Assert.Equal(SaveData.LEVEL_CAP, tower.stamina);
		Assert.DoesNotContain("[upgrade#1]", p.Do("show"));

		p.Do("tap 0");
		Assert.Equal("", p.Do("tap upgrade#1"));
		Assert.Equal(2, tower.hpMax);
		Assert.Equal(4999, save.exp);
		Assert.Equal(Text(TextTag.HOME_MENU_UPGRADE_EXP_VAL, 5000), After(p.Do("show"), "upgrade#1"));
		Assert.StartsWith("can't tap", p.Do("tap upgrade#1"));

		p.Do("press 5");
		p.Do("wait 1");
		Assert.Contains(StageUtil.GetTextTowerParamDescription(SaveData.Tower.Type.ResourceMax), p.Do("show"));
		p.Do("release");
		// A long press shows the description and does not level resourceMax.
		Assert.Equal(1, tower.resourceMax);
	}

	[Fact]
	public void Dictionaries_OwnedUnitsAndEnemiesMet_TouchSwitchesMotion()
	{
		// Only enemy 2 has been met, so enemy 1 is hidden and its button is refused, while owned
		// unit 1 is described.
		GamePlayer p = Home(s => s.GetEnemy(2).Open());
		string show = Play.Tap(p, "dictionary", "1.5");
		Assert.Contains(StageUtil.GetTextPlayerUnitDescription(1), show);
		Assert.Contains("[unit#2] (can't tap", show);

		show = Play.Tap(p, "enemy", "1.5");
		Assert.DoesNotContain(StageUtil.GetTextEnemyUnitName(1), show);
		Assert.Contains("[unit#1] (can't tap", show);
		p.Do("tap unit#2");
		Assert.Contains(StageUtil.GetTextEnemyUnitDescription(2), p.Do("show"));

		// a touch on the model: it attacks (the dummy target on), then takes a hit (off)
		StageUnitMover model = Engine.Roots.Select(r => r.GetComponent<StageUnitMover>()).Single(m => m != null);
		// The model's last StageUnitStatus child holds the dummy target's collider.
		Collider2D dummy = model.GetComponentsInChildren<StageUnitStatus>().Last().GetComponent<Collider2D>();
		Assert.False(dummy.enabled);
		p.Do("touch");
		Assert.True(dummy.enabled);
		p.Do("touch");
		Assert.False(dummy.enabled);
	}
}
