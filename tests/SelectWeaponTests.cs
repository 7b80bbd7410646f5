/*
 * Tests the weapon select screen, reached from the lobby through a mission marker and Accept.
 * Select starts a lobby player owning gun 1 in a single slot and lets setup change GameManager and
 * PlayerPrefs. TwoSlots adds gun 2, an empty second slot and an already seen gun-change hint. The
 * tests tap by object name and check labels, the scene name and GameManager's items, guns, coin,
 * cash and armor. They cover equipping and buying items, changing and repairing guns, armor, play,
 * warnings, hints and leaving the screen. SelectGun's length is the number of gun slots, and 0
 * marks an empty one.
 */
using System;
using UnityEngine;
using Xunit;

public class SelectWeaponTests
{
	/// <summary>A player past the tutorial with gun 1 bought and in its one slot, with what setup gives,
	/// on the weapon select through the lobby: a mission marker, then Accept.</summary>
	static Player Select(Action setup = null)
	{
		Player player = Run.Lobby(() =>
		{
			GameManager.instance.GetGunData(1).Purchase = true;
			GameManager.instance.SelectGun = new int[] { 1 };
			if(setup != null) setup();
		});
		player.Tap("Mission");
		player.Tap("Accept");
		// Drain clears the log, so later warning dialogs and offer-wall entries come only from the
		// test's own taps.
		Engine.Drain();
		return player;
	}

	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	static Transform Find(string path) { return Player.FindActive(path).transform; }

	/// <summary>Gun 2 bought too, the second slot bought and empty, its hint already seen.</summary>
	static void TwoSlots()
	{
		GameManager.instance.GetGunData(2).Purchase = true;
		GameManager.instance.SelectGun = new int[] { 1, 0 };
		// A stored 0 counts as seen; HintsShowOnceEach deletes the key to bring the hint back.
		PlayerPrefs.SetInt("NOTI_GUNCHANGE", 0);
	}

	[Fact]
	public void ScreenShowsMoneyLivesLevelGunsItemsAndArmor()
	{
		Player player = Select(() =>
		{
			TwoSlots();
			GameManager.instance.SelectGun = new int[] { 1, 2 };
			// The overheated gun's repair button carries an iTween animation; gun 1, not
			// overheated, has none.
			GameManager.instance.GetGunData(2).OverHeat = 90;
			GameManager.instance.Cash = 12; GameManager.instance.Life = 3; GameManager.instance.Level = 3;
			GameManager.instance.ItemPowerUp = 2; GameManager.instance.ItemBomb = 4; GameManager.instance.ItemIronBullet = true;
			GameManager.instance.Armor = 20;
		});
		Assert.Equal("SelectWeapon", player.Level);
		// 1000 is the coin a new player starts with; Life shows in txTitle.
		Assert.Equal(new[] { "12", "1000", "3", "LV. 3" }, new[] { Player.Text("txtCash"), Player.Text("txtMoney"), Player.Text("txTitle"), Player.Text("txLevel") });
		Assert.Matches("^[0-9]{2}:[0-9]{2}$", Player.Text("txtTime"));
		Assert.Equal(new[] { "GUN 01", "GUN 02" }, new[] { Player.Text("Slot0/txtName"), Player.Text("Slot1/txtName") });
		Assert.Equal("Gun02(Clone)", Find("Slot1/ControlGun").GetChild(0).name);
		Assert.Null(Find("Slot0/BtnOverHeat").GetComponent<iTween>());
		Assert.NotNull(Find("Slot1/BtnOverHeat").GetComponent<iTween>());
		// Counts read as "X n"; IronBullet (owned) and ReloadFree (not owned) show the EQUIP and
		// UNEQUIP labels here.
		Assert.Equal(new[] { "X 2", "X 4", "EQUIP", "UNEQUIP" }, new[] { Player.Text("Power/txtCount"), Player.Text("ItemBomb/txtCount"), Player.Text("IronBullet/txtCount"), Player.Text("ReloadFree/txtCount") });
		// The owned iron bullet sits in the first inventory slot without being equipped on this
		// screen.
		Assert.Equal("OnIronBullet(Clone)", Find("Inventory0/ControlItem").GetChild(0).name);
		Assert.Equal(new[] { "ARMOR  LV.1", "HP  20/50" }, new[] { Player.Text("Armor/txtDec"), Player.Text("Armor/txtHp") });
	}

