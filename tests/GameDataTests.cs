using System;
using System.IO;
using UnityEngine;
using Xunit;

public class GameDataTests
{
	[Fact]
	public void ProgressIsSavedAcrossARestartAndANewFolderIsANewPlayer()
	{
		string folder = Path.Combine(Path.GetTempPath(), "zombie-tests", Guid.NewGuid().ToString("N"));
		new Player(folder);
		GameManager gm = GameManager.instance;
		// A new player: coins for the tutorial's gun, full lives, level 1, one empty gun slot, no gun.
		Assert.Equal(1000, gm.Coin);
		Assert.Equal(0, gm.Cash);
		Assert.Equal(GameData.MAXLIFE, gm.Life);
		Assert.Equal("", gm.ViewLifeTime);
		Assert.Equal(1, gm.Level);
		Assert.Equal(new int[] { 0 }, gm.SelectGun);
		Assert.Empty(gm.CollectGun);

		gm.Coin = 1234;
		gm.Cash = 7;
		gm.Level = 3;
		gm.ItemBomb = 2;
		gm.ItemSlot = 2;
		gm.ItemInfinityBullet = true;
		gm.OptionSound = false;
		GunData gun = gm.GetGunData(1);
		gun.Purchase = true;
		gun.Lv = 2;
		gun.OverHeat = 70;
		gm.SelectGun = new int[] { 1, 0 };
		// Two lives lost, the next one due a minute ago: it is back, and the one after in 19 minutes.
		gm.Life = 3;
		gm.LifeTime = DateTime.Now.AddMinutes(-1);
		gm.NextScene("Lobby");

		new Player(folder);
		gm = GameManager.instance;
		Assert.Equal(1234, gm.Coin);
		Assert.Equal(7, gm.Cash);
		Assert.Equal(3, gm.Level);
		Assert.Equal(2, gm.ItemBomb);
		Assert.Equal(2, gm.ItemSlot);
		Assert.True(gm.ItemInfinityBullet);
		Assert.False(gm.OptionSound);
		gun = gm.GetGunData(1);
		Assert.True(gun.Purchase);
		Assert.Equal(2, gun.Lv);
		Assert.Equal(70f, gun.OverHeat);
		Assert.Equal(new int[] { 1, 0 }, gm.SelectGun);
		Assert.Single(gm.CollectGun);
		Assert.Equal(4, gm.Life);
		Assert.Matches("^1[89]:[0-5][0-9]$", gm.ViewLifeTime);
	}

	[Fact]
	public void GunsReloadLevelUpRepairAndArePurchasedByTheRules()
	{
		Run.NewPlayer();
		GameManager gm = GameManager.instance;
		// 20 guns, one unlocked at each level, with stats in range at every level.
		for(int iLevel = 1; iLevel <= 20; ++iLevel)
			Assert.Equal(iLevel, gm.GetGunLevelData(iLevel).iLockLv);
		Assert.Equal(20, gm.GetGunAllData().Count);
		foreach(GunData g in gm.GetGunAllData())
		{
			Assert.InRange(g.ReloadTime, GameData.MIN_RELOAD, GameData.MAX_RELOAD);
			for(g.Lv = 0; g.Lv < g.MaxLv; ++g.Lv)
			{
				g.SetLevel();
				Assert.InRange(g.Speed, GameData.MIN_RATE, GameData.MAX_RATE);
				Assert.InRange(g.Damage, GameData.MIN_DAMAGE, GameData.MAX_DAMAGE);
				Assert.InRange(g.Critical, GameData.MIN_CRITICAL, GameData.MAX_CRITICAL);
			}
		}

		GunData gun = gm.GetGunData(1);
		int iCatridge = gun.Catridge;
		// Reload: full from the reserve; a short reserve is added to what is loaded; none fails;
		// infinite ammo fills without the reserve.
		gun.Bullet = 5;
		gun.TotalBullet = 100;
		Assert.True(gun.Reload());
		Assert.Equal(iCatridge, gun.Bullet);
		Assert.Equal(100 - (iCatridge - 5), gun.TotalBullet);
		gun.Bullet = 5;
		gun.TotalBullet = 10;
		Assert.True(gun.Reload());
		Assert.Equal(15, gun.Bullet);
		Assert.Equal(0, gun.TotalBullet);
		gun.Bullet = 0;
		Assert.False(gun.Reload());
		gm.ItemInfinityBullet = true;
		Assert.True(gun.Reload());
		Assert.Equal(iCatridge, gun.Bullet);
		Assert.Equal(0, gun.TotalBullet);

		// Each level has its stats and its price; the top level is MaxLv - 1 and saving keeps it there.
		gun.Lv = 0;
		gun.SetLevel();
		float fDamage = gun.Damage;
		gun.Lv = 1;
		gun.SetLevel();
		Assert.True(gun.Damage > fDamage);
		Assert.Equal(gun.arrLevelGp[1], gun.LevelGp);
		Assert.False(gun.IsMaxLevel());
		gun.Lv = gun.MaxLv;
		gun.SaveLevel();
		Assert.Equal(gun.MaxLv - 1, gun.Lv);
		Assert.True(gun.IsMaxLevel());

		// The repair price follows the overheat.
		gun.OverHeat = 0;
		Assert.False(gun.CanRefair);
		Assert.Equal(OVERHEATSTATE.OVERHEAT_NONE, gun.OverHeatState);
		gun.OverHeat = 70;
		Assert.Equal(OVERHEATSTATE.OVERHEAT_ONE, gun.OverHeatState);
		gun.OverHeat = 150;
		Assert.Equal(OVERHEATSTATE.OVERHEAT_TWO, gun.OverHeatState);
		int iFullPrice = gun.RefairGp;
		gun.OverHeat = 50;
		Assert.True(gun.CanRefair);
		Assert.Equal(iFullPrice / 2, gun.RefairGp);

		// Bought once for good; a gun is for coins from its level on.
		Assert.False(gun.Purchase);
		gun.Purchase = true;
		gun.Purchase = false;
		Assert.True(gun.Purchase);
		GunData gun5 = gm.GetGunLevelData(5);
		Assert.False(gun5.CanPurchaseLv);
		gm.Level = 5;
		Assert.True(gun5.CanPurchaseLv);
	}

