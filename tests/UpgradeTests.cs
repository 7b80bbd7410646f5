/*
 * Tests the Upgrade screen, where each test reaches it through Run.Lobby with setup changing
 * GameManager data before Play and then a Weapon tap. Checks read texts, counts of marks and
 * GameManager fields such as Coin, Cash, gun purchase, level, bullets, overheat and slots.
 * Purchases pass through the BUYITEM pop-up: a button opens it with a title and price, BtnBuy
 * pays, and BtnCancel closes it. The numbers imply a start of 1000 coins: 500 spent on a gun
 * leaves 500, and 180 on a repair leaves 820.
 */
using System;
using UnityEngine;
using Xunit;

public class UpgradeTests
{
	/// <summary>A new player past the tutorial, with what setup gives, from the lobby on the Upgrade screen.</summary>
	static Player Upgrade(Action setup = null)
	{
		Player player = Run.Lobby(setup);
		player.Tap("Weapon");
		// Drained so that output from reaching the screen does not mix into a test's own checks.
		Engine.Drain();
		return player;
	}

	static GunData Gun(int iId) { return GameManager.instance.GetGunData(iId); }

	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	/// <summary>The marks shown in a row of the board (Lv, Damage, Rate, Reload, Critical).</summary>
	static int Marks(string row) { return Player.FindActive(row).transform.FindChild("Control").childCount; }

	/// <summary>
	/// An equipped gun's name shows blue and other guns show white, as the Equip test checks.
	/// </summary>
	static Color NameColor(int iId) { return Player.FindActive("Gun" + iId).transform.FindChild("txtName").renderer.material.color; }

	[Fact]
	public void GunListShowsEveryGunAndSelectingOneShowsItsDetails()
	{
		// At player level 3, guns 4 to 20 show their lock level, which equals their number, for
		// example "Lv. 12" on gun 12.
		Player player = Upgrade(() => GameManager.instance.Level = 3);
		Assert.Equal("Upgrade", player.Level);
		for(int i = 1; i <= 20; ++i)
		{
			Assert.Equal(string.Format("GUN {0:00}", i), Player.Text("Gun" + i + "/txtName"));
			Assert.Equal(i > 3 ? "Lv. " + i : null, Player.Text("Gun" + i + "/Lock/txtLevel"));
		}
		Assert.Equal("GUN 01", Player.Text("Board/txtName"));
		Assert.Equal(new[] { 1, 0, 0, 0, 0 }, new[] { Marks("Lv"), Marks("Damage"), Marks("Rate"), Marks("Reload"), Marks("Critical") });

		player.Tap("Gun12");
		Assert.Equal("GUN 12", Player.Text("Board/txtName"));
		Assert.Equal(new[] { 1, 7, 6, 8, 7 }, new[] { Marks("Lv"), Marks("Damage"), Marks("Rate"), Marks("Reload"), Marks("Critical") });
		Assert.Equal("25", Player.Text("Magazine/txtBullet"));
		// Gun 12 is still locked at level 3, so its button reads UNLOCK at 60.
		Assert.Equal("UNLOCK LV12", Player.Text("Board/txtUnLockLv"));
		Assert.Equal("UNLOCK", Player.Text("BtnAmmo/txtAmmo"));
		Assert.Equal("60", Player.Text("BtnAmmo/txtCost"));
		Assert.Null(Player.Text("BtnEquip/txtEquip"));

		// Dragging the list by 100 moves ControlGun to y 245 but keeps gun 12 on the board.
		player.Drag("Gun1", 0, 100);
		Assert.Equal(245, GameObject.Find("Upgrade").transform.FindChild("ControlGun").localPosition.y, 3);
		Assert.Equal("GUN 12", Player.Text("Board/txtName"));
	}

