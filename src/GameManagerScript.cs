/*
 * Runs one in-game stage. Start reads the stage and map XML from Resources into an ordered list of
 * battles, routes, scenery and zombie prefabs. It then binds the HUD, equips the selected gun and
 * starts a coroutine that pre-builds the current battle's zombies hidden. Each frame Update ends
 * fever, refreshes the HUD, checks the goal, releases the next timed zombie, reads input, drives
 * firing and reloading, fades the damage flash and applies warp zones. MissionComplete sets
 * m_bEnd, which freezes Update until Revival clears it. Coins, ammo, armor, items and the steam
 * pack live on the GameManager singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Damage, Pause and Revival are private and not called within this class, so they can only be
/// entered by message name; renaming any of them stops messages sent under the old name.
/// </summary>
public class GameManagerScript : MonoBehaviour {
	/// <summary>
	/// Signature shared by UpdateIphone and UpdateKeyBoard; SetInput stores one of them in
	/// UpdateInput, which Update calls every frame.
	/// </summary>
	delegate void ProcessInput();

	private GameObject m_oControl;
	private GameObject m_oCamera;
	private GameObject m_oUi;
	private Camera m_cUi;
	private GameObject m_oControlZombie;
	private GameObject m_oControlGunParent;
	private GameObject m_oControlGun;
	private GameObject m_oGage;
	private GameObject m_oArmorGage;
	private GameObject m_oOverHeatGage;
	private GameObject m_oCrossHair;
	public GameObject m_oShootBlood;
	private GameObject m_oBullet;
	private TextMesh m_tBullet;
	private TextMesh m_tTotalBullet;
	private TextMesh m_tBulletBuy;
	private TextMesh m_tReload;
	private TextMesh m_tReloadShadow;
	private TextMesh m_tItemBomb;
	private TextMesh m_tItemLife;
	private TextMesh m_tLife;
	private TextMesh m_tArmor;
	private TextMesh m_tDailyBonus;
	private TextMesh m_tMissionTitle;
	private TextMesh m_tGetCoin;
	private TextMesh m_tBattle;
	private GameObject m_oFire;
	private ParticleSystem m_pSmoke;
	private GameObject m_oDamage;
	public GameObject BOMB;
	private Sprite m_sSteamPack;
	private GameObject m_oSteamPack;
	private GameObject m_oCursor;
	private bool m_bWarp;
	private GameObject m_oSpeedWarp;
	private GameObject m_oSkySpeedWarp;
	private GameObject m_oEnegyWarp;
	private GameObject m_oDoubleEnegyWarp;
	/// <summary>
	/// Entry and exit markers of a position warp from the stage's Pos tag; zombies reaching index 0
	/// are sent m_vWarp, the offset from index 0 to index 1.
	/// </summary>
	private GameObject[] m_oPosWarp = new GameObject[2];
	private Vector3 m_vWarp = Vector3.zero;
	/// <summary>
	/// One BattleData per Organ element of the stage script, in file order; index 0 is the battle
	/// being played, and NextBattle removes it to advance.
	/// </summary>
	private ArrayList m_arrScriptZombieList = new ArrayList();
	/// <summary>
	/// Working copy of the current battle: UpdateZombie consumes its zombie list from the front,
	/// while fContent and Mode drive the goal and the HUD.
	/// </summary>
	private BattleData m_dBattleData = new BattleData();
	/// <summary>
	/// Hidden zombie objects built by SetZombie in the same order as m_dBattleData.arrZombieData;
	/// UpdateZombie removes index 0 from both together, so the two stay paired.
	/// </summary>
	private ArrayList m_arrZombiePool = new ArrayList();
	/// <summary>
	/// Zombie prefab per id, keyed by the id as a string, loaded once by LoadStageScript and cloned
	/// by SetZombie and CreateZombie.
	/// </summary>
	private Dictionary<string, GameObject> m_arrRefZombie = new Dictionary<string, GameObject>();
	private ArrayList m_arrRoutes = new ArrayList();
	private ArrayList m_arrMapObject = new ArrayList();
	/// <summary>
	/// World position of the bomb explosion, also passed as the hit point to every enemy a bomb
	/// damages.
	/// </summary>
	private Vector3 BombPos = new Vector3(0.0f, -3.488972f, 5.0f);
	/// <summary>
	/// Aim limits in degrees in Unity's 0 to 360 Euler range: left and up are floors above 180,
	/// right and down are caps below 180. LoadMapScript replaces them from the userlimit tag.
	/// </summary>
	private float m_fLtMax = 340.0f;
	private float m_fRtMax = 20.0f;
	private float m_fUpMax = 340.0f;
	private float m_fDnMax = 20.0f;
	/// <summary>
	/// Direction of the idle gun bob, +1 up or -1 down, flipped by UpdateGunWait at each end of its
	/// travel.
	/// </summary>
	private float m_fGunDir = 1.0f;
	/// <summary>
	/// Per-shot damage after the overheat penalty, set by SetOverHeat; RifeFire applies item and
	/// fever bonuses on top of it.
	/// </summary>
	private float m_fGunDamage = 1.0f;
	private bool m_bVibration = true;
	/// <summary>
	/// Overheat state last drawn on the gauge. It starts at MAX_OVERHEAT, which CheckOverHeat gives
	/// no colour, so the first gun whose state is any other value makes the gauge recolour.
	/// </summary>
	private OVERHEATSTATE m_eOverHeat = OVERHEATSTATE.MAX_OVERHEAT;
	private ArrayList m_arrMapColor = new ArrayList();
	private ProcessInput UpdateInput;
	private bool m_bGunReturn;
	private GunData m_gData;
	private bool m_bFire;
	/// <summary>
	/// Seconds since the last shot and since the last fire sound. A new trigger press sets both to
	/// 5, so the first shot comes at once for any fire interval under 5 seconds.
	/// </summary>
	private float m_fTimeReFire;
	private float m_fTimeReFireSound;
	/// <summary>
	/// Player health, GameData.ENERGY when full; armor held on GameManager absorbs damage before
	/// it.
	/// </summary>
	private float m_fEnergy;
	private float m_fMaxArmor;
	private float m_fReloadTime;
	private bool m_bReload;
	private Vector3 m_vPos;
	private bool m_bEnd;
	private bool m_bDamage;
	public bool bTest = false;
	public bool bTestDelete = false;
	/// <summary>
	/// Test values, applied in Start only when bTest is set and GameManager.instance.Test() is
	/// true.
	/// </summary>
	public int TESTMAP;
	public int TESTSTAGE;
	public int TESTLEVEL;
	public int TESTGUN;
	public int TESTGUNLV;
	public int TESTCOLOR;
	private bool m_bEmpty;
	/// <summary>
	/// Set once per battle when the goal is near, so the hurry-up pulse and sound start only once;
	/// NextBattle clears it.
	/// </summary>
	private bool m_bHurryUp;
	private TextMesh m_tViewZombie;
	private float m_fSensitivity;
	public GameObject GROUNDIMPACT;
	public GameObject MISSIONCOMPLETE;
	public GameObject CRITICAL;
	public GameObject BOMBBOX;
	public GameObject ITEMBOX;
	/// <summary>
	/// Item flags copied from GameManager by SetItem before SetObject, which lays out the ammo HUD
	/// from them.
	/// </summary>
	private bool m_bItemReloadFree;
	private bool m_bItemInfinityBullet;
	private bool m_bItemPowerUp;
	private bool m_bItemSpeedUp;
	private bool m_bItemIronBullet;
	/// <summary>
	/// Index into GameManager.SelectGun of the equipped gun, toggled between 0 and 1 by
	/// ChangeSlotGun.
	/// </summary>
	private int m_iSelectGun;
	/// <summary>
	/// Zero-based index of the current battle; the last battle is m_iTotalBattle - 1.
	/// </summary>
	private int m_iCurBattleCount;
	/// <summary>
	/// Kills in the current battle only; NextBattle resets it, while ResultData.Kill keeps the run
	/// total.
	/// </summary>
	private int m_iTotalKill;
	private float m_fTimeSurvival;
	private int m_iTotalBattle;
	/// <summary>
	/// True while SetZombie builds the pool. UpdateZombie does nothing meanwhile, so no zombie is
	/// released from a half-built pool and game time stands still.
	/// </summary>
	private bool m_bLoading;
	/// <summary>
	/// True during the pause between battles; Update then only reads input.
	/// </summary>
	private bool m_bNextBattle;
	/// <summary>
	/// Coins earned this run, shown on the HUD and stored as ResultData.RewardCoin when the mission
	/// ends.
	/// </summary>
	private int m_iGetCoin;
	/// <summary>
	/// Set when the steam pack first reaches 100 and cleared when StartFiver starts fever.
	/// </summary>
	private bool m_bMaxFever;
	private float m_fFeverTime;

	/// <summary>
	/// Set-up order matters. SetItem feeds SetObject's HUD layout. SetObject finds the camera whose
	/// position LoadMapScript adds to every route, and the gauges ChangeGun colours.
	/// LoadStageScript must fill the battle list before SetBattleData copies its first entry.
	/// </summary>
	void Start () {
		GameData.FEVER = false;
		
		PopUpManager.instance.DeleteAll ();
		PopUpManager.instance.SetBaseControl (gameObject);

		GameManager.instance.SetCanIngameItem ();

		if (GameManager.instance.Test () && bTestDelete) {
			PlayerPrefs.DeleteAll();
		}

		m_fSensitivity = GameManager.instance.Sensitivity;

		if (bTest && GameManager.instance.Test ()) {
			GameManager.instance.Map = TESTMAP;
			GameManager.instance.Stage = TESTSTAGE;
			GameManager.instance.SelectLevel = TESTLEVEL;
			GameManager.instance.Color = TESTCOLOR;
			GameManager.instance.SelectGun = new int[]{TESTGUN};
			GameManager.instance.CompletTutorial = true;

			GunData oTestGun = GameManager.instance.GetGunData(GameManager.instance.SelectGun[m_iSelectGun]);
			oTestGun.Lv = TESTGUNLV;
		}
		GameData.GAMETIME = 0.0f;

		GameManager.instance.ResultData.Init ();

		GameManager.instance.SetGun ();

		m_bVibration = GameManager.instance.OptionVibration;

		SetItem();
		SetObject ();
		SetInput ();
		LoadStageScript ();
		// ViewZombie runs before SetBattleData here, so its text is right only from the first
		// Update, which refreshes it every frame.
		ViewZombie ();
		ViewSteamPack();

		if(GameManager.instance.CompletTutorial) {
			// With the tutorial done the first battle banner shows at once; otherwise the tutorial
			// popup below opens instead.
			ViewBattle(false);
		}
	
		GunData gData = GameManager.instance.GetGunData (GameManager.instance.SelectGun[m_iSelectGun]);
		ChangeGun (gData);
		m_gData.Reload ();

		// Game time is zeroed again after set-up, and SetZombie zeroes it at the start and end of
		// loading, so spawn times count from when the pool is ready.
		GameData.GAMETIME = 0.0f;

		SetBattleData ();
		StartCoroutine (SetZombie());

		// Hides the reload prompt; with the reload-free item or fever active, SetReload instead
		// refills the magazine at once.
		SetReload (false);

		ViewOverHeat ();
		ViewGetCoin ();

		if(!GameManager.instance.CompletTutorial) {
			GameObject oPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.TUTORIAL);
			oPopUp.SendMessage("SetControl", gameObject);
			oPopUp.SendMessage("SetState", TutorialScript.m_eState);
		}
	}

	void SetItem() {
		m_bItemReloadFree = GameManager.instance.ItemReloadFree;
		m_bItemIronBullet = GameManager.instance.ItemIronBullet;
		m_bItemInfinityBullet = GameManager.instance.ItemInfinityBullet;
		m_bItemPowerUp = GameManager.instance.OnItems.Contains(ITEM.POWERUP);
		m_bItemSpeedUp = GameManager.instance.OnItems.Contains(ITEM.SPEEDUP);
		m_fMaxArmor = GameManager.instance.ArmorMaxEnergy;
	}

	void SetObject() {
		// Every lookup is by child name in the scene hierarchy; a renamed or missing child makes
		// FindChild return null and the following member access throw, stopping Start.
		m_oControl = transform.FindChild("Control").gameObject;
		m_oCamera = m_oControl.transform.FindChild("Camera").gameObject;
		m_oUi = transform.FindChild("Ui").gameObject;
		m_cUi = m_oUi.transform.FindChild ("Camera").GetComponent<Camera> ();
		m_oCrossHair = m_oUi.transform.FindChild("Cross").transform.FindChild("CrossHair").gameObject;
		m_oControlZombie = transform.FindChild("ControlZombie").gameObject;
		m_oControlGunParent = m_oCamera.transform.FindChild("ControlGun").gameObject;
		m_oDamage = m_oUi.transform.FindChild("Blood").gameObject;
		GameManager.instance.SetView (m_oDamage, false);
		m_tDailyBonus = m_oUi.transform.FindChild("txtDaily").GetComponent<TextMesh> ();
		m_tGetCoin = m_oUi.transform.FindChild("Money").transform.FindChild("txtMoney").GetComponent<TextMesh> ();

		m_oSteamPack = m_oUi.transform.FindChild ("Steam").gameObject;
		m_sSteamPack = m_oSteamPack.transform.FindChild ("OnIcon").GetComponent<Sprite> ();

		{
			GameObject oObj = m_oUi.transform.FindChild("Heart").gameObject;
			m_oGage = oObj.transform.FindChild("Gage").gameObject;
			m_tLife = oObj.transform.FindChild ("txtHeart").GetComponent<TextMesh> ();
			m_tBattle = m_oUi.transform.FindChild ("txtBattle").GetComponent<TextMesh> ();
		}
		{
			GameObject oObj = m_oUi.transform.FindChild("Armor").gameObject;
			m_oArmorGage = oObj.transform.FindChild("ArmorGage").gameObject;
			m_tArmor = oObj.transform.FindChild ("txtArmor").GetComponent<TextMesh> ();
			m_tViewZombie = m_oUi.transform.FindChild ("txtZombie").GetComponent<TextMesh> ();
		}
		{
			m_oBullet = m_oUi.transform.FindChild("Bullet").gameObject;
			m_tBullet = m_oBullet.transform.FindChild("txtBullet").GetComponent<TextMesh>();
			m_tTotalBullet = m_oBullet.transform.FindChild("txtTotalBullet").GetComponent<TextMesh>();
			m_tBulletBuy = m_oBullet.transform.FindChild("txtBuy").GetComponent<TextMesh>();
			m_oOverHeatGage = m_oBullet.transform.FindChild ("OverHeatGage").gameObject;
		}
		{
			GameObject oObj = m_oUi.transform.FindChild ("Item").gameObject;
			GameObject oIronBullet = oObj.transform.FindChild ("IronBullet").gameObject;
			GameObject oSpeed = oObj.transform.FindChild ("Speed").gameObject;
			GameObject oPower = oObj.transform.FindChild ("Power").gameObject;
			GameObject oInfinity = oObj.transform.FindChild ("InfinityBullet").gameObject;
			GameObject oBigInfinity = oObj.transform.FindChild ("BigInfinityBullet").gameObject;
			// Icons of items not owned are dimmed to black at 20% alpha rather than hidden.
			if (!m_bItemIronBullet) {
				GameManager.instance.SetColor(oIronBullet,new Color(0,0,0,0.2f));
			}
			if (!m_bItemPowerUp) {
				GameManager.instance.SetColor(oPower,new Color(0,0,0,0.2f));
			}
			if (!m_bItemSpeedUp) {
				GameManager.instance.SetColor(oSpeed,new Color(0,0,0,0.2f));
			}
			// Besides the default layout there are three cases. Free reload without infinite
			// bullets shows only the enlarged reserve count. Both items hide every ammo text and
			// the buy button, leaving the large infinity icon. Infinite bullets alone keep the
			// small icon and turn the reserve text into a bare slash.
			if(!m_bItemInfinityBullet) {
				GameManager.instance.SetView(oInfinity, false);
				GameManager.instance.SetView(oBigInfinity, false);

				if(m_bItemReloadFree) {
					GameManager.instance.SetView(m_tBullet.gameObject, false);
					m_tTotalBullet.transform.localScale = new Vector3(8.5f,8.5f,0.0f);
					m_tTotalBullet.transform.localPosition = new Vector3(-13.61148f,-13.01758f,-1.0f);
				}
			}else {
				if(m_bItemReloadFree) {
					GameManager.instance.SetView(m_tBullet.gameObject, false);
					GameManager.instance.SetView(m_tTotalBullet.gameObject, false);
					GameManager.instance.SetView(oInfinity, false);
					GameManager.instance.SetView(m_tBulletBuy.gameObject, false);
				}
				else 
				{
					GameManager.instance.SetView(oBigInfinity, false);
					m_tTotalBullet.text = "/";
				}
			}
		}

		// The change button is deactivated when changing is not allowed; an inactive object has no
		// collider for the touch ray to hit, so the touch handlers need no separate check. When
		// changing is allowed, a one-off notice appears, remembered by a PlayerPrefs key.
		if (!GameManager.instance.CanGunChange ()) {
			m_oUi.transform.FindChild("Change").active = false;
		}else
		{
			if (!PlayerPrefs.HasKey ("NOTI_INGAMEGUNCHANGE")) {
				GameObject oObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.NOTI);
				oObj.SendMessage("SetCatagory", NotiScript.NOTICATAGORY.INGAMEGUNCHANGE);
				oObj.SendMessage("SetUiCamere",m_cUi);
				oObj.SendMessage("SetControl", gameObject);
				
				PlayerPrefs.SetInt("NOTI_INGAMEGUNCHANGE",0);
			}
		}
		
		m_tReload = m_oUi.transform.FindChild("txtReload").GetComponent<TextMesh>();
		m_tReloadShadow = m_tReload.transform.FindChild ("txtReloadShadow").GetComponent<TextMesh> ();
		GameManager.instance.SetView (m_tReload.gameObject, false);

		m_pSmoke = m_oCamera.transform.FindChild ("effect").transform.FindChild ("SMGSmoke").GetComponent<ParticleSystem>();

		m_tItemBomb = m_oUi.transform.FindChild ("Bomb").transform.FindChild("txtBomb").GetComponent<TextMesh>();
		m_tItemLife = m_oUi.transform.FindChild ("Life").transform.FindChild("txtLife").GetComponent<TextMesh>();
		ViewBomb ();
		ViewHealthUp ();

		m_tMissionTitle = m_oUi.transform.FindChild ("txtMission").GetComponent<TextMesh> ();
		m_bFire = false;
		m_fEnergy = GameData.ENERGY;
		int iEnergy = (int)m_fEnergy;
		m_tLife.text = iEnergy.ToString ();

		m_tArmor.text = GameManager.instance.Armor.ToString ();
		// With no armor the armor gauge is collapsed to zero scale.
		if (0 >= GameManager.instance.Armor) {
			m_oArmorGage.transform.localScale = Vector3.zero;
		}

		string strBonusText = string.Empty;
		// The bonus label shows only while fewer than two daily bonuses have been used today;
		// counts 1 to 5 pick a label and any other count leaves it empty.
		if (2 > GameManager.instance.DailyBonusTodayCount) {
			switch(GameManager.instance.DailyBonusCount) {
			case 1:
				strBonusText = "CASH x2";
				break;
			case 2:
				strBonusText = "XP x2";
				break;
			case 3:
				strBonusText = "CASH x3";
				break;
			case 4:
				strBonusText = "XP x3";
				break;
			case 5:
				strBonusText = "CASH +XP x4";
				break;
			}
		}
		m_tDailyBonus.text = strBonusText;
	}

	/// <summary>
	/// Undoes Pause: enemies and tweened enemy shots move again, and re-enabling this component
	/// restarts Update. Sensitivity and item counts are reread here, so changes made while paused
	/// take effect.
	/// </summary>
	void Resume() {
		m_fSensitivity = GameManager.instance.Sensitivity;

		GameObject[] arrZombieObject = GameObject.FindGameObjectsWithTag("ZOMBIE");
		foreach(GameObject oZombie in arrZombieObject) {
			ZombieRagdollScript zScript = oZombie.GetComponent<ZombieRagdollScript>();
			zScript.Pause(false);
			zScript.enabled = true;
		}

		GameObject[] oShots = GameObject.FindGameObjectsWithTag("ENEMYSHOT");
		foreach(GameObject oShot in oShots) {
			iTween.Resume(oShot);
		}

		GameObject[] oBoses = GameObject.FindGameObjectsWithTag("BOSS");
		foreach(GameObject oBoss in oBoses) {
			ZombieRagdollScript zScript = oBoss.GetComponent<ZombieRagdollScript>();
			zScript.Pause(false);
			zScript.enabled = true;
		}

		enabled = true;

		Resources.UnloadUnusedAssets ();

		ViewBomb ();
		ViewHealthUp ();
	}

	/// <summary>
	/// Disabling this component stops Update, so input, spawning, the mission clock and fever
	/// freeze along with the enemies. Every ZOMBIE and BOSS object must carry a ZombieRagdollScript
	/// or the loop throws.
	/// </summary>
	void Pause() {
		GameObject[] arrZombieObject = GameObject.FindGameObjectsWithTag("ZOMBIE");
		foreach(GameObject oZombie in arrZombieObject) {
			ZombieRagdollScript zScript = oZombie.GetComponent<ZombieRagdollScript>();
			zScript.Pause(true);
			zScript.enabled = false;
		}

		GameObject[] oShots = GameObject.FindGameObjectsWithTag("ENEMYSHOT");
		foreach(GameObject oShot in oShots) {
			iTween.Pause(oShot);
		}

		GameObject[] oBoses = GameObject.FindGameObjectsWithTag("BOSS");
		foreach(GameObject oBoss in oBoses) {
			ZombieRagdollScript zScript = oBoss.GetComponent<ZombieRagdollScript>();
			zScript.Pause(true);
			zScript.enabled = false;
		}

		enabled = false;
		
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// Checks the current goal, using fContent as seconds for TIMESURVIVAL and as a kill count for
	/// KILLZOMBIE. Meeting it on the last battle ends the mission, otherwise NextBattle starts.
	/// NextBattle sets m_bNextBattle before its first wait, so Update stops calling this method and
	/// the battle advances only once.
	/// </summary>
	void UpdateMission() {
		if ((int)m_dBattleData.Mode == (int)GAMEMODE.TIMESURVIVAL) {
			m_fTimeSurvival += Time.deltaTime;

			if(!m_bHurryUp) {
				// Hurry-up starts GAME_HURRYUPTIME seconds before the end: with fContent 60 and a
				// hurry-up time of 10 it fires once 50 seconds have passed, along with a looping
				// clock sound.
				if(m_dBattleData.fContent - GameData.GAME_HURRYUPTIME <= m_fTimeSurvival) {
					SetHurryUp();
					m_bHurryUp = true;
					SoundManager.instance.Play((int)SOUNDINDEX.CLOCKLOOP,true);
				}
			}

			if (m_fTimeSurvival > m_dBattleData.fContent) {
				if( (m_iTotalBattle-1) == m_iCurBattleCount ) {
					MissionComplete(true);
				}else
				{
					StartCoroutine(NextBattle());
				}
			}
		} else if ((int)m_dBattleData.Mode == (int)GAMEMODE.KILLZOMBIE) {
			if(!m_bHurryUp) {
				// Here the threshold is in kills: with a goal of 30 and a hurry-up count of 5 it
				// starts at the 25th kill.
				if((int)m_dBattleData.fContent - GameData.GAME_HURRYUPCOUNT <= m_iTotalKill) {
					SetHurryUp();
					m_bHurryUp = true;
				}
			}

			if (m_iTotalKill >= (int)m_dBattleData.fContent) {
				if( (m_iTotalBattle-1) == m_iCurBattleCount ) {
					MissionComplete(true);
				}else
				{
					StartCoroutine(NextBattle());
				}
			}
		} else if ((int)m_dBattleData.Mode == (int)GAMEMODE.BOSS) {
			// A boss battle succeeds once no BOSS-tagged object remains, and it ends the whole
			// mission whatever battles are left.
			GameObject[] oBoses = GameObject.FindGameObjectsWithTag("BOSS");
			if(0 >= oBoses.Length) {
				MissionComplete(true);
			}
		}
	}

	void Update () {
		// After the mission ends nothing runs until Revival clears m_bEnd.
		if (m_bEnd)
			return;

		// Between battles only aiming and buttons work; firing, spawning and the goal check live
		// in the skipped calls.
		if (m_bNextBattle) {
			UpdateInput();
			return;
		}

		// Fever lasts 5 seconds of unpaused play. At the end the steam pack empties, its pulse and
		// red tint are cleared and the music pitch returns to normal.
		if (GameData.FEVER) {
			m_fFeverTime += Time.deltaTime;
			if(5.0f < m_fFeverTime) {
				iTween.Stop(m_oSteamPack);
				m_oSteamPack.transform.localScale = Vector3.one;
				GameData.FEVER = false;
				GameManager.instance.SteamPack = 0.0f;
				m_sSteamPack.SetColor(Color.white);
				ViewSteamPack();
				m_oUi.audio.pitch = 1.0f;
			}
		}

		// Flags set by UpdateMission take effect from the next frame; the calls after it still run
		// in this one.
		ViewZombie ();
		UpdateMission ();
		UpdateZombie ();
		UpdateInput ();
		UpdateGun ();
		UpdatgeDamage ();
		UpdateObject ();
	}

	/// <summary>
	/// Parses "x,y,z" into a Vector3; fewer than three parts throws, and extra parts are ignored.
	/// </summary>
	Vector3 StringToVector(string strPos) {
		char[] ch = new char[] {','};
		string[] strSplit = strPos.Split(ch);

		Vector3 vPos = Vector3.zero;
		
		vPos.x = float.Parse(strSplit[0]);
		vPos.y = float.Parse(strSplit[1]);
		vPos.z = float.Parse(strSplit[2]);

		return vPos;
	}

	/// <summary>
	/// Parses "r,g,b" given in 0 to 255 into a Color, keeping alpha 1 from Color.white; "255,51,0"
	/// gives (1, 0.2, 0, 1).
	/// </summary>
	Color StringToColor(string strPos) {
		char[] ch = new char[] {','};
		float fMaxColor = 255.0f;
		string[] strSplit = strPos.Split(ch);
		
		Color cColor = Color.white;
		cColor.r = float.Parse(strSplit[0]) / fMaxColor;
		cColor.g = float.Parse(strSplit[1]) / fMaxColor;
		cColor.b = float.Parse(strSplit[2]) / fMaxColor;
		
		return cColor;
	}

	/// <summary>
	/// Copies the zombie list, goal and mode of battle 0 into m_dBattleData, so UpdateZombie can
	/// consume the copy while the script entry stays whole for repeat waves. It also empties the
	/// pool, which SetZombie must then refill.
	/// </summary>
	void SetBattleData() {
		BattleData pOrigin = (BattleData)m_arrScriptZombieList[0];

		m_dBattleData.arrZombieData.Clear ();
		m_arrZombiePool.Clear ();

		for (int i=0; i<pOrigin.arrZombieData.Count; i++) {
			m_dBattleData.arrZombieData.Add(pOrigin.arrZombieData[i]);
		}

		m_dBattleData.fContent = pOrigin.fContent;
		m_dBattleData.Mode = pOrigin.Mode;
	}

	/// <summary>
	/// Builds the pool for m_dBattleData at one zombie per 0.1 seconds, so 20 zombies take about 2
	/// seconds. Templates with the chosen material are made first, cloned per zombie and then
	/// destroyed. Each pooled zombie is hidden and sent SetFirst until UpdateZombie releases it.
	/// </summary>
	IEnumerator SetZombie() {
		m_bLoading = true;
		GameData.GAMETIME = 0.0f;

		Dictionary<string, GameObject> arrCopyZombie = new Dictionary<string, GameObject>();
		foreach (KeyValuePair<string, GameObject> kvp in m_arrRefZombie)
		{
			int iId = int.Parse(kvp.Key);
			ZombieInfo zInfo = GameManager.instance.GetZombieData(iId);
			// Ids of 1000 and above get no material copy, so CreateZombie clones them from the
			// loaded prefab instead.
			if(1000 <= zInfo.id) {
				continue;
			}
			GameObject oZombie = (GameObject)Instantiate (kvp.Value);
			oZombie.SendMessage("SetMaterial", zInfo.SelectMaterial);
			arrCopyZombie.Add(kvp.Key, oZombie);
			GameManager.instance.SetView(oZombie,false);
		}

		for (int i=0; i<m_dBattleData.arrZombieData.Count; i++) {
			ZombieData zData = (ZombieData)m_dBattleData.arrZombieData[i];
			GameObject oZombie = CreateZombie(zData, arrCopyZombie);
			oZombie.SendMessage("SetFirst");
			GameManager.instance.SetView(oZombie,false);
			m_arrZombiePool.Add(oZombie);

			yield return new WaitForSeconds(0.1f);
		}

		foreach (KeyValuePair<string, GameObject> kvp in arrCopyZombie) {
			Destroy(kvp.Value);
		}

		m_bLoading = false;
		GameData.GAMETIME = 0.0f;
	}

	/// <summary>
	/// Reads Resources Scripts/Map/Map{iMap}: player rig position and facing, aim limits, light
	/// colours, bomb and item box placement and zombie routes. It then spawns the ground and any
	/// boxes. The rig transform is reset first, so a map without user or controlrot tags starts at
	/// the origin.
	/// </summary>
	void LoadMapScript(int iMap) {
		string strMapScriptStage = "Scripts/Map/Map" + iMap.ToString();
		TextAsset txtAsset = (TextAsset)Resources.Load(strMapScriptStage);
		string strXml = txtAsset.text;
		
		TinyXmlReader readXmlData = new TinyXmlReader(strXml);

		char[] ch = new char[] {','};

		transform.position = Vector3.zero;
		transform.localEulerAngles = Vector3.zero;

		Vector3 vBombPos = Vector3.zero;
		Vector3 vBombRot = Vector3.zero;
		Vector3 vBombScale = Vector3.zero;

		Vector3 vItemPos = Vector3.zero;
		Vector3 vItemRot = Vector3.zero;
		Vector3 vItemScale = Vector3.zero;
		
		while (readXmlData.Read()) {
			if (readXmlData.tagName == "Map" && readXmlData.isOpeningTag)
			{
				while (readXmlData.Read("Map")) {
					if (readXmlData.tagName == "user" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						transform.position = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "userlimit" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						string[] strSplit = strPos.Split(ch);
						// The userlimit order is left, right, up, down, matching the clamps in
						// Move.
						m_fLtMax = float.Parse(strSplit[0]);
						m_fRtMax = float.Parse(strSplit[1]);
						m_fUpMax = float.Parse(strSplit[2]);
						m_fDnMax = float.Parse(strSplit[3]);
					}
					
					if (readXmlData.tagName == "mapcolor" && readXmlData.isOpeningTag) {
						while (readXmlData.Read("mapcolor")) {
							if (readXmlData.tagName == "color" && readXmlData.isOpeningTag) {
								string strPos = System.Convert.ToString(readXmlData.content);
								m_arrMapColor.Add(StringToColor(strPos));
							}
						}
					}

					if (readXmlData.tagName == "controlrot" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						transform.localEulerAngles = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "bombpos" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vBombPos = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "bombrot" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vBombRot = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "bombscale" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vBombScale = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "itempos" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vItemPos = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "itemrot" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vItemRot = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "itemscale" && readXmlData.isOpeningTag) {
						string strPos = System.Convert.ToString(readXmlData.content);
						vItemScale = StringToVector(strPos);
					}
					
					if (readXmlData.tagName == "MapRoute" && readXmlData.isOpeningTag) {
						while (readXmlData.Read("MapRoute")) {
							if (readXmlData.tagName == "Route" && readXmlData.isOpeningTag) {
								Route cRoute = new Route();
								
								while (readXmlData.Read("Route")) {
									if (readXmlData.tagName == "id" && readXmlData.isOpeningTag) {
										cRoute.iId = System.Convert.ToInt32(readXmlData.content);
									}
									
									// Each pos holds six numbers: a waypoint position, then its
									// random spread per axis.
									if (readXmlData.tagName == "pos" && readXmlData.isOpeningTag) {
										RoutePos cPos = new RoutePos();
										string strProperties = System.Convert.ToString(readXmlData.content);
										string[] strSplit = strProperties.Split(ch);
										
										cPos.vPos.x = float.Parse(strSplit[0]);
										cPos.vPos.y = float.Parse(strSplit[1]);
										cPos.vPos.z = float.Parse(strSplit[2]);
										cPos.vRand.x = float.Parse(strSplit[3]);
										cPos.vRand.y = float.Parse(strSplit[4]);
										cPos.vRand.z = float.Parse(strSplit[5]);
										
										cRoute.arrPos.Add(cPos);
									}
								}
								
								// Every route ends at the camera with 0.5 spread on x, so zombies
								// walk up to the player. The camera position is read when the
								// route is parsed, so user and controlrot must precede MapRoute in
								// the file for this point to match the placed rig.
								RoutePos cCamera = new RoutePos();
								cCamera.vPos = m_oCamera.transform.position;
								cCamera.vRand = new Vector3(0.5f, 0.0f, 0.0f);
								
								cRoute.arrPos.Add(cCamera);
								
								m_arrRoutes.Add(cRoute);
							}
						}
					}
				}
			}
		}
		
		string strGround = "Game/Map/Ground" + iMap.ToString();
		GameObject oGround = (GameObject)Instantiate (Resources.Load(strGround));

		int iZombieColor = GameManager.instance.Color;
		// The selected colour index is clamped to the last listed colour: with three colours,
		// index 5 uses index 2.
		if (iZombieColor >= m_arrMapColor.Count) {
			iZombieColor = m_arrMapColor.Count - 1;
		}

		Light cLight = oGround.transform.FindChild ("light").GetComponent<Light>();
		cLight.color = (Color)m_arrMapColor [iZombieColor];

		// A box is placed only when GameManager allows it and the map gives a non-zero position,
		// and the flag is then cleared. The name must stay BOMBBOX or ITEMBOX, since RifeFire
		// recognises hits by name.
		if (GameManager.instance.CanBomb && Vector3.zero != vBombPos) {
			GameObject oBomb = (GameObject)Instantiate (BOMBBOX);
			oBomb.name = "BOMBBOX";
			oBomb.transform.parent = oGround.transform;
			oBomb.transform.localPosition = vBombPos;
			oBomb.transform.localEulerAngles = vBombRot;
			oBomb.transform.localScale = vBombScale;

			GameManager.instance.CanBomb = false;
		}

		if (GameManager.instance.CanBonusItem && Vector3.zero != vItemPos) {
			GameObject oItem = (GameObject)Instantiate (ITEMBOX);
			oItem.name = "ITEMBOX";
			oItem.transform.parent = oGround.transform;
			oItem.transform.localPosition = vItemPos;
			oItem.transform.localEulerAngles = vItemRot;
			oItem.transform.localScale = vItemScale;

			GameManager.instance.CanBonusItem = false;
		}
	}

	/// <summary>
	/// Reads Resources Scripts/Stage/Level{level}/Stage{stage}: warp zones, fog, scenery and one
	/// battle per Organ element. It then loads a prefab for each distinct zombie id and finally the
	/// map.
	/// </summary>
	void LoadStageScript() {
		m_arrScriptZombieList.Clear ();

		string strStageScript = string.Empty;
		string strLevel = "Level";
		int iLevel = GameManager.instance.SelectLevel;
		strLevel += iLevel.ToString ();
		
		int iStage = GameManager.instance.Stage;
		strStageScript = "Scripts/Stage/" + strLevel.ToString() + "/Stage" + iStage.ToString ();
		TextAsset txtAsset = (TextAsset)Resources.Load(strStageScript);
		string strXml = txtAsset.text;
		
		TinyXmlReader readXmlData = new TinyXmlReader(strXml);

		char[] ch = new char[] {','};

		ArrayList arrZombieId = new ArrayList ();
		
		string[] arrBackObject = new string[]{"demonstone","Pipe","barricade","Rock"}; 
		
		while (readXmlData.Read()) {
			if (readXmlData.tagName == "Stage" && readXmlData.isOpeningTag)
			{
				
				while (readXmlData.Read("Stage")) {
					// Speed and SkySpeed both store into m_oSpeedWarp, so UpdateObject gives them
					// the same speed-up.
					if (readXmlData.tagName == "Speed" && readXmlData.isOpeningTag) {
						m_bWarp = true;

						string strPos = System.Convert.ToString(readXmlData.content);
						string[] strSplit = strPos.Split(ch);

						m_oSpeedWarp = (GameObject)Instantiate (Resources.Load("Game/Back/SpeedWarp"));
						m_oSpeedWarp.transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
					}

					if (readXmlData.tagName == "SkySpeed" && readXmlData.isOpeningTag) {
						m_bWarp = true;
						
						string strPos = System.Convert.ToString(readXmlData.content);
						string[] strSplit = strPos.Split(ch);
						
						m_oSpeedWarp = (GameObject)Instantiate (Resources.Load("Game/Back/SkySpeedWarp"));
						m_oSpeedWarp.transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
					}
					
					if (readXmlData.tagName == "DoubleEnergy" && readXmlData.isOpeningTag) {
						m_bWarp = true;
						
						string strPos = System.Convert.ToString(readXmlData.content);
						string[] strSplit = strPos.Split(ch);
						
						m_oDoubleEnegyWarp = (GameObject)Instantiate (Resources.Load("Game/Back/DoubleEnergyWarp"));
						m_oDoubleEnegyWarp.transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
					}

					// A position warp needs both markers; m_vWarp is the offset from Warp1 to
					// Warp2, so (0,0,10) and (5,0,10) give (5,0,0).
					if (readXmlData.tagName == "Pos" && readXmlData.isOpeningTag) {
						m_bWarp = true;
						
						m_oPosWarp [0] = (GameObject)Instantiate (Resources.Load ("Game/Back/PosWarp"));
						m_oPosWarp [1] = (GameObject)Instantiate (Resources.Load ("Game/Back/PosWarp"));

						while (readXmlData.Read("Pos")) {
							if(readXmlData.tagName == "Warp1" && readXmlData.isOpeningTag) {
								string strPos = System.Convert.ToString(readXmlData.content);
								string[] strSplit = strPos.Split(ch);
								
								m_oPosWarp[0].transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
							}
							
							if(readXmlData.tagName == "rot1" && readXmlData.isOpeningTag) {
								string strPos = System.Convert.ToString(readXmlData.content);
								string[] strSplit = strPos.Split(ch);
								
								m_oPosWarp[0].transform.localEulerAngles = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
							}
							
							if(readXmlData.tagName == "Warp2" && readXmlData.isOpeningTag) {
								string strPos = System.Convert.ToString(readXmlData.content);
								string[] strSplit = strPos.Split(ch);
								
								m_oPosWarp[1].transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
							}
							
							if(readXmlData.tagName == "rot2" && readXmlData.isOpeningTag) {
								string strPos = System.Convert.ToString(readXmlData.content);
								string[] strSplit = strPos.Split(ch);
								
								m_oPosWarp[1].transform.localEulerAngles = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
							}
						}

						m_vWarp = m_oPosWarp[1].transform.position - m_oPosWarp[0].transform.position;
					}

					if (readXmlData.tagName == "Fog" && readXmlData.isOpeningTag) {						
						string strPos = System.Convert.ToString(readXmlData.content);
						string[] strSplit = strPos.Split(ch);
						
						GameObject oFog = (GameObject)Instantiate (Resources.Load("Game/Back/Fog"));
						oFog.transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
					}

					// Each of these tag names spawns the same-named prefab from Game/Back and
					// applies its pos, rot and scale children.
					for(int i =0; i < arrBackObject.Length; i++) {
						string strBackName = arrBackObject[i];
						if (readXmlData.tagName == strBackName && readXmlData.isOpeningTag) {
							GameObject oObject = (GameObject)Instantiate (Resources.Load("Game/Back/" + strBackName));

							while (readXmlData.Read(strBackName)) {
								if (readXmlData.tagName == "pos" && readXmlData.isOpeningTag) {
									string strPos = System.Convert.ToString(readXmlData.content);
									string[] strSplit = strPos.Split(ch);
									
									oObject.transform.position = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
								}
								
								if (readXmlData.tagName == "rot" && readXmlData.isOpeningTag) {
									string strPos = System.Convert.ToString(readXmlData.content);
									string[] strSplit = strPos.Split(ch);
									
									oObject.transform.localEulerAngles = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
								}
								
								if (readXmlData.tagName == "scale" && readXmlData.isOpeningTag) {
									string strPos = System.Convert.ToString(readXmlData.content);
									string[] strSplit = strPos.Split(ch);
									
									oObject.transform.localScale = new Vector3(float.Parse(strSplit[0]), float.Parse(strSplit[1]), float.Parse(strSplit[2]));
								}
							}
						}
					}
					
					// One battle: Type is the GAMEMODE number, Count is its goal in seconds or
					// kills, and each Zombie group expands into Count spawn entries.
					if (readXmlData.tagName == "Organ" && readXmlData.isOpeningTag) {
						
						BattleData cData = new BattleData();
						
						while (readXmlData.Read("Organ")) {
							if (readXmlData.tagName == "Type" && readXmlData.isOpeningTag) {
								int iType = System.Convert.ToInt32(readXmlData.content);
								cData.Mode = (GAMEMODE)iType;
							}
							
							if (readXmlData.tagName == "Count" && readXmlData.isOpeningTag) {
								cData.fContent = (float)System.Convert.ToDouble(readXmlData.content);
							}
							
							if (readXmlData.tagName == "Zombie" && readXmlData.isOpeningTag) {
								ZombieGroup zGroup = new ZombieGroup();
								string strBoss = null;
								
								while (readXmlData.Read("Zombie")) {
									if (readXmlData.tagName == "Id" && readXmlData.isOpeningTag) {
										zGroup.iId = System.Convert.ToInt32(readXmlData.content);
										if(!arrZombieId.Contains(zGroup.iId))
											arrZombieId.Add(zGroup.iId);
									}
									
									if (readXmlData.tagName == "Count" && readXmlData.isOpeningTag) {
										zGroup.iCount = System.Convert.ToInt32(readXmlData.content);
									}
									
									if (readXmlData.tagName == "Route" && readXmlData.isOpeningTag) {
										zGroup.iRoute = System.Convert.ToInt32(readXmlData.content);
									}
									
									if (readXmlData.tagName == "Time" && readXmlData.isOpeningTag) {
										string strPos = System.Convert.ToString(readXmlData.content);
										string[] strSplit = strPos.Split(ch);
										zGroup.fMinTime = float.Parse(strSplit[0]);
										zGroup.fMaxTime = float.Parse(strSplit[1]);
									}

									if (readXmlData.tagName == "Boss" && readXmlData.isOpeningTag) {
										strBoss = System.Convert.ToString(readXmlData.content);
									}
								}
								
								// Each entry draws its own spawn time in [min, max] and shares the
								// group's id, route and boss string; a group with Count 3 and Time
								// 2,6 might yield times 2.4, 5.1 and 3.8.
								for(int i=0; i<zGroup.iCount; i++) {
									ZombieData zombie = new ZombieData();
									zombie.iId = zGroup.iId;
									zombie.fTime = UnityEngine.Random.Range(zGroup.fMinTime,zGroup.fMaxTime);
									zombie.iRoute = zGroup.iRoute;
									zombie.strBoss = strBoss;
									
									cData.arrZombieData.Add(zombie);
								}
							}
						}
						
						// UpdateZombie only looks at the first entry, so this sort decides release
						// order.
						cData.arrZombieData.Sort(new SortZombieClass());
						
						m_arrScriptZombieList.Add(cData);
					}
				}
			}
		}

		// Distinct ids were gathered while parsing; each prefab is loaded once from Game/Zombie
		// under the name GameManager gives for that id.
		m_iTotalBattle = m_arrScriptZombieList.Count;

		string strPath = "Game/Zombie/";
		foreach(int id in arrZombieId) {
			ZombieInfo zInfo = GameManager.instance.GetZombieData(id);
			string strResourcePath = strPath + zInfo.strSelect;
			if(!m_arrRefZombie.ContainsKey(zInfo.id.ToString())) {
				GameObject oZombie = (GameObject)Resources.Load(strResourcePath);
				m_arrRefZombie.Add(zInfo.id.ToString(),oZombie);
			}
		}

		LoadMapScript (GameManager.instance.Map);
	}
	
	/// <summary>
	/// Time mode shows remaining whole seconds as mm:ss: 90 seconds with 15.4 elapsed leaves 74,
	/// shown as 01:14.
	/// </summary>
	void ViewZombie() {
		if (m_dBattleData.Mode == GAMEMODE.KILLZOMBIE) {
			m_tViewZombie.text = m_iTotalKill.ToString() + "/" + ((int)m_dBattleData.fContent).ToString();
			m_tMissionTitle.text = "KILL";
		} else if (m_dBattleData.Mode == GAMEMODE.TIMESURVIVAL) {
			int iRemainTime = (int)(m_dBattleData.fContent - m_fTimeSurvival);
			int iMinute = iRemainTime/60;
			int iSecond = iRemainTime % 60;
			m_tViewZombie.text = string.Format("{0:00}:{1:00}", iMinute, iSecond);
			m_tMissionTitle.text = "TIME LEFT";
		} else if (m_dBattleData.Mode == GAMEMODE.BOSS) {
			m_tViewZombie.text = "KILL BOSS";
			m_tMissionTitle.text = "BOSS";
		}
	}

	/// <summary>
	/// Advances game time and releases at most one zombie per frame, the front entry once its time
	/// has passed, with its paired pool object. When all entries are released and no ZOMBIE object
	/// is left, the battle's list is copied and loaded again, so waves repeat until the goal is
	/// met.
	/// </summary>
	void UpdateZombie() {
		if (m_bLoading)
			return;
		
		GameData.GAMETIME += Time.deltaTime;
		if (0 < m_dBattleData.arrZombieData.Count) {
			ZombieData zData = (ZombieData)m_dBattleData.arrZombieData[0];
			if (zData.fTime < GameData.GAMETIME) {
				GameObject oZombie = (GameObject)m_arrZombiePool[0];
				oZombie.SendMessage("SetStart");
				m_arrZombiePool.RemoveAt(0);
				m_dBattleData.arrZombieData.RemoveAt(0);
			}
		} else {
			GameObject[] oZombieObjects = GameObject.FindGameObjectsWithTag("ZOMBIE");
			if (0 == oZombieObjects.Length) {

				BattleData pOrigin = (BattleData)m_arrScriptZombieList[0];

				m_dBattleData.arrZombieData.Clear ();
																	
				for (int i=0; i<pOrigin.arrZombieData.Count; i++) {
					m_dBattleData.arrZombieData.Add(pOrigin.arrZombieData[i]);
				}

				StartCoroutine(SetZombie());
			}
		}
	}

	/// <summary>
	/// Clones the material template when one exists, else the raw prefab, then gives the zombie
	/// this manager, its spawn data, its own copy of the zombie info and its route. The stage's
	/// route id must match a map route; with several matches the last one wins.
	/// </summary>
	GameObject CreateZombie(ZombieData zData, Dictionary<string, GameObject> arrCopyZombie = null) {
		GameObject control = transform.FindChild ("ControlZombie").gameObject;
		ZombieInfo zInfo = GameManager.instance.GetZombieData (zData.iId);
		GameObject oZombie = null;
		if(null != arrCopyZombie && arrCopyZombie.ContainsKey(zInfo.id.ToString())) {
			oZombie = (GameObject)Instantiate (arrCopyZombie[zInfo.id.ToString()]);
		}
		else {
			oZombie = (GameObject)Instantiate (m_arrRefZombie[zInfo.id.ToString()]);
		}
		
		oZombie.SendMessage("SetUser", gameObject);
		oZombie.SendMessage("SetData", zData);
		ZombieInfo cInfo = zInfo.CopyInfo ();
		oZombie.SendMessage("SetInfo", cInfo);
		
		Route cRoute = null;
		foreach (Route cRouteObject in m_arrRoutes) {
			if (zData.iRoute == cRouteObject.iId) {
				cRoute = cRouteObject;
			}
		}
		oZombie.SendMessage ("SetWay", cRoute.arrPos);

		// A boss gets a fresh copy of its stage data on every spawn: SetBossData scales what it is given.
		if (null != zData.strBoss) {
			// The boss string holds five comma-separated numbers: hp rate, speed rate, two move
			// times and attack damage.
			string[] strSplit = zData.strBoss.Split(new char[] {','});
			ZombieBossData zBoss = new ZombieBossData();
			zBoss.fHpRate = float.Parse(strSplit[0]);
			zBoss.fSpRate = float.Parse(strSplit[1]);
			zBoss.arrMoveTime = new float[] {float.Parse(strSplit[2]), float.Parse(strSplit[3])};
			zBoss.fAttackDamage = float.Parse(strSplit[4]);
			oZombie.SendMessage("SetBossData", zBoss);
			oZombie.SendMessage("SetHpRate", zBoss.fHpRate);
			oZombie.SendMessage("SetSpRate", zBoss.fSpRate);
		}

		return oZombie;
	}

	/// <summary>
	/// Both mobile platforms use the touch handler; all others use the keyboard plus mouse-as-touch
	/// buttons.
	/// </summary>
	void SetInput() {
		UpdateInput = UpdateKeyBoard;
		if (PlatformManager.instance.APPLICATION_PLATFORM == PLATFORM.IPHONE) {
			UpdateInput = UpdateIphone;
		}else if(PLATFORM.ANDROID == PlatformManager.instance.APPLICATION_PLATFORM) {
			UpdateInput = UpdateIphone;
		}else
			UpdateInput = UpdateKeyBoard;
	}

	/// <summary>
	/// Turns the rig by the drag, negated and scaled by sensitivity. Lerp with Time.deltaTime
	/// applies only that fraction of the offset, so at 60 fps a delta of 8 with sensitivity 1 turns
	/// about 0.13 degrees.
	/// </summary>
	void Move(Vector2 delta) {
		float Xdelta = delta.x * m_fSensitivity;
		Xdelta *= (-1.0f);
		float Ydelta = delta.y * m_fSensitivity;
		Ydelta *= (-1.0f);

		Vector3 vControlPos = m_oControl.transform.localEulerAngles;

		Vector3 vPos = vControlPos + new Vector3(Ydelta,-Xdelta,0.0f);

		Vector3 vMove = Vector3.Lerp (vControlPos, vPos, Time.deltaTime);

		// Angles below 180 are the down and right side, capped at m_fDnMax and m_fRtMax; angles
		// above 180 are the up and left side, floored at m_fUpMax and m_fLtMax. With the defaults
		// a pitch of 25 becomes 20 and a pitch of 330 becomes 340.
		if (180.0f > vMove.x) {
			if (m_fDnMax < vMove.x) {
				vMove.x = m_fDnMax;
			}
		}

		if (180.0f < vMove.x) {
			if (m_fUpMax > vMove.x) {
				vMove.x = m_fUpMax;
			}
		}

		if (180.0f > vMove.y) {
			if (m_fRtMax < vMove.y) {
				vMove.y = m_fRtMax;
			}
		}
		
		if (180.0f < vMove.y) {
			if (m_fLtMax > vMove.y) {
				vMove.y = m_fLtMax;
			}
		}

		m_oControl.transform.localEulerAngles = vMove;
	}

	/// <summary>
	/// Each touch is cast through the UI camera: hitting a named collider acts as a button, and
	/// hitting nothing drags the aim. m_bFire is recomputed every frame, so firing lasts only while
	/// a finger stays on Fire.
	/// </summary>
	void UpdateIphone() {
		float deltaTime = Time.deltaTime;
		
		m_bFire = false;
		for (int i = 0; i < iPhoneToMouse.touchCount; ++i) {
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(i);
			RaycastHit hit;
			Ray ray = m_cUi.ScreenPointToRay(touch.position);
			if (Physics.Raycast(ray, out hit)) {
				string strTouchName = hit.collider.gameObject.name;
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					if ("Fire" == strTouchName) {
						m_bFire = true;						
					}
				}
				
				// A new press on a button acts once and returns, so the remaining touches are not
				// read this frame.
				if (touch.phase == TouchPhase.Began) {
					
					if ("Pause" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.PAUSE);
						return;
					} else if ("Reload" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						SetReload (true);
						return;
					} else if ("Bomb" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						Bomb (false);
						return;
					} else if ("Life" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						LifeUp ();
						return;
					} else if ("Change" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						ChangeSlotGun ();
						return;
					} else if ("Bullet" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						PurchaseBullet ();
						return;
					} else if ("Steam" == strTouchName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						StartFiver();
						return;
					} else if ("Fire" == strTouchName) {
						// Firing from rest primes both timers, so the first shot and sound come at
						// once.
						if (!m_bFire) {
							m_fTimeReFire = 5.0f;
							m_fTimeReFireSound = 5.0f;
						}
						m_bFire = true;						
					}
				}
			}else
			{
				if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					
					Vector2 delta = touch.deltaPosition;
					
					Move (delta);
				}
			}
		}
	}

	/// <summary>
	/// Keys form one else-if chain, so only the first matching key event is handled per frame.
	/// Holding K fires, and WASD aim at a fixed 8, with D winning over A and S over W when both are
	/// held.
	/// </summary>
	void UpdateKeyBoard() {
		if (Input.GetKeyDown (KeyCode.K)) {
			if (!m_bFire) {
				m_fTimeReFire = 5.0f;
				m_fTimeReFireSound = 5.0f;
			}
			m_bFire = true;
		} else if (Input.GetKeyUp (KeyCode.K)) {
			m_bFire = false;
		} else if (Input.GetKeyUp (KeyCode.P)) {
			PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.PAUSE);
		} else if (Input.GetKeyUp (KeyCode.R)) {
			SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
			SetReload (true);
		} else if (Input.GetKeyUp (KeyCode.E)) {
			SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
			PurchaseBullet ();
		} else if (Input.GetKeyUp (KeyCode.B)) {
			SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
			Bomb(false);
		} else if (Input.GetKeyUp (KeyCode.L)) {
			SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
			LifeUp ();
		}else if(Input.GetKeyUp(KeyCode.C) && GameManager.instance.CanGunChange())	{
			SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
			ChangeSlotGun();
		}
		

		Vector2 delta = Vector2.zero;
		float floatSpeed = 8.0f;
		if (Input.GetKey (KeyCode.A)) {
			delta.x = -floatSpeed;
		}
		
		if (Input.GetKey (KeyCode.D)) {
			delta.x = floatSpeed;
		}
		
		if (Input.GetKey (KeyCode.W)) {
			delta.y = floatSpeed;
		}
		
		if (Input.GetKey (KeyCode.S)) {
			delta.y = -floatSpeed;
		}
		
		Move (delta);
		
		// Clicks on HUD buttons work here too; the button sound plays on any hit, even one that is
		// not a button.
		for (int i = 0; i < iPhoneToMouse.touchCount; ++i) {
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(i);
			if (touch.phase == TouchPhase.Began) {
				RaycastHit hit;
				Ray ray = m_cUi.ScreenPointToRay(touch.position);
				if (Physics.Raycast(ray, out hit)) {
					SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
					string strTouchName = hit.collider.gameObject.name;
					if ("Pause" == strTouchName) {
						PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.PAUSE);
						return;
					} else if ("Reload" == strTouchName) {
						SetReload (true);
						return;
					} else if ("Bomb" == strTouchName) {
						Bomb (false);
						return;
					} else if ("Life" == strTouchName) {
						LifeUp ();
						return;
					} else if ("Steam" == strTouchName) {
						StartFiver();
						return;
					}else if ("Change" == strTouchName) {
						ChangeSlotGun ();
						return;
					}else if ("Bullet" == strTouchName) {
						PurchaseBullet ();
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fever starts only with a full steam pack. It speeds up fire, raises damage and makes reloads
	/// instant, and Update ends it after 5 seconds.
	/// </summary>
	void StartFiver() {
		if (m_bMaxFever) {
			GameData.FEVER = true;
			m_bMaxFever = false;
			m_sSteamPack.SetColor(Color.red);
			m_fFeverTime = 0.0f;
			SoundManager.instance.Play((int)SOUNDINDEX.FEVER,false);
			m_oUi.audio.pitch = 1.2f;
		}
	}

	/// <summary>
	/// With free reload or fever, any call, even SetReload(false), refills at once instead of
	/// starting the timed reload that UpdateGun runs.
	/// </summary>
	void SetReload(bool bReload) {
		if (m_bItemReloadFree) {
			Reload ();
			return;
		}

		if (GameData.FEVER) {
			Reload ();
			return;
		}

		m_bReload = bReload;
		m_fReloadTime = 0.0f;
		
		GameManager.instance.SetView (m_tReload.gameObject, bReload);

		if (bReload) {
			SoundManager.instance.PlayReload();

			// Reload progress segments start hidden; UpdateGun shows them as time passes.
			for (int i = 0; i < m_tReloadShadow.transform.GetChildCount(); i++) {
				m_tReloadShadow.transform.GetChild (i).GetComponent<Sprite> ().enabled = false;
			}
		}
	}

	/// <summary>
	/// Each kill outside fever adds 3.3 to the steam pack, so 31 kills fill it while 30 give about
	/// 99. On first reaching 100 it starts a pulse and shows a one-off notice, remembered by a
	/// PlayerPrefs key.
	/// </summary>
	void AddFever() {
		if (GameData.FEVER) {
			return;
		}

		GameManager.instance.SteamPack += 3.3f;

		if (100.0f <= GameManager.instance.SteamPack) {
			GameManager.instance.SteamPack = 100.0f;
			if (!m_bMaxFever) {
				Hashtable argsDummy = new Hashtable();
				argsDummy["time"] = 0.2f;
				argsDummy["scale"] = Vector3.one * 1.05f;
				argsDummy["easetype"] = iTween.EaseType.linear;
				argsDummy["looptype"] = iTween.LoopType.pingPong;
				iTween.ScaleTo(m_oSteamPack, argsDummy);
				
				m_bMaxFever = true;
				
				if (!PlayerPrefs.HasKey ("NOTI_FEVER")) {
					GameObject oObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.NOTI);
					oObj.SendMessage("SetCatagory", NotiScript.NOTICATAGORY.FEVER);
					oObj.SendMessage("SetUiCamere",m_cUi);
					oObj.SendMessage("SetControl", gameObject);
					
					PlayerPrefs.SetInt("NOTI_FEVER",0);
				}
			}
		}
		
		ViewSteamPack ();
	}

	/// <summary>
	/// Switches the equipped gun. It colours the overheat gauge for the new gun's saved state, sets
	/// damage and swaps the model under the gun holder. It then reloads and loads fire and reload
	/// sounds named after the gun.
	/// </summary>
	void ChangeGun(GunData gData) {
		m_gData = gData;

		if (m_oControlGun) {
			Destroy(m_oControlGun);
		}
		
		OVERHEATSTATE curOverHeat = m_gData.OverHeatState;
		CheckOverHeat ();
		m_eOverHeat = curOverHeat;
		ViewOverHeat ();

		SetOverHeat ();
		
		// The prefab's own position, rotation and scale are reapplied as local values after
		// parenting, so the model keeps its authored offset from the holder rather than its world
		// placement.
		m_oControlGun = (GameObject)Instantiate (Resources.Load ("Game/Guns/" + m_gData.strName));
		Vector3 vSetPos = m_oControlGun.transform.position;
		Vector3 vSetScale = m_oControlGun.transform.localScale;
		Vector3 vSetRot = m_oControlGun.transform.localEulerAngles;
		m_oControlGun.transform.parent = m_oControlGunParent.transform;
		m_oControlGun.transform.localPosition = vSetPos;
		m_oControlGun.transform.localEulerAngles = vSetRot;
		m_oControlGun.transform.localScale = vSetScale;
		m_oControlGunParent.transform.localPosition = Vector3.zero;
		m_oControlGunParent.transform.localEulerAngles = Vector3.zero;
		
		m_gData.Reload ();
		ViewSlot ();
		// The muzzle flash must sit under child 0 of child 0 and be named gunfire0; Fire sends it
		// Fire on each shot.
		m_oFire = m_oControlGun.transform.GetChild (0).transform.GetChild(0).transform.FindChild("gunfire0").gameObject;

		SoundManager.instance.audiofire.clip = (AudioClip)Resources.Load ("Sounds/Gun/" + m_gData.strName);
		SoundManager.instance.audioreload.clip = (AudioClip)Resources.Load ("Sounds/Gun/" + m_gData.strName + "reload");
	}

	/// <summary>
	/// Overheat cuts damage: with Damage 50, stage one gives 30 and stage two gives 20, and any
	/// other state keeps the full 50.
	/// </summary>
	void SetOverHeat() {
		if (m_eOverHeat == OVERHEATSTATE.OVERHEAT_ONE) {
			m_fGunDamage = m_gData.Damage * 0.6f;
		} else if (m_eOverHeat == OVERHEATSTATE.OVERHEAT_TWO) {
			m_fGunDamage = m_gData.Damage * 0.4f;
		} else {
			m_fGunDamage = m_gData.Damage;
		}
	}

	/// <summary>
	/// Gun Speed is the seconds between shots; the speed item and fever each multiply it by 0.7, so
	/// 0.2 becomes 0.098 with both. At most one shot fires per frame, so the frame rate also bounds
	/// the fire rate.
	/// </summary>
	void AutoFire() {
		m_fTimeReFire += Time.deltaTime;
		m_fTimeReFireSound += Time.deltaTime;
		
		float fSpeed = m_gData.Speed;
		if (m_bItemSpeedUp) {
			fSpeed *= 0.7f;
		}
		if (GameData.FEVER) {
			fSpeed *= 0.7f;
		}
		
		// The fire sound plays at most every 0.13 seconds and is skipped when the magazine is
		// empty.
		if (0.13f < m_fTimeReFireSound && 0 < m_gData.Bullet && fSpeed < m_fTimeReFireSound) {
			SoundManager.instance.PlayFire();
			m_fTimeReFireSound = 0.0f;
		}
		
		if (fSpeed < m_fTimeReFire) {
			m_fTimeReFire = 0.0f;
			Fire ();
		}
	}

	/// <summary>
	/// Toggles between slots 0 and 1 of the selected guns, so SelectGun needs two entries.
	/// </summary>
	void ChangeSlotGun()
	{
		if (0 == m_iSelectGun) {
			m_iSelectGun = 1;
		} 
		else 
		{
			m_iSelectGun = 0;
		}
			
		GunData gData = GameManager.instance.GetGunData (GameManager.instance.SelectGun[m_iSelectGun]);
		ChangeGun (gData);
	}
	
	IEnumerator CompleteBulletCoin() {
		yield return new WaitForSeconds(0.6f);
		m_tBulletBuy.text = "BUY";
	}

	/// <summary>
	/// Spends the gun's bullet price to add one cartridge to the reserve, or opens the bullet shop
	/// when coins are short; with infinite bullets it does nothing.
	/// </summary>
	void PurchaseBullet() {
		if (GameManager.instance.ItemInfinityBullet) 
		{
			return;
		}
		if (GameManager.instance.Coin >= m_gData.PurchaseBullet)
		{
			GameManager.instance.Coin -= m_gData.PurchaseBullet;
			RefillBullet();
		} 
		else
		{
			GameObject oObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
			oObj.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.NOTI_INGAMEBULLET);
		}
	}

	/// <summary>
	/// Stops the empty-ammo pulse and clears m_bEmpty so the pulse can run again. It then shows the
	/// price spent for 0.6 seconds until CompleteBulletCoin restores BUY.
	/// </summary>
	void RefillBullet() {
		iTween.Stop(m_oBullet);
		m_oBullet.transform.localScale = Vector3.one;
		m_bEmpty = false;

		m_gData.TotalBullet += m_gData.Catridge;
		ViewSlot();

		m_tBulletBuy.text = "-"+m_gData.PurchaseBullet.ToString() + "Z";
		StartCoroutine(CompleteBulletCoin());
	}

	/// <summary>
	/// Applies one shot's hit: damages the enemy part found by tag, shoots down enemy projectiles
	/// and opens item or bomb boxes by name. It then books kills, coins, fever and popups from the
	/// enemy's reaction.
	/// </summary>
	void RifeFire(RaycastHit hit) {
		DAMAGEREACTION eReaction = DAMAGEREACTION.NONE;
		// Damage stacks: a base of 20 with the power item and fever becomes 20 × ITEMDAMAGEUP ×
		// 1.5.
		float fDamage = m_fGunDamage;
		if (m_bItemPowerUp) {
			fDamage *= GameData.ITEMDAMAGEUP;	
		}
		if (GameData.FEVER) {
			fDamage *= 1.5f;
		}

		// Critical is a chance from 0 to 1; with 0.25, about one shot in four is critical.
		float fCri = UnityEngine.Random.Range (0.0f, 1.0f);
		bool bCri = false;
		if (m_gData.Critical > fCri) {
			bCri = true;
		}
		
		DAMAGE eDamage = DAMAGE.BODY;
		int iCoin = 0;
		if (hit.collider.CompareTag ("Enemy")) {
			eDamage = DAMAGE.BODY;
			ZombieRagdollScript enemyscript = hit.transform.root.GetComponent<ZombieRagdollScript>();
			eReaction = enemyscript.Damage(fDamage, eDamage, hit.point, GUNTYPE.RIFE, bCri);
			iCoin = enemyscript.GetCoin();
			// Armored hits play a metal sound instead of spawning blood.
			if(eReaction != DAMAGEREACTION.ARMOR) {
				GameObject OBlood = (GameObject)Instantiate (m_oShootBlood, hit.point, transform.rotation);
			}else
			{
				SoundManager.instance.Play((int)SOUNDINDEX.BULLETHITMETAL,false);
			}
		} 
		else if (hit.collider.CompareTag ("EnemyHead")) {
			eDamage = DAMAGE.HEAD;
			ZombieRagdollScript enemyscript = hit.transform.root.GetComponent<ZombieRagdollScript>();
			eReaction = enemyscript.Damage(fDamage, eDamage, hit.point, GUNTYPE.RIFE, bCri);
			iCoin = enemyscript.GetCoin();
			
			// The headshot bonus of +10 coins and its popup appear on every head hit that does not
			// return CRITICAL, or NONE from a hidden enemy not yet started or a dead one. A CRITICAL
			// result is handled by the block further down.
			if(eReaction != DAMAGEREACTION.CRITICAL && eReaction != DAMAGEREACTION.NONE) {
				GameObject oCri = (GameObject)Instantiate(CRITICAL);
				oCri.GetComponent<TextMesh>().text = "HEADSHOT +10Z";
				oCri.renderer.material.color = Color.cyan;
				m_iGetCoin += GameData.HEADSHOTBONUS;
				
				// The popup grows by INGAME_UIVIEWRATE per unit of distance past VIEWDISTANCE,
				// never below 0.1, so close hits stay visible.
				float fDistance = Vector3.Distance(hit.point, Camera.main.transform.position);
				float fRate = (fDistance - GameData.VIEWDISTANCE) * GameData.INGAME_UIVIEWRATE;
				if(fRate < 0.1f) {
					fRate = 0.1f;
				}
				
				Vector3 vScale = new Vector3(0.13f,0.13f,0.0f) * fRate;
				oCri.transform.localScale = vScale;
				oCri.transform.FindChild("txtShadow").GetComponent<TextMesh>().text = "HEADSHOT +10Z";
				
				// The popup starts at the hit point, and vPos is raised only after being assigned
				// so it can serve as the tween's target one scaled unit higher.
				Vector3 vPos = hit.point;
				oCri.transform.position = vPos;
				vPos.y += 1.0f * fRate;
				
				oCri.transform.LookAt(Camera.main.transform.position);
				
				// Adding 180 to x and z after LookAt equals a half turn that points the popup's
				// forward away from the camera, so the camera sees the TextMesh's front.
				Vector3 vRot = oCri.transform.localEulerAngles;
				vRot.x += 180.0f;
				vRot.z += 180.0f;
				oCri.transform.localEulerAngles = vRot;
				
				GameObject.Destroy(oCri,0.3f);
				
				Hashtable args = new Hashtable();
				args["time"] = 0.3f;
				args["position"] = vPos;
				args["easetype"] = iTween.EaseType.easeInBounce;
				iTween.MoveTo(oCri, args);
			}
			
			GameObject OBlood = (GameObject)Instantiate (m_oShootBlood, hit.point, transform.rotation);
		} 
		else if (hit.collider.CompareTag ("LEG")) {
			eDamage = DAMAGE.LEG;
			ZombieRagdollScript enemyscript = hit.transform.root.GetComponent<ZombieRagdollScript>();
			eReaction = enemyscript.Damage(fDamage, eDamage, hit.point, GUNTYPE.RIFE, bCri);
			iCoin = enemyscript.GetCoin();
			if(eReaction != DAMAGEREACTION.ARMOR) {
				GameObject OBlood = (GameObject)Instantiate (m_oShootBlood, hit.point, transform.rotation);
			}else
			{
				SoundManager.instance.Play((int)SOUNDINDEX.BULLETHITMETAL,false);
			}
		} 
		else if (hit.collider.CompareTag ("ENEMYSHOT")) {
			hit.collider.SendMessage ("Shot", hit.point);
			SoundManager.instance.Play((int)SOUNDINDEX.BULLETHITMETAL,false);
		}
		else if (hit.collider.name.Contains ("ITEMBOX")) {
			// Shooting a box removes it: an item box grants a random bonus, and a bomb box sets
			// off a free bomb whose kills give no coins or fever.
			Destroy(hit.collider.gameObject);
			RandCreatItem ();
		}else if (hit.collider.name.Contains ("BOMBBOX")) {
			Destroy(hit.collider.gameObject);
			Bomb (true);
		}
		
		// A critical counts as a kill with the ONESHOT sound and a larger popup, anchored at the
		// hit collider's position rather than the hit point.
		if (DAMAGEREACTION.CRITICAL == eReaction) {
			GameManager.instance.ResultData.Kill++;
			m_iTotalKill++;
			AddFever();
			
			GameObject oCritical = (GameObject)Instantiate(CRITICAL);

			float fDistance = Vector3.Distance(hit.point, Camera.main.transform.position);
			float fRate = (fDistance - GameData.VIEWDISTANCE) * GameData.INGAME_UIVIEWRATE;
			if(fRate < 0.1f) {
				fRate = 0.1f;
			}
			
			Vector3 vScale = new Vector3(0.15f,0.15f,0.0f) * fRate;
			oCritical.transform.localScale = vScale;
			
			Vector3 vPos = hit.collider.transform.position;
			oCritical.transform.position = vPos;
			vPos.y += 1.5f * fRate;

			oCritical.transform.LookAt(Camera.main.transform.position);
			
			Vector3 vRot = oCritical.transform.localEulerAngles;
			vRot.x += 180.0f;
			vRot.z += 180.0f;
			oCritical.transform.localEulerAngles = vRot;
			
			GameObject.Destroy(oCritical,0.5f);
			
			Hashtable args = new Hashtable();
			args["time"] = 0.5f;
			args["position"] = vPos;
			args["easetype"] = iTween.EaseType.easeInBounce;
			iTween.MoveTo(oCritical, args);
			
			SoundManager.instance.Play((int)SOUNDINDEX.ONESHOT,false);
			m_iGetCoin += iCoin;
			if (DAMAGE.HEAD == eDamage) {
				GameManager.instance.ResultData.HeadShot += 1;
			}
		}
		if (DAMAGEREACTION.DIE == eReaction) {
			GameManager.instance.ResultData.Kill++;
			m_iTotalKill++;
			m_iGetCoin += iCoin;
			AddFever();
			if(DAMAGE.HEAD == eDamage) {
				GameManager.instance.ResultData.HeadShot += 1;
			}
		}
		// In kill mode the announcer counts down the last three kills of the goal.
		if(DAMAGEREACTION.DIE == eReaction || DAMAGEREACTION.CRITICAL == eReaction) {
			if( (int)m_dBattleData.Mode == (int)GAMEMODE.KILLZOMBIE ) {
				int iRemain = (int)m_dBattleData.fContent - m_iTotalKill;
				if(3 == iRemain) {
					SoundManager.instance.Play((int)SOUNDINDEX.ANNOUNCER3,false);
				}else if(2 == iRemain) {
					SoundManager.instance.Play((int)SOUNDINDEX.ANNOUNCER2,false);
				}else if(1 == iRemain) {
					SoundManager.instance.Play((int)SOUNDINDEX.ANNOUNCER1,false);
				}
			}
		}
		
		GameObject impactObject = (GameObject)Instantiate(GROUNDIMPACT, hit.point, hit.collider.gameObject.transform.rotation);
	}

	/// <summary>
	/// Fires one round. With the magazine empty it reloads if the reserve has bullets; with no
	/// reserve it clicks and pulses the ammo icon, unless infinite bullets refill the reserve to
	/// 100 and reload.
	/// </summary>
	void Fire() {
		if (0 >= m_gData.Bullet) {
			if (0 < m_gData.TotalBullet) {
				SetReload (true);
				return;
			} else {
				if (!m_bItemInfinityBullet) {
					SoundManager.instance.Play((int)SOUNDINDEX.EMPTY,false);
					
					// m_bEmpty keeps the pulse tween from restarting on every empty shot;
					// RefillBullet stops it.
					if (!m_bEmpty) {
						Hashtable argsDummy = new Hashtable();
						argsDummy["time"] = 0.3f;
						argsDummy["scale"] = Vector3.one * 0.9f;
						argsDummy["islocal"] = true;
						argsDummy["easetype"] = iTween.EaseType.linear;
						argsDummy["looptype"] = iTween.LoopType.pingPong.ToString();
						iTween.ScaleTo(m_oBullet, argsDummy);
						
						m_bEmpty = true;
					}
					return;
				}else
				{
					m_gData.TotalBullet = 100;
					SetReload (true);
					return;
				}
			}
		}
		
		m_gData.Bullet--;

		RaycastHit hit;
		// The shot is a ray through the centre of the main camera's screen, where the crosshair
		// sits.
		Ray ray = Camera.main.ScreenPointToRay (new Vector3 (Screen.width / 2, Screen.height / 2));
		if (Physics.Raycast (ray, out hit)) {
			RifeFire(hit);
		} 

		// Each shot adds the gun's AddOverHeat. The gauge, state colour and damage are refreshed
		// in that order, because SetOverHeat reads the state that CheckOverHeat stores.
		m_gData.OverHeat = m_gData.OverHeat + m_gData.AddOverHeat;
		ViewOverHeat ();
		CheckOverHeat ();
		SetOverHeat ();
		
		ViewSlot ();

		// Recoil: the crosshair widens to 1.3 and the gun holder tilts and jumps back with a small
		// random jitter; clearing m_bGunReturn lets UpdateGun ease it back.
		m_oCrossHair.transform.localScale = new Vector3 (1.3f, 1.3f, 1.0f);
		
		m_oControlGunParent.transform.localEulerAngles = new Vector3 (-0.5f, 0.5f, 0.0f);
		m_oControlGunParent.transform.localPosition = new Vector3 (UnityEngine.Random.RandomRange (0.0f, 0.007f), UnityEngine.Random.RandomRange (0.0f, -0.012f), -0.15f);
		m_bGunReturn = false;
		
		m_pSmoke.Emit (1);
		m_oFire.SendMessage("Fire");

		ViewGetCoin ();
	}

	void Reload() {
		m_gData.Reload ();
		ViewSlot ();
	}

	/// <summary>
	/// Idle bob: the holder drifts on y at 0.001 units per second between -0.0015 and 0.0015,
	/// reversing at each limit, about 3 seconds per sweep.
	/// </summary>
	void UpdateGunWait() {
		
		Vector3 vPos = m_oControlGunParent.transform.localPosition;
		vPos.y += Time.deltaTime * m_fGunDir * 0.001f;
		if (0.0f < m_fGunDir) {
			if (0.0015f < vPos.y) {
				m_fGunDir = -1.0f;
				vPos.y = 0.0015f;
			}
		} else {
			if (-0.0015f > vPos.y) {
				m_fGunDir = 1.0f;
				vPos.y = -0.0015f;
			}
		}
		m_oControlGunParent.transform.localPosition = vPos;
	}

	/// <summary>
	/// Eases the crosshair back to scale 1 at 10 per second, so recoil's 1.3 recovers in about 0.04
	/// seconds. It then runs either the reload or recoil recovery with idle bob and auto-fire, so
	/// no shot fires during a reload.
	/// </summary>
	void UpdateGun() {
		float deltaTime = Time.deltaTime;
		m_oCrossHair.transform.localScale = Vector3.MoveTowards (m_oCrossHair.transform.localScale, Vector3.one, 10.0f * deltaTime);

		if (m_bReload) {
			// Fever during a timed reload completes it at once.
			if (GameData.FEVER) {
				m_bReload = false;
				m_fReloadTime = 0.0f;
				
				GameManager.instance.SetView (m_tReload.gameObject, false);
				
				m_gData.Reload ();
				ViewSlot ();
				
				m_oControlGunParent.transform.localPosition = Vector3.zero;
				
				for (int i = 0; i < m_tReloadShadow.transform.GetChildCount(); i++) {
					GameManager.instance.SetView(m_tReloadShadow.transform.GetChild(i).gameObject, false);
				}
			}else
			{
				m_fReloadTime += Time.deltaTime;
				
				// Segments shown are the elapsed fraction times the child count, plus one: 10
				// segments, ReloadTime 2 and 0.5 seconds elapsed give floor(2.5) + 1 = 3.
				float totalChildCount = m_tReloadShadow.transform.GetChildCount () * (m_fReloadTime / m_gData.ReloadTime);
				int intChildCount = (int)totalChildCount;
				intChildCount++;
				
				for (int i = 0; i < m_tReloadShadow.transform.GetChildCount(); i++) {
					if (i >= intChildCount) {
						GameManager.instance.SetView(m_tReloadShadow.transform.GetChild(i).gameObject, false);
					}else
					{
						GameManager.instance.SetView(m_tReloadShadow.transform.GetChild(i).gameObject, true);
					}
				}
				
				
				// The gun drops back toward z -1 in the first half of the reload and returns to
				// rest in the second.
				if (m_gData.ReloadTime < m_fReloadTime) {
					SetReload (false);
					
					m_gData.Reload ();
					ViewSlot ();
					
					m_oControlGunParent.transform.localPosition = Vector3.zero;
				} else if (m_gData.ReloadTime / 2.0f < m_fReloadTime) {
					m_oControlGunParent.transform.localPosition = Vector3.MoveTowards (m_oControlGunParent.transform.localPosition, Vector3.zero, 7.0f * deltaTime);
				} else if (m_gData.ReloadTime / 2.0f > m_fReloadTime) {
					m_oControlGunParent.transform.localPosition = Vector3.MoveTowards (m_oControlGunParent.transform.localPosition, new Vector3 (0.0f, 0.0f, -1.0f), 7.0f * deltaTime);
				}
			}
		} else {
			Quaternion vStandard = Quaternion.Euler (0.0f, 0.0f, 0.0f);
			if (!m_bGunReturn) {
				m_oControlGunParent.transform.localRotation = Quaternion.Slerp (m_oControlGunParent.transform.localRotation, vStandard, deltaTime * 10.0f);
				m_oControlGunParent.transform.localPosition = Vector3.MoveTowards (m_oControlGunParent.transform.localPosition, Vector3.zero, deltaTime * 1.0f);

				// Recovery ends when either the rotation or the position is back at rest,
				// whichever comes first; the idle bob then takes over.
				if (vStandard == m_oControlGunParent.transform.localRotation || Vector3.zero == m_oControlGunParent.transform.localPosition) {
					m_bGunReturn = true;
				}
			} else {
				UpdateGunWait();
			}
			
			if (m_bFire) {
				AutoFire();
			}
		}
	}

	/// <summary>
	/// Counts above 99 show as 99.
	/// </summary>
	void ViewBomb() {
		int iBomb = GameManager.instance.ItemBomb;
		if (99 < iBomb) {
			iBomb = 99;
		}
		m_tItemBomb.text = iBomb.ToString ();
	}

	void ViewHealthUp() {
		int iLife = GameManager.instance.ItemLife;
		if (99 < iLife) {
			iLife = 99;
		}
		m_tItemLife.text = iLife.ToString();
	}

	/// <summary>
	/// Spawns only the explosion effect and sound; Bomb deals the damage, and NextBattle uses this
	/// call on its own as a visual.
	/// </summary>
	void BombEffect() {
		GameObject OBomb = (GameObject)Instantiate (BOMB);
		OBomb.transform.position = BombPos;
		
		SoundManager.instance.Play (1, false);
	}

	/// <summary>
	/// With bReLife true the bomb is free: no item is used and its kills add neither coins nor
	/// fever. A normal bomb with none left opens the grenade shop instead.
	/// </summary>
	void Bomb(bool bReLife = false) {
		if (!bReLife) {
			if (0 >= GameManager.instance.ItemBomb) {
				GameObject oObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
				oObj.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
				oObj.SendMessage("SetItem", ITEM.GRENADE);
				return;
			}
			
			GameManager.instance.ItemBomb--;
			ViewBomb ();
		}

		BombEffect ();

		GameObject[] arrZombieObject = GameObject.FindGameObjectsWithTag ("ZOMBIE");
		int iCoin = 0;
		foreach (GameObject oZombie in arrZombieObject) {
			ZombieRagdollScript zScript = oZombie.GetComponent<ZombieRagdollScript>();
			// Every zombie takes 10000 head damage; only a DIE reaction is counted, as both a kill
			// and a headshot.
			if(DAMAGEREACTION.DIE == zScript.Damage(10000.0f,DAMAGE.HEAD, BombPos, GUNTYPE.MISSILE, false)) {
				m_iTotalKill++;
				GameManager.instance.ResultData.Kill++;
				GameManager.instance.ResultData.HeadShot++;
				iCoin += zScript.GetCoin();
				if(!bReLife) {
					AddFever();
				}
			}
		}

		if (!bReLife) {
			m_iGetCoin += iCoin;
			ViewGetCoin ();
		}

		// Bosses take the same hit and count as kills but give no coins or fever.
		GameObject[] arrBosses = GameObject.FindGameObjectsWithTag ("BOSS");
		foreach (GameObject oZombie in arrBosses) {
			ZombieRagdollScript zScript = oZombie.GetComponent<ZombieRagdollScript>();
			if(DAMAGEREACTION.DIE == zScript.Damage(10000.0f, DAMAGE.HEAD, BombPos, GUNTYPE.MISSILE, false)) {
				m_iTotalKill++;
				GameManager.instance.ResultData.Kill++;
				GameManager.instance.ResultData.HeadShot++;
			}
		}
		
		GameObject[] arrShot = GameObject.FindGameObjectsWithTag ("ENEMYSHOT");
		foreach (GameObject oShot in arrShot) {
			Destroy (oShot);
		}
	}

	/// <summary>
	/// Does nothing at full health; otherwise it uses one health item to restore full health, or
	/// opens the health shop when none are left.
	/// </summary>
	void LifeUp() {
		if (m_fEnergy == GameData.ENERGY)	
			return;

		if (0 >= GameManager.instance.ItemLife) {
			GameObject oObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
			oObj.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
			oObj.SendMessage("SetItem", ITEM.HP);
			return;
		}

		GameManager.instance.ItemLife--;
		ViewHealthUp ();
		
		m_fEnergy = GameData.ENERGY;
		ViewGage ();
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound, so iRand is 0 to 6. Rewards are booked in
	/// ResultData for the end of the run, except coins, which go straight into m_iGetCoin.
	/// </summary>
	void RandCreatItem() {
		int iRand = UnityEngine.Random.Range (0, 7);
		
		BonusScript.BONUSITEM eItem = (BonusScript.BONUSITEM)iRand;
		int iCount = 0;
		switch (eItem) {
		case BonusScript.BONUSITEM.BOMB:
			iCount = 1;
			GameManager.instance.ResultData.ItemBomb++;
			break;
		case BonusScript.BONUSITEM.CASH:
			iCount = 1;
			GameManager.instance.ResultData.RewardCash++;
			break;
		case BonusScript.BONUSITEM.COIN:
			iCount = 2000;
			m_iGetCoin += 2000;
			break;
		case BonusScript.BONUSITEM.DOUBLEMONEY:
			iCount = 1;
			GameManager.instance.ResultData.ItemDoubleMoney++;
			break;
		case BonusScript.BONUSITEM.HEALTH:
			iCount = 1;
			GameManager.instance.ResultData.ItemHealth++;
			break;
		case BonusScript.BONUSITEM.POWER:
			iCount = 1;
			GameManager.instance.ResultData.ItemPower++;
			break;
		case BonusScript.BONUSITEM.SPEED:
			iCount = 1;
			GameManager.instance.ResultData.ItemSpeed++;
			break;
		}

		GameObject oObj = PopUpManager.instance.AddPopUp(POPUP_CATEGORY.BONUS);
		oObj.SendMessage("SetCategory", eItem);
		oObj.SendMessage("SetCount", iCount);

		ViewBomb ();
		ViewHealthUp ();
	}

	/// <summary>
	/// The bar is 64 pixels wide and fills up to 90 pixels high: a pack of 33 gives 29.7, truncated
	/// to 29.
	/// </summary>
	void ViewSteamPack() {
		float fSteam = GameManager.instance.SteamPack / 100.0f;
		float fPixelHeight = 90.0f * fSteam;
		int iPixelHeight = (int) fPixelHeight;
		m_sSteamPack.height = iPixelHeight;
		m_sSteamPack.SetPixelDimensions(64,iPixelHeight);
		m_sSteamPack.SetLeftPixel();
	}

	/// <summary>
	/// Pulses the goal counter between its scale and 12 until NextBattle stops it and restores
	/// scale 10.
	/// </summary>
	void SetHurryUp() {
		Hashtable argsDummy = new Hashtable();
		argsDummy["time"] = 0.4f;
		argsDummy["scale"] = new Vector3 (12.0f, 12.0f, 12.0f);
		argsDummy["easetype"] = iTween.EaseType.linear;
		argsDummy["looptype"] = iTween.LoopType.pingPong;
		iTween.ScaleTo(m_tViewZombie.gameObject, argsDummy);
	}

	void ViewGetCoin() {
		m_tGetCoin.text = "x " + m_iGetCoin.ToString ();
	}

	/// <summary>
	/// With free reload the count shown is magazine plus reserve, so 30 and 120 show 150, capped at
	/// 999. With infinite bullets the reserve text is left as SetObject set it.
	/// </summary>
	void ViewSlot() {
		int iTotalBullet = m_gData.TotalBullet;
		if (m_bItemReloadFree) {
			iTotalBullet += m_gData.Bullet;
		}

		if (999 < iTotalBullet) {
			iTotalBullet = 999;
		}

		if (!m_bItemInfinityBullet) {
			if (m_bItemReloadFree) {
				m_tTotalBullet.text = iTotalBullet.ToString ();
			} else {
				m_tTotalBullet.text = "/ " + iTotalBullet.ToString ();
			}
		}

		m_tBullet.text = m_gData.Bullet.ToString ();
	}

	/// <summary>
	/// Gauge width is OverHeat as a percentage capped at full: 45 gives 0.45 and 130 gives 1.
	/// </summary>
	void ViewOverHeat() {
		float fPersent = m_gData.OverHeat / 100.0f;
		if(1.0f < fPersent)
		{
			fPersent = 1.0f;
		}

		Vector3 vScale = m_oOverHeatGage.transform.localScale;
		vScale.x = fPersent;
		m_oOverHeatGage.transform.localScale = vScale;
	}

	/// <summary>
	/// Recolours the gauge only when the gun's state changes: cyan when cool, yellow at stage one,
	/// red at stage two.
	/// </summary>
	void CheckOverHeat() {
		if (m_eOverHeat != m_gData.OverHeatState) {
			m_eOverHeat = m_gData.OverHeatState;
			if(m_eOverHeat == OVERHEATSTATE.OVERHEAT_NONE) {
				m_oOverHeatGage.GetComponent<Sprite>().SetColor(Color.cyan);
				m_oOverHeatGage.GetComponent<Sprite>().ColorUpdate();
			}else if (m_eOverHeat == OVERHEATSTATE.OVERHEAT_ONE) {
				m_oOverHeatGage.GetComponent<Sprite>().SetColor(Color.yellow);
				m_oOverHeatGage.GetComponent<Sprite>().ColorUpdate();
			}else if (m_eOverHeat == OVERHEATSTATE.OVERHEAT_TWO) {
				m_oOverHeatGage.GetComponent<Sprite>().SetColor(Color.red);
				m_oOverHeatGage.GetComponent<Sprite>().ColorUpdate();
			}
		}
	}

	/// <summary>
	/// Gauge width is the fraction of full health, and the number is truncated, so 73.6 shows 73.
	/// </summary>
	void ViewGage() {
		
		int iLife = (int)m_fEnergy;
		m_tLife.text = iLife.ToString ();
		
		float fGage = m_fEnergy / GameData.ENERGY;
		Vector3 scale = m_oGage.transform.localScale;
		scale.x = fGage;
		m_oGage.transform.localScale = scale;
		
	}

	/// <summary>
	/// The last battle gets a pulsing red banner, removed after 3 seconds, and a faster music
	/// pitch. Other battles slide a banner in from the right and hand it to ViewCompleteBattle.
	/// Battle numbers are shown one-based.
	/// </summary>
	void ViewBattle(bool bLast = false) {
		GameObject oBattleTitle = (GameObject)Instantiate (Resources.Load ("Game/txtAlert"));
		oBattleTitle.transform.parent = m_oUi.transform;
		if (bLast) {
			Vector3 vPos = new Vector3(0.0f, 75.0f, 0.0f);
			oBattleTitle.transform.localPosition = vPos;
			
			string strText = "LAST BATTLE";
			m_tBattle.text = "LAST BATTLE";
			oBattleTitle.transform.GetComponent<TextMesh>().text = strText;
			oBattleTitle.transform.FindChild("txtAlert").GetComponent<TextMesh>().text = strText;
			oBattleTitle.transform.localScale = Vector3.one * 13;
			oBattleTitle.renderer.material.color = new Color(160 / 255.0f, 0 / 255.0f, 0 / 255.0f);
			
			m_tBattle.renderer.material.color = new Color(160 / 255.0f, 0 / 255.0f, 0 / 255.0f);
			
			Hashtable argsDummy = new Hashtable();
			argsDummy["time"] = 0.5f;
			argsDummy["scale"] = Vector3.one * 14;
			argsDummy["islocal"] = true;
			argsDummy["easetype"] = iTween.EaseType.linear;
			argsDummy["looptype"] = iTween.LoopType.pingPong.ToString();
			iTween.ScaleTo(oBattleTitle, argsDummy);
			
			Destroy(oBattleTitle, 3.0f);
			
			m_oUi.audio.pitch = 1.2f;
		} else {
			Vector3 vPos = new Vector3(520.0f, 75.0f, 0.0f);
			oBattleTitle.transform.localPosition = vPos;
			
			string strText = "BATTLE " + (m_iCurBattleCount + 1).ToString() + "/" + m_iTotalBattle.ToString();
			m_tBattle.text = "BATTLE " + (m_iCurBattleCount+1).ToString();
			oBattleTitle.transform.GetComponent<TextMesh>().text = strText;
			oBattleTitle.transform.FindChild("txtAlert").GetComponent<TextMesh>().text = strText;
			
			Hashtable args = new Hashtable();
			args["time"] = 0.6f;
			args["delay"] = 0.2f;
			args["easetype"] = iTween.EaseType.spring;
			args["position"] = new Vector3 (0.0f, 75.0f, 0.0f);
			args["islocal"] = true;
			args["oncompletetarget"] = gameObject;
			args["oncomplete"] = "ViewCompleteBattle";
			args["oncompleteparams"] = oBattleTitle;

			iTween.MoveTo(oBattleTitle, args);
		}
	}

	/// <summary>
	/// Called by iTween when the slide-in ends: moves the banner out to the left after 1 second and
	/// destroys it 3 seconds later.
	/// </summary>
	void ViewCompleteBattle(GameObject oTitle) {
		Hashtable args = new Hashtable();
		args["time"] = 0.5f;
		args["delay"] = 1.0f;
		args["easetype"] = iTween.EaseType.spring;
		args["islocal"] = true;
		args["position"] = new Vector3 (-520.0f, 75.0f, 0.0f);
		iTween.MoveTo(oTitle, args);
		
		Destroy(oTitle, 3.0f);
	}

	/// <summary>
	/// Moves to the next battle. m_bNextBattle limits Update to input, enemies and shots are
	/// removed, counters reset, and battle 0 is dropped so SetBattleData and SetZombie load the
	/// next one. After 2 seconds, or 3 before the last battle, hurry-up is reset and play resumes.
	/// </summary>
	IEnumerator NextBattle() {
		m_bNextBattle = true;

		// Only the explosion visual; enemies are removed directly below with no kills counted.
		BombEffect();

		iTween.Stop (m_tViewZombie.gameObject);
		SoundManager.instance.Stop (16);
		m_tViewZombie.transform.localScale = Vector3.one * 10;
		GameObject[] arrAllZombie = GameObject.FindGameObjectsWithTag("ZOMBIE");
		foreach (GameObject oZombie in arrAllZombie) {
			Destroy(oZombie);
		}
		GameObject[] arrBoss = GameObject.FindGameObjectsWithTag("BOSS");
		foreach (GameObject oBoss in arrBoss) {
			Destroy(oBoss);
		}
		GameObject[] arrShot = GameObject.FindGameObjectsWithTag("ENEMYSHOT");
		foreach (GameObject oShot in arrShot) {
			Destroy(oShot);
		}

		GameData.GAMETIME = 0.0f;
		m_iCurBattleCount ++;
		// Kill and time goals are per battle, so both restart at zero.
		m_iTotalKill = 0;
		bool bLast = false;
		float fTime = 2.0f;
		if (( m_iTotalBattle - 1 ) == m_iCurBattleCount) {
			SoundManager.instance.Play((int)SOUNDINDEX.WARNING,false);
			bLast = true;
			fTime = 3.0f;
		}
		
		m_fTimeSurvival = 0.0f;
		
		ViewBattle (bLast);
		
		m_arrScriptZombieList.RemoveAt(0);
		SetBattleData ();
		StartCoroutine (SetZombie());
		ViewZombie ();

		yield return new WaitForSeconds(fTime);

		m_bHurryUp = false;
		iTween.Stop (m_tViewZombie.gameObject);
		m_tViewZombie.transform.localScale = Vector3.one * 10;
		m_bNextBattle = false;
	}

	/// <summary>
	/// Continues a failed run: popups are cleared, a free bomb clears the field, health is full
	/// again and the HUD camera and music return.
	/// </summary>
	void Revival() {
		PopUpManager.instance.DeleteAll ();
		PopUpManager.instance.SetBaseControl (gameObject);
		m_bEnd = false;
		// The enemies that MissionComplete froze move again.
		Resume ();
		Bomb (true);
		m_fEnergy = GameData.ENERGY;
		ViewGage ();

		m_cUi.camera.enabled = true;
		m_oUi.audio.Play ();
	}

	/// <summary>
	/// Runs once per ending; the m_bEnd guard ignores later calls until Revival clears it. It
	/// freezes enemies, removes shots, shows the result object, stores the run's coins and hides
	/// the HUD. A success also sets off a free bomb.
	/// </summary>
	void MissionComplete(bool bSuccess) {
		if (false == m_bEnd) {
			GameManager.instance.ResultData.Complete = bSuccess;

			GameObject[] arrZombieObject = GameObject.FindGameObjectsWithTag ("ZOMBIE");
			foreach (GameObject oZombie in arrZombieObject) {
				ZombieRagdollScript zScript = oZombie.GetComponent<ZombieRagdollScript>();
				zScript.Pause(true);
				zScript.enabled = false;
				zScript.GetComponentInChildren<Animation>().Stop();
			}

			GameObject[] arrBoss = GameObject.FindGameObjectsWithTag ("BOSS");
			foreach (GameObject oBoss in arrBoss) {
				ZombieRagdollScript zScript = oBoss.GetComponent<ZombieRagdollScript>();
				zScript.Pause(true);
				zScript.enabled = false;
			}

			GameObject[] arrShot = GameObject.FindGameObjectsWithTag ("ENEMYSHOT");
			foreach (GameObject oShot in arrShot) {
				Destroy (oShot);
			}
						
			GameObject bg = (GameObject)Instantiate (MISSIONCOMPLETE);
			bg.SendMessage ("SetComplete", bSuccess);
			bg.SendMessage ("SetControl", gameObject);
			
			GameManager.instance.ResultData.RewardCoin = m_iGetCoin;

			m_cUi.camera.enabled = false;
			
			m_bEnd = true;
			
			m_oUi.audio.Stop ();
			SoundManager.instance.Stop (16);
			if(bSuccess) {
				Bomb (true);
			}
		}
	}

	/// <summary>
	/// Fades the red overlay by 1 alpha per second, so a full flash clears in 1 second, then hides
	/// it.
	/// </summary>
	void UpdatgeDamage() {
		if (m_bDamage) {
			Color cColor = m_oDamage.renderer.material.color;
			cColor.a -= Time.deltaTime;
			if (0.0f > cColor.a) {
				cColor.a = 0.0f;
				GameManager.instance.SetView(m_oDamage, false);
				m_bDamage = false;
			}
			m_oDamage.renderer.material.color = cColor;
		}
	}

	/// <summary>
	/// Armor takes the whole hit while any remains: 15 armor and a 20 hit leave 0 armor and health
	/// untouched. The hit is truncated for armor, so 7.9 takes 7. Only health falling below zero
	/// fails the mission.
	/// </summary>
	void Damage(float fDamage) {
		Color cColor = m_oDamage.renderer.material.color;

		cColor.a = 1.0f;
		m_oDamage.renderer.material.color = cColor;
		GameManager.instance.SetView (m_oDamage, true);
		m_bDamage = true;
		if (0 < GameManager.instance.Armor) {
			GameManager.instance.Armor -= (int)fDamage;
			if(0 > GameManager.instance.Armor) {
				GameManager.instance.Armor = 0;
			}

			m_tArmor.text = GameManager.instance.Armor.ToString();

			float fG = GameManager.instance.Armor / m_fMaxArmor;
			Vector3 scale = m_oArmorGage.transform.localScale;
			scale.x = fG;
			m_oArmorGage.transform.localScale = scale;

			SoundManager.instance.Play((int)SOUNDINDEX.PLAYERDAMAGE,false);
			if(m_bVibration) {
				PlatformManager.instance.Vibration();
			}
			return;
		}		
		m_fEnergy -= fDamage;
				
		if (0.0f > m_fEnergy) {
			m_fEnergy = 0.0f;
			MissionComplete (false);
		} else {
			ViewGage ();
			SoundManager.instance.Play((int)SOUNDINDEX.PLAYERDAMAGE,false);
			if(m_bVibration) {
				PlatformManager.instance.Vibration();
			}
		}
	}

	/// <summary>
	/// Zombies near a warp are messaged every frame while in range: within 2 units of the speed
	/// warp, 1.5 of the position warp, which sends the Warp1-to-Warp2 offset, and 1.3 of the double
	/// energy warp.
	/// </summary>
	void UpdateObject() {
		if (m_bWarp) {
			GameObject[] oZombies = GameObject.FindGameObjectsWithTag("ZOMBIE");
			if (null != m_oSpeedWarp) {
				Vector3 vWarp = m_oSpeedWarp.transform.position;
				foreach (GameObject oZombie in oZombies) {
					if(2.0f > Vector3.Distance(vWarp, oZombie.transform.position)) {
						oZombie.SendMessage("SetSpeedUp");
					}
				}
			}
			
			if(null != m_oEnegyWarp) 
			{
				Vector3 vWarp = m_oEnegyWarp.transform.position;
				foreach (GameObject oZombie in oZombies) {
					if(2.0f > Vector3.Distance(vWarp, oZombie.transform.position)) {
						oZombie.SendMessage("SetEnergyUp");
					}
				}
			}
			
			if(null != m_oPosWarp[0]) {
				Vector3 vWarp = m_oPosWarp[0].transform.position;
				foreach (GameObject oZombie in oZombies) {
					if(1.5f > Vector3.Distance(vWarp,oZombie.transform.position)) {
						oZombie.SendMessage("SetPosWarp",m_vWarp);
					}
				}
			}

			if(null != m_oDoubleEnegyWarp) {
				Vector3 vWarp = m_oDoubleEnegyWarp.transform.position;
				foreach (GameObject oZombie in oZombies) {
					if(1.3f > Vector3.Distance(vWarp,oZombie.transform.position)) {
						oZombie.SendMessage("SetEnergyDoubleUp");
					}
				}
			}
		}
	}
}
