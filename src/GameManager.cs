using UnityEngine;
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// The game's manager: made on first use and kept across levels. Holds the player's saved state and the
/// game data, and changes scenes.
/// The player's state is kept in PlayerPrefs under the GameData.NAME_* keys (written at once, so it
/// survives a restart); a gun's level, ammo and overheat are kept by its GunData and saved by SaveGameData.
/// The game data is read from the XML files under Resources/Scripts/.
/// </summary>
public class GameManager : MonoBehaviour
{
	private static GameManager s_Instance;

	// A new player: the tutorial buys, upgrades, loads and equips gun 1 with these coins.
	private const int START_COIN = 1000;
	private const int START_CASH = 0;
	private const int START_LEVEL = 1;
	private const int START_ITEMSLOT = 1;

	// Saved state with no GameData key.
	private const string NAME_SELECTLEVEL = "SELECTLEVEL";
	private const string NAME_SETMODE = "SETMODE";

	private ArrayList m_arrGun = new ArrayList();//GunData
	private ArrayList m_arrLevel = new ArrayList();//LevelData
	private ArrayList m_arrStage = new ArrayList();//StageData
	private ArrayList m_arrZombie = new ArrayList();//ZombieInfo
	private ArrayList m_arrAchievement = new ArrayList();//AchievementData
	private DailyTaskData m_cTask = new DailyTaskData();

	// This run only.
	private int m_iMap;
	private int m_iStage;
	private int m_iColor;
	private int m_iFailedCount;
	private bool m_bOnDailyEvent;
	private bool m_bOnSaleEvent;
	private bool m_bOnFirstPurchaseEvent;
	private bool m_bCanBomb;
	private bool m_bCanBonusItem;
	private ArrayList m_arrOnItems = new ArrayList();//ITEM
	private RESULTDATA m_cResultData = new RESULTDATA();

	public static GameManager instance
	{
		get
		{
			if(null == s_Instance)
			{
				s_Instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			}
			if(null == s_Instance)
			{
				GameObject gameObject = new GameObject("GameManager");
				s_Instance = gameObject.AddComponent(typeof(GameManager)) as GameManager;
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		// The guns read their saved level through instance while they load.
		s_Instance = this;
		DontDestroyOnLoad(this);

		LoadGunScript();
		LoadLevelScript();
		LoadSetScript();
		LoadZombieScript();
		LoadAchievementScript();
		LoadTaskScript();
		AudioListener.volume = OptionSound ? 1 : 0;
	}

	void OnApplicationQuit()
	{
		SaveGameData();
	}

	public bool Test()
	{
		return false;
	}

	#region Scene
	public void NextScene(string strScene)
	{
		SaveGameData();
		Application.LoadLevel(strScene);
	}

	public void NextAsyncScene(string strScene)
	{
		SaveGameData();
		Application.LoadLevelAsync(strScene);
	}
	#endregion

	#region Save
	/// <summary>
	/// Saves every gun's level, overheat and ammo (the rest of the state is written as it changes).
	/// </summary>
	public void SaveGameData()
	{
		foreach(GunData gData in m_arrGun)
		{
			gData.SaveLevel();
			gData.SaveTotalBullet();
		}
		PlayerPrefs.Save();
	}

	public int LoadEncrypteInt(string strKey, int iDefault)
	{
		return EncryptedPlayerPrefs.GetInt(strKey, iDefault);
	}

	public void SaveEncrypteInt(string strKey, int iValue)
	{
		EncryptedPlayerPrefs.SetInt(strKey, iValue);
	}

	private bool LoadBool(string strKey, bool bDefault)
	{
		return 1 == PlayerPrefs.GetInt(strKey, bDefault ? 1 : 0);
	}

	private void SaveBool(string strKey, bool bValue)
	{
		PlayerPrefs.SetInt(strKey, bValue ? 1 : 0);
	}
	#endregion

	#region Player
	public int Coin { get { return LoadEncrypteInt(GameData.NAME_COIN, START_COIN); } set { SaveEncrypteInt(GameData.NAME_COIN, value); } }
	public int Cash { get { return LoadEncrypteInt(GameData.NAME_CASH, START_CASH); } set { SaveEncrypteInt(GameData.NAME_CASH, value); } }
	public int Level { get { return PlayerPrefs.GetInt(GameData.NAME_LEVEL, START_LEVEL); } set { PlayerPrefs.SetInt(GameData.NAME_LEVEL, value); } }
	public int Exp { get { return PlayerPrefs.GetInt(GameData.NAME_EXP, 0); } set { PlayerPrefs.SetInt(GameData.NAME_EXP, value); } }
	public LevelData CurLevelData { get { return GetLevelData(Level); } }
	public float Sensitivity
	{
		get { return PlayerPrefs.GetFloat(GameData.NAME_SENSITIVITY, (GameData.MIN_SENSITIVITY + GameData.MAX_SENSITIVITY) / 2); }
		set { PlayerPrefs.SetFloat(GameData.NAME_SENSITIVITY, value); }
	}
	public bool CompletTutorial { get { return LoadBool(GameData.NAME_COMPLETETUTORIAL, false); } set { SaveBool(GameData.NAME_COMPLETETUTORIAL, value); } }
	public float SteamPack { get { return PlayerPrefs.GetFloat(GameData.NAME_STEAMPACK, 0); } set { PlayerPrefs.SetFloat(GameData.NAME_STEAMPACK, value); } }

	/// <summary>
	/// Lives: one comes back every LIFE_TIME minutes from LifeTime on, up to MAXLIFE.
	/// </summary>
	public int Life
	{
		get
		{
			int iLife = PlayerPrefs.GetInt(GameData.NAME_LIFE, GameData.MAXLIFE);
			while(GameData.MAXLIFE > iLife && DateTime.Now >= LifeTime)
			{
				iLife++;
				PlayerPrefs.SetInt(GameData.NAME_LIFE, iLife);
				LifeTime = LifeTime.AddMinutes(GameData.LIFE_TIME);
			}
			return iLife;
		}
		set { PlayerPrefs.SetInt(GameData.NAME_LIFE, value); }
	}

	/// <summary>
	/// When the next life comes back; with none saved, a whole LIFE_TIME from now.
	/// </summary>
	public DateTime LifeTime
	{
		get { return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(GameData.NAME_LIFETIME, DateTime.Now.AddMinutes(GameData.LIFE_TIME).ToBinary().ToString()))); }
		set { PlayerPrefs.SetString(GameData.NAME_LIFETIME, value.ToBinary().ToString()); }
	}

