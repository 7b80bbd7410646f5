/*
 * Drives the tutorial with the Player's taps, drags and waits, and after each action checks three
 * things: the level that is loaded, the static step in TutorialScript.m_eState, and the caption.
 * The first test walks a table of actions in order, because each step only follows the one before
 * it. It then checks what the final bomb tap ends, what the steps left in GameManager's data, and
 * that a restart on the same folder skips the tutorial. The second test checks that taps on other
 * buttons leave the step where it was.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using S = TutorialScript.TUTORIALSTATE;

public class TutorialTests
{
	static GameManager GM { get { return GameManager.instance; } }

	/// <summary>The tutorial's caption, or null while its step hides it.</summary>
	static string Caption() { return Player.Text("Back/txtDesc"); }

	/// <summary>
	/// Comparing one tuple makes a failure show the expected and actual level, step and caption
	/// side by side.
	/// </summary>
	static void Is(Player player, string level, S state, string caption)
	{
		Assert.Equal((level, state, caption), (player.Level, TutorialScript.m_eState, Caption()));
	}

	[Fact]
	public void ANewPlayerIsLedThroughTheTwentyOneStepsOnceAndNotAgainAfterARestart()
	{
		// The folder is kept so that the second Player at the end is a restart that reads what
		// this run saved.
		string folder = Path.Combine(Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		Player player = new Player(folder);
		// CompletTutorial is not set here (Run.Lobby sets it), so the tutorial starts in the
		// lobby.
		player.Tap("Play");
		Is(player, "Lobby", S.GO_WEAPON, "WELCOME TO LASTSTAND: ZOMBIE!! \n FIRST BUY WEAPON!");
		// Read before the walk so that the end can measure the sensitivity drag's change on its
		// own.
		float fSensitivity = GM.Sensitivity;
		// What the player does, then the level, the step it leads to and the step's caption (null: the step hides it).
		var walk = new (Action, string, S, string)[] {
			(() => player.Tap("Weapon"), "Upgrade", S.PURCHASEGUN, "PURCHASE GUN!"),
			(() => player.Tap("BtnAmmo"), "Upgrade", S.BUYGUN, null),
			(() => player.Tap("BtnBuy"), "Upgrade", S.UPGRADEGUN, "UPGRADE GUN!"),
			(() => player.Tap("BtnUpgrade"), "Upgrade", S.BUYGUNUPGRADE, null),
			(() => player.Tap("BtnBuy"), "Upgrade", S.PURCHASEBULLET, "PURCHASE BULLET!"),
			(() => player.Tap("BtnAmmo"), "Upgrade", S.EQUIPGUN, "EQUIP GUN!"),
			(() => player.Tap("BtnEquip"), "Upgrade", S.CHANGESLOT, null),
			(() => player.Tap("Change0"), "Upgrade", S.QUITSLOT, null),
			(() => player.Tap("Close"), "Upgrade", S.QUITUPGRADE, null),
			(() => player.Tap("BtnBack"), "Lobby", S.GO_MISSION, "START MISSION!"),
			(() => player.Tap("Mission"), "Lobby", S.GO_SELECTWEAPON, null),
			(() => player.Tap("Accept"), "SelectWeapon", S.GO_INGAME, null),
			(() => player.Tap("BtnPlay"), "Game", S.INGAME_MOVE, "MOVE TO AIM ZOMBIE"),
			(() => { player.Drag(null, 30, 10); player.Wait(2.5f); }, "Game", S.INGAME_FIRE, "FIRE BUTTON"),
			(() => player.Tap("Reload"), "Game", S.INGAME_FIRE, "FIRE BUTTON"),
			(() => { player.Tap("Fire"); player.Wait(1.5f); }, "Game", S.GO_SENSITIVITY, null),
			(() => player.Tap("Pause"), "Game", S.MOVE_SENSITIVITY, "DRAG TO CHANGE THE AIMING SENSITIVITY!"),
			(() => { player.Drag("Btn", 40, 0); player.Wait(1.5f); }, "Game", S.GO_RESUME, null),
			(() => player.Tap("BtnResume"), "Game", S.INGAME_BULLET, "BUY BULLET"),
			(() => player.Tap("Bullet"), "Game", S.INGAME_OVERHEAT, "GUN OVERHEAT"),
			(() => player.Wait(2.5f), "Game", S.INGAME_BOMB, "BOMB BUTTON"),
		};
		// Rows run in table order and each must leave the cursor shown. The Reload row expects
		// INGAME_FIRE again, so a reload does not pass the fire step.
		foreach(var (act, level, state, caption) in walk)
		{
			act();
			Is(player, level, state, caption);
			Assert.NotNull(Player.FindActive("Cursor(Clone)"));
		}
		Assert.DoesNotContain("PAUSE(Clone)", Player.ActiveRoots());
		// Draining first means the next Drain holds only what the bomb tap produced.
		Engine.Drain();
		player.Tap("Bomb");
		Assert.True(GM.CompletTutorial);
		Assert.Contains("analytics: tutorial complete", Engine.Drain());
		Assert.Null(Caption());
		Assert.Null(Player.FindActive("Cursor(Clone)"));
		Assert.DoesNotContain("TUTORIAL(Clone)", Player.ActiveRoots());
		// The battle goes on without it.
		Assert.True(Player.FindActive("Game").GetComponent<GameManagerScript>().enabled);
		// What the steps did: gun 1 bought, upgraded, loaded and in slot 0, stage 0 chosen, the aim quicker.
		GunData gun = GM.GetGunData(1);
		Assert.Equal((true, 1, 1, 0), (gun.Purchase, gun.Lv, GM.SelectGun[0], GM.Stage));
		// The 40-unit drag on the pause screen left sensitivity 1.8 higher, compared to three
		// decimals.
		Assert.Equal(fSensitivity + 1.8f, GM.Sensitivity, 3);

		// A new Player on the same folder stands for a restart; Play plus a one-second wait must
		// stay in the lobby with no tutorial.
		player = new Player(folder);
		player.Tap("Play");
		player.Wait(1);
		Assert.Equal("Lobby", player.Level);
		Assert.DoesNotContain("TUTORIAL(Clone)", Player.ActiveRoots());
	}

	[Fact]
	public void ATapOnAnythingButTheStepsButtonDoesNotMoveItOn()
	{
		// At GO_WEAPON only Weapon counts and Mission opens no pop-up; at PURCHASEGUN Upgrade and
		// Equip are ignored; at BUYGUN Cancel leaves the buy pop-up open and nothing bought.
		Player player = Run.NewPlayer();
		player.Tap("Play");
		player.Tap("Mission");
		player.Tap("Shop");
		Is(player, "Lobby", S.GO_WEAPON, "WELCOME TO LASTSTAND: ZOMBIE!! \n FIRST BUY WEAPON!");
		Assert.DoesNotContain("MISSION(Clone)", Player.ActiveRoots());
		player.Tap("Weapon");
		player.Tap("BtnUpgrade");
		player.Tap("BtnEquip");
		Is(player, "Upgrade", S.PURCHASEGUN, "PURCHASE GUN!");
		player.Tap("BtnAmmo");
		player.Tap("BtnCancel");
		Is(player, "Upgrade", S.BUYGUN, null);
		Assert.Contains("BUYITEM(Clone)", Player.ActiveRoots());
		Assert.False(GM.GetGunData(1).Purchase);
	}
}
