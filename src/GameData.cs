using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameData {

	#region Define
    #endregion

    #region Game
    /// <summary>
    /// 불릿 타임( 8초 ) : 플레이어가 샷건에 첫 데미지를 입으면 발동됩니다. 동작은 고정하고 시간은 0.25초로 보정 ( 실시간으로 보정)
    /// </summary>
    public const float BULLET_TIME = 8f;
    /// <summary>
    /// 폭탄 타임( .5초 ) : 폭탄 아이템 사용시 발동. 폭탄들은 시간이 구현되어 있으므로 적들이 멈추는 효과만 구현.
    /// 슬로우: 적들이 모션과 함께 .5초간 멈춘뒤 재생됨.
    /// </summary>
    public const float BOMB_TIME = .5f;
    /// <summary>
    /// 카메라 쉐이크 ( 패드색이 움직이는 수치 )
    /// </summary>
    public const float SHAKE_MOVE = 1.5f;
    /// <summary>
    /// 카메라 쉐이크 ( 패드가 흔들리는 스피드 )
    /// </summary>
    public const float SHAKE_SPEED = 20f;
    /// <summary>
    /// 최대 Zombie 거리
    /// </summary>
    public const float MAXZOMBIESIDE = 40f;
    /// <summary>
    /// UI 이동거리 설정 
    /// </summary>
    public const float MOVEVALUE = 40;

    public const float CAMERASIDE = 40f;
    public const float CAMERADN = -80f;
    public const float CAMERAUP = 120f;
    /// <summary>
    /// 헤드샷 시 일정 비율로 시간이 흘러 줌으로써 잽싸게 타켓팅 이동이 되는 것을 보여줌.(1-> 헤드형태 , 2->이미지하나 가져오기)
    /// </summary>
    public const float TIMEHEADSHOTVIEW = .5f;

    public const int MAX_ORGANIZATION = 10;//Organization
    public const int MAX_STAGE = 20;//Stage개수
    public const int MAX_GUN = 20;//Gun 개수

    public const float STARTLINE = 33;//시작 좌표
    public const float ENDLINE = -12f;//Player 라인 좌표

    public const float MIN_SENSITIVITY = 1;//최소 마우스 민감도
    public const float MAX_SENSITIVITY = 10;//최대 마우스 민감도

    public const float PERCENT_HEADSHOT = 1.5f;//헤드샷시 추가 퍼센트
    public const float ALPHA_TIME = 0.15f;//알파효과 시간

    public const float ENERGY = 100f;//기본 에니지 값
    public const float GRAVITY =3f;//중력 수치
    public const float ZOMBIEDISTANCE = 2.2f;//좀비 거리

    public const float VIEWDISTANCE = -1f;

    public const float INGAME_UIVIEWRATE = 0.04f;
    #endregion

    #region GameOption
    public const int MAX_DAILYTASK = 3;

    public const int MAXSLOT = 2;//총 최대 슬롯
    public const float MIN_DAMAGE = 13f; // 최소 공격력
    public const float MAX_DAMAGE = 400f; // 최고 공격력
    public const float MIN_RATE = 0.08f; // 최소 연사력
    public const float MAX_RATE = 0.25f; // 최고 연사력


    public const float MIN_RELOAD = 0.8f; // 최소 재장전
    public const float MAX_RELOAD = 2f; // 최고 재장전

    public const float MIN_CRITICAL = 0.09f; // 최소 치명타 확률
    public const float MAX_CRITICAL = 0.4f; // 최대 치명타 확률

	public const float GAME_HURRYUPTIME = 10.0f;//서든엔딩 시간.
    public const int GAME_HURRYUPCOUNT = 10;//서든엔딩 체인지 갯수
    public const float ITEMDAMAGEUP = 1.5f;//아이템 발동시 데미지 난수 계수

    public const int HEADSHOTBONUS = 10;//총기 보너스

    public const int GUN_UNEQUIPNUM = 0;//기본 슬롯 
    #endregion

    #region GameName
    //씬이름
    public const string S_GAME = "Game";//게임씬
    public const string S_LOBBY = "Lobby";//로비씬
    public const string S_UPGRADE = "Upgrade";//업그레이드씬
    public const string S_SELECTWEAPON = "SelectWeapon";//총기선택씬
    public const string S_SHOP = "Shop";//상점씬
    public const string S_PROFILE = "Profile"; //프로필씬

    //데이터
    public const string NAME_PLAYCOUNT = "PLAYCOUNT";

    public const string NAME_COIN = "MONEY";//돈
    public const string NAME_CASH = "CASH";//캐쉬
    public const string NAME_LIFE = "LIFE";//생명
	public const string NAME_EXP = "EXP";//경험치
    public const string NAME_LEVEL = "LEVEL";//레벨
    public const string NAME_SENSITIVITY = "SENSITIVITY";//감도
    public const string NAME_GUNSLOT = "GUNSLOT";//총슬롯
    public const string NAME_ARMORLEVEL = "ARMORLEVEL";//아머데이터
    public const string NAME_ARMORENERGY = "ARMORENERGY";//아머데이터

    public const string NAME_COMPLETETUTORIAL = "COMPLETETUTORIAL";//튜토리얼 클리어
	public const string NAME_STEAMPACK = "STEAMPACK";//스팀팩
    //아이템
    public const string NAME_POWERUP = "POWERUP";//파워업
    public const string NAME_SPEEDUP = "SPEEDUP";//스피드업
    public const string NAME_DOUBLECASH = "DOUBLECASH";//2배머니
    public const string NAME_DOUBLEEXP = "DOUBLEEXP";//2배경험치
    public const string NAME_RELOADFREE = "RELOADFREE";//리로드 프리
    public const string NAME_IRONBULLET = "IRONBULLET";//기본총알번들(20)
    public const string NAME_INFINITYBULLET = "INFINITYBULLET";//음속탄찬 번들(20)
    public const string NAME_ITEMBOMB = "ITEMBOMB";//폭탄번들(5)
    public const string NAME_ITEMLIFE = "ITEMLIFE";//생명번들(1)
    public const string NAME_ITEMSLOT = "ITEMSLOT";//슬롯인벤토리(1)

    //통계
    public const string NAME_TOTALKILL = "TOTALKILL";//죽인수
    public const string NAME_TOTALHEADSHOT = "TOTALHEADSHOT";//헤드샷
    public const string NAME_TOTALMISSION = "TOTALMISSION";//완료한미션

    public const string NAME_TODAYTOTALKILL = "TODAYTOTALKILL";//죽인수
    public const string NAME_TODAYTOTALHEADSHOT = "TODAYTOTALHEADSHOT";//헤드샷
    public const string NAME_TODAYTOTALMISSION = "TODAYTOTALMISSION";//완료한미션

	//일일보상
	public const string NAME_TODAYFREEGP = "TODAYFREEGP";
    //업적
    public const string NAME_MISSIONDAY = "DAYMISSION";//일일미션
    public const string NAME_SELECTMISSION = "SELECTMISSION";//완료한미션
    //세션
    public const string NAME_COMPLETESET = "COMPLETESET";//1세션
    public const string NAME_COMPLETESTAGE = "COMPLETESTAGE";//1세션이 끝났을시 스테이지

    public const string NAME_CANITEM = "CANITEM";//아이템사용가능수
    public const string NAME_CANITEMKILL = "CANITEMKILL";//아이템사용필요킬수
    public const string NAME_CANBOMB = "CANBOMB";//폭탄사용가능수
    public const string NAME_CANBOMBKILL = "CANBOMBKILL";//폭탄사용필요킬수

    //데일리보너스
    public const string NAME_DAILYBONUSCOUNT = "DAILYBONUSCOUNT";
    public const string NAME_DAILYBONUS_LASTDAY = "DAILYBONUSLASTDAY";
    public const string NAME_DAILYBONUSTODAYCOUNT = "DAILYBONUSTODAYCOUNT";
    public const int MAXDAILYBONUSCOUNT = 2;
	//옵션
    public const string OPTION_SOUND = "OPTIONSOUND";
	public const string OPTION_VIBRATION = "OPTIONVIBRATION";
    public const string OPTION_NOTIFICATION = "OPTIONNOTIFICATION";
    public const string NOTI_FEVER = "NOTI_FEVER";

    //메시지
    public const string NOTI_GUNCHANGE = "NOTI_GUNCHANGE";
    public const string NOTI_INGAMEGUNCHANGE= "NOTI_INGAMEGUNCHANGE";
    public const string NOTI_SET = "NOTI_SET";
    public const string NOTI_ARMORREFAIR = "NOTI_ARMORREFAIR";

    /// <summary>
    /// 종료 버튼
    /// </summary>
    public const string BTN_QUIT = "Quit";//종료 버튼

    #endregion

    #region Gun
    public const float MAX_GUNSPEED = 0.13f;
    #endregion

    #region Armor
    public const float ARMORBASE = 50f;
    public const float ARMORLEVELUP = 10f;
    public const int ARMORLEVELUP_CASH = 5;
    public const int ARMORREFAIR_COIN = 4000;
    #endregion

    #region PopUp
    public const float POPUPINGAMEVIEWTIME = 0.3f;
    public const float POPUPVIEWTIME = 0.6f;
    public const float POPUPSTARTALPHA = 0f;
    /// <summary>
    /// Alpha here is on a 0–255 scale, not 0–1.
    /// </summary>
    public const float POPUPENDALPHA = 225f;
    #endregion

    #region etc
    /// <summary>
    /// 최대 과부하지수
    /// </summary>
    public const float MAX_OVERHEAT = 100f;
    /// <summary>
    /// 두번째 과부하 상황
    /// </summary>
    public const float OVERHEAT_TWO = 80f;
    /// <summary>
    /// 첫번째 과부하 상황
    /// </summary>
    public const float OVERHEAT_ONE = 60f;

    public const float BTN_PRESSSIZE = 0.9f;

    public const int MAX_VIEWTOTALBULLET = 999;//UI에 표시될 탄약
    public const int MAX_VIEWTOTALBOMB = 99;//UI에 표시될 폭탄
    public const int MAX_VIEWTOTALHEALTH = 99;//UI에 표시될 체력

    public const int MAXPURCHASE_ITEM = 8;

    public const int REVIVALCASH = 3;//부활 캐쉬
    public const int REVIEWBONUS = 10000;//리뷰 
    public const int FEEDBONUS = 3000;//피드백 보상

    public const int MAXLIFE = 5;//최대 생명수
    public const int LIFE_TIME = 20;//라이프 시간
    public const string NAME_LIFETIME = "LIFETIME";//라이프 시간
    public const int MAXCOMPLETELEVEL = 20;//최대 클리어 갯수
    public const float MAX_STEAMPACK = 100f;//최대 스팀팩 수
    public const float ADD_STEAMPACK = 3.3f;//증가되는 스팀팩 수
    public const float FEVER_TIME = 5.0f;
    public const int MAXCOUNT = 5;
    #endregion
    /// <summary>
    /// Static and mutable, so it is shared by all scenes and must be reset by whoever starts a
    /// game.
    /// </summary>
    public static float GAMETIME = 0;

    //아이템 하루제한갯수 폭탄1 생명1 슬롯1 기본총알 음속총알, 20게임마다 1씩
    //            단품            번들        가격
    public static int[,] ArrItemCount = new int[,]{ {10,10}, {3,3}, {10,0}, {0,10}, {3,0}, {0,3} , {1,0},{0,1}};//하루 최대 구매제한
    public static int[] ArrItemCash = new int[]{ 35,12,25,15,8,5,3,2};

    //cash가격
    public static float[,] m_arrCash = new float[,]{ {3600f,79.99f }, {2000,49.99f}, {700,19.99f},{300,9.99f},{50,1.99f} };
    //cash할인가격
    public static float[,] m_arrSaleCash = new float[,] { { 6480f, 79.99f }, { 3000, 49.99f }, { 1050, 19.99f }, { 420, 9.99f }, { 60, 1.99f } };
    //즉시지급 상품  수량 가격
    //머니가격
    public static float[,] m_arrMoney = new float[,] { { 1800000f,79.99f }, { 1000000f,49.99f }, { 350000f,19.99f }, { 150000f,9.99f }, { 25000f,1.99f } };
    //머니할인가격
    public static float[,] m_arrSaleMoney = new float[,] { { 3240000f,79.99f }, { 1500000f,49.99f }, { 525000f,19.99f }, { 210000f,9.99f }, { 30000f,1.99f } };

    //일일보상.
    public static int[] DailyBonusCoin = new int[]{2000,4000,6000,8000,10000}; 
    public static bool FEVER = false;
}