	/// <summary>
	/// The countdown to the next life (mm:ss); empty while the lives are full.
	/// </summary>
	public string ViewLifeTime
	{
		get
		{
			if(GameData.MAXLIFE <= Life)
				return string.Empty;
			TimeSpan tSpan = LifeTime - DateTime.Now;
			return string.Format("{0:00}:{1:00}", (int)tSpan.TotalMinutes, tSpan.Seconds);
		}
	}
	#endregion

	#region Option
	public bool OptionSound { get { return LoadBool(GameData.OPTION_SOUND, true); } set { SaveBool(GameData.OPTION_SOUND, value); AudioListener.volume = value ? 1 : 0; } }
	public bool OptionVibration { get { return LoadBool(GameData.OPTION_VIBRATION, true); } set { SaveBool(GameData.OPTION_VIBRATION, value); } }
	public bool OptionNotification { get { return LoadBool(GameData.OPTION_NOTIFICATION, true); } set { SaveBool(GameData.OPTION_NOTIFICATION, value); } }
	#endregion

	#region Item
	public int ItemPowerUp { get { return PlayerPrefs.GetInt(GameData.NAME_POWERUP, 0); } set { PlayerPrefs.SetInt(GameData.NAME_POWERUP, value); } }
	public int ItemSpeedUp { get { return PlayerPrefs.GetInt(GameData.NAME_SPEEDUP, 0); } set { PlayerPrefs.SetInt(GameData.NAME_SPEEDUP, value); } }
	public int ItemDoubleCash { get { return PlayerPrefs.GetInt(GameData.NAME_DOUBLECASH, 0); } set { PlayerPrefs.SetInt(GameData.NAME_DOUBLECASH, value); } }
	public int ItemDoubleExp { get { return PlayerPrefs.GetInt(GameData.NAME_DOUBLEEXP, 0); } set { PlayerPrefs.SetInt(GameData.NAME_DOUBLEEXP, value); } }
	public int ItemBomb { get { return PlayerPrefs.GetInt(GameData.NAME_ITEMBOMB, 0); } set { PlayerPrefs.SetInt(GameData.NAME_ITEMBOMB, value); } }
	public int ItemLife { get { return PlayerPrefs.GetInt(GameData.NAME_ITEMLIFE, 0); } set { PlayerPrefs.SetInt(GameData.NAME_ITEMLIFE, value); } }
	public int ItemSlot { get { return PlayerPrefs.GetInt(GameData.NAME_ITEMSLOT, START_ITEMSLOT); } set { PlayerPrefs.SetInt(GameData.NAME_ITEMSLOT, value); } }
	public bool ItemReloadFree { get { return LoadBool(GameData.NAME_RELOADFREE, false); } set { SaveBool(GameData.NAME_RELOADFREE, value); } }
	public bool ItemIronBullet { get { return LoadBool(GameData.NAME_IRONBULLET, false); } set { SaveBool(GameData.NAME_IRONBULLET, value); } }
	public bool ItemInfinityBullet { get { return LoadBool(GameData.NAME_INFINITYBULLET, false); } set { SaveBool(GameData.NAME_INFINITYBULLET, value); } }

