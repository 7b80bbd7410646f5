/*
 * Tests the Shop reached from the lobby's BtnShop. Shop creates a lobby player and sets
 * OnFirstPurchaseEvent, true unless asked, which keeps the first-purchase bonus from opening. It
 * then runs setup and can keep saves in a given folder. The tests switch tabs, buy packs through
 * PlatformServices.Store (whose test switch decides whether a purchase is paid), buy items and
 * extras for cash, check the first-purchase bonus across runs sharing a folder, and credit an
 * offer-wall reward.
 */
using System;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>A new player past the tutorial (and, unless asked, past this run's first-purchase bonus), with what setup
	/// gives, in the Shop through the lobby's BtnShop.</summary>
	static Player Shop(Action setup = null, bool bonusShown = true, string folder = null)
	{
		Player player = Run.Lobby(() =>
		{
			GameManager.instance.OnFirstPurchaseEvent = bonusShown;
			if(setup != null) setup();
		}, folder);
		player.Tap("BtnShop");
		Engine.Drain();
		return player;
	}

	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	/// <summary>The tab panels under the Shop.</summary>
	static string Panel()
	{
		// Joins the active panels' names, so comparing with one name also proves the other two are
		// gone.
		return string.Join(",", Array.FindAll(new[] { "ControlMoney(Clone)", "ControlItem(Clone)", "ControlExtra(Clone)" }, s => Player.FindActive(s) != null));
	}

	static void Buy(Player player, string name)
	{
		player.Tap(name);
		player.Tap("BtnBuy");
	}

	[Fact]
	public void TabsSwitchTheOneChosenElsewhereShowsFirstAndBackGoesToTheLobby()
	{
		Player player = Shop();
		Assert.Equal("Shop", player.Level);
		Assert.Equal("ControlMoney(Clone)", Panel());
		// Shop amounts show thousands separators; the header's cash label below does not.
		Assert.Equal("x3,600", Player.Text("Cash0/txtCount"));
		player.Tap("Item");
		Assert.Equal("ControlItem(Clone)", Panel());
		Assert.Equal("35", Player.Text("Item0/txtCash"));
		player.Tap("Extra");
		Assert.Equal("ControlExtra(Clone)", Panel());
		// The unchosen Bank tab is shrunk to 0.85; tapping it brings back the money panel.
		Assert.Equal(Vector3.one * 0.85f, Player.FindActive("Bank").transform.localScale);
		player.Tap("Bank");
		Assert.Equal("ControlMoney(Clone)", Panel());

		ShopManagerScript.m_eCategory = SHOPCATEGORY.EXTRA;
		GameManager.instance.NextScene("Shop");
		// The static category set before the reload decides which tab opens first.
		player.Step(3);
		Assert.Equal("ControlExtra(Clone)", Panel());
		Assert.Equal("UNEQUIP", Player.Text("ReloadFree/txtCount"));

		player.Tap("BtnBack");
		Assert.Equal("Lobby", player.Level);
	}

	[Fact]
	public void PacksAskTheStoreAndCreditTheirAmountOnlyWhenPaid()
	{
		Player player = Shop();
		player.Tap("Cash0");
		Assert.Contains("store: cash4 unpaid", Engine.Drain());
		Assert.Equal(0, GameManager.instance.Cash);
		// An unpaid answer credits nothing and leaves FirstPurchase unset.
		Assert.False(PlatformManager.instance.FirstPurchase);

		PlatformServices.Store.AnswerPaidForTest = true;
		player.Tap("Cash0");
		Assert.Equal((int)GameData.m_arrCash[0, 0], GameManager.instance.Cash);
		Assert.Equal("3600", Player.Text("BtnMoney/txtCash"));
		Assert.True(PlatformManager.instance.FirstPurchase);

		PlayerPrefs.SetInt("REMOTE_SALE", 1);
		player.Tap("BtnShop");
		// With REMOTE_SALE at 1 the reopened shop shows sale amounts, and Money4 asks the store
		// for the money0 product.
		Assert.Equal("x30,000", Player.Text("Money4/txtSaleCount"));
		PlatformServices.Store.AnswerPaidForTest = true;
		player.Tap("Money4");
		Assert.Contains("store: money0 paid", Engine.Drain());
		Assert.Equal(1000 + (int)GameData.m_arrSaleMoney[4, 0], GameManager.instance.Coin);
	}

	[Fact]
	public void ItemsCostTheirCashAndGiveTheirBundleAndTakeNothingWithoutCash()
	{
		Player player = Shop(() => GameManager.instance.Cash = 40);
		player.Tap("Item");
		player.Tap("Item0");
		Assert.True(Shown("BUYITEM(Clone)"));
		Assert.Equal("35", Player.Text("BUYITEM(Clone)/Cash/txtCount"));
		player.Tap("BtnBuy");
		// Item0 costs 35 of the 40 cash and gives 10 bombs and 10 lives.
		Assert.Equal(5, GameManager.instance.Cash);
		Assert.Equal(new[] { 10, 10 }, new[] { GameManager.instance.ItemBomb, GameManager.instance.ItemLife });
		Assert.Equal("x 10", Player.Text("UnderBar/ItemBomb/txtCount"));

		// ArrItemCount is what a bundle holds; nothing in the scripts counts purchases per day.
		Buy(player, "Item7");
		Buy(player, "Item7");
		Assert.Equal(1, GameManager.instance.Cash);
		// Item7 costs 2 cash and gives 1 life, bought twice: cash 5 to 1, lives 10 to 12.
		Assert.Equal(12, GameManager.instance.ItemLife);

		player.Tap("Item6");
		Assert.Equal("NOT ENOUGH CASH", Player.Text("BUYITEM(Clone)/txtTitle"));
		player.Tap("BtnBuy");
		// Without the cash, BtnBuy takes nothing and switches to the money tab.
		Assert.Equal(1, GameManager.instance.Cash);
		Assert.Equal(10, GameManager.instance.ItemBomb);
		Assert.Equal("ControlMoney(Clone)", Panel());
	}

	[Fact]
	public void ExtrasAreBoughtForTheirPriceAndOwnedOnesAreNotOffered()
	{
		Player player = Shop(() => GameManager.instance.Cash = 1200);
		player.Tap("Extra");
		foreach(string name in new[] { "Power", "Speed", "Money", "Exp", "ReloadFree", "IronBullet", "InfinityBullet" }) Buy(player, name);
		// Four boosts at 5 cash each, then 150, 250 and 700 for the three one-time items: 1200 to
		// 60.
		Assert.Equal(1200 - 4 * 5 - 150 - 250 - 700, GameManager.instance.Cash);
		Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { GameManager.instance.ItemPowerUp, GameManager.instance.ItemSpeedUp, GameManager.instance.ItemDoubleCash, GameManager.instance.ItemDoubleExp });
		Assert.True(GameManager.instance.ItemReloadFree && GameManager.instance.ItemIronBullet && GameManager.instance.ItemInfinityBullet);
		Assert.Equal("EQUIP", Player.Text("InfinityBullet/txtCount"));
		Assert.Equal("1", Player.Text("Exp/txtCount"));

		player.Tap("IronBullet");
		// An owned one-time item opens no purchase popup.
		Assert.False(Shown("BUYITEM(Clone)"));
	}

	[Fact]
	public void FirstPurchaseBonusShowsOncePerRunUntilAStorePurchaseAndCloseReloadsTheShop()
	{
		// A fresh folder, so saves start empty and are shared by the three Shop runs below.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		Player player = Shop(null, false, folder);
		Assert.True(Shown("FIRSTPURCHASEBONUS(Clone)"));
		ShopManagerScript shop = GameObject.Find("Shop").GetComponent<ShopManagerScript>();
		// The shop script is disabled while the bonus popup is open.
		Assert.False(shop.enabled);
		player.Tap("Close");
		// Close reloads the Shop scene, and Unity's destroyed objects compare equal to null.
		Assert.True(shop == null);
		Assert.Equal("Shop", player.Level);
		Assert.False(Shown("FIRSTPURCHASEBONUS(Clone)"));
		player.Tap("BtnBack");
		player.Tap("BtnShop");
		// Within the same run the bonus does not open again.
		Assert.False(Shown("FIRSTPURCHASEBONUS(Clone)"));

		Shop(null, false, folder);
		Assert.True(Shown("FIRSTPURCHASEBONUS(Clone)"));
		PlatformServices.Store.AnswerPaidForTest = true;
		// A paid store purchase stops the bonus in later runs.
		PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH0);
		Shop(null, false, folder);
		Assert.False(Shown("FIRSTPURCHASEBONUS(Clone)"));
	}

	[Fact]
	public void FreeGoldAsksTheOfferWallAndCreditsAndShowsAReportedReward()
	{
		Player player = Shop();
		player.Tap("BtnFreeGp");
		Assert.Contains("offer wall: shown", Engine.Drain());
		Assert.Equal(1000, GameManager.instance.Coin);

		PlatformServices.OfferWall.RewardForTest(300);
		// One step lets the reported reward be credited and its popup open.
		player.Step(1);
		Assert.Equal(1300, GameManager.instance.Coin);
		Assert.True(Shown("FREEGOLD(Clone)"));
		Assert.Equal("x 300", Player.Text("FREEGOLD(Clone)/txtCash"));
		// The shop script is disabled while FREEGOLD is open and enabled again once it closes.
		Assert.False(GameObject.Find("Shop").GetComponent<ShopManagerScript>().enabled);
		player.Tap("Close");
		Assert.False(Shown("FREEGOLD(Clone)"));
		Assert.True(GameObject.Find("Shop").GetComponent<ShopManagerScript>().enabled);
	}
}