	[Fact]
	public void ItemsAreEquippedTakenOffBoughtAndTheSlotsBought()
	{
		Player player = Select(() => { GameManager.instance.ItemPowerUp = 1; GameManager.instance.Cash = 160; });
		player.Tap("Power");
		Assert.Equal("50% POWER UP", Player.Text("ItemDesc/txtDesc"));
		player.Tap("BtnEquip");
		// Equipping moves one power-up from its count into OnItems; taking it off below puts it
		// back.
		Assert.Equal(new[] { "UNEQUIP", "X 0" }, new[] { Player.Text("txtEquip"), Player.Text("Power/txtCount") });
		Assert.Equal(new object[] { ITEM.POWERUP }, GameManager.instance.OnItems.ToArray());
		Assert.Equal("OnPowerUp(Clone)", Find("Inventory0/ControlItem").GetChild(0).name);
		player.Tap("BtnEquip");
		Assert.Equal(new[] { "EQUIP", "X 1" }, new[] { Player.Text("txtEquip"), Player.Text("Power/txtCount") });
		Assert.Empty(GameManager.instance.OnItems);

		player.Tap("BtnBuy");
		Assert.Equal(new[] { "BUY ITEM", "5" }, new[] { Player.Text("BUYITEM(Clone)/txtTitle"), Player.Text("BUYITEM(Clone)/Cash/txtCount") });
		player.Tap("BtnBuy");
		// One power-up costs 5 cash: 160 to 155.
		Assert.Equal(new[] { 2, 155 }, new[] { GameManager.instance.ItemPowerUp, GameManager.instance.Cash });
		Assert.Equal("X 2", Player.Text("Power/txtCount"));

		player.Tap("InventoryLock");
		Assert.Equal("BUY ITEMSLOT", Player.Text("BUYITEM(Clone)/txtTitle"));
		player.Tap("BtnBuy");
		// The second item slot costs 2 cash: 155 to 153.
		Assert.Equal(new[] { 2, 153 }, new[] { GameManager.instance.ItemSlot, GameManager.instance.Cash });

		player.Tap("ReloadFree");
		// The first BtnBuy is the item panel's and opens the BUYITEM popup; the second is the
		// popup's.
		player.Tap("BtnBuy");
		player.Tap("BtnBuy");
		Assert.True(GameManager.instance.ItemReloadFree);
		// ReloadFree costs 150, taking cash from 153 to 3, and goes straight into the first
		// inventory slot.
		Assert.Equal(new[] { "3", "EQUIP" }, new[] { Player.Text("txtCash"), Player.Text("ReloadFree/txtCount") });
		Assert.Equal("OnReload(Clone)", Find("Inventory0/ControlItem").GetChild(0).name);
	}

	[Fact]
	public void AFullInventoryTakesNoMoreAndLeavingGivesTheBoostsBack()
	{
		Player player = Select(() => { GameManager.instance.ItemPowerUp = 1; GameManager.instance.ItemSpeedUp = 1; });
		player.Tap("Power");
		player.Tap("BtnEquip");
		player.Tap("Speed");
		player.Tap("BtnEquip");
		// With one item slot the speed-up is refused and stays in its count.
		Assert.Equal(new object[] { ITEM.POWERUP }, GameManager.instance.OnItems.ToArray());
		Assert.Equal(new[] { "EQUIP", "X 1" }, new[] { Player.Text("txtEquip"), Player.Text("Speed/txtCount") });
		player.Tap("BtnBack");
		Assert.Equal("Lobby", player.Level);
		// Back returns the equipped power-up to its count and empties OnItems.
		Assert.Equal(1, GameManager.instance.ItemPowerUp);
		Assert.Empty(GameManager.instance.OnItems);
	}

	[Theory]
	[InlineData("Upgrade", "BtnWeapon")]
	[InlineData("Shop", "InventoryLock", "BtnBuy")]
	public void LeavingForUpgradeOrThroughAPopUpGivesTheBoostsBack(string level, params string[] taps)
	{
		// Cash starts at 0, so buying the item slot cannot be paid and leads to the Shop.
		Player player = Select(() => GameManager.instance.ItemPowerUp = 1);
		player.Tap("Power");
		player.Tap("BtnEquip");
		foreach(string tap in taps) player.Tap(tap);
		Assert.Equal(level, player.Level);
		Assert.Equal(1, GameManager.instance.ItemPowerUp);
		Assert.Empty(GameManager.instance.OnItems);
	}