public class BattleData
{
    public GAMEMODE Mode;
    public float fContent;//총 게임시간

    public ArrayList arrZombieData = new ArrayList();//ZombieData값저장

    public BattleData()
    {
    }
}


public class ZombieBossData
{
    public int iId;
    public int iRoute;
    public float fHpRate;
    public float fSpRate;

    public float[] arrMoveTime;
    public float fAttackWait;
    public float fAttackDamage;

    public ZombieBossData()
    {
    }
}

public class ZombieGroup
{
    public int iId;
    public int iCount;
    public int iRoute;
    public float fMinTime;
    public float fMaxTime;
}

public class GunData
{
    public int iId;//아이디
    public string strName;//이름
    public string strViewName;//이름 > 인벤토리에서 출력될 이름임.
    public int iLockLv;//잠금해제레벨
    public GUNTYPE  eType;//타입
    //Property
    private float fSpeed;//발사속도
    private float fDamage;//대미지
    private float fCritical;//치명적타격확률
    private float fReload;//장전속도
    public float[] arrSpeed;//스케일
    public float[] arrDamage;//스케일
    public float[] arrCritical;//스케일


    EncryptInt m_ePurchaseGp = new EncryptInt();//구매GP
    EncryptInt m_ePurchaseCash = new EncryptInt();//구매Cash
    EncryptInt m_ePurchaseBullet = new EncryptInt();//구매bullet
    EncryptInt m_eRefairGp = new EncryptInt();//GP
    public int[] arrLevelGp;//레벨업GP