	[Fact]
	public void BuyingAGunTakesCoinsOnceItsLevelIsReachedAndCashBefore()
	{
		// Gun 1's level is reached, so it costs 500 coins and 1000 coins drop to 500. Gun 2's is
		// not, so it costs 10 cash and 20 cash drops to 10.
		Player player = Upgrade(() => GameManager.instance.Cash = 20);
		Assert.Equal("PURCHASE", Player.Text("BtnAmmo/txtAmmo"));
		player.Tap("BtnAmmo");
		Assert.Equal("PURCHASE GUN", Player.Text("BUYITEM(Clone)/txtTitle"));
		Assert.Equal("500", Player.Text("BUYITEM(Clone)/Money/txtCount"));
		player.Tap("BtnBuy");
		Assert.False(Shown("BUYITEM(Clone)"));
		Assert.True(Gun(1).Purchase);
		Assert.Equal(500, GameManager.instance.Coin);
		Assert.Equal("AMMO", Player.Text("BtnAmmo/txtAmmo"));
		Assert.Equal("EQUIP", Player.Text("BtnEquip/txtEquip"));
		Assert.Null(Player.Text("Gun1/Lock/txtLevel"));

		player.Tap("Gun2");
		player.Tap("BtnAmmo");
		Assert.Equal("10", Player.Text("BUYITEM(Clone)/Cash/txtCount"));
		player.Tap("BtnBuy");
		Assert.True(Gun(2).Purchase);
		Assert.Equal(new[] { 10, 500 }, new[] { GameManager.instance.Cash, GameManager.instance.Coin });
	}

	[Fact]
	public void WithoutEnoughMoneyNothingIsBoughtAndBuyLeadsToTheShop()
	{
		// Each amount is one short: 499 against 500 coins, 9 against 10 cash.
		Player player = Upgrade(() => { GameManager.instance.Coin = 499; GameManager.instance.Cash = 9; });
		player.Tap("BtnAmmo");
		Assert.Equal("NOT ENOUGH COIN", Player.Text("BUYITEM(Clone)/txtTitle"));
		player.Tap("BtnCancel");
		Assert.False(Shown("BUYITEM(Clone)"));

		player.Tap("Gun2");
		player.Tap("BtnAmmo");
		Assert.Equal("NOT ENOUGH CASH", Player.Text("BUYITEM(Clone)/txtTitle"));
		// Set to ITEM first, so the MONEY check proves that BtnBuy switches the shop's category.
		ShopManagerScript.m_eCategory = SHOPCATEGORY.ITEM;
		player.Tap("BtnBuy");
		Assert.Equal("Shop", player.Level);
		Assert.Equal(SHOPCATEGORY.MONEY, ShopManagerScript.m_eCategory);
		Assert.False(Gun(1).Purchase || Gun(2).Purchase);
		Assert.Equal(new[] { 9, 499 }, new[] { GameManager.instance.Cash, GameManager.instance.Coin });
	}

	[Fact]
	public void UpgradeRaisesTheLevelForItsPriceUntilTheMaxLevel()
	{
		// The gun starts at Lv 0, and each price is 300 times (Lv + 1). The four upgrades cost
		// 3000 of 5000 coins, leaving 2000 at Lv 4, the maximum. The Lv row then shows 5 marks,
		// against 1 at Lv 0.
		Player player = Upgrade(() => { Gun(1).Purchase = true; GameManager.instance.Coin = 5000; });
		Assert.Equal("300", Player.Text("BtnUpgrade/txtCost"));
		foreach(int iPrice in new[] { 300, 600, 900, 1200 })
		{
			Assert.Equal(iPrice.ToString(), Player.Text("BtnUpgrade/txtCost"));
			int iCoin = GameManager.instance.Coin;
			player.Tap("BtnUpgrade");
			Assert.Equal("GUN UPGRADE", Player.Text("BUYITEM(Clone)/txtTitle"));
			player.Tap("BtnBuy");
			Assert.Equal(iCoin - iPrice, GameManager.instance.Coin);
		}
		Assert.Equal(4, Gun(1).Lv);
		Assert.Equal(new[] { 5, 3, 2, 0, 3 }, new[] { Marks("Lv"), Marks("Damage"), Marks("Rate"), Marks("Reload"), Marks("Critical") });
		Assert.Equal("MAXLEVEL", Player.Text("BtnUpgrade/txtUpgrade"));
		Assert.Null(Player.Text("BtnUpgrade/txtCost"));

		// At the maximum level the button opens no pop-up and takes no coins.
		player.Tap("BtnUpgrade");
		Assert.False(Shown("BUYITEM(Clone)"));
		Assert.Equal(2000, GameManager.instance.Coin);
	}

