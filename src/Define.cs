// The game's enums and constant holders, at the top level because every call site names them bare.

/// <summary>
/// Queued popups are shown lowest value first (Lobby and Result sort them), so TUTORIAL comes before SALE
/// before DAILY, and TUTORIALBONUS before LEVELUP.
/// </summary>
public enum POPUP_CATEGORY
{
	TUTORIAL,
	SALE,
	DAILY,
	TUTORIALBONUS,
	LEVELUP,
	BONUS,
	BUYITEM,
	FAILEDNOTI,
	FIRSTPURCHASEBONUS,
	GUNCHANGE,
	LEAVEMISSION,
	LOADING,
	MISSION,
	NOTI,
	OPTION,
	PAUSE,
	QUEST,
	REFILL,
	RESULT,
	REVIVAL,
	SETSELECT,
	SLOTCHANGE,
	FREEGOLD,//FreeGoldScript, made by PlatformManager for the offer wall's reward
}

public enum ITEM
{
	NONE,
	RELOADFREE,
	IRONBULLET,
	INFINITYBULLET,
	SPEEDUP,
	POWERUP,
	DOUBLECASH,
	DOUBLEEXP,
	GRENADE,
	HP,
}

/// <summary>
/// A stage script's &lt;Type&gt; is this number.
/// </summary>
public enum GAMEMODE
{
	KILLZOMBIE = 0,
	TIMESURVIVAL = 1,
	BOSS = 2,
	KILLCOUNT = 3,
}

public enum GUNTYPE
{
	RIFE,
	MISSILE,
}

/// <summary>
/// GunData.OverHeatState gives one of the three OVERHEAT_ states; MAX_OVERHEAT is apart from them
/// (GameManagerScript's "not known yet").
/// </summary>
public enum OVERHEATSTATE
{
	OVERHEAT_NONE,
	NOMAL = OVERHEAT_NONE,
	OVERHEAT_ONE,
	OVERHEAT_TWO,
	MAX_OVERHEAT,
}

public static class GUNOVERHEATSTATE
{
	public const OVERHEATSTATE NOT = OVERHEATSTATE.OVERHEAT_NONE;
}

public static class GUNOVERHEATCATEGORY
{
	public const OVERHEATSTATE NORMAL = OVERHEATSTATE.OVERHEAT_NONE;
}

/// <summary>
/// A zombie kind's &lt;type&gt; in Scripts/Zombies is this number.
/// </summary>
public enum ZOMBIETYPE
{
	NORMAL,
	ARMOR,
	JUMP,
	FLY,
	SPIDER,
	MONSTER,
	THROW,
	SPEEDCHANGE,
	DRAGON,
	HELI,
	BOSS,
}

public enum AchivementType
{
	KILL,
	HEADSHOT,
	GUNUPGRADE,
}

public enum TaskType
{
	KILL,
	HEADSHOT,
	MISSION,
}

public enum SETMODE
{
	NORMAL,
	SPECIAL,
	INFINITY,
}

public enum SHOPCATEGORY
{
	MONEY,
	ITEM,
	EXTRA,
}

public enum PROFILECATEGORY
{
	PROFILE,
	ACHIEVEMENT,
}

public enum DAMAGE
{
	HEAD,
	BODY,
	LEG,
}

public enum DAMAGEREACTION
{
	NONE,
	DAMAGE,
	CRITICAL,
	ARMOR,
	DIE,
}

public enum PLATFORM
{
	IPHONE,
	ANDROID,
}

/// <summary>
/// Numbered to SoundManager's clip list: the value is the index passed to SoundManager.Play.
/// </summary>
public enum SOUNDINDEX
{
	BUTTON,
	BOMB1,
	BULLETHITMETAL,
	EMPTY,
	HEADSHOT,
	PLAYERDAMAGE,
	WARNING,
	ZOMBIEDAMAGE,
	ZOMBIEDIE,
	SPIDERSTART,
	FLYDIE,
	MONSTERDIE,
	FLYSTART,
	ZOMBIESTART1,
	ZOMBIESTART2,
	ZOMBIESTART3,
	CLOCKLOOP,
	ANNOUNCER3,
	ANNOUNCER2,
	ANNOUNCER1,
	LEVELUP,
	ONESHOT,
	SPIDERATTACK,
	MONSTERATTACK,
	ZOMBIEATTACK,
	DRAGONATTACK,
	PUCK,
	BONUS,
	BOSSFIRE,
	FEVER,
	SPIDERDAMAGE,
	DRAGONDAMAGE,
	SPIDERHEAD,
	SPIDERDIE,
	DRAGONHEAD,
}

/// <summary>
/// Clip indexes in SoundManager's list.
/// </summary>
public enum SOUNDCLIP
{
	BTN = (int)SOUNDINDEX.BUTTON,
}

/// <summary>
/// Clip indexes in SoundManager's list for the shots and explosions.
/// </summary>
public enum ANISOUND
{
	APS = (int)SOUNDINDEX.BOSSFIRE,
	BOMB = (int)SOUNDINDEX.BOMB1,
	BOOM = (int)SOUNDINDEX.BOMB1,
	BURNBALL = (int)SOUNDINDEX.BOSSFIRE,
}

/// <summary>
/// Passed to SoundManager.Play(int, bool) without a cast, so these are int constants.
/// </summary>
public static class eSOUNDINDEX
{
	public const int BUTTON = (int)SOUNDINDEX.BUTTON;
}