    EncryptInt m_eLevel = new EncryptInt();//현재Level   
    EncryptInt m_eMaxLevel = new EncryptInt();//최고Level 
    EncryptInt m_eTotalBullet= new EncryptInt();//토탈실탄개수
    EncryptInt m_eCatridge = new EncryptInt();//탄창수
    EncryptInt m_eBullet = new EncryptInt();//실탄개수
    EncryptInt m_eLevelGp = new EncryptInt();//레벨업GP

    public Vector3 vUiScale = Vector3.zero;//UI 스케일
    public Vector3 vUiPos = Vector3.zero;//UI 위치
    //현재 레벨
    public int Lv { get { return m_eLevel.encValue; }set { m_eLevel.encValue = value; } }
    //최고 레벨
    public int MaxLv { get { return m_eMaxLevel.encValue; } set { m_eMaxLevel.encValue = value; } }
    //총 총알
    public int TotalBullet { get { return m_eTotalBullet.encValue; }  set { m_eTotalBullet.encValue = value; } }
    //탄창
    public int Catridge { get { return m_eCatridge.encValue; } set { m_eCatridge.encValue = value; } }
    //실탄
    public int Bullet { get { return m_eBullet.encValue; } set { 
            // Negative ammo is clamped to 0, so decrements past empty are harmless.
            if(0 > value )value = 0;
            m_eBullet.encValue = value; 
        } }
    //발사속도
    public float Speed { get { return fSpeed; } set { fSpeed = value; } }
    //데미지
    public float Damage { get { return fDamage; } set { fDamage = value; } }
    //크리티컬
    public float Critical { get { return fCritical; } set { fCritical = value; } }
    //재장전 시간
    public float ReloadTime { get { return fReload; } set { fReload = value; } }
    //레벨업 GP
    public int LevelGp { get { return m_eLevelGp.encValue;} set { m_eLevelGp.encValue = value; } }
    //구매시 GP
    public int PurchaseGp { get { return m_ePurchaseGp.encValue; } set { m_ePurchaseGp.encValue = value; } }
    //구매시 Cash
    public int PurchaseCash { get { return m_ePurchaseCash.encValue; } set { m_ePurchaseCash.encValue = value; } }
    /// <summary>
    /// 구매시 bullet 
    /// </summary>
    public int PurchaseBullet { get { return m_ePurchaseBullet.encValue; } set { m_ePurchaseBullet.encValue = value; } }
    //Refair GP
    public int RefairGp
    {
        get {
            // The repair price scales with current overheat as a percentage: a base of 4000 GP at
            // overheat 50 gives 2000, and at 0 overheat it is 0.
            int iGp = m_eRefairGp.encValue;
            float fOverHeat = OverHeat / 100;
            float fCalc = (float)iGp * fOverHeat;
            // The cast truncates toward zero, so 4000 at overheat 0.02 gives 0.8, which becomes 0.
            return (int)fCalc; 
        }
        set {
            m_eRefairGp.encValue = value;
        }
    }
    /// <summary>
    /// 육성이 가능한가?
    /// </summary>
    public bool CanRefair
    {
        get {
            // Repair is possible whenever any overheat remains, even if the computed price
            // truncates to 0.
            if (0 < OverHeat)
                return true;
            return false;
        }
    }

