/*
 * Drives the Profile screen through the Player harness and checks it against GameManager's values.
 * Profile sets up a lobby player, taps Info and steps two frames so the panel fills itself in.
 * Achievements builds on Profile by tapping the achievement tab and stepping again. The tests read
 * labels, active root names and transforms by path to check the statistics, what tapping
 * achievement rows pays, dragging, single payment, tabs, the life button and Back. Shown, Row and
 * BonusCount read the scene through Player's static lookups, not a player instance.
 */
using System;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	/// <summary>A new player past the tutorial, with what setup gives, on the Profile screen through the lobby's Info.</summary>
	static Player Profile(Action setup = null)
	{
		Player player = Run.Lobby(setup);
		player.Tap("Info");
		// The panel is made in the screen's Start and fills itself in its own Start, a frame later.
		player.Step(2);
		// Drain empties Engine's log, so a later check of that log only sees what the test itself
		// caused.
		Engine.Drain();
		return player;
	}

	/// <summary>The same, on the achievements tab.</summary>
	static Player Achievements(Action setup = null)
	{
		Player player = Profile(setup);
		player.Tap("Achievement");
		// The rows are made in the panel's Start and fill themselves in their own Start.
		player.Step(2);
		Engine.Drain();
		return player;
	}

	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	/// <summary>
	/// Achievement rows are named BtnAchievement0, BtnAchievement1 and so on by index, so Row(0) is
	/// the first row's percent label.
	/// </summary>
	static string Row(int iId) { return Player.Text("BtnAchievement" + iId + "/txtPercent"); }

	/// <summary>
	/// Counts rather than tests for presence, so a second BONUS popup from a repeated payout would
	/// show as 2.
	/// </summary>
	static int BonusCount() { return Player.ActiveRoots().FindAll(s => s == "BONUS(Clone)").Count; }

	[Fact]
	public void ProfileTabShowsTheSavedStatistics()
	{
		Profile(() =>
		{
			GameManager gm = GameManager.instance;
			gm.Level = 3; gm.Exp = 60; gm.TotalKill = 150; gm.TotalHeadShot = 42; gm.TotalMissions = 7;
			gm.Cash = 12; gm.Coin = 345; gm.Life = 5;
		});
		Assert.Equal("Profile", Application.loadedLevelName);
		Assert.Equal("LV. 3", Player.Text("txLevel"));
		Assert.Equal("12", Player.Text("BtnMoney/txtCash"));
		Assert.Equal("345", Player.Text("BtnMoney/txtMoney"));
		Assert.Equal("5", Player.Text("txTitle"));
		Assert.Equal("LEVEL 3", Player.Text("ControlProfile(Clone)/txtLevel"));
		// Level 3 needs 150 exp here, and 60/150 is 0.4: shown as 40%, as 60/150 and as the
		// gauge's x scale.
		Assert.Equal("40%", Player.Text("txtPerCent"));
		Assert.Equal("60/150", Player.Text("txtLevelPercent"));
		Assert.Equal(0.4f, Player.FindActive("Gage").transform.localScale.x, 4);
		Assert.Equal("150", Player.Text("txtKillCount"));
		Assert.Equal("42", Player.Text("txtHeadShotCount"));
		Assert.Equal("7", Player.Text("txtMissionsCount"));
	}

	[Fact]
	public void AchievementsShowTheirProgressPayOnceWhenReachedAndScroll()
	{
		Player player = Achievements(() => { GameManager.instance.TotalKill = 150; GameManager.instance.TotalHeadShot = 49; });
		GameManager gm = GameManager.instance;
		Assert.Equal(gm.GetAchievement().Count, Player.Texts().FindAll(p => p.Key.EndsWith("/txtTitle")).Count);
		Assert.Equal("KILL 100 ZOMBIES", Player.Text("ControlKill/Achievement(Clone)/txtTitle"));
		Assert.Equal("1000", Player.Text("ControlKill/Achievement(Clone)/txtReward"));
		// Row 0 is the 100-kill achievement, reached with 150 kills, so it offers REWARD; the
		// other rows show partial progress as whole percents.
		Assert.Equal(new[] { "REWARD", "15%", "98%", "9%", "0%", "0%" }, Array.ConvertAll(new[] { 0, 1, 2, 3, 4, 5 }, Row));

		// Reached: pays its coins, shows the BONUS popup and reads as done.
		int iCoin = gm.Coin;
		player.Tap("BtnAchievement0");
		Assert.Equal(iCoin + 1000, gm.Coin);
		Assert.Equal("SUCCESS", Row(0));
		Assert.Equal(1, BonusCount());
		Assert.Equal("+1000", Player.Text("BONUS(Clone)/Control/txtCount"));
		Assert.Equal((iCoin + 1000).ToString(), Player.Text("BtnMoney/txtMoney"));

		// Unreached: pays nothing.
		player.Tap("BtnAchievement1");
		player.Tap("BtnAchievement2");
		Assert.Equal(iCoin + 1000, gm.Coin);
		Assert.Equal(1, BonusCount());

		// A drag moves the list by what the finger moved, and releasing over a row after a drag claims nothing.
		gm.TotalHeadShot = 51;
		Transform list = Player.FindActive("ControlAchievement(Clone)").transform.FindChild("Control");
		// With 51 headshots row 2 is claimable, so the unchanged coin after this drag shows that
		// the drag really blocks the claim.
		player.Drag("BtnAchievement2", 0, 100);
		Assert.Equal(100f, list.localPosition.y, 2);
		Assert.Equal(iCoin + 1000, gm.Coin);
		player.Drag("BtnAchievement2", 0, -300);
		// From 100, a further -300 would reach -200, but the list stops at 0.
		Assert.Equal(0f, list.localPosition.y, 2);
	}

	[Fact]
	public void AClaimedAchievementStaysDoneAndPaysNoMore()
	{
		Player player = Achievements(() => GameManager.instance.TotalKill = 150);
		player.Tap("BtnAchievement0");
		int iCoin = GameManager.instance.Coin;
		// Three seconds is long enough for the BONUS popup from the claim to close by itself.
		player.Wait(3);
		Assert.Equal(0, BonusCount());

		// Leaving and reopening rebuilds the rows, and the claimed one still reads SUCCESS.
		player.Tap("BtnBack");
		player.Tap("Info");
		player.Tap("Achievement");
		player.Step(2);
		Assert.Equal("SUCCESS", Row(0));
		player.Tap("BtnAchievement0");
		Assert.Equal(iCoin, GameManager.instance.Coin);
		Assert.Equal(0, BonusCount());
		// With only the kill achievement reached and already claimed, GameManager reports nothing
		// left to claim.
		Assert.False(GameManager.instance.CanAchievementSucces());
	}

	[Fact]
	public void AGunAchievementIsReachedByTheGunsTopLevel()
	{
		// Gun 1 at level 4 makes row 4 reached; gun 2 at level 2 leaves row 5 at 40%, and tapping
		// that row pays nothing.
		Player player = Achievements(() => { GameManager.instance.GetGunData(1).Lv = 4; GameManager.instance.GetGunData(2).Lv = 2; });
		Assert.Equal("REWARD", Row(4));
		Assert.Equal("40%", Row(5));
		int iCoin = GameManager.instance.Coin;
		player.Tap("BtnAchievement5");
		Assert.Equal(iCoin, GameManager.instance.Coin);
		player.Tap("BtnAchievement4");
		Assert.Equal(iCoin + 2000, GameManager.instance.Coin);
		Assert.Equal("SUCCESS", Row(4));
		Assert.Equal(1, BonusCount());
	}

	[Fact]
	public void TabsSwitchBackReturnsToTheLobbyAndLifeOpensRefillBelowFive()
	{
		Player player = Profile(() => GameManager.instance.Life = 5);
		Transform profileTab = Player.FindActive("Upbar").transform.FindChild("Profile");
		Transform achievementTab = Player.FindActive("Upbar").transform.FindChild("Achievement");
		Assert.True(Shown("Profile"));
		Assert.NotNull(Player.FindActive("ControlProfile(Clone)"));
		// The chosen tab sits at full scale and the other shrinks to 0.85, as the Achievement tap
		// then shows.
		Assert.Equal(Vector3.one, profileTab.localScale);

		player.Tap("Achievement");
		Assert.Null(Player.FindActive("ControlProfile(Clone)"));
		Assert.NotNull(Player.FindActive("ControlAchievement(Clone)"));
		Assert.Equal(Vector3.one * 0.85f, profileTab.localScale);
		Assert.Equal(Vector3.one, achievementTab.localScale);
		player.Tap("Profile");
		Assert.Null(Player.FindActive("ControlAchievement(Clone)"));
		Assert.NotNull(Player.FindActive("ControlProfile(Clone)"));

		// With Life at 5 the life button opens no refill; at 4 it does.
		player.Tap("BtnLife");
		Assert.False(Shown("REFILL(Clone)"));
		GameManager.instance.Life = 4;
		player.Tap("BtnLife");
		Assert.True(Shown("REFILL(Clone)"));

		player.Tap("BtnBack");
		Assert.Equal("Lobby", player.Level);
		Assert.False(Shown("REFILL(Clone)"));
	}
}
