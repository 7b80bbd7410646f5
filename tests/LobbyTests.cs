/*
 * Tests for the lobby scene, each built with Run.Lobby from a setup delegate and an optional save
 * folder. Passing the same folder again restores that save, which is how the option and sound
 * tests check state after a restart. The tests cover the top bar, navigation, the map drag,
 * quitting, mission markers, the daily bonus and its streak, the sale popup, options and sound,
 * daily quests, refilling lives, set selection, stacked popups and store credits. Each one reads
 * the GameManager singleton, the active scene roots and the engine log.
 */
using System;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// A null folder lets Run.Lobby choose one; passing a folder already used reloads what was
	/// saved there.
	/// </summary>
	static Player Lobby(Action setup = null, string folder = null) { return Run.Lobby(setup, folder); }

	/// <summary>
	/// Matches active root objects by their exact name, so popups need their "(Clone)" suffix.
	/// </summary>
	static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	static void BackToLobby(Player player)
	{
		GameManager.instance.NextScene("Lobby");
		// Steps twice after the scene change so the reloaded lobby has run before anything is
		// checked.
		player.Step(2);
	}

	[Fact]
	public void TopBarShowsTheSavedValuesAndFollowsThem()
	{
		Player player = Lobby(() => { GameManager.instance.Cash = 12; GameManager.instance.Coin = 345; GameManager.instance.Level = 4; GameManager.instance.Life = 3; });
		Assert.Equal("12", Player.Text("BtnMoney/txtCash"));
		Assert.Equal("345", Player.Text("BtnMoney/txtMoney"));
		Assert.Equal("LV.4", Player.Text("txLevel"));
		Assert.Equal("SET 1", Player.Text("Set/txtSet"));
		Assert.Equal("3", Player.Text("txTitle"));
		// With 3 lives, below the maximum of 5, the refill countdown shows as mm:ss.
		Assert.Matches("^[0-9]{2}:[0-9]{2}$", Player.Text("txtTime"));
		GameManager.instance.Cash = 20;
		GameManager.instance.Life = 5;
		player.Step(1);
		Assert.Equal("20", Player.Text("BtnMoney/txtCash"));
		// One step later the bar has picked up the new values, and full lives clear the timer
		// text.
		Assert.Equal("", Player.Text("txtTime"));
	}

	[Fact]
	public void NavigationLoadsTheScreensAsksTheLeaderboardDragsTheMapAndQuits()
	{
		Player player = Lobby();
		// Each button is paired with the scene it should load, and the test returns to the lobby
		// after each tap.
		foreach(string[] pair in new string[][] { new[] { "BtnShop", "Shop" }, new[] { "BtnCash", "Shop" }, new[] { "BtnMoney", "Shop" },
			new[] { "Weapon", "Upgrade" }, new[] { "Info", "Profile" }, new[] { "Achievement", "Profile" } })
		{
			player.Tap(pair[0]);
			Assert.Equal(pair[1], player.Level);
			BackToLobby(player);
		}
		player.Tap("Rank");
		Assert.Contains("leaderboard: shown", Engine.Drain());

		Transform lobby = GameObject.Find("Lobby").transform;
		player.Drag("Map", 50, 30);
		// The map moves opposite to the drag: a drag of (50, 30) puts the lobby at (-50, -30).
		Assert.Equal(new Vector3(-50, -30, 0), lobby.position);
		player.Drag("Map", 1000, -1000);
		// A much larger drag stops at the bounds, (-115, 80).
		Assert.Equal(new Vector3(-115, 80, 0), lobby.position);

		player.Key("Escape");
		// Escape opens a confirm dialog; the answer then decides whether the player quits.
		Assert.Contains("dialog: Quit / Want to Quit? [Quit] [No]", Engine.Drain());
		player.Answer("No");
		Assert.False(player.Quit);
		player.Key("Escape");
		player.Answer("Quit");
		Assert.True(player.Quit);
	}

	[Fact]
	public void MissionMarkersOpenTheMissionPopUpOrRefillWithoutLives()
	{
		Player player = Lobby(() => GameManager.instance.CompleteStage = 2);
		MissionScript[] arrMarker = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(MissionScript)), o => (MissionScript)o);
		// With CompleteStage at 2 there are three markers, for stages 0 to 2, and only the first
		// two are blue.
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(arrMarker, m => m.GetBlue()));
		Assert.Equal(new[] { 0, 1, 2 }, Array.ConvertAll(arrMarker, m => m.GetStage()));

		player.Tap("Mission");
		Assert.True(Shown("MISSION(Clone)"));
		Assert.False(GameObject.Find("Lobby").GetComponent<LobbyManagerScript>().enabled);
		// Stage index 2 is shown to the player as MISSION 3.
		Assert.Equal("MISSION 3", Player.Text("MISSION(Clone)/txtTitle"));
		Assert.StartsWith("You are standing in the desert.", Player.Text("MISSION(Clone)/txtDesc"));
		Assert.Equal("BATTLE 1", Player.Text("MISSION(Clone)/txtDifficult"));
		player.Tap("Accept");
		Assert.Equal("SelectWeapon", player.Level);

		BackToLobby(player);
		// With no lives left, the same tap opens the refill popup in place of the mission.
		GameManager.instance.Life = 0;
		player.Tap("Mission");
		Assert.True(Shown("REFILL(Clone)"));
		Assert.False(Shown("MISSION(Clone)"));
	}

	static Player DailyLobby(double daysAway, int count)
	{
		return Lobby(() =>
		{
			// Stores the last award day as DateTime.ToBinary text, the given number of days in the
			// past.
			GameManager.instance.DailyBonusLastDay = DateTime.Now.AddDays(-daysAway).ToBinary().ToString();
			GameManager.instance.DailyBonusCount = count;
		});
	}

	[Fact]
	public void DailyBonusGrowsTheStreakAndPaysTheDay()
	{
		Player player = DailyLobby(1.1, 2);
		Assert.True(Shown("DAILY(Clone)"));
		Assert.Equal(3, GameManager.instance.DailyBonusCount);
		// Award for the new streak of 3, read from index 2 of the coin table on top of the 1000
		// starting coins.
		Assert.Equal(1000 + GameData.DailyBonusCoin[2], GameManager.instance.Coin);
		player.Tap("Close");
		Assert.False(Shown("DAILY(Clone)"));
		BackToLobby(player);
		Assert.False(Shown("DAILY(Clone)"));
	}

	/// <summary>
	/// Cases: 3 days away resets a streak of 4 to 1 and pays; 1.5 days keeps a streak of 5 at 5 and
	/// pays; half a day changes nothing and pays nothing.
	/// </summary>
	[Theory]
	[InlineData(3.0, 4, 1, true)]
	[InlineData(1.5, 5, 5, true)]
	[InlineData(0.5, 2, 2, false)]
	public void DailyStreakRules(double daysAway, int count, int after, bool paid)
	{
		DailyLobby(daysAway, count);
		Assert.Equal(paid, Shown("DAILY(Clone)"));
		Assert.Equal(after, GameManager.instance.DailyBonusCount);
		Assert.Equal(1000 + (paid ? GameData.DailyBonusCoin[after - 1] : 0), GameManager.instance.Coin);
		// Only an award moves the day on; a visit under a day later keeps the gap growing.
		Assert.Equal(paid, DateTime.Now - DateTime.FromBinary(long.Parse(GameManager.instance.DailyBonusLastDay)) < TimeSpan.FromHours(1));
	}

	[Fact]
	public void SaleIsQueuedOncePerRunWhileItRuns()
	{
		// Turns on the sale flag and also makes a daily award due, so both popups are queued.
		Player player = Lobby(() => { PlayerPrefs.SetInt("REMOTE_SALE", 1); GameManager.instance.DailyBonusLastDay = DateTime.Now.AddDays(-1.1).ToBinary().ToString(); });
		Assert.True(Shown("SALE(Clone)"));
		player.Tap("OK");
		Assert.Equal("Shop", player.Level);
		// The daily award queued behind the sale is paid although its popup never opened.
		Assert.Equal(1000 + GameData.DailyBonusCoin[0], GameManager.instance.Coin);
		BackToLobby(player);
		Assert.False(Shown("SALE(Clone)"));

		// A new lobby does not show the sale again.
		Lobby();
		Assert.False(Shown("SALE(Clone)"));
	}

	[Fact]
	public void OptionsChangeAndStayAfterARestart()
	{
		// A fresh folder of its own, so the second Lobby call reloads only what this test saved.
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		Player player = Lobby(null, folder);
		player.Tap("Option");
		Assert.Equal("ON", Player.Text("BtnSound/txtOn"));
		player.Tap("BtnSound");
		player.Tap("BtnVibration");
		player.Tap("BtnNotification");
		// Vibration is tapped once (OFF) and notification twice, which brings it back ON.
		player.Tap("BtnNotification");
		Assert.Equal("OFF", Player.Text("BtnSound/txtOn"));
		player.Tap("Close");
		Assert.False(Shown("OPTION(Clone)"));

		player = Lobby(null, folder);
		player.Tap("Option");
		Assert.Equal(new[] { "OFF", "OFF", "ON" }, new[] { Player.Text("BtnSound/txtOn"), Player.Text("BtnVibration/txtOn"), Player.Text("BtnNotification/txtOn") });
	}

	[Fact]
	public void SoundOffSilencesTheGameAlsoAfterARestartAndOnBringsItBack()
	{
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		Player player = Lobby(null, folder);
		player.Tap("Option");
		player.Tap("BtnSound");
		Engine.Drain();
		player.Tap("Close");
		// With sound off, closing the popup logs no button sound.
		Assert.DoesNotContain("sound Button", Engine.Drain());

		// A restart on the same save starts at the title screen, and Play leads to the lobby while
		// staying silent.
		player = new Player(folder);
		player.Tap("Play");
		Assert.Equal("Lobby", player.Level);
		Assert.DoesNotContain("sound Title", Engine.Drain());
		player.Tap("Option");
		Assert.DoesNotContain("sound Button", Engine.Drain());
		player.Tap("BtnSound");
		player.Tap("Close");
		Assert.Contains("sound Button", Engine.Drain());
	}

	[Fact]
	public void DailyQuestPaysAReachedTaskOnceAndNotAnUnreachedOne()
	{
		// 60 kills today is past the 50 that task 0 asks for.
		Player player = Lobby(() => GameManager.instance.TodayTotalKill = 60);
		player.Tap("Quest");
		Assert.Equal("KILL 50 ZOMBIES", Player.Text("QUEST(Clone)/Board/QuestSlot(Clone)/txtTitle"));
		Assert.Equal("REWARD", Player.Text("BtnTask0/txtPercent"));
		Assert.Equal("0%", Player.Text("BtnTask1/txtPercent"));
		player.Tap("BtnTask0");
		// 1000 starting coins plus the 500 reward.
		Assert.Equal(1500, GameManager.instance.Coin);
		Assert.Equal("SUCCESS", Player.Text("BtnTask0/txtPercent"));
		Assert.True(Shown("BONUS(Clone)"));
		Assert.Equal("+500", Player.Text("BONUS(Clone)/Control/txtCount"));
		player.Tap("BtnTask0");
		player.Tap("BtnTask1");
		// Tapping the claimed task again, or the task that is not reached, pays nothing.
		Assert.Equal(1500, GameManager.instance.Coin);
		player.Wait(3);
		Assert.False(Shown("BONUS(Clone)"));
	}

	[Fact]
	public void RefillFillsTheLivesForCashAndTakesNothingWithout()
	{
		// 2 lives and 3 cash: refilling brings lives to 5 for 1 cash, and with full lives BtnLife
		// opens nothing.
		Player player = Lobby(() => { GameManager.instance.Life = 2; GameManager.instance.Cash = 3; });
		player.Tap("BtnLife");
		player.Tap("BtnRefill");
		Assert.Equal(5, GameManager.instance.Life);
		Assert.Equal(2, GameManager.instance.Cash);
		Assert.False(Shown("REFILL(Clone)"));
		player.Tap("BtnLife");
		Assert.False(Shown("REFILL(Clone)"));

		GameManager.instance.Life = 2;
		GameManager.instance.Cash = 0;
		player.Tap("BtnLife");
		player.Tap("BtnRefill");
		Assert.Equal(2, GameManager.instance.Life);
		Assert.Equal(0, GameManager.instance.Cash);
		// Without cash, Refill changes nothing and sends the player to the Shop.
		Assert.Equal("Shop", player.Level);
	}

	[Fact]
	public void SetSelectOpensTheCompletedSetsOnly()
	{
		// Three completed sets: sets 1 to 3 show their labels, set 4 shows none, and tapping it
		// does nothing.
		Player player = Lobby(() => PlayerPrefs.SetInt(GameData.NAME_COMPLETESET, 3));
		player.Tap("Set");
		Assert.Equal("SET 3", Player.Text("NORMALSET3/txtSet"));
		Assert.Equal("", Player.Text("NORMALSET4/txtSet"));
		player.Tap("Special");
		Assert.Contains("dialog: Update / Comming Soon [Ok]", Engine.Drain());
		player.Tap("NORMALSET4");
		Assert.True(Shown("SETSELECT(Clone)"));
		player.Tap("NORMALSET2");
		// The dialog names the level-2 gun; once the level-3 gun is marked purchased, set 2 can be
		// chosen.
		Assert.Contains("dialog: Gun Purchase / " + GameManager.instance.GetGunLevelData(2).strViewName + " [Ok]", Engine.Drain());
		Assert.True(Shown("SETSELECT(Clone)"));
		GameManager.instance.GetGunLevelData(3).Purchase = true;
		player.Tap("NORMALSET2");
		Assert.False(Shown("SETSELECT(Clone)"));
		Assert.Equal("SET 2", Player.Text("Set/txtSet"));
	}

	[Fact]
	public void SetHintShowsOnceAfterANewSet()
	{
		Player player = Lobby(() => LobbyManagerScript.RESULTNEXTLEVEL = true);
		Assert.True(Shown("NOTI(Clone)"));
		Assert.Equal("SET SELECT", Player.Text("Lobby/Back/txtDesc"));
		player.Tap("Set");
		Assert.False(Shown("NOTI(Clone)"));
		Assert.True(Shown("SETSELECT(Clone)"));

		// With NOTI_SET stored as 0, the hint stays hidden even though the flag is set.
		Lobby(() => { PlayerPrefs.SetInt("NOTI_SET", 0); LobbyManagerScript.RESULTNEXTLEVEL = true; });
		Assert.False(Shown("NOTI(Clone)"));
	}

	[Fact]
	public void PopUpsPauseWhatIsUnderThemAndResumeItWhenTheyClose()
	{
		Lobby();
		LobbyManagerScript lobby = GameObject.Find("Lobby").GetComponent<LobbyManagerScript>();
		GameObject oRefill = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
		GameObject oOption = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.OPTION);
		Assert.False(lobby.enabled);
		Assert.False(oRefill.GetComponent<RefillScript>().enabled);
		// The second popup is placed away from the first and disables it, while the lobby stays
		// disabled under both.
		Assert.NotEqual(oRefill.transform.position, oOption.transform.position);
		PopUpManager.instance.DeletePopUP(oOption);
		Assert.True(oRefill.GetComponent<RefillScript>().enabled);
		Assert.False(lobby.enabled);
		PopUpManager.instance.DeletePopUP(oRefill);
		Assert.True(lobby.enabled);

		// With the lobby destroyed, creating and deleting a popup still runs through.
		UnityEngine.Object.DestroyImmediate(lobby.gameObject);
		PopUpManager.instance.DeletePopUP(PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.OPTION));
	}

	[Fact]
	public void TheStoreCreditsNothingUnpaid()
	{
		Lobby();
		PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH0);
		// An unpaid purchase credits no cash and does not count as a first purchase.
		Assert.Equal(0, GameManager.instance.Cash);
		Assert.False(PlatformManager.instance.FirstPurchase);

		PlatformServices.Store.AnswerPaidForTest = true;
		PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH0);
		Assert.Equal((int)GameData.m_arrCash[4, 0], GameManager.instance.Cash);
		Assert.True(PlatformManager.instance.FirstPurchase);
		PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY4);
		// The coin pack bought here leaves coins at the starting 1000.
		Assert.Equal(1000, GameManager.instance.Coin);
	}
}