    float fOverHeat;//과부하 수치
    float fAddOverHeat;//추가 과부하 수치
    /// <summary>
    /// 과부하 수치
    /// </summary>
    public float OverHeat
    {
        get { return fOverHeat; }
        set
        {
            // Clamps to the range 0 to MAX_OVERHEAT (100), which keeps RefairGp at or below its
            // base value.
            if (GameData.MAX_OVERHEAT < value)
                value = GameData.MAX_OVERHEAT;
            if (0 > value)
                value = 0;
            fOverHeat = value; 
        }
    }
    /// <summary>
    /// 추가 과부하 수치
    /// </summary>
    public float AddOverHeat{ get { return fAddOverHeat; }set { fAddOverHeat = value; } }
    /// <summary>
    /// 지금 어느정도 과부하 되어있는지.. 확인
    /// </summary>
    public OVERHEATSTATE OverHeatState
    {
        get
        {
                // Thresholds are exclusive: exactly 80 is still OVERHEAT_ONE and exactly 60 is
                // OVERHEAT_NONE. The higher level must be tested first.
                if ( GameData.OVERHEAT_TWO < OverHeat)
                    return OVERHEATSTATE.OVERHEAT_TWO;
                if ( GameData.OVERHEAT_ONE < OverHeat)
                    return OVERHEATSTATE.OVERHEAT_ONE;
                
                return OVERHEATSTATE.OVERHEAT_NONE;
            
        }
    }
    /// <summary>
    /// 레벨 설정->
    /// 각종 스타일 결정.
    /// </summary>
    public void SetLevel()
    {
        // Lv indexes the per-level stat tables directly, so every array needs at least MaxLv
        // entries; an out-of-range Lv throws.
        int iLevel = Lv;
        fSpeed = arrSpeed[iLevel];
        fDamage = arrDamage[iLevel];
        fCritical = arrCritical[iLevel];

        // No upgrade price is looked up at the top level, so arrLevelGp can be one entry shorter
        // than the stat tables and LevelGp keeps its old value there.
        if (false == IsMaxLevel())
            LevelGp = arrLevelGp[iLevel];

    }
    /// <summary>
    /// 레벨을 로딩한다.
    /// </summary>
    public void LoadLevel()
    {
        string zKey = "Gun" + iId.ToString();
        string bKey = "GunBullet" + iId.ToString();
        string overHeatKey = "GunOverHeat" + iId.ToString(); //과부하 수치
        // Level and total ammo use the encrypted store, while overheat is a plain float in
        // PlayerPrefs; each key is tied to iId.
        Lv = GameManager.instance.LoadEncrypteInt(zKey, 0);
        TotalBullet = GameManager.instance.LoadEncrypteInt(bKey, 0);
        OverHeat = PlayerPrefs.GetFloat(overHeatKey, 0); // 과부하 수치
        // The magazine always starts empty after loading, so a Reload is needed before firing.
        Bullet = 0; //실탄 0
        SetLevel();//레벨 셋팅
    }
    /// <summary>
    /// 장전!
    /// </summary>
    /// <returns>Success OR Fail</returns>
    public bool Reload()
    {
        // With infinite ammo the magazine is refilled without touching TotalBullet.
        if( GameManager.instance.ItemInfinityBullet )
        {
            Bullet = Catridge;
            return true;
        }
        //탄창에서 실탄을 뺀수 -> 장전 갯수.

        int iReloadCount = Catridge - Bullet;

        // Example: Catridge 30, Bullet 5, TotalBullet 100 takes 25, leaving 75. A full magazine
        // takes 0 and still returns true.
        if (iReloadCount <= TotalBullet)
        {
            Bullet = Catridge;
            TotalBullet -= iReloadCount;
            return true;
        }

        // When reserve is short, the whole reserve is added to the rounds already in the magazine.
        if (0 < TotalBullet)
        {
            Bullet += TotalBullet;
            TotalBullet = 0;
            return true;
        }

        // Fails only when nothing is in reserve and infinite ammo is off.
        return false;
    }
    /// <summary>
    /// 레벨을 세이브한다.
    /// </summary>
    public void SaveLevel()
    {
        // Keeps the saved level at most MaxLv-1, the highest level IsMaxLevel accepts; this also
        // changes Lv in memory.
        if (MaxLv <= Lv)
            Lv = MaxLv - 1;
        string zKey = "Gun" + iId.ToString();
        string overHeatKey = "GunOverHeat" + iId.ToString(); //과부하 수치
        GameManager.instance.SaveEncrypteInt(zKey, Lv);
        PlayerPrefs.SetFloat(overHeatKey, OverHeat); // 과부하 수치

    }
    /// <summary>
    /// 전체 총알을 세이브한다.
    /// </summary>
    public void SaveTotalBullet()
    {
        string bKey = "GunBullet" + iId.ToString();
        GameManager.instance.SaveEncrypteInt(bKey, TotalBullet);
    }
    /// <summary>
    /// 구매했는가
    /// </summary>
    public bool Purchase
    {
        get 
        {
            string zKey = "Gun" + iId.ToString() + "Purchase";
            if (EncryptedPlayerPrefs.GetInt(zKey, 0) == 1)
                return true;
            return false;
        }
        set
        {
            string zKey = "Gun" + iId.ToString() + "Purchase";
            // Purchase can only be set, never cleared; assigning false does nothing.
            if (false == value)
                return;
            // Skips the write when the flag is already stored.
            if (1 == EncryptedPlayerPrefs.GetInt(zKey, 0)) 
                return;
            EncryptedPlayerPrefs.SetInt(zKey, 1);
        }
    }
    /// <summary>
    /// 구매 가능 여부(레벨)
    /// </summary>
    public bool CanPurchaseLv
    {
        get 
        {
            if (GameManager.instance.Level >= iLockLv)
                return true;
            return false;
        }
    }
    /// <summary>
    /// 맥스 레벨인가;;
    /// </summary>
    /// <returns></returns>
    public bool IsMaxLevel()
    {
        // Levels run from 0, so MaxLv-1 is the top; with MaxLv 10 the top is level 9.
        if (MaxLv - 1 <= Lv)
            return true;
        return false;
    }
}
public class ZombieInfo
{
    public int id;//ID
    public ZOMBIETYPE eType;
    public string strSelect;//프리팹
    public int SelectMaterial;//정점
    private int m_iCoin;//코인
    public float Speed;//속도
    public float Energy;//에너지
    public float Attack;//공격력
    public float AttackTime;//공격판정대기시간
    public float AttackAniTime;//공격대기시간  
    //애니메이션 이름
    public string strAniDefault;//대기
    public string strAnihit;//맞기
    public string strAnihit1;//맞기2
    public string strAniStandUp;//일어남
    public string strAniAttack;//공격
    public string strAniMove;//이동
    public string strAniHeadShotDie;//헤드샷당해서 죽는 모션
    public string strAniDie;//죽는 모션

