/*
 * Loads the master data through a booted game and checks its tables against each other: text rows
 * in TextTag order, the exact sets of player and enemy IDs, and the IDs used by evolutions, stage
 * timetables, unlocks and stories. Units of rank 2 or more must map to a store product, and each
 * rank a gacha gives must have a unit at evolution level 1.
 */
using System;
using System.Linq;
using Xunit;

public class MasterDataTests
{
	[Fact]
	public void TextRowsFollowTextTagAndEveryNamedIdExists()
	{
		Play.Boot().Do("wait 0.1");
		var mdb = MasterDBManager.GetInstance();
		// Rows must match TextTag by index from 0 to MAX − 1, so a new tag needs a row in the same
		// place.
		var tags = Enumerable.Range(0, (int)TextTag.MAX).Select(i => ((TextTag)i).ToString());
		Assert.Equal(tags, mdb.m_LocalTextMast.item.Select(x => x.tag));

		var players = MasterDBManager.GetPlayerUnitMastList().Select(x => x.id).ToList();
		// Player IDs run 1 to 29 and 32 to 49.
		Assert.Equal(Enumerable.Range(1, 29).Concat(Enumerable.Range(32, 18)), players);
		Assert.Equal(Enumerable.Range(1, 20), MasterDBManager.GetEnemyUnitMastList().Select(x => x.id));
		foreach (var e in mdb.m_PlayerUnitEvolutionMast.item)
		{
			Assert.Contains(e.currPlayerUnitID, players);
			Assert.Contains(e.nextPlayerUnitID, players);
		}
		foreach (var stage in MasterDBManager.GetStageMastList())
		{
			var table = MasterDBManager.GetStageTimeTableMastList(stage.id);
			Assert.NotEmpty(table);
			Assert.All(table, t => Assert.NotNull(MasterDBManager.GetEnemyUnitMast(t.enemyUnitID)));
			Assert.NotEmpty(MasterDBManager.GetSoundBGMFileName(stage.stageBGMTag));
			Assert.NotEmpty(MasterDBManager.GetSoundBGMFileName(stage.bossBGMTag));
			// Each stage's boss must appear in that stage's own timetable.
			Assert.Contains(table, t => t.enemyUnitID == stage.bossEnemyUnitID);
		}
		Assert.All(mdb.m_StageUnitUnlockMast.item, u => Assert.Contains(u.playerUnitID, players));
		Assert.All(MasterDBManager.GetStoryMastList(), s => Assert.NotEmpty(MasterDBManager.GetStoryTalkMastList(s.id)));
		// a locked unit of rank 2 or more is offered for sale: each must be one the store sells
		Assert.All(MasterDBManager.GetPlayerUnitMastList().Where(u => u.rank >= 2),
			u => Assert.NotEqual(IAPManager.ProductID.All, IAPManager.GetProductIDFromUnitID(u.id)));
	}

	[Fact]
	public void EveryRankAGachaGivesHasAFirstEvolutionUnit()
	{
		Play.Boot().Do("wait 0.1");
		// For gachas 1 and 2, each probability row's rank needs a unit at evolution level 1.
		foreach (int gacha in new[] { 1, 2 })
		{
			var rows = MasterDBManager.GetGachaProbabilityMastList(gacha);
			Assert.NotEmpty(rows);
			Assert.All(rows, r => Assert.Contains(MasterDBManager.GetPlayerUnitMastList(),
				u => u.rank == r.rank && MasterDBManager.CalcPlayerUnitEvolutionLevel(u.id) == 1));
		}
	}
}
