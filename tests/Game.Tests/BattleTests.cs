/*
 * Plays stage 1 battles through the console player and checks the screen and the save: a win with
 * units and the bomb, a loss with the continue offer, pausing, unit reach, and enemy gain with
 * knockback. Stage1 brings each test to a running battle. Enemy places enemy units directly, so
 * their position and damage can be driven without waiting on the stage. Resource reads the
 * resource figure back from the printed screen.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Play;

public class BattleTests
{
	/// <summary>
	/// A property, not a field, so each use fetches whatever save SaveDataManager holds at that
	/// moment.
	/// </summary>
	static SaveData Save => SaveDataManager.GetSaveData();

	/// <summary>
	/// The tower HP line exactly as the screen prints it, built from the localized format.
	/// </summary>
	static string HP(int hp, int max) => Text(TextTag.STAGE_TOWER_HP, hp, max);

	// Story 1 read, stage 1 started from the stage select, a few seconds into the battle.
	static GamePlayer Stage1()
	{
		GamePlayer p = Play.Home(s => s.GetStory(1).SetEnd());
		foreach (string line in new[] { "tap stage", "wait 1", "tap yes", "wait 3" })
		{
			// An empty reply means the command was taken; a refused tap returns a "can't tap"
			// message instead.
			Assert.Equal("", p.Do(line));
		}
		Assert.StartsWith("Stage\n", p.Do("show"));
		return p;
	}

	// The header's resource figure
	static int Resource(GamePlayer p) => int.Parse(Regex.Match(p.Do("show"), @"\n  (\d+)\n  /").Groups[1].Value);

	static StageUnitMover Enemy(int id, float x)
	{
		// Uses the enemy side's own mover prefab and parent, then InitEnemy with the master row
		// for id, so the unit joins the battle at x at once.
		StageEnemy side = StageMain.GetInstance().GetComponentInChildren<StageEnemy>();
		StageUnitMover m = Util.Instantiate(side.prefUnitMover, new Vector3(x, 0, 0), Quaternion.identity, side.transform).GetComponent<StageUnitMover>();
		m.InitEnemy(MasterDBManager.GetEnemyUnitMast(id));
		return m;
	}

	[Fact]
	public void AStageWonWithUnitsAndTheBombIsClearedAndUnlocksTheNextStageAndUnits()
	{
		GamePlayer p = Stage1();
		// Unit 3 starts locked, so the end can show that the clear unlocked it.
		Assert.False(Save.GetUnit(3).IsUnlock());
		p.Do("wait 3");
		// few units at first, so that the bomb (90 s to charge) is ready before the end
		for (int i = 0; i < 5; i++)
		{
			Assert.Equal("", p.Do("tap unit#1"));
			p.Do("wait 20");
		}
		Assert.Equal("", p.Do("tap bomb"));
		p.Do("wait 0.1");
		// Once used, the bomb button is no longer interactable.
		Assert.Contains("[bomb] (can't tap: not interactable)", p.Do("show"));
		string win = Text(TextTag.STAGE_RESULT_WIN_EXP, 500);
		// Units are sent until the win text shows, giving up after 20 rounds of 5 s.
		for (int i = 0; i < 20 && !p.Do("show").Contains(win); i++)
		{
			p.Do("tap unit#1");
			p.Do("wait 5");
		}
		p.Do("wait 3");
		string screen = p.Do("show");
		Assert.Contains(win, screen);
		// The enemy tower's 1500 HP reach 0, stage 1 gets 500 exp and evaluation A, and stage 2
		// stays unrated.
		Assert.Contains(HP(0, 1500), screen);
		Assert.Equal(1, Save.GetStage(1).clearCount);
		Assert.Equal(SaveData.Stage.Eval.A, Save.GetStage(1).eval);
		Assert.Equal(SaveData.Stage.Eval.Unrated, Save.GetStage(2).eval);
		Assert.Equal(500, Save.exp);

		Assert.Equal("", p.Do("tap ok"));
		p.Do("wait 3");
		Assert.StartsWith("Home\n", p.Do("show"));
		// stage 1 unlocks unit 3 (StageUnitUnlockMast), told at home
		Assert.True(Save.GetUnit(3).IsUnlock());
	}

	[Fact]
	public void ALostStageOffersTheContinueWhosePurchaseIsDeclinedThenShopAndHome()
	{
		GamePlayer p = Stage1();
		// With no units sent, 100 s lets the enemy bring our 1000 HP tower to 0.
		p.Do("wait 100");
		string lost = p.Do("show");
		Assert.Contains(HP(0, 1000), lost);
		Assert.Contains(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), lost);

		// Yes tries the purchase. The store does not pay here, so the offer stays, with no OK text
		// and HP still 0.
		Assert.Equal("", p.Do("tap yes"));
		p.Do("wait 2");
		string declined = p.Do("show");
		Assert.Contains(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), declined);
		Assert.DoesNotContain(Text(TextTag.STAGE_RESULT_CONTINUE_OK_TEXT), declined);
		Assert.Contains(HP(0, 1000), declined);

		// The shop opens over the result, and back returns to the same continue offer.
		Assert.Equal("", p.Do("tap shop"));
		p.Do("wait 2");
		string shop = p.Do("show");
		Assert.Contains(Text(TextTag.HOME_TITLE_SHOP), shop);
		Assert.Contains("[back]", shop);
		Assert.DoesNotContain(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), shop);
		Assert.Equal("", p.Do("tap back"));
		p.Do("wait 1");
		Assert.Contains(Text(TextTag.STAGE_RESULT_CONTINUE_TITLE), p.Do("show"));

		// Declining goes home with no clear and no exp.
		Assert.Equal("", p.Do("tap no"));
		p.Do("wait 3");
		Assert.StartsWith("Home\n", p.Do("show"));
		Assert.Equal(0, Save.GetStage(1).clearCount);
		Assert.Equal(0, Save.exp);
	}

	[Fact]
	public void PauseStopsTheBattleAndResumesOrLeavesAfterTheConfirm()
	{
		GamePlayer p = Stage1();
		string resume = Text(TextTag.STAGE_PAUSE_BUTTON_YES);
		Assert.Equal("", p.Do("tap pause"));
		p.Do("wait 1");
		// the window's background takes the touches meant for the battle under it
		Assert.Equal("can't tap pause: a full-screen image above covers it", p.Do("tap pause"));
		// The resource must not grow while paused, so it is read before and after a 2 s wait.
		int resource = Resource(p);
		p.Do("wait 2");
		Assert.Contains(resume, p.Do("show"));
		Assert.Equal(resource, Resource(p));
		Assert.Equal("", p.Do("tap yes"));
		p.Do("wait 1");
		Assert.DoesNotContain(resume, p.Do("show"));
		// After the resume, income starts again.
		Assert.True(Resource(p) > resource);

		// losing focus pauses; the back key in the window resumes
		p.Do("focus");
		p.Do("wait 1");
		Assert.Contains(resume, p.Do("show"));
		p.Do("back");
		p.Do("wait 1");
		Assert.DoesNotContain(resume, p.Do("show"));

		// The pause window's no leads to an exit confirm, whose yes leaves the stage uncleared.
		p.Do("tap pause");
		p.Do("wait 1");
		Assert.Equal("", p.Do("tap no"));
		p.Do("wait 1");
		Assert.Contains(Text(TextTag.STAGE_PAUSE_EXIT_TEXT), p.Do("show"));
		Assert.Equal("", p.Do("tap yes"));
		p.Do("wait 3");
		Assert.StartsWith("Home\n", p.Do("show"));
		Assert.Equal(0, Save.GetStage(1).clearCount);
	}

	[Fact]
	public void UnitsStopAtTheirReachAndHit()
	{
		GamePlayer p = Stage1();
		// enemy 1 reaches 1, enemy 4 reaches 3: both walk to our tower at x = 0
		StageUnitMover near = Enemy(1, 6), far = Enemy(4, 6);
		p.Do("wait 10");
		float x1 = near.transform.position.x, x4 = far.transform.position.x;
		p.Do("wait 1");
		// Positions unchanged over a further second mean both have stopped. A gap near 2 matches
		// reaches 3 and 1.
		Assert.Equal(x1, near.transform.position.x);
		Assert.Equal(x4, far.transform.position.x);
		Assert.InRange(x4 - x1, 1.95f, 2.05f);
		Assert.InRange(x1, 1f, 2f);
		// Tower HP below 1000 shows that at least one of them has hit.
		Assert.DoesNotContain(HP(1000, 1000), p.Do("show"));
	}

	[Fact]
	public void AKilledEnemyPaysItsGainAndDamageKnocksBackAtEachKbStep()
	{
		GamePlayer p = Stage1();
		StageUnitMover enemy = Enemy(1, 10);
		int before = Resource(p);
		// 60 damage kills enemy 1. The null check uses Unity's equality, where a destroyed object
		// equals null.
		enemy.GetUnitStatus().AddDamage(60, false);
		p.Do("wait 0.05");
		Assert.True(enemy == null);
		// gain 15, plus at most one point of the tower's own income meanwhile
		Assert.InRange(Resource(p) - before, 15, 16);

		StagePlayer side = StageMain.GetInstance().GetComponentInChildren<StagePlayer>();
		StageUnitMover unit = Util.Instantiate(side.prefUnitMover, new Vector3(3, 0, 0), Quaternion.identity, side.transform).GetComponent<StageUnitMover>();
		// A level 1 player unit 1 is placed at x = 3, with 0.5 s to settle before the hits.
		unit.InitPlayer(MasterDBManager.GetPlayerUnitMast(1), 1, 0);
		p.Do("wait 0.5");
		// unit 1 at level 1: 146 HP in kb = 3 steps (knocked back below 97.3 and 48.7)
		bool KnockedBack(int damage, bool force)
		{
			float x = unit.transform.position.x;
			unit.GetUnitStatus().AddDamage(damage, force);
			p.Do("wait 0.2");
			bool back = unit.transform.position.x < x;
			p.Do("wait 0.5");
			return back;
		}
		// Traced: 146 − 40 = 106, no knockback; 96 is below 97.3, knocked back; 86, no; forced
		// with 0 damage, knocked back; 46 is below 48.7, knocked back.
		Assert.False(KnockedBack(40, false));
		Assert.True(KnockedBack(10, false));
		Assert.False(KnockedBack(10, false));
		Assert.True(KnockedBack(0, true));
		Assert.True(KnockedBack(40, false));
		// 46 = 146 − 40 − 10 − 10 − 0 − 40, so the forced knockback added no damage.
		Assert.Equal(46, unit.GetUnitStatus().hp);
	}
}