    public ZombieInfo CopyInfo()
    {
        ZombieInfo newinfo = new ZombieInfo();
        newinfo.id = id;
        newinfo.eType = eType;
        newinfo.strSelect = strSelect;
        newinfo.SelectMaterial = SelectMaterial;
        // Copies the unscaled base, so the copy's reward is scaled once on read.
        newinfo.m_iCoin = m_iCoin;
        newinfo.Speed = Speed;
        newinfo.Energy = Energy;
        newinfo.Attack = Attack;
        newinfo.AttackTime = AttackTime;
        newinfo.AttackAniTime = AttackAniTime;
        newinfo.strAniDefault = strAniDefault;
        newinfo.strAnihit = strAnihit;
        newinfo.strAnihit1 = strAnihit1;
        newinfo.strAniStandUp = strAniStandUp;
        newinfo.strAniAttack = strAniAttack;
        newinfo.strAniMove = strAniMove;
        newinfo.strAniHeadShotDie = strAniHeadShotDie;
        newinfo.strAniDie = strAniDie;
        return newinfo;
    }
    //코인
    public int RewardCoin
    {
        get
        {
            int iCoin = m_iCoin;
            // The base coin is scaled by the selected difficulty: 100 coins at SelectLevel 2 gives
            // 100 × 2.5 = 250. m_iCoin keeps the unscaled value.
            iCoin = (int)((float)iCoin * ((float)GameManager.instance.SelectLevel * 0.5f + 1.5f));
            return iCoin;
        }
        set
        {
            m_iCoin = value;
        }
    }
}
public class Route
{
    public int iId;
    public float fSpeedRate = 1;
    public ArrayList arrPos = new ArrayList();
}
public class RoutePos
{
    public Vector3 vPos;
    public Vector3 vRand;
}
/// <summary>
/// 스테이지 런타임 데이터 ( PlayPrefs ) 사용시에는 문자열로 바꿔서 저장하기.
/// </summary>
public class StageInfo
{
    public int iPos;//포지션 셋팅된 Pos 번호에 맞춰서 결정됩니다 ( 주문서 참조)