	/// <summary>
	/// The items taken into the next game (boxed ITEM).
	/// </summary>
	public ArrayList OnItems { get { return m_arrOnItems; } }
	#endregion

	#region Armor
	public int ArmorLevel { get { return PlayerPrefs.GetInt(GameData.NAME_ARMORLEVEL, 1); } set { PlayerPrefs.SetInt(GameData.NAME_ARMORLEVEL, value); } }
	public int Armor { get { return PlayerPrefs.GetInt(GameData.NAME_ARMORENERGY, ArmorMaxEnergy); } set { PlayerPrefs.SetInt(GameData.NAME_ARMORENERGY, value); } }
	public int ArmorMaxEnergy { get { return (int)(GameData.ARMORBASE + GameData.ARMORLEVELUP * (ArmorLevel - 1)); } }
	public int ArmorUpgradeCash { get { return GameData.ARMORLEVELUP_CASH * ArmorLevel; } }
	public int ArmorRepairCoin { get { return GameData.ARMORREFAIR_COIN; } }

	public bool CanRefairArmor()
	{
		return Armor < ArmorMaxEnergy;
	}
	#endregion

	#region Gun
	/// <summary>
	/// The guns in the slots: one slot, or two once the second is bought; 0 is an empty slot.
	/// </summary>
	public int[] SelectGun
	{
		get
		{
			string[] arrSlot = PlayerPrefs.GetString(GameData.NAME_GUNSLOT, "0").Split(',');
			return Array.ConvertAll(arrSlot, s => int.Parse(s, CultureInfo.InvariantCulture));
		}
		set { PlayerPrefs.SetString(GameData.NAME_GUNSLOT, string.Join(",", value)); }
	}

	public ArrayList GetGunAllData()
	{
		return m_arrGun;
	}

	public GunData GetGunData(int iGunId)
	{
		foreach(GunData gData in m_arrGun)
		{
			if(iGunId == gData.iId)
				return gData;
		}
		return null;
	}

	/// <summary>
	/// The gun unlocked at a player level.
	/// </summary>
	public GunData GetGunLevelData(int iLevel)
	{
		foreach(GunData gData in m_arrGun)
		{
			if(iLevel == gData.iLockLv)
				return gData;
		}
		return null;
	}

	/// <summary>
	/// The guns bought.
	/// </summary>
	public ArrayList CollectGun
	{
		get
		{
			ArrayList arrCollect = new ArrayList();
			foreach(GunData gData in m_arrGun)
			{
				if(gData.Purchase)
					arrCollect.Add(gData);
			}
			return arrCollect;
		}
	}

	public bool IsEquip(int iGunId)
	{
		foreach(int iGun in SelectGun)
		{
			if(iGunId == iGun)
				return true;
		}
		return false;
	}

	public void UnEquip(int iGunId)
	{
		int[] arrGun = SelectGun;
		for(int i = 0; i < arrGun.Length; ++i)
		{
			if(iGunId == arrGun[i])
				arrGun[i] = GameData.GUN_UNEQUIPNUM;
		}
		SelectGun = arrGun;
	}

	/// <summary>
	/// The game can switch guns when both slots hold one.
	/// </summary>
	public bool CanGunChange()
	{
		int[] arrGun = SelectGun;
		return GameData.MAXSLOT == arrGun.Length && 0 < arrGun[0] && 0 < arrGun[1];
	}

