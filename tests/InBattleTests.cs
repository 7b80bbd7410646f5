/*
 * Tests for the battle screen that drive a fresh game through the player harness: pausing,
 * leaving, failure hints, revival, buying items mid-fight and the one-time hints. The helpers pass
 * through to BattleTests, so the battle is built and waited on the same way there. All shared
 * state is read through the GameManager singleton, and the engine's message log is read with
 * Engine.Drain. Draining the log just before an action means a later Contains check sees only what
 * that action logged.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class InBattleTests
{
	/// <summary>
	/// Reads the singleton on every use, so after Battle builds a new player it points at that
	/// player's manager.
	/// </summary>
	static GameManager GM { get { return GameManager.instance; } }

	/// <summary>
	/// The setup delegate is handed on unchanged with a first argument of 0.
	/// </summary>
	static Player Battle(Action setup = null) { return BattleTests.Battle(0, setup); }

	static bool Shown(string root) { return BattleTests.Shown(root); }

	/// <summary>
	/// Callers assert its result is true, so it reports whether done came true within the given
	/// seconds of play.
	/// </summary>
	static bool WaitUntil(Player player, Func<bool> done, float seconds) { return BattleTests.WaitUntil(player, done, seconds); }

	/// <summary>A hit as a zombie's, through the battle's own receiver.</summary>
	static void Hit(float fDamage) { Player.FindActive("Game").SendMessage("Damage", fDamage); }

	/// <summary>The player (without armour) loses all health; the banner calls REVIVAL 1.5 s later.</summary>
	static void Lose(Player player)
	{
		// With armour at 0, a hit of 101 is more than the 100 health shown in txtHeart, so it is
		// lethal.
		Hit(101);
		// 1.6 s is just past the banner's 1.5 s delay.
		player.Wait(1.6f);
		Assert.True(Shown("REVIVAL(Clone)"));
	}

	[Fact]
	public void PauseStopsTheBattleTheSliderKeepsTheSensitivityAndResumeGoesOn()
	{
		Player player = Battle();
		// Waits until at least one zombie has started, so there is a moving position to compare.
		Assert.True(WaitUntil(player, () => BattleTests.Started().Length > 0, 10));
		Transform z = BattleTests.Started()[0].transform;
		player.Tap("Pause");
		Assert.True(Shown("PAUSE(Clone)"));
		Vector3 v = z.position;
		player.Wait(1);
		// A second of play that leaves the zombie where it was shows that the pause stopped time.
		Assert.Equal(v, z.position);

		player.Drag("Btn", 50, 0);
		// A 50-unit drag of the slider knob gives a sensitivity of 7.75, compared to 3 decimal
		// places.
		Assert.Equal(7.75f, GM.Sensitivity, 3);
		player.Tap("BtnResume");
		Assert.False(Shown("PAUSE(Clone)"));
		player.Wait(1);
		Assert.NotEqual(v, z.position);

		player.Tap("Pause");
		// Reopening the pause shows the knob still at x = 50, kept from the drag.
		Assert.Equal(50, Player.FindActive("Btn").transform.localPosition.x, 3);
		player.Tap("BtnQuit");
		Assert.True(Shown("LEAVEMISSION(Clone)"));
		player.Tap("BtnNo");
		Assert.False(Shown("LEAVEMISSION(Clone)"));
		Assert.True(Shown("PAUSE(Clone)"));
	}

	[Fact]
	public void LeavingCostsALifeStartsTheLifeTimerAndReturnsToTheLobby()
	{
		Player player = Battle();
		foreach(string name in new[] { "Pause", "BtnQuit", "BtnYes" }) player.Tap(name);
		Assert.Equal("Lobby", player.Level);
		// Starting from the full 5 lives, leaving costs one.
		Assert.Equal(4, GM.Life);
		// A 20-minute timer; the 19.9 lower bound leaves room for the time the test has taken.
		Assert.InRange((GM.LifeTime - DateTime.Now).TotalMinutes, 19.9, 20);
	}

	[Fact]
	public void FromLevelThreeLeavingAfterAFailureShowsTheHintThatLeadsToItsScreen()
	{
		// Armour 0 makes Hit(101) in Lose kill the player.
		Player player = Battle(() => GM.Armor = 0);
		GM.SelectLevel = 3;
		Lose(player);
		foreach(string name in new[] { "BtnQuit", "BtnYes" }) player.Tap(name);
		Assert.True(Shown("FAILEDNOTI(Clone)"));
		// Losing counts a failure (the count is 1 after Lose elsewhere), yet it reads 0 once the
		// hint is shown.
		Assert.Equal(0, GM.FailedCount);
		Assert.Equal("PURCHASE GUN", Player.Text("txtTitle"));
		Transform gun = Player.FindActive("FAILEDNOTI(Clone)").transform.Find("Control").GetChild(0);
		// Checks the gun model's name and scale in a single assert.
		Assert.Equal(new object[] { "Gun02(Clone)", Vector3.one }, new object[] { gun.name, gun.localScale });
		player.Tap("OK");
		Assert.Equal("Upgrade", player.Level);

		// With no better gun to buy, the first missing item, bought in the Shop's extras.
		player = Battle(() => { GM.SelectGun = new int[] { 20 }; GM.GetGunData(20).TotalBullet = 100; });
		GM.SelectLevel = 3;
		// The failure count is set here because this run leaves through the pause menu without
		// losing.
		GM.FailedCount = 1;
		foreach(string name in new[] { "Pause", "BtnQuit", "BtnYes" }) player.Tap(name);
		Assert.Equal("NO RELOAD", Player.Text("txtTitle"));
		player.Tap("OK");
		Assert.Equal("Shop", player.Level);
		Assert.Equal(SHOPCATEGORY.EXTRA, ShopManagerScript.m_eCategory);
	}

	[Fact]
	public void LosingAllHealthOffersTheRevivalWhichRestoresHealthAndTheEnemiesMoveAgain()
	{
		// Cash 5 against a revival price of 3 leaves 2.
		Player player = Battle(() => { GM.Armor = 0; GM.Cash = 5; });
		Assert.True(WaitUntil(player, () => BattleTests.Started().Length > 0, 10));
		Lose(player);
		Assert.Equal("3", Player.Text("txtCash"));
		Assert.Equal(1, GM.FailedCount);
		player.Tap("BtnRestart");
		Assert.Equal(2, GM.Cash);
		Assert.False(Shown("REVIVAL(Clone)"));
		Assert.False(Shown("MissionComplete(Clone)"));
		Assert.Equal("100", Player.Text("txtHeart"));
		// The zombies still to come were frozen by the mission's end: they walk in and hit again.
		Assert.True(WaitUntil(player, () => Player.Text("txtHeart") != "100", 30));
	}

	[Fact]
	public void WithoutEnoughCashTheStoreIsAskedAndGivingUpEndsTheMissionLost()
	{
		Player player = Battle(() => { GM.Armor = 0; GM.Cash = 2; });
		GM.FailedCount = 0;
		Lose(player);
		Engine.Drain();
		player.Tap("BtnRestart");
		// With 2 cash against a price of 3, the store is asked for cash0 and does not pay, so cash
		// and the popup both stay.
		Assert.Contains("store: cash0 unpaid", Engine.Drain());
		Assert.Equal(2, GM.Cash);
		Assert.True(Shown("REVIVAL(Clone)"));

		// Below level 3 a failure leaves to the Lobby, without the hint.
		foreach(string name in new[] { "BtnQuit", "BtnYes" }) player.Tap(name);
		Assert.Equal("Lobby", player.Level);
		Assert.False(GM.ResultData.Complete);
		Assert.Equal(4, GM.Life);
	}

	[Fact]
	public void TooFewCoinsForAmmoOrNoBombsOrHealthPacksOpenTheBuyPopup()
	{
		// 50 coins is below the ammo price of 100, and armour 0 lets the later Hit show up in
		// health.
		Player player = Battle(() => { GM.Coin = 50; GM.Cash = 5; GM.Armor = 0; });
		player.Tap("Bullet");
		Assert.Equal("NOT ENOUGH COIN", Player.Text("txtTitle"));
		Engine.Drain();
		player.Tap("BtnBuy");
		Assert.Contains("store: money0 unpaid", Engine.Drain());
		Assert.True(Shown("BUYITEM(Clone)"));
		// From here on, store purchases are answered as paid.
		PlatformServices.Store.AnswerPaidForTest = true;
		player.Tap("BtnBuy");
		Assert.False(Shown("BUYITEM(Clone)"));
		// The amount at [4, 0] of the money table is credited; the next Bullet tap then takes 100
		// from it.
		Assert.Equal(50 + (int)GameData.m_arrMoney[4, 0], GM.Coin);
		player.Tap("Bullet");
		Assert.Equal(50 + (int)GameData.m_arrMoney[4, 0] - 100, GM.Coin);

		player.Tap("Bomb");
		// A bomb costs 3 cash, so 5 becomes 2.
		Assert.Equal(new[] { "BUY ITEM", "3" }, new[] { Player.Text("txtTitle"), Player.Text("Cash/txtCount") });
		player.Tap("BtnBuy");
		Assert.Equal(new[] { 2, 1 }, new[] { GM.Cash, GM.ItemBomb });
		Assert.Equal("1", Player.Text("txtBomb"));

		// A 10-point hit drops health below 100, so the health pack has something to restore.
		Hit(10);
		player.Tap("Life");
		Assert.Equal("2", Player.Text("Cash/txtCount"));
		player.Tap("BtnBuy");
		Assert.Equal(new[] { 0, 1 }, new[] { GM.Cash, GM.ItemLife });
		player.Tap("Life");
		Assert.Equal("100", Player.Text("txtHeart"));
	}

	[Fact]
	public void TheGunChangeAndFeverHintsShowOnce()
	{
		// The second gun gets ammo so that changing to it is possible, and a steam pack of 97
		// means one bomb takes it to 100.
		Player player = Battle(() => { GM.SelectGun = new int[] { 1, 2 }; GM.GetGunData(2).TotalBullet = 100; GM.SteamPack = 97; GM.ItemBomb = 2; });
		player.Step(1);
		Assert.Equal("GUN CHANGE", Player.Text("txtDesc"));
		player.Tap("Change");
		Assert.Null(Player.Text("txtDesc"));
		Assert.Equal("Gun02(Clone)", Player.FindActive("ControlGun").transform.GetChild(0).name);

		Assert.True(WaitUntil(player, () => BattleTests.Started().Length > 0, 10));
		player.Tap("Bomb");
		Assert.Equal("START FEVER MODE", Player.Text("txtDesc"));
		player.Tap("Steam");
		Assert.Null(Player.Text("txtDesc"));
		Assert.True(GameData.FEVER);

		GM.SteamPack = 97;
		GM.NextScene("Game");
		// On the second battle neither hint comes back, and a bomb that brings the pack to 100
		// opens no notice.
		player.Step(2);
		Assert.Null(Player.Text("txtDesc"));
		Assert.True(WaitUntil(player, () => BattleTests.Started().Length > 0, 10));
		player.Tap("Bomb");
		Assert.Equal(100, GM.SteamPack);
		Assert.False(Shown("NOTI(Clone)"));
	}
}