	[Fact]
	public void GunsAreChangedTheSecondSlotBoughtAndAnOverheatedGunRepaired()
	{
		Player player = Select(() =>
		{
			GameManager.instance.GetGunData(2).Purchase = true;
			GameManager.instance.GetGunData(3).Purchase = true;
			PlayerPrefs.SetInt("NOTI_GUNCHANGE", 0);
			GameManager.instance.GetGunData(1).OverHeat = 90;
			GameManager.instance.Cash = 3;
		});
		// With one slot, Change1 opens no gun change.
		player.Tap("Change1");
		Assert.False(Shown("GUNCHANGE(Clone)"));
		player.Tap("Slot1");
		Assert.Equal("BUY GUNSLOT", Player.Text("BUYITEM(Clone)/txtTitle"));
		player.Tap("BtnBuy");
		Assert.Equal(new[] { 1, 0 }, GameManager.instance.SelectGun);
		// The second slot costs all 3 cash and starts empty.
		Assert.Equal(0, GameManager.instance.Cash);

		player.Tap("Change1");
		// The change list offers only bought guns that are not already in a slot; gun 1 sits in
		// slot 0.
		Assert.Equal(new[] { "GUN 02", "GUN 03" }, new[] { Player.Text("Gun0/txtName"), Player.Text("Gun1/txtName") });
		player.Tap("Gun1");
		Assert.False(Shown("GUNCHANGE(Clone)"));
		Assert.Equal(new[] { 1, 3 }, GameManager.instance.SelectGun);
		Assert.Equal("GUN 03", Player.Text("Slot1/txtName"));
		player.Tap("Change0");
		// With guns 1 and 3 in the slots, only gun 2 is left to offer.
		Assert.Equal("GUN 02", Player.Text("Gun0/txtName"));
		Assert.Null(Player.Text("Gun1/txtName"));
		player.Tap("Gun0");
		Assert.Equal(new[] { 2, 3 }, GameManager.instance.SelectGun);

		player.Tap("Change0");
		// This swaps gun 1 back into slot 0, bringing its overheat of 90 with it.
		player.Tap("Gun0");
		player.Tap("Slot0/BtnOverHeat");
		Assert.Equal(new[] { "GUN REPAIR", "180" }, new[] { Player.Text("BUYITEM(Clone)/txtTitle"), Player.Text("BUYITEM(Clone)/Money/txtCount") });
		player.Tap("BtnBuy");
		Assert.Equal(0f, GameManager.instance.GetGunData(1).OverHeat);
		// The repair cost 180 coin: 1000 to 820, and the slot's warning animation stops.
		Assert.Equal(820, GameManager.instance.Coin);
		Assert.Null(Find("Slot0/BtnOverHeat").GetComponent<iTween>());
	}

	[Fact]
	public void ArmorIsRepairedForCoinsAndUpgradedForCash()
	{
		Player player = Select(() => { GameManager.instance.Armor = 25; GameManager.instance.Coin = 2500; GameManager.instance.Cash = 5; });
		player.Tap("BtnRepair");
		Assert.Equal(new[] { "ARMOR REPAIR", "2000" }, new[] { Player.Text("BUYITEM(Clone)/txtTitle"), Player.Text("BUYITEM(Clone)/Money/txtCount") });
		player.Tap("BtnBuy");
		// Repairing from 25 to the full 50 costs 2000, taking coin from 2500 to 500; at full armor
		// the button opens nothing.
		Assert.Equal(new[] { 500, 50 }, new[] { GameManager.instance.Coin, GameManager.instance.Armor });
		player.Tap("BtnRepair");
		Assert.False(Shown("BUYITEM(Clone)"));

		player.Tap("BtnUpgrade");
		Assert.Equal("5", Player.Text("BUYITEM(Clone)/Cash/txtCount"));
		player.Tap("BtnBuy");
		// The upgrade costs 5 cash and raises level 1's 50 points to level 2's 60, filling the
		// armor.
		Assert.Equal(new[] { 2, 60, 0 }, new[] { GameManager.instance.ArmorLevel, GameManager.instance.Armor, GameManager.instance.Cash });
		Assert.Equal(new[] { "ARMOR  LV.2", "HP  60/60" }, new[] { Player.Text("Armor/txtDec"), Player.Text("Armor/txtHp") });
	}

	[Fact]
	public void WithoutTheMoneyBuyLeadsToTheShopAndTakesNothing()
	{
		Player player = Select(() => GameManager.instance.Armor = 0);
		player.Tap("BtnRepair");
		// From 0 armor the repair costs 4000, more than the starting 1000.
		Assert.Equal(new[] { "NOT ENOUGH COIN", "4000" }, new[] { Player.Text("BUYITEM(Clone)/txtTitle"), Player.Text("BUYITEM(Clone)/Money/txtCount") });
		player.Tap("BtnBuy");
		Assert.Equal("Shop", player.Level);
		Assert.Equal(new[] { 1000, 0 }, new[] { GameManager.instance.Coin, GameManager.instance.Armor });
	}

