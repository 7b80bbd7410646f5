/*
 * Checks each enemy kind's special behaviour in battles built from a compact group string. Fight
 * turns that string into the stage XML that BattleTests.Battle writes, On waits for an enemy with
 * the wanted script to show, and Track with MaxStep measures speed as the largest distance moved
 * in one frame. Speeds are given per frame at 30 frames a second, so 3f / 30 means 3 a second.
 * Damage is called on the scripts directly to check the reaction to each hit, while the HUD armour
 * text, starting at 1000, shows what reached the player.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests
{
	static GameManager GM { get { return GameManager.instance; } }

	const GUNTYPE RIFE = GUNTYPE.RIFE;

	/// <summary>A battle on map 1 (type 0 kill, 1 time, 2 boss) of one enemy a group, "id:route:time[:boss data]", after
	/// the stage's own lines (warps); the player has armour enough to watch. loaded runs once the level is there.</summary>
	static Player Fight(int type, string groups, string stage = "", Action loaded = null)
	{
		// Each group is one enemy: "2:0:0" becomes Id 2, Count 1, Route 0 and Time 0,0, and a
		// fourth part adds a Boss element.
		string organ = string.Concat(groups.Split(' ').Select(g => g.Split(':')).Select(a => "<Zombie><Id>" + a[0] + "</Id><Count>1</Count><Route>" + a[1]
			+ "</Route><Time>" + a[2] + "," + a[2] + "</Time>" + (a.Length > 3 ? "<Boss>" + a[3] + "</Boss>" : "") + "</Zombie>"));
		// stage goes before the Organ element, so warp lines sit beside it in the Stage file.
		// Stage index 0 puts the battle on map 1.
		return BattleTests.Battle(0, () => GM.Armor = 1000, stage + "<Organ><Type>" + type + "</Type><Count>99</Count>" + organ + "</Organ>", loaded);
	}

	/// <summary>The enemy of that kind once it is on the field (shown).</summary>
	static T On<T>(Player player) where T : ZombieRagdollScript
	{
		// Bosses carry the BOSS tag, so both tags are searched. GetComponent<T> also matches
		// scripts derived from T, and an enemy counts only once the first renderer under it is
		// enabled.
		Func<T> find = () => GameObject.FindGameObjectsWithTag("ZOMBIE").Concat(GameObject.FindGameObjectsWithTag("BOSS")).Select(o => o.GetComponent<T>())
			.FirstOrDefault(s => s != null && s.GetComponentInChildren<Renderer>().enabled);
		Assert.True(BattleTests.WaitUntil(player, () => find() != null, 10));
		return find();
	}

	/// <summary>Where it stands over the next frames.</summary>
	static Vector3[] Track(Player player, Component c, int frames)
	{
		// Each entry is taken after that frame's step, so frames entries give frames − 1 steps to
		// compare.
		return Enumerable.Range(0, frames).Select(i => { player.Step(1); return c.transform.position; }).ToArray();
	}

	/// <summary>
	/// Needs at least two positions.
	/// </summary>
	static float MaxStep(Vector3[] arr) { return Enumerable.Range(1, arr.Length - 1).Max(i => Vector3.Distance(arr[i - 1], arr[i])); }

	static string Armor() { return Player.Text("txtArmor"); }

	static string Material(Component c) { return c.GetComponentInChildren<Renderer>().material.name; }

	[Fact]
	public void ArmourStopsBodyAndLegHitsUnlessIronBulletsOrFeverAndTheIronDragonYieldsOnlyToIronBullets()
	{
		// Kind 2 is the armoured enemy and kind 9 the iron dragon on route 3. Under fever the
		// armoured one takes a leg hit without leaving its walk, while the dragon keeps blocking
		// until iron bullets are on.
		Player player = Fight(1, "2:0:0 9:3:0");
		ZombieArmorScript armour = On<ZombieArmorScript>(player);
		ZombieIronDragonScript dragon = On<ZombieIronDragonScript>(player);
		Assert.Equal(new[] { DAMAGEREACTION.ARMOR, DAMAGEREACTION.ARMOR, DAMAGEREACTION.DAMAGE },
			new[] { DAMAGE.BODY, DAMAGE.LEG, DAMAGE.HEAD }.Select(d => armour.Damage(10, d, Vector3.zero, RIFE, false)));
		Assert.Equal(DAMAGEREACTION.ARMOR, dragon.Damage(10, DAMAGE.BODY, Vector3.zero, RIFE, false));
		GameData.FEVER = true;
		Assert.Equal(DAMAGEREACTION.DAMAGE, armour.Damage(10, DAMAGE.LEG, Vector3.zero, RIFE, false));
		Assert.Equal("walk", armour.GetComponentInChildren<Animation>().current);
		Assert.Equal(DAMAGEREACTION.ARMOR, dragon.Damage(10, DAMAGE.BODY, Vector3.zero, RIFE, false));
		GameData.FEVER = false;
		GM.ItemIronBullet = true;
		Assert.Equal(DAMAGEREACTION.DAMAGE, armour.Damage(10, DAMAGE.BODY, Vector3.zero, RIFE, false));
		Assert.Equal(DAMAGEREACTION.DAMAGE, dragon.Damage(10, DAMAGE.BODY, Vector3.zero, RIFE, false));
		Assert.Equal(DAMAGEREACTION.DIE, armour.Damage(100, DAMAGE.BODY, Vector3.zero, RIFE, false));
	}

	[Fact]
	public void FlyersFlyTheirRouteStopShortToAttackAndTheSkyWarpTurnsThemRed()
	{
		// SkySpeed at z 17 speeds up and reddens what passes. The flyer goes from 3 to 6 a second,
		// and the dragon, a second behind on the same route, moves 4 a second after it.
		Player player = Fight(1, "4:3:0 9:3:1", "<SkySpeed>0,4,17</SkySpeed>");
		ZombieFlyScript fly = On<ZombieFlyScript>(player);
		ZombieIronDragonScript dragon = On<ZombieIronDragonScript>(player);
		Assert.InRange(fly.transform.position.y, 4, 6);
		Assert.Equal(3f / 30, MaxStep(Track(player, fly, 10)), 3);
		Assert.True(BattleTests.WaitUntil(player, () => fly.transform.position.z < 15, 5));
		Assert.Equal(6f / 30, MaxStep(Track(player, fly, 10)), 3);
		Assert.All(fly.GetComponentInChildren<Renderer>().materials, m => Assert.Equal(Color.red, m.color));
		Assert.True(BattleTests.WaitUntil(player, () => dragon.transform.position.z < 15, 5));
		Assert.Equal(Color.red, dragon.GetComponentInChildren<Renderer>().material.color);
		Assert.Equal(4f / 30, MaxStep(Track(player, dragon, 10)), 3);

		Assert.True(BattleTests.WaitUntil(player, () => Armor() != "1000", 10));
		// The flyer stops 1.7 to 2.7 from the camera, keeps its fly animation while attacking, and
		// its hit takes 5 armour.
		Assert.InRange(Vector3.Distance(fly.transform.position, Camera.main.transform.position), 1.7f, 2.7f);
		Assert.Equal("fly", fly.GetComponentInChildren<Animation>().current);
		Assert.Equal("995", Armor());
	}

	[Fact]
	public void TheHopperMovesOnlyInTheAirTheSlowOneRunsOnceHitAndTheMonsterWalksOverHighGround()
	{
		// Kind 3 is the hopper and kind 8 the slow one on route 1; kind 6, the monster, and kind
		// 1, a plain walker, come a second later.
		Player player = Fight(1, "3:0:0 8:1:0 6:0:1 1:0:1", "", () =>
		{
			// A bridge too high to step onto from below; the monster looks for ground from high above.
			GameObject bridge = new GameObject("Bridge") { tag = "MAP" };
			bridge.AddComponent<BoxCollider>().size = new Vector3(8, 0.5f, 2);
			// The box's top is at 3.75 + 0.25 = 4, the height the monster must reach, while the
			// walker must stay at 0.
			bridge.transform.position = new Vector3(0, 3.75f, 12);
		});
		ZombieJumpScript hopper = On<ZombieJumpScript>(player);
		Vector3[] arr = Track(player, hopper, 60);
		// Every frame that changed its ground position has it off the ground, and some hop goes
		// above 1.5.
		Assert.All(Enumerable.Range(1, 59).Where(i => new Vector2(arr[i].x - arr[i - 1].x, arr[i].z - arr[i - 1].z).magnitude > 0), i => Assert.True(arr[i].y > 0));
		Assert.True(arr.Max(v => v.y) > 1.5f);

		ZombieSpeedChangeScript slow = On<ZombieSpeedChangeScript>(player);
		Assert.Equal(1f / 30, MaxStep(Track(player, slow, 5)), 3);
		slow.Damage(1, DAMAGE.BODY, Vector3.zero, RIFE, false);
		Assert.Equal("SpeedChange", Material(slow));
		player.Wait(0.5f);
		// It moves 1 a second until hit, then takes the SpeedChange material and, half a second
		// later, moves 2 a second.
		Assert.Equal(2f / 30, MaxStep(Track(player, slow, 5)), 3);

		ZombieMonsterScript monster = On<ZombieMonsterScript>(player);
		// Comparing GetType exactly leaves out the derived kinds, so this is the plain walker.
		ZombieRagdollScript walker = GameObject.FindGameObjectsWithTag("ZOMBIE").Select(o => o.GetComponent<ZombieRagdollScript>()).First(s => s.GetType() == typeof(ZombieRagdollScript) && s.GetComponentInChildren<Renderer>().enabled);
		float fMonster = 0, fWalker = 0;
		// Records the highest y each one reaches until the monster passes z 10; the wait's own
		// result is not asserted.
		BattleTests.WaitUntil(player, () => { fMonster = Mathf.Max(fMonster, monster.transform.position.y); fWalker = Mathf.Max(fWalker, walker.transform.position.y); return monster.transform.position.z < 10; }, 10);
		Assert.Equal(new[] { 4f, 0f }, new[] { fMonster, fWalker });
	}

	[Fact]
	public void TheThrowerStaysWhereItComesUpAndThrowsWhatHurtsUnlessShotDown()
	{
		Player player = Fight(1, "7:0:0");
		ZombieThrowScript thrower = On<ZombieThrowScript>(player);
		Vector3 v = thrower.transform.position;
		Assert.True(BattleTests.WaitUntil(player, () => Armor() != "1000", 5));
		// One throw takes 8 armour, and the thrower has not moved since it came up.
		Assert.Equal("992", Armor());
		Assert.Equal(v, thrower.transform.position);

		GameObject shot = null;
		Assert.True(BattleTests.WaitUntil(player, () => (shot = GameObject.FindGameObjectsWithTag("ENEMYSHOT").FirstOrDefault(s => s.transform.position.z < 12)) != null, 5));
		// Pausing the shot's tween holds it still while the view turns onto it. Once hit it is no
		// longer kinematic, so physics takes it, and a second later it is gone.
		iTween.Pause(shot);
		BattleTests.AimAt(player, shot.transform.position);
		player.Tap("Fire");
		Assert.False(shot.GetComponent<Rigidbody>().isKinematic);
		player.Wait(1);
		Assert.True(shot == null);

		// Killed as its next throw starts, it throws nothing more.
		Func<GameObject[]> shots = () => GameObject.FindGameObjectsWithTag("ENEMYSHOT");
		GameObject[] seen = shots();
		Assert.True(BattleTests.WaitUntil(player, () => shots().Except(seen).Any(), 5));
		// This Drain's result is dropped, so the wait below sees only lines that Drain gives
		// afterwards. bThrow latches once "sound Puck" is seen, and || then skips further Drain
		// calls.
		Engine.Drain();
		bool bThrow = false;
		Assert.True(BattleTests.WaitUntil(player, () => bThrow = bThrow || Engine.Drain().Contains("sound Puck"), 5));
		seen = shots();
		thrower.Damage(10000, DAMAGE.HEAD, Vector3.zero, RIFE, false);
		player.Wait(0.5f);
		// Killed at that point, the thrower must leave no new shot within half a second.
		Assert.Empty(shots().Except(seen));
	}

	[Fact]
	public void AHiddenEnemyYetToStartKeepsItsSlowStartUnderABombAndPaysNoHeadshot()
	{
		// Time 99 keeps it waiting unseen, so On would not find it and FindObjectOfType is used.
		// The bomb must not switch it to its fast material, and a head shot on it pays nothing.
		Player player = Fight(1, "8:0:99", "", () => GM.ItemBomb = 1);
		player.Wait(1);
		ZombieSpeedChangeScript slow = (ZombieSpeedChangeScript)UnityEngine.Object.FindObjectOfType(typeof(ZombieSpeedChangeScript));
		player.Tap("Bomb");
		Assert.NotEqual("SpeedChange", Material(slow));
		string money = Player.Text("txtMoney");
		BattleTests.AimAt(player, slow.transform.Find("Head").position);
		player.Tap("Fire");
		Assert.Equal(money, Player.Text("txtMoney"));
	}

	[Fact]
	public void ABombLeavesTheArmouredAndTheFlyingAsRagdollsAndTheSpiderGoesAtOnce()
	{
		Player player = Fight(1, "5:0:0 2:0:0 4:3:0", "", () => GM.ItemBomb = 1);
		GameObject[] arr = { On<ZombieSpiderScript>(player).gameObject, On<ZombieArmorScript>(player).gameObject, On<ZombieFlyScript>(player).gameObject };
		player.Tap("Bomb");
		// Spider, armoured and flyer: the bomb destroys the spider at once and the other two
		// within 1.5 seconds, and all three count as kills.
		Assert.Equal(new[] { true, false, false }, arr.Select(o => o == null));
		Assert.Equal(3, GM.ResultData.Kill);
		player.Wait(1.5f);
		Assert.All(arr, o => Assert.True(o == null));
	}

	[Fact]
	public void WarpsSpeedUpDoubleTheHealthOfAndMoveWhatPassesThem()
	{
		Player player = Fight(1, "1:0:0", "<Speed>0,0,16</Speed><DoubleEnergy>0,0,12</DoubleEnergy><Pos><Warp1>0,0,9.5</Warp1><rot1>0,0,0</rot1><Warp2>3,0,6</Warp2><rot2>0,0,0</rot2></Pos>");
		ZombieRagdollScript z = On<ZombieRagdollScript>(player);
		Assert.True(BattleTests.WaitUntil(player, () => z.transform.position.z < 14, 5));
		// Speed at z 16 raises it to 5 a second and turns it red.
		Assert.Equal(5f / 30, MaxStep(Track(player, z, 5)), 3);
		Assert.Equal(Color.red, z.GetComponentInChildren<Renderer>().material.color);
		Assert.True(BattleTests.WaitUntil(player, () => z.transform.position.z < 11, 5));
		Assert.Equal(Color.green, z.GetComponentInChildren<Renderer>().material.color);
		// DoubleEnergy at z 12 turns it green and doubles its 60 health, so 60 body damage leaves
		// half the bar.
		Assert.Equal(DAMAGEREACTION.DAMAGE, z.Damage(60, DAMAGE.BODY, Vector3.zero, RIFE, false));
		Assert.Equal(0.5f, z.transform.Find("GageBack/Gage").localScale.x, 3);
		Vector3[] arr = Track(player, z, 40);
		// Warp1 at z 9.5 moves it to (3, 0, 6), about 4.6 in one frame from (0, 0, 9.5). Hence the
		// largest step falls between 4 and 5 and x gets near 3.
		Assert.InRange(MaxStep(arr), 4, 5);
		Assert.InRange(arr.Max(v => v.x), 2, 4);
	}

	[Fact]
	public void TheBossIsHurtOnlyWhileItAttacksIsKnockedDownPastItsLimitAndItsDeathEndsTheMission()
	{
		// Twice the health (600) and knock-down damage (400), one and a half times the speed. A zombie waits in the
		// pool: a battle with none left queues its whole wave again, the boss with it.
		Player player = Fight(2, "11:4:0:2,1.5,1,1,200 1:0:999");
		ZombieBossScript boss = On<ZombieBossScript>(player);
		// At 1.5 times the speed it moves 3 a second. Hits before it attacks answer ARMOR; its
		// material shows when it attacks, and each attack takes 15 armour.
		Assert.Equal(3f / 30, MaxStep(Track(player, boss, 10)), 3);
		Assert.Equal(DAMAGEREACTION.ARMOR, boss.Damage(10, DAMAGE.HEAD, Vector3.zero, RIFE, false));
		Assert.Equal("BossNormal", Material(boss));
		Assert.True(BattleTests.WaitUntil(player, () => Material(boss) == "BossAttack", 10));
		Assert.True(BattleTests.WaitUntil(player, () => Armor() != "1000", 5));
		Assert.Equal(new[] { "985", "BossNormal" }, new[] { Armor(), Material(boss) });

		Assert.True(BattleTests.WaitUntil(player, () => Material(boss) == "BossAttack", 10));
		// 300 of 600 leaves half the bar. 150 more brings the damage dealt to 450, past the 400
		// limit, so it goes down, answers NONE, and still answers NONE while down.
		Assert.Equal(DAMAGEREACTION.DAMAGE, boss.Damage(300, DAMAGE.BODY, Vector3.zero, RIFE, false));
		Assert.Equal(0.5f, boss.transform.Find("GageBack/Gage").localScale.x, 3);
		Assert.Equal(DAMAGEREACTION.NONE, boss.Damage(150, DAMAGE.BODY, Vector3.zero, RIFE, false));
		Assert.Equal("BossNormal", Material(boss));
		Assert.Equal(DAMAGEREACTION.NONE, boss.Damage(10, DAMAGE.BODY, Vector3.zero, RIFE, false));

		Assert.True(BattleTests.WaitUntil(player, () => Material(boss) == "BossAttack", 15));
		// A 200 head hit during the next attack kills it. MissionComplete is shown only after a
		// delay of under 1.6 seconds.
		Assert.Equal(DAMAGEREACTION.DIE, boss.Damage(200, DAMAGE.HEAD, Vector3.zero, RIFE, false));
		Assert.False(BattleTests.Shown("MissionComplete(Clone)"));
		player.Wait(1.6f);
		Assert.True(BattleTests.Shown("MissionComplete(Clone)"));
		Assert.True(GM.ResultData.Complete);
	}

	[Fact]
	public void TheHelicopterTakesNoHarmWandersFarAndFires()
	{
		// Kind 1000 with its own boss data, moving 3 a second. Even a critical 10000 missile hit
		// answers NONE. Its fire takes 10 armour, and at that moment it is at y −2.5 and z 33.
		Player player = Fight(1, "1000:0:0:1,1.5,0,0,0");
		BossHeliScript heli = On<BossHeliScript>(player);
		Assert.Equal(3f / 30, MaxStep(Track(player, heli, 10)), 3);
		Assert.Equal(DAMAGEREACTION.NONE, heli.Damage(10000, DAMAGE.HEAD, Vector3.zero, GUNTYPE.MISSILE, true));
		Assert.True(BattleTests.WaitUntil(player, () => Armor() != "1000", 20));
		Assert.Equal("990", Armor());
		Assert.Equal(new[] { -2.5f, 33f }, new[] { heli.transform.position.y, heli.transform.position.z });
	}
}