	/// <summary>
	/// At the start of a game: the guns in the slots take the stats of their level.
	/// </summary>
	public void SetGun()
	{
		foreach(int iGun in SelectGun)
		{
			if(0 < iGun)
				GetGunData(iGun).SetLevel();
		}
	}
	#endregion

	#region Stage
	/// <summary>
	/// The set chosen (1 to 20).
	/// </summary>
	public int SelectLevel { get { return PlayerPrefs.GetInt(NAME_SELECTLEVEL, 1); } set { PlayerPrefs.SetInt(NAME_SELECTLEVEL, value); } }
	public SETMODE Mode { get { return (SETMODE)PlayerPrefs.GetInt(NAME_SETMODE, (int)SETMODE.NORMAL); } set { PlayerPrefs.SetInt(NAME_SETMODE, (int)value); } }

	/// <summary>
	/// The set in progress: the sets before it are done, and its stages before CompleteStage.
	/// </summary>
	public int CompleteLevel { get { return PlayerPrefs.GetInt(GameData.NAME_COMPLETESET, 1); } private set { PlayerPrefs.SetInt(GameData.NAME_COMPLETESET, value); } }
	public int CompleteStage { get { return PlayerPrefs.GetInt(GameData.NAME_COMPLETESTAGE, 0); } set { PlayerPrefs.SetInt(GameData.NAME_COMPLETESTAGE, value); } }

	// The special and infinity sets are not out yet (their tabs only say Coming Soon): none is open.
	public int CompleteSpecialLevel { get { return 0; } }
	public int CompleteInfinityLevel { get { return 0; } }

	/// <summary>
	/// After a stage of the set in progress is cleared: once all its stages are, the next set opens (up
	/// to MAXCOMPLETELEVEL). True when it opened.
	/// </summary>
	public bool CheckNextLevel()
	{
		if(ArrLevelMission(CompleteLevel).Count > CompleteStage)
			return false;
		if(GameData.MAXCOMPLETELEVEL <= CompleteLevel)
			return false;
		CompleteLevel++;
		CompleteStage = 0;
		return true;
	}

	/// <summary>
	/// The stages of a set (StageData), in order.
	/// </summary>
	public ArrayList ArrLevelMission(int iLevel)
	{
		ArrayList arrMission = new ArrayList();
		foreach(StageData data in m_arrStage)
		{
			if(iLevel == data.iLevel)
				arrMission.Add(data);
		}
		return arrMission;
	}

	public LevelData GetLevelData(int iLevel)
	{
		foreach(LevelData data in m_arrLevel)
		{
			if(iLevel == data.iId)
				return data;
		}
		return null;
	}

	public ZombieInfo GetZombieData(int iId)
	{
		foreach(ZombieInfo zInfo in m_arrZombie)
		{
			if(iId == zInfo.id)
				return zInfo;
		}
		return null;
	}

	// The mission chosen in the Lobby.
	public int Map { get { return m_iMap; } set { m_iMap = value; } }
	public int Stage { get { return m_iStage; } set { m_iStage = value; } }
	public int Color { get { return m_iColor; } set { m_iColor = value; } }
	public int FailedCount { get { return m_iFailedCount; } set { m_iFailedCount = value; } }

	public RESULTDATA ResultData { get { return m_cResultData; } }

	// The bomb box and the item box can each come once a game.
	public bool CanBomb { get { return m_bCanBomb; } set { m_bCanBomb = value; } }
	public bool CanBonusItem { get { return m_bCanBonusItem; } set { m_bCanBonusItem = value; } }

	public void SetCanIngameItem()
	{
		CanBomb = true;
		CanBonusItem = true;
	}
	#endregion

	#region Statistics
	public int TotalKill { get { return PlayerPrefs.GetInt(GameData.NAME_TOTALKILL, 0); } set { PlayerPrefs.SetInt(GameData.NAME_TOTALKILL, value); } }
	public int TotalHeadShot { get { return PlayerPrefs.GetInt(GameData.NAME_TOTALHEADSHOT, 0); } set { PlayerPrefs.SetInt(GameData.NAME_TOTALHEADSHOT, value); } }
	public int TotalMissions { get { return PlayerPrefs.GetInt(GameData.NAME_TOTALMISSION, 0); } set { PlayerPrefs.SetInt(GameData.NAME_TOTALMISSION, value); } }