	[Fact]
	public void PlayLoadsTheGameAfterTwoSecondsWithTheItemsAndGuns()
	{
		Player player = Select(() => { TwoSlots(); GameManager.instance.SelectGun = new int[] { 1, 2 }; GameManager.instance.ItemSlot = 2; GameManager.instance.ItemDoubleExp = 1; GameManager.instance.ItemInfinityBullet = true; });
		player.Tap("Exp");
		player.Tap("BtnEquip");
		player.Tap("BtnPlay");
		Assert.True(Shown("LOADING(Clone)"));
		// At 1.8 seconds the scene has not changed yet; at 2.1 it has.
		player.Wait(1.8f);
		Assert.Equal("SelectWeapon", player.Level);
		player.Wait(0.3f);
		Assert.Equal("Game", player.Level);
		// The owned infinity bullet comes first here, and the equipped double-exp is spent from
		// its count.
		Assert.Equal(new object[] { ITEM.INFINITYBULLET, ITEM.DOUBLEEXP }, GameManager.instance.OnItems.ToArray());
		Assert.Equal(0, GameManager.instance.ItemDoubleExp);
		Assert.Equal(new[] { 1, 2 }, GameManager.instance.SelectGun);
	}

	[Fact]
	public void PlayWarnsOnceOfAnOverheatedFirstGunAndOfNoGun()
	{
		Player player = Select(() => GameManager.instance.GetGunData(1).OverHeat = 70);
		player.Tap("BtnPlay");
		Assert.Contains("dialog: Warning / Repair Gun! [OK]", Engine.Drain());
		Assert.False(Shown("LOADING(Clone)"));
		// Answering OK closes the warning; the second Play loads without asking again.
		player.Answer("OK");
		player.Tap("BtnPlay");
		Assert.True(Shown("LOADING(Clone)"));

		// A slot holding 0 counts as no gun.
		player = Select(() => GameManager.instance.SelectGun = new int[] { 0 });
		player.Tap("BtnPlay");
		Assert.Contains("dialog: Warning / Select a Gun! [OK]", Engine.Drain());
	}

	[Fact]
	public void ButtonsLeadElsewhere()
	{
		Player player = Select(() => GameManager.instance.Life = 4);
		foreach(string[] pair in new string[][] { new[] { "BtnMoney", "Shop" }, new[] { "BtnWeapon", "Upgrade" }, new[] { "BtnBack", "Lobby" } })
		{
			player.Tap(pair[0]);
			Assert.Equal(pair[1], player.Level);
			// NextScene and two frames bring the player back to weapon select for the next pair.
			GameManager.instance.NextScene("SelectWeapon");
			player.Step(2);
		}
		player.Tap("BtnFreeGp");
		Assert.Contains("offer wall: shown", Engine.Drain());
		player.Tap("BtnLife");
		// With Life at 4 the refill popup opens.
		Assert.True(Shown("REFILL(Clone)"));
	}

	[Fact]
	public void WithOneSlotTheGunChangeHintOpensNoPopUp()
	{
		Player player = Select(() => GameManager.instance.GetGunData(2).Purchase = true);
		Assert.Equal("GUN CHANGE", Player.Text("Back/txtDesc"));
		player.Tap("Change1");
		Assert.False(Shown("NOTI(Clone)"));
		Assert.False(Shown("GUNCHANGE(Clone)"));
		// The hint text shows on the screen, but with one slot nothing opens and the guns stay as
		// they were.
		Assert.Equal(new[] { 1 }, GameManager.instance.SelectGun);
	}

	[Fact]
	public void HintsShowOnceEach()
	{
		Player player = Select(() => { TwoSlots(); PlayerPrefs.DeleteKey("NOTI_GUNCHANGE"); GameManager.instance.SelectLevel = 2; GameManager.instance.Armor = 45; });
		// Two hints open: the gun-change one, since its key was deleted, and the armor one checked
		// next.
		Assert.Equal(2, Player.ActiveRoots().FindAll(s => s == "NOTI(Clone)").Count);
		Assert.Contains(new System.Collections.Generic.KeyValuePair<string, string>("SelectWeapon/Back/txtDesc", "ARMOR REFAIR"), Player.Texts());
		player.Tap("BtnRepair");
		Assert.Equal("ARMOR REPAIR", Player.Text("BUYITEM(Clone)/txtTitle"));
		// While the hints show, BtnRepair still opens the repair popup, which is closed here
		// without buying.
		player.Tap("BtnCancel");
		player.Tap("Change1");
		Assert.False(Shown("NOTI(Clone)"));
		Assert.Equal("GUN 02", Player.Text("Gun0/txtName"));
		player.Tap("Gun0");
		Assert.Equal(new[] { 1, 2 }, GameManager.instance.SelectGun);

		GameManager.instance.NextScene("SelectWeapon");
		player.Step(2);
		// Reloading the screen shows no hints, because each has already been seen once.
		Assert.False(Shown("NOTI(Clone)"));
	}
}
