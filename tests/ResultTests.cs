/*
 * Tests the end-of-mission RESULT popup without playing a mission. Result seeds a fresh player's
 * GameManager as a finished mission leaves it, clears Engine's log and opens the popup straight
 * through PopUpManager. Unless countUp is false, it then waits 2.5 seconds for the count-up to
 * end. Each test compares labels, GameManager's values, Engine's log and which follow-up popups
 * open; the theory crosses daily bonus counts with the double-cash and double-exp items.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests
{
	static GameManager GM { get { return GameManager.instance; } }

	/// <summary>A player past the tutorial and five missions, level 1, on set 1 at its furthest stage (1), with no daily
	/// bonus left today and what setup gives; the mission's result as GameManagerScript leaves it (kills, half of them
	/// headshots, coin), then the RESULT popup opened as MissionCompleteScript opens it, over the title.</summary>
	static Player Result(bool complete, int kill, int coin, Action setup = null, bool countUp = true)
	{
		Player player = Run.NewPlayer();
		GM.CompletTutorial = true;
		GM.TotalMissions = 5;
		GM.SelectLevel = 1;
		GM.Stage = 1;
		GM.CompleteStage = 1;
		GM.DailyBonusTodayCount = 2;
		GM.ResultData.Init();
		GM.ResultData.Complete = complete;
		GM.ResultData.Kill = kill;
		// Integer division: 7 kills give 3 headshots, 4 give 2.
		GM.ResultData.HeadShot = kill / 2;
		GM.ResultData.RewardCoin = coin;
		if(setup != null) setup();
		Engine.Drain();
		PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.RESULT);
		// countUp false leaves the popup mid-count, for tests of taps made before the numbers
		// settle.
		if(countUp) player.Wait(2.5f);
		return player;
	}

	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	static int[] Items() { return new[] { GM.ItemBomb, GM.ItemLife, GM.ItemSpeedUp, GM.ItemPowerUp, GM.ItemDoubleCash }; }

	[Fact]
	public void AWonMissionCountsUpPaysOnceGrowsTheStatisticsAdvancesTheStageAndOkGoesToTheLobby()
	{
		Player player = Result(true, 7, 500, () => { GM.Exp = 43; GM.ResultData.RewardCash = 2; GM.ResultData.ItemBomb = 1; }, false);
		player.Step(4);
		Assert.NotEqual("7", Player.Text("txtKillCount"));
		// An OK during the count-up leaves the popup open.
		player.Tap("OK");
		Assert.True(Shown("RESULT(Clone)"));
		player.Wait(2.5f);
		// Exp 43 plus 7 kills is 50 of 50 at level 1; cash 3 is the 2 rewarded plus 1 for the
		// furthest stage; with no daily bonus left the extra coin is 0.
		Assert.Equal(new[] { "MISSION COMPLETE", "7", "3", "3", "500", "0", "LEVEL 1", "50/50", "100%" }, new[] { "txtMissionResult", "txtKillCount", "txtHeadShotsCount",
			"txtCashCount", "txtMoneyCount", "ExtraMoney/txtMoney", "txtLevel", "txtLevelCount", "txtPerCent" }.Select(Player.Text));
		Assert.Contains("sound Succes", Engine.Drain());
		Assert.Equal(225f / 255, Player.FindActive("RESULT(Clone)").transform.Find("Back").GetComponent<Sprite>().color.a, 4);

		// The furthest stage won gives a cash more; 50 of 50 is not yet a level up.
		int[] arrSaved = { 1500, 3, 1, 50, 1, 7, 3, 7, 3, 6, 1, 2 };
		// Coin is 1000 start plus 500; missions go from 5 to 6 and CompleteStage from 1 to 2;
		// kills and headshots count into both the totals and today's.
		Func<int[]> saved = () => new[] { GM.Coin, GM.Cash, GM.ItemBomb, GM.Exp, GM.Level, GM.TotalKill, GM.TotalHeadShot, GM.TodayTotalKill, GM.TodayTotalHeadShot,
			GM.TotalMissions, GM.TodayTotalMission, GM.CompleteStage };
		Assert.Equal(arrSaved, saved());
		Assert.False(Shown("LEVELUP(Clone)") || Shown("TUTORIALBONUS(Clone)"));
		Assert.False(LobbyManagerScript.RESULTNEXTLEVEL);

		player.Tap("OK");
		Assert.Equal("Lobby", player.Level);
		// The second OK pays nothing again: the saved values are unchanged in the lobby.
		Assert.Equal(arrSaved, saved());
	}

	[Fact]
	public void ALevelUpPaysTheNewLevelsBonusAndShowsItsGunOnce()
	{
		Player player = Result(true, 10, 0, () => GM.Exp = 45);
		Assert.Equal(2, GM.Level);
		Assert.Equal("LEVEL 2", Player.Text("txtLevel"));
		// The exp past 50 goes on into level 2.
		Assert.Equal(4, GM.Exp);
		Assert.True(Shown("LEVELUP(Clone)"));
		Assert.Equal("Gun02(Clone)", Player.FindActive("GunBoard/Control").transform.GetChild(0).name);
		Assert.Equal(new[] { "x2", "x1000", "x1" }, new[] { "Cash/txtCount", "Money/txtCount", "ItemBomb/txtCount" }.Select(Player.Text));
		// Coin 2000 is 1000 start plus the level's x1000; cash 3 is the level's x2 plus 1 for the
		// furthest stage.
		Assert.Equal(new[] { 2000, 3 }, new[] { GM.Coin, GM.Cash });
		Assert.Equal(new[] { 1, 1, 1, 1, 1 }, Items());
		Assert.Equal(new[] { 10, 5, 10, 5 }, new[] { GM.TotalKill, GM.TotalHeadShot, GM.TodayTotalKill, GM.TodayTotalHeadShot });
		Assert.Contains("analytics: LEVEL level=2", Engine.Drain());

		// The OK found is the newest one: LEVELUP's.
		player.Tap("OK");
		Assert.False(Shown("LEVELUP(Clone)"));
		// LEVELUP's OK leaves the RESULT popup on the title screen and pays no more; the next OK
		// is RESULT's.
		Assert.Equal("Title", player.Level);
		Assert.Equal(2000, GM.Coin);
		player.Tap("OK");
		Assert.Equal("Lobby", player.Level);
	}

	[Fact]
	public void TheFirstWonMissionPaysTheTutorialBonusAndShowsItBeforeTheLevelUp()
	{
		Player player = Result(true, 10, 100, () => { GM.TotalMissions = 0; GM.Exp = 45; });
		Assert.True(Shown("TUTORIALBONUS(Clone)"));
		Assert.False(Shown("LEVELUP(Clone)"));
		// Coin 3100 is 1000 start, the 2000 tutorial bonus and the mission's 100; the level-up's
		// 1000 has not been paid yet.
		Assert.Equal(new[] { 1000 + 2000 + 100, 1, 2, 2, 1 }, new[] { GM.Coin, GM.Cash, GM.ItemBomb, GM.ItemLife, GM.TotalMissions });
		player.Tap("BtnOk");
		Assert.False(Shown("TUTORIALBONUS(Clone)"));
		Assert.True(Shown("LEVELUP(Clone)"));
		// Closing the tutorial bonus opens the level-up, which brings coin from 3100 to 4100.
		Assert.Equal(4100, GM.Coin);

		// A lost first mission pays no tutorial bonus.
		Result(false, 10, 100, () => GM.TotalMissions = 0);
		Assert.False(Shown("TUTORIALBONUS(Clone)"));
		Assert.Equal(new[] { 1100, 0, 0 }, new[] { GM.Coin, GM.TotalMissions, GM.ItemBomb });
	}

	[Fact]
	public void TheFacebookButtonAsksThePostingServiceOnceTheCountIsDone()
	{
		Player player = Result(true, 1, 0, null, false);
		player.Tap("BtnFacebook");
		// During the count-up the button asks nothing; the same tap after 2.5 seconds does.
		Assert.DoesNotContain("posting: asked", Engine.Drain());
		player.Wait(2.5f);
		player.Tap("BtnFacebook");
		Assert.Contains("posting: asked", Engine.Drain());
		Assert.Equal("Title", player.Level);
	}

	[Fact]
	public void ALostMissionPaysItsCoinAndCountsItsKillsButNoMissionOrStage()
	{
		Player player = Result(false, 4, 300, () => GM.FailedCount = 2);
		Assert.Equal(new[] { "MISSION FAILED", "4", "300", "4/50" }, new[] { "txtMissionResult", "txtKillCount", "txtMoneyCount", "txtLevelCount" }.Select(Player.Text));
		Assert.Contains("sound Fail", Engine.Drain());
		// Coin 1300 is 1000 plus the 300, and exp and kills grow by 4; missions, today's missions,
		// CompleteStage, cash and FailedCount stay as they were.
		Assert.Equal(new[] { 1300, 0, 4, 4, 5, 0, 1, 2 }, new[] { GM.Coin, GM.Cash, GM.Exp, GM.TotalKill, GM.TotalMissions, GM.TodayTotalMission, GM.CompleteStage, GM.FailedCount });
		player.Tap("OK");
		Assert.Equal("Lobby", player.Level);
	}

	[Fact]
	public void OnlyTheFurthestStageAdvancesAndTheSetsLastStageOpensTheNextSet()
	{
		Result(true, 1, 0, () => GM.Stage = 0);
		// Stage 0 is behind the furthest stage 1, so winning it moves nothing and gives no cash.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { GM.CompleteLevel, GM.CompleteStage, GM.Cash });

		// Index of set 1's last stage.
		int iLast = GM.ArrLevelMission(1).Count - 1;
		Result(true, 1, 0, () => { GM.Stage = iLast; GM.CompleteStage = iLast; });
		Assert.Equal(new[] { 2, 0, 1 }, new[] { GM.CompleteLevel, GM.CompleteStage, GM.Cash });
		Assert.True(LobbyManagerScript.RESULTNEXTLEVEL);
		// RESULTNEXTLEVEL is static and outlives this test, so it is reset for tests that expect
		// it false.
		LobbyManagerScript.RESULTNEXTLEVEL = false;
	}

	[Theory]
	[InlineData(1, 0, false, false, 200, 5)]	// CASH x2
	[InlineData(2, 1, false, false, 100, 10)]	// XP x2
	[InlineData(5, 0, false, true, 400, 40)]	// CASH +XP x4, and the double-exp item
	[InlineData(3, 0, true, false, 200, 5)]	// the double-cash item instead of CASH x3
	[InlineData(3, 2, true, false, 200, 5)]	// the double-cash item with no daily bonus left
	public void TheDailyBonusAndTheItemsMultiplyTheCoinAndExpAndArePaid(int iDaily, int iToday, bool bDoubleCash, bool bDoubleExp, int iExtra, int iExp)
	{
		Result(true, 5, 100, () =>
		{
			GM.DailyBonusCount = iDaily;
			GM.DailyBonusTodayCount = iToday;
			if(bDoubleCash) GM.OnItems.Add(ITEM.DOUBLECASH);
			if(bDoubleExp) GM.OnItems.Add(ITEM.DOUBLEEXP);
		});
		Assert.Equal(iExtra.ToString(), Player.Text("ExtraMoney/txtMoney"));
		// CASH x2 on 100 coin gives an extra 200, so Coin is 1000+100+200 = 1300;
		// DailyBonusTodayCount rises by one but stays at most 2, so the last row, already at 2,
		// gets only the double-cash item.
		Assert.Equal(new[] { 1000 + 100 + iExtra, iExp, Math.Min(iToday + 1, 2) }, new[] { GM.Coin, GM.Exp, GM.DailyBonusTodayCount });
	}
}