    private int m_iMap;//맵 번호 (Debug)
    private int m_iStage;//Stage ID 번호 저장
    private int iLevel;
    private GAMEMODE eMode;//몬스터 모드 (Debug)
    private float m_fContent;//조건 (Debug)
    private int m_iRewardCoin;//코인
    private int m_iRewardCash;//캐시 (Debug)
    public int iMissionFail;
    public int iFailClearCount;

    public StageInfo()
    {

    }
    public StageInfo(int iTempPos, int iTempMap, int iTempStage,int iTempLevel, GAMEMODE eTempMode, float fTempContent, int iTempRewardCoin, int iTempRewardCash, int iTempMisisonFail)
    {
        iPos = iTempPos;
        Map = iTempMap;
        iLevel = iTempLevel;
        // Stage is set after Map and iLevel but its own check reads the player's current level,
        // not iTempLevel.
        Stage = iTempStage;
        eMode = eTempMode;
        Content = fTempContent;
        RewardCoin = iTempRewardCoin;
        RewardCash = iTempRewardCash;
        iMissionFail = iTempMisisonFail;
        // Random.Range with ints excludes the upper bound, so this yields 2 or 3.
        iFailClearCount = UnityEngine.Random.Range(2, 4);
    }
    private int GetReturnMap(int iTempMap)
    {
        int iRand = iTempMap;
        
        LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
        if (levelData.arrMap.Contains(iTempMap) )
            return iTempMap;
        else
        {
            // Falls back to a random entry of the level's map list; an empty list makes the index
            // lookup throw.
            int iTempRand = UnityEngine.Random.Range(0, levelData.arrMap.Count);
            return (int)levelData.arrMap[iTempRand];
        }

       
    }
    private int GetReturnStage(int iTempStage)
    {
        int iRand = iTempStage;

        LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
        bool bFailStage = false;
        // Negative ids and ids at or past iLastStage are both replaced; valid stages are 0 to
        // iLastStage-1, matching Random.Range's exclusive upper bound.
        if (0 > iTempStage)
        {
            bFailStage = true;
        }
        else if (levelData.iLastStage <= iTempStage)
        {
            bFailStage = true;
        }
        if (bFailStage)
        {
            iRand = UnityEngine.Random.Range(0,levelData.iLastStage);
        }

        return iRand;
    }
    private int GetReturnRewardCoin()
    {
        LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
        return levelData.iRewardCoin;
    }
    private int GetReturnRewardCash()
    {
        LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
        return levelData.iRewardCash;
    }
    /// <summary>
    /// Depends on eMode being set first; the constructor assigns Mode before Content for this
    /// reason, otherwise the range check would use the previous mode.
    /// </summary>
    private float GetReturnContent(float fTempContent)
    {
        LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
        float fContent = fTempContent;
        bool bContentFail = false;
        int iTempContent = (int)fTempContent;
        if (eMode == GAMEMODE.KILLCOUNT)
        {
            // The range is inclusive at both ends; for arrKill {10, 30}, a content of 10 or 30 is
            // kept and 31 is replaced.
            if (levelData.arrKill[0] > iTempContent)
                bContentFail = true;
            if (levelData.arrKill[1] < iTempContent)
                bContentFail = true;
        }
        else if (eMode == GAMEMODE.TIMESURVIVAL)
        {
            if (levelData.arrTime[0] > iTempContent)
                bContentFail = true;
            if (levelData.arrTime[1] < iTempContent)
                bContentFail = true;
        }
        if ( bContentFail )
        {
            if (eMode == GAMEMODE.KILLCOUNT)
                fContent = UnityEngine.Random.Range(levelData.arrKill[0], levelData.arrKill[1]);
            else if (eMode == GAMEMODE.TIMESURVIVAL)
                fContent = UnityEngine.Random.Range(levelData.arrTime[0], levelData.arrTime[1]);
        }
        return fContent;
    }
    public GAMEMODE Mode{ get {return eMode; } set { eMode = value; } }
    /// <summary>
    /// Reading Map re-checks the stored map against the current level's map list and replaces it
    /// with a random allowed map if it is absent, so two reads can differ when the level changes
    /// between them.
    /// </summary>
    public int Map { get { m_iMap = GetReturnMap(m_iMap); return m_iMap; } set { m_iMap = GetReturnMap(value); } }
    /// <summary>
    /// Reading Stage re-checks the stored value against the current player level's last stage, so a
    /// stage id saved under one level may come back as a different random stage once the level
    /// changes.
    /// </summary>
    public int Stage { get { m_iStage = GetReturnStage(m_iStage); return m_iStage; } set { m_iStage = GetReturnStage(value); } }
    /// <summary>
    /// The value passed to the setter is ignored; the reward always comes from the current level's
    /// data, both on set and on every get.
    /// </summary>
    public int RewardCoin { get { m_iRewardCoin = GetReturnRewardCoin(); return m_iRewardCoin; } set { m_iRewardCoin = GetReturnRewardCoin(); } }
    /// <summary>
    /// Like RewardCoin, the assigned value is discarded and the cash reward is re-read from the
    /// current level's data on each access.
    /// </summary>
    public int RewardCash { get { m_iRewardCash = GetReturnRewardCash(); return m_iRewardCash; } set { m_iRewardCash = GetReturnRewardCash(); } }
    /// <summary>
    /// Content is clamped by mode: outside the level's kill or time range it is replaced with a
    /// random value inside that range, and other modes keep it as given.
    /// </summary>
    public float Content { get { m_fContent = GetReturnContent(m_fContent); return m_fContent; } set { m_fContent = GetReturnContent(value); } }