	[Fact]
	public void AmmoAddsACartridgeForItsPriceOrOpensTheBuyPopUp()
	{
		// With 150 coins a cartridge of 20 bullets is bought at once for 100. With the 50 left the
		// pop-up opens instead, still priced at 100.
		Player player = Upgrade(() => { Gun(1).Purchase = true; GameManager.instance.Coin = 150; });
		player.Tap("BtnAmmo");
		Assert.Equal(50, GameManager.instance.Coin);
		Assert.Equal(20, Gun(1).TotalBullet);
		Assert.Equal("20", Player.Text("TotalAmmo/txtRate"));

		player.Tap("BtnAmmo");
		Assert.Equal("NOT ENOUGH COIN", Player.Text("BUYITEM(Clone)/txtTitle"));
		Assert.Equal("100", Player.Text("BUYITEM(Clone)/Money/txtCount"));
		Assert.Equal(20, Gun(1).TotalBullet);

		// Coins that arrive while the pop-up is open buy the cartridge there.
		GameManager.instance.Coin = 100;
		player.Tap("BtnBuy");
		Assert.Equal(new[] { 0, 40 }, new[] { GameManager.instance.Coin, Gun(1).TotalBullet });
		Assert.Equal("40", Player.Text("TotalAmmo/txtRate"));
	}

	[Fact]
	public void RepairPriceFollowsTheOverheatAndPayingClearsIt()
	{
		// Overheat 90 fills the gauge to 0.9 in red; the repair costs 180, twice the overheat, so
		// 1000 coins become 820.
		Player player = Upgrade(() => { Gun(1).Purchase = true; Gun(1).OverHeat = 90; });
		GameObject oGage = Player.FindActive("OverHeatGage");
		Assert.Equal(0.9f, oGage.transform.localScale.x, 3);
		Assert.Equal(Color.red, oGage.GetComponent<Sprite>().color);
		player.Tap("BtnOverHeat");
		Assert.Equal("GUN REPAIR", Player.Text("BUYITEM(Clone)/txtTitle"));
		Assert.Equal("180", Player.Text("BUYITEM(Clone)/Money/txtCount"));
		player.Tap("BtnBuy");
		Assert.Equal(820, GameManager.instance.Coin);
		Assert.Equal(0f, Gun(1).OverHeat);
		Assert.Equal(0f, oGage.transform.localScale.x);
		Assert.Equal(Color.cyan, oGage.GetComponent<Sprite>().color);

		// With overheat at zero, a repair tap opens nothing.
		player.Tap("BtnOverHeat");
		Assert.False(Shown("BUYITEM(Clone)"));
	}

	[Fact]
	public void EndingTheProgramKeepsBoughtAmmoAndRepairs()
	{
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		Player player = Run.Lobby(() => { Gun(1).Purchase = true; Gun(1).OverHeat = 90; }, folder);
		player.Tap("Weapon");
		// The repair costs 180 and the cartridge 100, so 1000 coins become 720. Both must survive
		// Engine.Quit and a new Player on the same folder.
		foreach(string name in new[] { "BtnOverHeat", "BtnBuy", "BtnAmmo" }) player.Tap(name);
		Engine.Quit();

		new Player(folder);
		Assert.Equal(new[] { 20f, 0f }, new[] { Gun(1).TotalBullet, Gun(1).OverHeat });
		Assert.Equal(720, GameManager.instance.Coin);
	}