	[Fact]
	public void StagesStayValidAndAchievementsAndTasksAreClaimedOnce()
	{
		Run.NewPlayer();
		GameManager gm = GameManager.instance;
		// A stage keeps a map, stage and kill count the player's level allows, and replaces others.
		LevelData level = gm.CurLevelData;
		StageInfo info = new StageInfo(0, (int)level.arrMap[1], 1, 1, GAMEMODE.KILLCOUNT, level.arrKill[0], 0, 0, 0);
		Assert.Equal((int)level.arrMap[1], info.Map);
		Assert.Equal(1, info.Stage);
		Assert.Equal((float)level.arrKill[0], info.Content);
		info = new StageInfo(0, 99, level.iLastStage, 1, GAMEMODE.KILLCOUNT, level.arrKill[1] + 1, 0, 0, 0);
		Assert.True(level.arrMap.Contains(info.Map));
		Assert.InRange(info.Stage, 0, level.iLastStage - 1);
		Assert.InRange(info.Content, level.arrKill[0], level.arrKill[1]);
		Assert.Equal(level.iRewardCoin, info.RewardCoin);
		// A spawned zombie's copy gives the same reward as its kind.
		gm.SelectLevel = 2;
		ZombieInfo zombie = gm.GetZombieData(1);
		Assert.Equal(zombie.RewardCoin, zombie.CopyInfo().RewardCoin);

		// Clearing the last stage of the set in progress opens the next set at its first stage.
		Assert.Equal(1, gm.CompleteLevel);
		gm.CompleteStage = gm.ArrLevelMission(1).Count - 1;
		Assert.False(gm.CheckNextLevel());
		gm.CompleteStage++;
		Assert.True(gm.CheckNextLevel());
		Assert.Equal(2, gm.CompleteLevel);
		Assert.Equal(0, gm.CompleteStage);

		// An achievement can be claimed once its count is reached, and only once.
		AchievementData kill = (AchievementData)gm.GetAchievement()[0];
		Assert.Equal(AchivementType.KILL, kill.eType);
		gm.TotalKill = kill.iCount - 1;
		Assert.False(gm.CanAchievementSucces());
		gm.TotalKill = kill.iCount;
		Assert.True(kill.CanSuccess());
		Assert.True(gm.CanAchievementSucces());
		kill.Success = true;
		Assert.False(kill.CanSuccess());

		// So can a daily task, once a day: on a new day today's counts and the tasks start again.
		DailyTaskData task = gm.GetTask();
		TaskData mission = task.arrTask[2];
		Assert.Equal(TaskType.MISSION, mission.eType);
		Assert.False(task.CanSuccess());
		gm.TodayTotalMission = mission.iCount;
		Assert.True(task.CanSuccess());
		mission.Success = true;
		Assert.False(task.CanSuccess());
		PlayerPrefs.SetString(GameData.NAME_MISSIONDAY, "20000101");
		Assert.Equal(0, gm.TodayTotalMission);
		Assert.False(gm.GetTask().arrTask[2].Success);
	}
}