    /// <summary>
    /// 스테이지 정보를 쉼표로 구분된 문자열로 바꾼다.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        int iMode = (int)eMode;
        // Reading Content and the other properties here can rewrite the stored fields, so
        // serializing may change the object it serializes.
        int iContent = (int)Content;
        int iDummy = 0;
        // Ten comma-separated fields in a fixed order; the last is always 0. A parser must read
        // them in this same order.
        return iPos.ToString() + "," + Map.ToString() + "," + Stage.ToString() + "," + iLevel.ToString() + "," + iMode.ToString()  + "," + iContent.ToString()
     + "," + RewardCoin.ToString() + "," + RewardCash.ToString() + "," + iMissionFail.ToString() + "," + iDummy.ToString(); 
    }




}
/// <summary>
/// 스테이지 데이터
/// </summary>
public class StageData
{
    public int iLevel;//현재 스테이지 레벨
    public int iId; //현재 스테이지 아이디 - > 까만색 스테이지 : [+- 2], 하늘색 스테이지 : [+- 3] , 회색 스테이지 : [+- 5], 검은색 스테이지 : [+- 10]
    public int iMap; // 랜덤으로 나오는 곳이
    public int iPos;//위치 - > 랜덤이니까 상관없고
    public int iColor;//색 - > 사이드형 게임 시간,킬 관련
    public int iBattle;
}
public class RESULTDATA
{
    public bool Complete; //스테이지clear여부
    public int Kill;//죽인 수
    public int HeadShot;//헤드샷 수   
    public int RewardCoin; //획득 코인
    public int RewardCash;//획득 캐쉬
    public int ItemBomb;//폭탄아이템
    public int ItemHealth;//체력회복 아이템
    public int ItemSpeed;//스피드업 아이템
    public int ItemPower;//파워업 아이템
    public int ItemDoubleMoney;//더블 캐쉬 아이템

    public void Init()
    {
        Complete = false;
        Kill = 0;
        HeadShot = 0;
        RewardCoin = 0;
        RewardCash = 0;
        ItemBomb = 0;
        ItemHealth = 0;
        ItemDoubleMoney = 0;
        ItemSpeed = 0;
        ItemPower = 0;
    }
}
public class LevelData
{
    public int iId;
    public string strName;
    public int iScore;//레밸별 점수
    public int iLastStage;//마지막 스테이지
    private float m_fStageTime;//스테이지별 시간
    private float m_fStageCount;//스테이별 좀비수
    private float m_fStageHpRate;//스테이지별 좀비체력 계수
    private float m_fStageSpRate;//스테이지별 좀비스피드 계수
    public int iItemKill;//(아이템발동 수)
    public int iRewardCoin;//승리시(획득코인)
    public int iRewardCash;//승리시(획득캐쉬)
    public int[] arrLvUpBonus = new int[7];//레벨업시 추가 캐쉬
    public ArrayList arrMap = new ArrayList();//맵
    public ArrayList arrBossStage = new ArrayList();//보스좀비한마리추가 스테이지 넘버 리스트

