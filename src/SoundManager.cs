/*
 * Keeps one persistent sound object that loads 35 clips from Resources into its own AudioSources
 * during Awake and plays them by index. The static instance property finds an existing object or
 * creates one on first access. Gunfire and reload have separate sources, and lobby audio comes
 * from a prefab that is created and destroyed on demand.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour 
{
	private static SoundManager s_Instance;
	public static bool CREATESOUNDMANAGER = false;
	
	public static SoundManager instance
	{
		get
		{
			
			if(null == s_Instance)
			{
				s_Instance = FindObjectOfType(typeof(SoundManager)) as SoundManager; 
			}
			
			
			// The flag is set once a manager has been generated. After that, a lost instance is
			// not rebuilt and the property can return null.
			if(false == CREATESOUNDMANAGER)
			{
				if( null == s_Instance )
				{
					GameObject gameObject = new GameObject("SoundManager");
					s_Instance = gameObject.AddComponent(typeof(SoundManager)) as SoundManager;
					Debug.Log("Could not locate an SoundManager object. \n SoundManager was Generated Automaticly.");
					CREATESOUNDMANAGER = true;
				}
			}
			
			
			
			return s_Instance;
		}
	}


	/// <summary>
	/// Slot i holds the clip from path i in Awake. The loop there is fixed at 35, so the path list,
	/// this size and that bound must change together.
	/// </summary>
	public AudioSource[] audioSources = new AudioSource[35];
	public AudioSource audiofire;
	public AudioSource audioreload;
	
	private GameObject m_oUiBack;
	
	void Awake()
	{
		// Keeps the manager and all its AudioSources alive across scene loads.
		DontDestroyOnLoad(this);
		string[] str = new string[] {	"Sounds/Button", 
										"Sounds/Game/Bomb1",
										"Sounds/Game/bullethitmetal",
										"Sounds/Game/Empty",
										"Sounds/Game/Headshot",
										"Sounds/Game/PlayerDamage",
										"Sounds/Game/warning",
										
										"Sounds/Game/Zombie/damage",
										"Sounds/Game/Zombie/Die",
										"Sounds/Game/Zombie/spiderstart",
										"Sounds/Game/Zombie/flydie",
										"Sounds/Game/Zombie/monsterdie",
										"Sounds/Game/Zombie/flystart",
										"Sounds/Game/Zombie/zombiestart1",
										"Sounds/Game/Zombie/zombiestart2",
										"Sounds/Game/Zombie/zombiestart3",
										"Sounds/Game/ClockLoop", 
										"Sounds/Game/Announcer3", 
										"Sounds/Game/Announcer2", 
										"Sounds/Game/Announcer1", 
										"Sounds/LevelUp",
										"Sounds/Game/Oneshot",
										"Sounds/Game/Zombie/SpiderAttack",
										"Sounds/Game/Zombie/MonsterAttack",
										"Sounds/Game/Zombie/zombieattack",
										"Sounds/Game/Zombie/dragonattack",
										"Sounds/Game/Zombie/Puck" , 
										"Sounds/Bonus",
										"Sounds/Game/BossFire",
										"Sounds/Game/FEVER",
										"Sounds/Game/Zombie/SpiderDamage",
										"Sounds/Game/Zombie/DragonDamage",
										"Sounds/Game/Zombie/SpiderHead",
										"Sounds/Game/Zombie/SpiderDie",
										"Sounds/Game/Zombie/DragonHead",
		};
	
		
		// Every source is added to this same GameObject, so they all share its position.
		for(int i = 0; i < 35; i++ )
		{
			// Load AudioClip
			AudioClip audioClip 		= (AudioClip)Resources.Load(str[i], typeof(AudioClip));
			// AudioSource Init			
			audioSources[i] 			= gameObject.AddComponent("AudioSource") as AudioSource;
			audioSources[i].volume 		= 1;
			audioSources[i].Stop();	
			audioSources[i].clip 		= audioClip;
			audioSources[i].loop 		= false;
			audioSources[i].playOnAwake = false;	
		}
		
		// Fire
		{
			// AudioSource Init			
			audiofire 					= gameObject.AddComponent("AudioSource") as AudioSource;
			audiofire.volume 			= 1;
			audiofire.Stop();	
			audiofire.loop 				= false;
			audiofire.playOnAwake 		= false;
		}
		// reload
		{
			// AudioSource Init			
			audioreload 				= gameObject.AddComponent("AudioSource") as AudioSource;
			audioreload.volume 			= 1;
			audioreload.Stop();	
			audioreload.loop 			= false;
			audioreload.playOnAwake 	= false;
		}
	}
	
	
	public void Play(int index,  bool bLoop = false)
	{
		// Loop is reset on every call, so a looped sound stays looped only until the next Play on
		// that index. An index outside 0 to 34 throws.
		audioSources[index].loop = bLoop;
		audioSources[index].Play();	
	}

	public void Stop(int index)
	{
		audioSources[index].Stop();
		
	}
	
	public void PlayFire()
	{
		audiofire.Play();	
	}
	
	public void PlayReload()
	{
		audioreload.Play();	
	}

	public void PlayLobby()
	{
		// Repeat calls do nothing while the lobby object exists. It is parented to this object so
		// it survives scene loads too.
		if(null == m_oUiBack)
		{
			m_oUiBack = (GameObject)Instantiate(Resources.Load("Sounds/SoundUi"));
			m_oUiBack.transform.parent = this.transform;
		}
	}
	
	public void StopLobby()
	{
		// Once destruction completes, Unity's null check on the field returns true, so PlayLobby
		// can create a new one.
		if(m_oUiBack)
		{
			Destroy(m_oUiBack);
		}
	}
}