	public int TodayTotalKill { get { CheckToday(); return PlayerPrefs.GetInt(GameData.NAME_TODAYTOTALKILL, 0); } set { CheckToday(); PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALKILL, value); } }
	public int TodayTotalHeadShot { get { CheckToday(); return PlayerPrefs.GetInt(GameData.NAME_TODAYTOTALHEADSHOT, 0); } set { CheckToday(); PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALHEADSHOT, value); } }
	public int TodayTotalMission { get { CheckToday(); return PlayerPrefs.GetInt(GameData.NAME_TODAYTOTALMISSION, 0); } set { CheckToday(); PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALMISSION, value); } }

	/// <summary>
	/// On a new day today's statistics start again from 0, and so do the daily tasks.
	/// </summary>
	private void CheckToday()
	{
		string strToday = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		if(strToday == PlayerPrefs.GetString(GameData.NAME_MISSIONDAY, string.Empty))
			return;
		PlayerPrefs.SetString(GameData.NAME_MISSIONDAY, strToday);
		PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALKILL, 0);
		PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALHEADSHOT, 0);
		PlayerPrefs.SetInt(GameData.NAME_TODAYTOTALMISSION, 0);
		foreach(TaskData task in m_cTask.arrTask)
			task.Success = false;
	}

	public ArrayList GetAchievement()
	{
		return m_arrAchievement;
	}

	public bool CanAchievementSucces()
	{
		foreach(AchievementData aData in m_arrAchievement)
		{
			if(aData.CanSuccess())
				return true;
		}
		return false;
	}

	public DailyTaskData GetTask()
	{
		CheckToday();
		return m_cTask;
	}
	#endregion

	#region Daily
	public int DailyBonusCount { get { return PlayerPrefs.GetInt(GameData.NAME_DAILYBONUSCOUNT, 0); } set { PlayerPrefs.SetInt(GameData.NAME_DAILYBONUSCOUNT, value); } }
	public int DailyBonusTodayCount { get { return PlayerPrefs.GetInt(GameData.NAME_DAILYBONUSTODAYCOUNT, 0); } set { PlayerPrefs.SetInt(GameData.NAME_DAILYBONUSTODAYCOUNT, value); } }
	/// <summary>
	/// The last awarded visit, as DateTime.ToBinary digits; a new player's is the first visit, kept on first read.
	/// </summary>
	public string DailyBonusLastDay
	{
		get
		{
			if(!PlayerPrefs.HasKey(GameData.NAME_DAILYBONUS_LASTDAY)) DailyBonusLastDay = DateTime.Now.ToBinary().ToString();
			return PlayerPrefs.GetString(GameData.NAME_DAILYBONUS_LASTDAY);
		}
		set { PlayerPrefs.SetString(GameData.NAME_DAILYBONUS_LASTDAY, value); }
	}

	// Once a run.
	public bool OnDailyEvent { get { return m_bOnDailyEvent; } set { m_bOnDailyEvent = value; } }
	public bool OnSaleEvent { get { return m_bOnSaleEvent; } set { m_bOnSaleEvent = value; } }
	public bool OnFirstPurchaseEvent { get { return m_bOnFirstPurchaseEvent; } set { m_bOnFirstPurchaseEvent = value; } }
	#endregion

	#region View
	/// <summary>
	/// Shows or hides what is drawn under an object; the object stays active and keeps getting messages.
	/// </summary>
	public void SetView(GameObject oObject, bool bView)
	{
		// BossHeliScript has no health bar and hides it all the same.
		if(null == oObject)
			return;
		foreach(Renderer render in oObject.GetComponentsInChildren<Renderer>(true))
			render.enabled = bView;
		foreach(Sprite sprite in oObject.GetComponentsInChildren<Sprite>(true))
			sprite.enabled = bView;
	}

	/// <summary>
	/// Tints what is drawn under an object.
	/// </summary>
	public void SetColor(GameObject oObject, Color color)
	{
		foreach(Renderer render in oObject.GetComponentsInChildren<Renderer>(true))
			render.material.color = color;
	}

	/// <summary>
	/// 1800000 gives "1,800,000".
	/// </summary>
	public string CommaCount(int iCount)
	{
		return iCount.ToString("#,##0", CultureInfo.InvariantCulture);
	}
	#endregion

	#region Script
	private static TinyXmlReader OpenScript(string strScript)
	{
		TextAsset txtAsset = (TextAsset)Resources.Load("Scripts/" + strScript);
		return new TinyXmlReader(txtAsset.text);
	}

	private static int ToInt(string strValue)
	{
		return int.Parse(strValue, CultureInfo.InvariantCulture);
	}

	private static float ToFloat(string strValue)
	{
		return float.Parse(strValue, CultureInfo.InvariantCulture);
	}

	private static int[] ToIntArray(string strValue)
	{
		return Array.ConvertAll(strValue.Split(','), s => ToInt(s));
	}

	private static float[] ToFloatArray(string strValue)
	{
		return Array.ConvertAll(strValue.Split(','), s => ToFloat(s));
	}

	void LoadGunScript()
	{
		TinyXmlReader readXmlData = OpenScript("Guns");
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Gun" && readXmlData.isOpeningTag)
			{
				GunData gData = new GunData();
				while(readXmlData.Read("Gun"))
				{
					if(!readXmlData.isOpeningTag)
						continue;
					string strValue = readXmlData.content;
					switch(readXmlData.tagName)
					{
					case "id": gData.iId = ToInt(strValue); break;
					case "name": gData.strName = strValue; break;
					case "viewname": gData.strViewName = strValue; break;
					case "locklv": gData.iLockLv = ToInt(strValue); break;
					case "speed": gData.arrSpeed = ToFloatArray(strValue); break;
					case "damage": gData.arrDamage = ToFloatArray(strValue); break;
					case "critical": gData.arrCritical = ToFloatArray(strValue); break;
					case "levelgp": gData.arrLevelGp = ToIntArray(strValue); break;
					case "maxlv": gData.MaxLv = ToInt(strValue); break;
					case "purchasegp": gData.PurchaseGp = ToInt(strValue); break;
					case "purchasecash": gData.PurchaseCash = ToInt(strValue); break;
					case "purchasebullet": gData.PurchaseBullet = ToInt(strValue); break;
					case "refairgp": gData.RefairGp = ToInt(strValue); break;
					case "catridge": gData.Catridge = ToInt(strValue); break;
					case "reload": gData.ReloadTime = ToFloat(strValue); break;
					case "overheat": gData.AddOverHeat = ToFloat(strValue); break;
					case "uiscale":
						float[] arrScale = ToFloatArray(strValue);
						gData.vUiScale = new Vector3(arrScale[0], arrScale[1], arrScale[2]);
						break;
					}
				}
				m_arrGun.Add(gData);
				gData.LoadLevel();
			}
		}
	}

	void LoadLevelScript()
	{
		TinyXmlReader readXmlData = OpenScript("Levels");
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Level" && readXmlData.isOpeningTag)
			{
				LevelData data = new LevelData();
				while(readXmlData.Read("Level"))
				{
					if(!readXmlData.isOpeningTag)
						continue;
					string strValue = readXmlData.content;
					switch(readXmlData.tagName)
					{
					case "id": data.iId = ToInt(strValue); break;
					case "score": data.iScore = ToInt(strValue); break;
					case "laststage": data.iLastStage = ToInt(strValue); break;
					case "reward":
						int[] arrReward = ToIntArray(strValue);
						data.iRewardCoin = arrReward[0];
						data.iRewardCash = arrReward[1];
						break;
					case "lvupbonus": data.arrLvUpBonus = ToIntArray(strValue); break;
					case "map":
						foreach(int iMap in ToIntArray(strValue))
							data.arrMap.Add(iMap);
						break;
					case "kill": data.arrKill = ToIntArray(strValue); break;
					case "time": data.arrTime = ToIntArray(strValue); break;
					}
				}
				m_arrLevel.Add(data);
			}
		}
	}

	void LoadSetScript()
	{
		TinyXmlReader readXmlData = OpenScript("Sets");
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Set" && readXmlData.isOpeningTag)
			{
				int iLevel = 0;
				int iId = 0;
				while(readXmlData.Read("Set"))
				{
					if(readXmlData.tagName == "id" && readXmlData.isOpeningTag)
						iLevel = ToInt(readXmlData.content);

					if(readXmlData.tagName == "Stage" && readXmlData.isOpeningTag)
					{
						StageData data = new StageData();
						data.iLevel = iLevel;
						data.iId = iId++;
						while(readXmlData.Read("Stage"))
						{
							if(!readXmlData.isOpeningTag)
								continue;
							string strValue = readXmlData.content;
							switch(readXmlData.tagName)
							{
							case "map": data.iMap = ToInt(strValue); break;
							case "pos": data.iPos = ToInt(strValue); break;
							case "color": data.iColor = ToInt(strValue); break;
							case "battle": data.iBattle = ToInt(strValue); break;
							}
						}
						m_arrStage.Add(data);
					}
				}
			}
		}
	}

	void LoadZombieScript()
	{
		TinyXmlReader readXmlData = OpenScript("Zombies");
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Zombie" && readXmlData.isOpeningTag)
			{
				ZombieInfo zInfo = new ZombieInfo();
				while(readXmlData.Read("Zombie"))
				{
					if(!readXmlData.isOpeningTag)
						continue;
					string strValue = readXmlData.content;
					switch(readXmlData.tagName)
					{
					case "id": zInfo.id = ToInt(strValue); break;
					case "type": zInfo.eType = (ZOMBIETYPE)ToInt(strValue); break;
					case "prefab": zInfo.strSelect = strValue; break;
					case "material": zInfo.SelectMaterial = ToInt(strValue); break;
					case "coin": zInfo.RewardCoin = ToInt(strValue); break;
					case "speed": zInfo.Speed = ToFloat(strValue); break;
					case "energy": zInfo.Energy = ToFloat(strValue); break;
					case "attack": zInfo.Attack = ToFloat(strValue); break;
					case "attacktime": zInfo.AttackTime = ToFloat(strValue); break;
					case "attackanitime": zInfo.AttackAniTime = ToFloat(strValue); break;
					case "ani":
						// default, hit, hit1, standup, attack, move, headshotdie, die
						string[] arrAni = strValue.Split(',');
						zInfo.strAniDefault = arrAni[0];
						zInfo.strAnihit = arrAni[1];
						zInfo.strAnihit1 = arrAni[2];
						zInfo.strAniStandUp = arrAni[3];
						zInfo.strAniAttack = arrAni[4];
						zInfo.strAniMove = arrAni[5];
						zInfo.strAniHeadShotDie = arrAni[6];
						zInfo.strAniDie = arrAni[7];
						break;
					}
				}
				m_arrZombie.Add(zInfo);
			}
		}
	}

	void LoadAchievementScript()
	{
		TinyXmlReader readXmlData = OpenScript("Achievements");
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Achievement" && readXmlData.isOpeningTag)
			{
				AchievementData aData = new AchievementData();
				while(readXmlData.Read("Achievement"))
				{
					if(!readXmlData.isOpeningTag)
						continue;
					string strValue = readXmlData.content;
					switch(readXmlData.tagName)
					{
					case "type": aData.eType = (AchivementType)ToInt(strValue); break;
					case "id": aData.iId = ToInt(strValue); break;
					case "title": aData.strTitle = strValue; break;
					case "count": aData.iCount = ToInt(strValue); break;
					case "coin": aData.iRewardCoin = ToInt(strValue); break;
					}
				}
				m_arrAchievement.Add(aData);
			}
		}
	}

	/// <summary>
	/// The daily tasks: the script holds MAX_DAILYTASK, each task's id its place (DailyQuestScript finds a
	/// task by its place in the name of its button).
	/// </summary>
	void LoadTaskScript()
	{
		TinyXmlReader readXmlData = OpenScript("Tasks");
		int iIndex = 0;
		while(readXmlData.Read())
		{
			if(readXmlData.tagName == "Task" && readXmlData.isOpeningTag)
			{
				TaskData tData = new TaskData();
				while(readXmlData.Read("Task"))
				{
					if(!readXmlData.isOpeningTag)
						continue;
					string strValue = readXmlData.content;
					switch(readXmlData.tagName)
					{
					case "type": tData.eType = (TaskType)ToInt(strValue); break;
					case "id": tData.iId = ToInt(strValue); break;
					case "title": tData.strTitle = strValue; break;
					case "count": tData.iCount = ToInt(strValue); break;
					case "coin": tData.iRewardCoin = ToInt(strValue); break;
					}
				}
				m_cTask.arrTask[iIndex++] = tData;
			}
		}
	}
	#endregion
}