	[Fact]
	public void EquipPutsTheGunInTheChosenSlotAndUnloadTakesItOut()
	{
		Player player = Upgrade(() => Gun(1).Purchase = true);
		player.Tap("BtnEquip");
		Assert.True(Shown("SLOTCHANGE(Clone)"));
		// While the slot pop-up is open, the Upgrade screen's script is disabled.
		Assert.False(GameObject.Find("Upgrade").GetComponent<UpgradeManagerScript>().enabled);
		player.Tap("Change0");
		Assert.Equal("GUN 01", Player.Text("Slot0/txtName"));
		Assert.Equal("1", PlayerPrefs.GetString(GameData.NAME_GUNSLOT));
		player.Tap("Close");
		Assert.False(Shown("SLOTCHANGE(Clone)"));
		Assert.Equal("UNLOAD", Player.Text("BtnEquip/txtEquip"));
		Assert.Equal(new Color(12 / 255.0f, 155 / 255.0f, 222 / 255.0f, 1), NameColor(1));

		// Unloading puts 0 back, the value of an empty slot.
		player.Tap("BtnEquip");
		Assert.Equal(new[] { 0 }, GameManager.instance.SelectGun);
		Assert.Equal("EQUIP", Player.Text("BtnEquip/txtEquip"));
		Assert.Equal(Color.white, NameColor(1));
	}

	[Fact]
	public void TheSecondSlotIsBoughtWithCashAndTakesAGunOnlyAfterTheFirst()
	{
		// Three cash is the second slot's price. Buying it leaves SelectGun with two empty
		// entries, and Change1 will not fill slot 1 while slot 0 is empty.
		Player player = Upgrade(() => { Gun(1).Purchase = true; Gun(2).Purchase = true; GameManager.instance.Cash = 3; });
		player.Tap("BtnEquip");
		player.Tap("Change1");
		Assert.Equal("BUY GUNSLOT", Player.Text("BUYITEM(Clone)/txtTitle"));
		Assert.Equal("3", Player.Text("BUYITEM(Clone)/Cash/txtCount"));
		player.Tap("BtnBuy");
		Assert.Equal(0, GameManager.instance.Cash);
		Assert.Equal(new[] { 0, 0 }, GameManager.instance.SelectGun);
		player.Tap("Change1");
		Assert.Equal(new[] { 0, 0 }, GameManager.instance.SelectGun);
		player.Tap("Close");

		// Gun 2 is put in slot 0 while gun 1 stays on the board, so Change1 then puts gun 1 in
		// slot 1.
		GameManager.instance.SelectGun = new[] { 2, 0 };
		player.Tap("BtnEquip");
		Assert.Equal("GUN 02", Player.Text("Slot0/txtName"));
		player.Tap("Change1");
		Assert.Equal(new[] { 2, 1 }, GameManager.instance.SelectGun);
		Assert.Equal("GUN 01", Player.Text("Slot1/txtName"));
	}

	[Fact]
	public void LifeOpensRefillBelowFiveLivesAndBackReturnsToTheLobby()
	{
		// At the starting lives BtnLife opens nothing; at 4 lives with LifeTime ten minutes ahead
		// it opens REFILL.
		Player player = Upgrade();
		player.Tap("BtnLife");
		Assert.False(Shown("REFILL(Clone)"));
		GameManager.instance.Life = 4;
		GameManager.instance.LifeTime = DateTime.Now.AddMinutes(10);
		player.Tap("BtnLife");
		Assert.True(Shown("REFILL(Clone)"));
		player.Tap("BtnQuit");
		player.Tap("BtnBack");
		Assert.Equal("Lobby", player.Level);
	}
}
