/*
 * Drives whole battles through the game's own input, one simulated frame at a time. Battle readies
 * GameManager and loads the Game level, optionally from a stage file the test writes. The tests
 * then tap, press, drag and wait through Player, and read back HUD texts, health bars and
 * GameManager results. WaitUntil counts 30 frames a second and caps every wait, so a state that
 * never comes fails its assertion instead of hanging. Started, Arrived, AimAt and Shot build on
 * one another to find, reach, aim at and measure zombies, and EnemyTests reuses Battle, WaitUntil,
 * AimAt and Shown.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static GameManager GM { get { return GameManager.instance; } }

	/// <summary>A player past the tutorial with gun 1 (200 rounds in reserve), in the battle of set 1's stage (as the
	/// Lobby sets it: stage 0 on map 1, 1 on map 3, 2 on map 5) or of a stage the test wrote.</summary>
	internal static Player Battle(int stage = 0, Action setup = null, string organs = null, Action loaded = null)
	{
		Player player = Run.NewPlayer();
		GM.CompletTutorial = true;
		GM.SelectGun = new int[] { 1 };
		GM.GetGunData(1).TotalBullet = 200;
		GM.SelectLevel = 1;
		GM.Stage = stage;
		// The map follows the stage index, so stage 2 gives map 5. A stage outside 0 to 2 throws
		// IndexOutOfRangeException here, and with a written stage the map still comes from this
		// line.
		GM.Map = new int[] { 1, 3, 5 }[stage];
		if(organs != null)
		{
			// The written file becomes level 0, stage 0, replacing any earlier one. organs is put
			// inside a single Stage element as it stands, so it must be well-formed XML such as
			// Organ elements.
			string file = Path.Combine(Resources.root, "Scripts/Stage/Level0/Stage0.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, "<Stage>" + organs + "</Stage>");
			GM.SelectLevel = 0;
			GM.Stage = 0;
		}
		// Everything set before NextScene is in place when the level loads, and setup runs last so
		// it can override these defaults. loaded runs after the first frame, once the level's
		// objects exist, and one more frame lets them react to it.
		if(setup != null) setup();
		GM.NextScene("Game");
		player.Step(1);
		if(loaded != null) loaded();
		player.Step(1);
		return player;
	}

	/// <summary>The zombies on the field: shown and not dying (a dying one's hit boxes are off).</summary>
	internal static GameObject[] Started()
	{
		// A zombie counts only while its skinned mesh is shown and its Body collider is on. This
		// leaves out zombies not yet spawned in and those dying, so the counts and bars read from
		// this list concern only zombies that can be hit.
		return GameObject.FindGameObjectsWithTag("ZOMBIE").Where(z => z.GetComponentInChildren<SkinnedMeshRenderer>().enabled && z.transform.Find("Body").collider.enabled).ToArray();
	}

	internal static bool WaitUntil(Player player, Func<bool> done, float seconds)
	{
		// Steps up to seconds × 30 frames and stops early once done holds, so 10 seconds allow 300
		// steps. done is asked once more after the loop, so the result reflects the last frame
		// stepped.
		for(int i = 0; i < seconds * 30 && !done(); ++i) player.Step(1);
		return done();
	}

	/// <summary>
	/// Distance in the ground plane from the camera with height ignored, so a zombie's own height
	/// does not count toward how near it is.
	/// </summary>
	static float Flat(GameObject z) { Vector3 v = z.transform.position - Camera.main.transform.position; return new Vector2(v.x, v.z).magnitude; }

	/// <summary>The first zombie to have walked up to the player, once it stands.</summary>
	static GameObject Arrived(Player player)
	{
		// Waits up to 20 seconds for any zombie within 2.8 of the camera, then 10 more frames so
		// it comes to a stand before the nearest is picked.
		Assert.True(WaitUntil(player, () => Started().Any(z => Flat(z) < 2.8f), 20));
		player.Step(10);
		return Started().OrderBy(Flat).First();
	}

	/// <summary>Drags the view (short drags, as a thumb does) until the screen centre is on the point.</summary>
	internal static void AimAt(Player player, Vector3 point)
	{
		// The drag length for an angle is that angle in degrees divided by this factor.
		float fPerPixel = GM.Sensitivity * Engine.FrameTime;
		for(int i = 0; i < 15; ++i)
		{
			Transform cam = Camera.main.transform;
			Vector3 v = Quaternion.Inverse(cam.rotation) * (point - cam.position);
			// With the target in camera space, yaw comes from its sideways and forward parts, and
			// pitch from its height over its ground distance, both in degrees.
			float fYaw = Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg, fPitch = Mathf.Atan2(v.y, new Vector2(v.x, v.z).magnitude) * Mathf.Rad2Deg;
			if(Mathf.Abs(fYaw) < 0.2f && Mathf.Abs(fPitch) < 0.2f) return;
			// Each drag is clamped to 40 either way, and at most 15 are made. If the factor were
			// 0.5, a 30 degree yaw would ask for 60 and get 40, turning 20 degrees and leaving 10
			// for the next pass. Being within 0.2 degrees on both axes ends the loop.
			player.Drag(null, Mathf.Clamp(fYaw / fPerPixel, -40, 40), Mathf.Clamp(fPitch / fPerPixel, -40, 40));
		}
	}

	/// <summary>
	/// The bar's x fill is the fraction of health left, so a zombie of 60 health hit for 10 reads
	/// 50/60.
	/// </summary>
	static float Gage(GameObject z) { return z.transform.Find("GageBack/Gage").localScale.x; }

	/// <summary>Fires one shot at the centre (once a reload is over) and tells how much of its health bar each zombie on the field lost.</summary>
	static float[] Shot(Player player)
	{
		// The shot is taken only once no reload text shows; the wait gives up after 3 seconds and
		// fails the test.
		Assert.True(WaitUntil(player, () => Player.Text("txtReload") == null, 3));
		GameObject[] arr = Started();
		// The bars and the zombie list are read before the tap, so a zombie coming into view
		// afterwards is not counted. Only zombies whose bar fell are returned, in the order
		// Started gave them.
		float[] arrBefore = arr.Select(Gage).ToArray();
		player.Tap("Fire");
		return arr.Select((z, i) => arrBefore[i] - Gage(z)).Where(f => f > 0).ToArray();
	}

	internal static bool Shown(string root) { return Player.ActiveRoots().Contains(root); }

	[Fact]
	public void TheBattleStartsFromWeaponSelectWithItsMapStageAndHud()
	{
		Player player = Run.NewPlayer();
		GM.CompletTutorial = true;
		GM.GetGunData(1).Purchase = true;
		GM.SelectGun = new int[] { 1 };
		GM.GetGunData(1).TotalBullet = 200;
		GM.DailyBonusCount = 1;
		foreach(string name in new[] { "Play", "Mission", "Accept", "BtnPlay" }) player.Tap(name);
		player.Wait(2.5f);
		Assert.Equal("Game", player.Level);
		Assert.True(Shown("Ground1(Clone)"));
		Assert.Equal(new Vector3(0, 1.2f, 0), Camera.main.transform.position);
		// The reserve of 180 is the 200 set less the 20 loaded into the magazine, and 0/8 is kills
		// out of 8. With DailyBonusCount at 1 the daily line reads CASH x2.
		Assert.Equal(new[] { "100", "50", "20", "/ 180", "0/8", "KILL", "CASH x2", "BATTLE 1/1", "x 0" }, new[] { "txtHeart", "txtArmor", "txtBullet", "txtTotalBullet", "txtZombie",
			"txtMission", "txtDaily", "txtAlert(Clone)", "txtMoney" }.Select(Player.Text));
		Assert.Equal("Gun01(Clone)", Player.FindActive("ControlGun").transform.GetChild(0).name);
	}

	[Fact]
	public void ZombiesSpawnWalkInAndAttackArmourThenHealthUntilTheMissionIsLost()
	{
		Player player = Battle(0, () => GM.Armor = 5);
		Assert.Empty(Started());
		Assert.True(WaitUntil(player, () => Started().Length > 0, 10));
		GameObject z = Started()[0];
		float fFar = Flat(z);
		// The zombie spawns 15 to 25 away and has walked in to under 3 by its first hit on health.
		// With 5 armour, the armour text already reads 0 when the heart first changes.
		Assert.InRange(fFar, 15, 25);
		Assert.True(WaitUntil(player, () => Player.Text("txtHeart") != "100", 25));
		Assert.True(Flat(z) < 3);
		Assert.Equal("0", Player.Text("txtArmor"));
		Assert.True(WaitUntil(player, () => Shown("MissionComplete(Clone)"), 30));
		Assert.False(GM.ResultData.Complete);
		// MissionComplete is shown first; the failure title is read 1.6 seconds later.
		player.Wait(1.6f);
		Assert.Equal("MISSION FAILED", Player.Text("Title"));
	}

	[Fact]
	public void AimedShotsHitTheHeadAndHoldingFireKillsWhatWalksIn()
	{
		// Enough armour to outlast the crowd: each shot knocks the nearest back, so the hits spread over it.
		Player player = Battle(0, () => GM.Armor = 1000);
		GunData gun = GM.GetGunData(1);
		gun.Critical = 0;
		GameObject z = Arrived(player);
		AimAt(player, z.transform.Find("Head").position);
		// A head hit takes 19.5 of 60 health. That is the gun's body damage of 13, seen in the
		// overheat test, times 1.5, and Critical at 0 keeps the figure exact.
		Assert.Equal(19.5f / 60, Assert.Single(Shot(player)), 3);
		Assert.Equal(new[] { "HEADSHOT +10Z", "x 10" }, new[] { Player.Text("Critical(Clone)"), Player.Text("txtMoney") });

		// Aims level straight ahead and holds fire until one kill. Money goes from the headshot's
		// 10 to 30, and a Bullet + TotalBullet sum below 199 means at least two of the 200 rounds
		// were spent.
		AimAt(player, Camera.main.transform.position + Vector3.forward);
		player.Press("Fire");
		Assert.True(WaitUntil(player, () => GM.ResultData.Kill == 1, 30));
		player.Release();
		Assert.Equal("1/8", Player.Text("txtZombie"));
		Assert.Equal("x 30", Player.Text("txtMoney"));
		Assert.True(gun.Bullet + gun.TotalBullet < 199);
	}

	[Fact]
	public void ReloadByButtonOrWhenEmptyAndBuyACartridge()
	{
		Player player = Battle(0, () => GM.Coin = 150);
		GunData gun = GM.GetGunData(1);
		player.Tap("Fire");
		player.Tap("Reload");
		Assert.Equal("RELOAD", Player.Text("txtReload"));
		player.Wait(2.1f);
		Assert.Null(Player.Text("txtReload"));
		// One round was fired from 20, so the reload takes one from the reserve: 180 becomes 179
		// and the magazine is full again.
		Assert.Equal(new[] { 20, 179 }, new[] { gun.Bullet, gun.TotalBullet });
		player.Press("Fire");
		Assert.True(WaitUntil(player, () => Player.Text("txtReload") == "RELOAD", 8));
		player.Release();
		// Holding fire empties the magazine, and the reload then starts by itself.
		Assert.Equal(0, gun.Bullet);
		player.Tap("Bullet");
		// A cartridge costs 100 and adds 20 to the reserve: 150 becomes 50 and 179 becomes 199.
		// The reload that follows moves 20 into the empty magazine, which brings the reserve back
		// to 179.
		Assert.Equal(new[] { 50, 199 }, new[] { GM.Coin, gun.TotalBullet });
		Assert.Equal("-100Z", Player.Text("txtBuy"));
		player.Wait(2.1f);
		Assert.Equal(new[] { 20, 179 }, new[] { gun.Bullet, gun.TotalBullet });
		player.Tap("Bullet");
		// With 50 left, the tap opens the buy screen instead.
		Assert.True(Shown("BUYITEM(Clone)"));
	}

	[Fact]
	public void ReloadFreeIronAndInfiniteBulletsActAsBought()
	{
		Player player = Battle(0, () => { GM.ItemReloadFree = true; GM.ItemIronBullet = true; });
		GunData gun = GM.GetGunData(1);
		// With free reloads no magazine count shows and the reserve text gives the whole 200. The
		// iron bullet icon is lit white while Power is not, and a reload fills the magazine at
		// once.
		Assert.Null(Player.Text("txtBullet"));
		Assert.Equal("200", Player.Text("txtTotalBullet"));
		Assert.Equal(Color.white, Player.FindActive("IronBullet").renderer.material.color);
		Assert.NotEqual(Color.white, Player.FindActive("Power").renderer.material.color);
		player.Tap("Fire");
		player.Tap("Reload");
		Assert.Equal(20, gun.Bullet);

		player = Battle(0, () => { GM.ItemInfinityBullet = true; GM.GetGunData(1).TotalBullet = 0; });
		gun = GM.GetGunData(1);
		// With infinite bullets and an empty reserve the magazine still shows 20 and Bullet opens
		// no shop. After 7 seconds of firing the reserve is above 0.
		Assert.Equal(new[] { "20", "/" }, new[] { Player.Text("txtBullet"), Player.Text("txtTotalBullet") });
		player.Tap("Bullet");
		Assert.False(Shown("BUYITEM(Clone)"));
		player.Press("Fire");
		player.Wait(7);
		player.Release();
		Assert.True(gun.TotalBullet > 0);
	}

	[Fact]
	public void OverheatRisesWithFiringColoursTheGaugeAndCutsDamageAndTheSecondGunSwapsIn()
	{
		Player player = Battle(0, () => { GM.GetGunData(1).OverHeat = 59.95f; GM.SelectGun = new int[] { 1, 2 }; GM.GetGunData(2).TotalBullet = 100; PlayerPrefs.SetInt("NOTI_INGAMEGUNCHANGE", 0); });
		Sprite gauge = Player.FindActive("OverHeatGage").GetComponent<Sprite>();
		Assert.Equal(Color.cyan, gauge.color);
		player.Tap("Fire");
		// Heat 59.95 plus 0.1 from one shot gives 60.05, which turns the gauge from cyan to
		// yellow. The gauge's x scale is the heat over 100, here 0.6005.
		Assert.Equal(60.05f, GM.GetGunData(1).OverHeat, 3);
		Assert.Equal(Color.yellow, gauge.color);
		Assert.Equal(0.6005f, gauge.transform.localScale.x, 3);

		player.Tap("Change");
		Assert.Equal("Gun02(Clone)", Player.FindActive("ControlGun").transform.GetChild(0).name);
		// Gun 2 loads 25 of its 100, leaving 75. The gauge follows the gun in hand, so it shows
		// gun 2's cyan, then red once gun 1 comes back at 80.05.
		Assert.Equal(new[] { "25", "/ 75", }, new[] { Player.Text("txtBullet"), Player.Text("txtTotalBullet") });
		Assert.Equal(Color.cyan, gauge.color);
		GM.GetGunData(1).OverHeat = 80.05f;
		player.Tap("Change");
		Assert.Equal(Color.red, gauge.color);

		GM.GetGunData(1).Critical = 0;
		GameObject z = Arrived(player);
		AimAt(player, z.transform.Find("Body").position);
		// At 80.05 heat a body hit deals 40 percent: 13 × 0.4 = 5.2 of 60 health.
		Assert.Equal(13 * 0.4f / 60, Assert.Single(Shot(player)), 3);
	}

	[Fact]
	public void BombHealthPackAndTheBoxesGiveTheirItems()
	{
		Player player = Battle(0, () => { GM.ItemBomb = 1; GM.ItemLife = 1; GM.Armor = 0; },
			"<Organ><Type>0</Type><Count>99</Count><Zombie><Id>1</Id><Count>3</Count><Route>0</Route><Time>0,2</Time></Zombie></Organ>");
		AimAt(player, Player.FindActive("ITEMBOX").transform.position);
		player.Tap("Fire");
		Assert.Null(Player.FindActive("ITEMBOX"));
		Assert.True(Shown("BONUS(Clone)"));

		Assert.True(WaitUntil(player, () => Player.Text("txtHeart") != "100", 20));
		GameObject[] arrStarted = Started();
		// The bomb destroys every zombie that was on the field (a destroyed Unity object compares
		// equal to null), counts each as a kill and uses the only bomb.
		player.Tap("Bomb");
		Assert.All(arrStarted, z => Assert.True(z == null));
		Assert.True(GM.ResultData.Kill >= arrStarted.Length);
		Assert.Equal("0", Player.Text("txtBomb"));
		player.Tap("Life");
		// The health pack puts the heart back to 100 and uses the only pack.
		Assert.Equal(new[] { "100", "0" }, new[] { Player.Text("txtHeart"), Player.Text("txtLife") });

		int iKill = GM.ResultData.Kill;
		Assert.True(WaitUntil(player, () => Started().Length > 0, 10));
		AimAt(player, Player.FindActive("BOMBBOX").transform.position);
		player.Tap("Fire");
		Assert.Null(Player.FindActive("BOMBBOX"));
		Assert.True(GM.ResultData.Kill > iKill);
		player.Tap("Bomb");
		// With no bombs left, the Bomb button opens the buy screen.
		Assert.True(Shown("BUYITEM(Clone)"));
	}

	[Fact]
	public void KillsFillTheSteamPackAndFeverBoostsForFiveSeconds()
	{
		Player player = Battle(0, () => { GM.SteamPack = 97; GM.ItemBomb = 1; PlayerPrefs.SetInt("NOTI_FEVER", 0); });
		Sprite icon = Player.FindActive("OnIcon").GetComponent<Sprite>();
		player.Tap("Steam");
		Assert.False(GameData.FEVER);
		Assert.True(WaitUntil(player, () => Started().Length > 0, 10));
		player.Tap("Bomb");
		// A Steam tap at 97 of 100 starts no fever. The bomb's kills fill the pack to exactly 100,
		// and the full icon is 90 high.
		Assert.Equal(100, GM.SteamPack);
		Assert.Equal(90, icon.height);
		// A round is spent first, so the reload during fever shows the magazine refilled at once.
		// Fever also raises the Ui audio pitch to 1.2.
		player.Tap("Fire");
		player.Tap("Steam");
		Assert.True(GameData.FEVER);
		Assert.Equal(1.2f, Player.FindActive("Ui").GetComponent<AudioSource>().pitch);
		player.Tap("Reload");
		Assert.Equal(20, GM.GetGunData(1).Bullet);
		player.Wait(5);
		Assert.False(GameData.FEVER);
		// Five seconds on, fever is over and both the pack and the icon are back to 0.
		Assert.Equal(new[] { 0f, 0f }, new[] { GM.SteamPack, icon.height });
	}

	[Fact]
	public void AKillMissionGoesToItsTimeBattleAndWinningShowsMissionCompleteThenTheResult()
	{
		Player player = Battle(2, () => GM.ItemBomb = 99);
		Assert.Equal("BATTLE 1/2", Player.Text("txtAlert(Clone)"));
		// Stage 2 has two battles: kills up to 8, then a 30 second time battle. Every frame with
		// zombies on the field drops a bomb, and one more frame lets the HUD change before it is
		// read.
		Assert.True(WaitUntil(player, () => { if(Started().Length > 0) player.Tap("Bomb"); return GM.ResultData.Kill >= 8; }, 40));
		player.Step(1);
		Assert.Equal(new[] { "LAST BATTLE", "TIME LEFT", "00:30" }, new[] { "txtBattle", "txtMission", "txtZombie" }.Select(Player.Text));
		Assert.True(WaitUntil(player, () => { if(Started().Length > 0) player.Tap("Bomb"); return Shown("MissionComplete(Clone)"); }, 40));
		player.Step(1);
		Assert.True(GM.ResultData.Complete);
		Assert.Equal("MISSION COMPLETE", Player.Text("Title"));
		// The result screen follows 3.1 seconds after the title.
		player.Wait(3.1f);
		Assert.True(Shown("RESULT(Clone)"));
	}

	[Fact]
	public void HeadHitsDoMoreDamageAndACriticalKillsOnlyAtFullHealth()
	{
		Player player = Battle(0, null, "<Organ><Type>0</Type><Count>9</Count><Zombie><Id>1</Id><Count>2</Count><Route>0</Route><Time>0,0</Time></Zombie></Organ>");
		Assert.True(WaitUntil(player, () => Started().Length == 2, 3));
		ZombieRagdollScript a = Started()[0].GetComponent<ZombieRagdollScript>(), b = Started()[1].GetComponent<ZombieRagdollScript>();
		// Health is 60. A 10 body hit leaves 50, and a flagged 10 leg hit leaves 40 and does not
		// kill, since health was not full. A 10 head hit takes 15 and leaves 25.
		Assert.Equal(DAMAGEREACTION.DAMAGE, a.Damage(10, DAMAGE.BODY, Vector3.zero, GUNTYPE.RIFE, false));
		Assert.Equal(50f / 60, Gage(a.gameObject), 3);
		a.Damage(10, DAMAGE.LEG, Vector3.zero, GUNTYPE.RIFE, true);
		Assert.Equal(40f / 60, Gage(a.gameObject), 3);
		a.Damage(10, DAMAGE.HEAD, Vector3.zero, GUNTYPE.RIFE, false);
		Assert.Equal(25f / 60, Gage(a.gameObject), 3);
		Assert.Equal(DAMAGEREACTION.DAMAGE, a.Damage(25, DAMAGE.BODY, Vector3.zero, GUNTYPE.RIFE, false));
		// A 25 body hit brings health to exactly 0 and still answers DAMAGE; only 0.1 more gives
		// DIE. The untouched b answers CRITICAL to a flagged 1 point leg hit.
		Assert.Equal(DAMAGEREACTION.DIE, a.Damage(0.1f, DAMAGE.BODY, Vector3.zero, GUNTYPE.RIFE, false));
		Assert.Equal(DAMAGEREACTION.CRITICAL, b.Damage(1, DAMAGE.LEG, Vector3.zero, GUNTYPE.RIFE, true));
	}
}