    /// <summary>
    /// 모드별 스테이지 조건 범위 (Min/Max)
    /// </summary>
    public int[] arrKill = new int[2];//Stage Array Min/Max
    public int[] arrTime = new int[2];//Stage Array Min/Max 
    public LevelData()
    {
    }
}


public class ArmorData
{
    public int iLevel;    
    public float fEnergy;
    public int iUpgradeCash;
    public int iRefairCoin;

    public ArmorData()
    {
    }
}

public class AchievementData
{
    public AchivementType eType;//컨텐츠 타입
    public int iId;//ID
    public string strTitle;//타이틀
    public int iCount;//카운트
    public int iRewardCoin;//보상코인
    public int iRewardCash;//보상캐쉬
    public bool Success//성공여부
    {
        get
        {
            // The key joins the type number and id, so ids only need to be unique within one
            // achievement type.
            string zKey = ((int)eType).ToString() + "_" + iId.ToString();
            int iData = EncryptedPlayerPrefs.GetInt(zKey, 0);
            if (0 == iData) return false;
            else return true;
        }
        set
        {
            int iData = 0;
            if (false == value)
                iData = 0;
            else
                iData = 1;
            string zKey = ((int)eType).ToString() + "_" + iId.ToString() ;
            EncryptedPlayerPrefs.SetInt(zKey, iData);
        }
    }
    /// <summary>
    /// 성공할 수 있는가
    /// </summary>
    /// <returns></returns>
    public bool CanSuccess()
    {
        // An achievement already marked successful can never be claimed again.
        if (true == Success)
            return false;
        if (eType == AchivementType.KILL)
        {
            if (GameManager.instance.TotalKill >= iCount)
                return true;
        }
        else if (eType == AchivementType.HEADSHOT)
        {
            if (GameManager.instance.TotalHeadShot >= iCount)
                return true;
        }
        else if (eType == AchivementType.GUNUPGRADE)
        {
            // For upgrade achievements iCount holds a gun id, not a count.
            GunData gundata = GameManager.instance.GetGunData(iCount);
            if (true == gundata.IsMaxLevel())
                return true;
           
        }
        return false;
    }
}
public class TaskData
{
    public TaskType eType;//컨텐츠 타입
    public int iId;//ID
    public string strTitle;//타이틀
    public int iCount;//카운트
    public int iRewardCoin;//보상코인
    public int iRewardCash;//보상캐쉬
    public bool Success//성공여부
    {
        get
        {
            // Keyed by id alone, so task ids must be unique across all task types.
            string zKey = "Mission_" + iId.ToString();
            int iData = EncryptedPlayerPrefs.GetInt(zKey, 0);
            if (0 == iData) return false;
            else return true;
        }
        set
        {
            int iData = 0;
            if (false == value)
                iData = 0;
            else
                iData = 1;
            string zKey = "Mission_" + iId.ToString();
            EncryptedPlayerPrefs.SetInt(zKey, iData);
        }
    }
    /// <summary>
    /// 성공할 수 있는가
    /// </summary>
    /// <returns></returns>
    public bool CanSuccess()
    {
        if (eType == TaskType.KILL)
        {
            if (GameManager.instance.TodayTotalKill >= iCount)
                return true;
        }
        else if (eType == TaskType.HEADSHOT)
        {
            if (GameManager.instance.TodayTotalHeadShot >= iCount)
                return true;
        }
        else if (eType == TaskType.MISSION)
        {
            if (GameManager.instance.TodayTotalMission >= iCount)
                return true;
        }      
        return false;
    }
}
public class DailyTaskData
{
    public TaskData[] arrTask = new TaskData[GameData.MAX_DAILYTASK];

    public bool CanSuccess()
    {
        // Assumes all three slots are filled; a null entry throws.
        for( int i = 0; i < GameData.MAX_DAILYTASK; ++i )
        {
            if (true == arrTask[i].Success)
                continue;
            if (true == arrTask[i].CanSuccess())
                return true;
        }
        return false;
    }
}
//좀비 스폰 시간계산
public class SortZombieClass : IComparer<ZombieData>, IComparer
{
    /// <summary>
    /// Equal spawn times compare as 1, so their order after sorting is not kept.
    /// </summary>
    public int Compare(ZombieData a, ZombieData b)
    {
        if (a.fTime >= b.fTime)
            return 1;
        return -1;
    }
    public int Compare(object x, object y)
    {
        return Compare((ZombieData)x, (ZombieData)y);
    }
}
//화면에 출력되는 팝업 순서 체크.
public class SortPopUpClass : IComparer<POPUP_CATEGORY>, IComparer
{
    public int Compare(POPUP_CATEGORY a, POPUP_CATEGORY b)
    {
        // Orders popups by the numeric order of POPUP_CATEGORY, lowest first.
        if (a >= b)
            return 1;
        return -1;
    }
    public int Compare(object x, object y)
    {
        return Compare((POPUP_CATEGORY)x, (POPUP_CATEGORY)y);
    }
}
