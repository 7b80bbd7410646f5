/*
 * Runs a boss that wanders random points inside a box and alternates between two phases. In NORMAL
 * it uses the arrNormal materials and every hit returns ARMOR. After it reaches a point past its
 * end time, it enters ATTACK: hits reduce energy, and Update spawns FIRE above it once fAttackWait
 * seconds pass, then returns to NORMAL. If damage taken in one ATTACK exceeds fAttackDamage, it
 * staggers as a ragdoll for a second and goes back to NORMAL. SetBossData places it and must be
 * called first.
 */
using UnityEngine;
using System.Collections;

public class ZombieBossScript : ZombieRagdollScript {

	/// <summary>
	/// Box corners sampled by SetTarget; SetWay fills them from the first route entry, vPos as
	/// minimum and vRand as maximum.
	/// </summary>
	Vector3 m_vPosMin = Vector3.zero;
	Vector3 m_vPosMax = Vector3.zero;
	enum BOSSSTATE
	{
		NORMAL,
		ATTACK,
	}
	
	Vector3 m_vTarget;
	
	GameObject m_oControl;
	
	public GameObject FIRE;
	
	BOSSSTATE m_eState;
	
	float m_fTime;
	float m_fEndTime;
	/// <summary>
	/// Damage taken in the current ATTACK phase; ChangeState resets it on entering ATTACK.
	/// </summary>
	float m_fAttackDamage;
	
	public Material[] arrNormal;
	public Material[] arrAttack;
	
	ZombieBossData m_zBossData = new ZombieBossData();
	
	bool m_bEffect;
	
	float m_fFireHeight;
	protected override void Awake()
	{
		m_eState = BOSSSTATE.NORMAL;
		
		base.Awake();
	}
	
	/// <summary>
	/// Left empty so the base Start does not run; placement happens in SetBossData.
	/// </summary>
	protected override void Start()
	{}
	
	void SetControl(GameObject oControl){ m_oControl = oControl; }
	
	void SetBossData(ZombieBossData zData)
	{
		m_zBossData = zData;
		m_zInfo.Energy *= zData.fHpRate;
		// Energy and the stagger threshold both scale by fHpRate: with rate 2, energy 500 becomes
		// 1000 and a threshold of 100 becomes 200. fAttackWait is then overwritten with 2 to 3
		// seconds.
		m_zBossData.fAttackDamage *= zData.fHpRate;
		m_zBossData.fAttackWait = Random.Range(2.0f, 3.0f);
		m_zInfo.Speed *= zData.fSpRate;
		m_fBaseEnergy = m_zInfo.Energy;
		GameManager.instance.SetView(m_oGageBack, false);
		
		
		SetTarget();
		transform.position = m_vTarget;
		// Giving the look point the boss's own height turns it toward the camera only
		// horizontally.
		Vector3 vTarget = Camera.main.transform.position;
		vTarget.y = m_vTarget.y;
		transform.LookAt(vTarget);
		SetEndTime();
		
		ChangeState(BOSSSTATE.NORMAL);
		
		m_fFireHeight = 4;
		
		// On map 6 the boss is reset to unit scale and fires from 1.5 instead of 4 units above its
		// position.
		if(GameManager.instance.Map == 6)
		{
			transform.localScale = Vector3.one;
			
			m_fFireHeight = 1.5f;
		}
	}
		
	protected override void SetWay(System.Collections.ArrayList arrWay)
	{
		RoutePos RPos = (RoutePos)arrWay[0];
		m_vPosMin = RPos.vPos;
		m_vPosMax = RPos.vRand;
	}
		
	void SetEndTime()
	{
		// arrMoveTime[0] and [1] bound the random wait added to the current time; arrivals before
		// that time only pick a new point.
		m_fEndTime = m_fTime + Random.Range(m_zBossData.arrMoveTime[0], m_zBossData.arrMoveTime[1]);
	}
	
	void SetTarget()
	{
		m_vTarget = new Vector3(Random.Range(m_vPosMin.x, m_vPosMax.x), Random.Range(m_vPosMin.y, m_vPosMax.y), Random.Range(m_vPosMin.z, m_vPosMax.z));	
	}
	
	public override void Update()
	{
		if(m_zInfo == null)
			return;
		
		// During the stagger the clock and attack countdown are frozen and resume afterwards.
		if(m_bEffect == false)
		{
			m_fTime += Time.deltaTime;
			
			if(m_eState == BOSSSTATE.ATTACK)
			{
				m_fAttackTime += Time.deltaTime;
				
				if(m_zBossData.fAttackWait < m_fAttackTime)
				{
					// A boss that died during the countdown still returns to NORMAL but spawns no
					// fire.
					if(m_bDie == false)
					{
						GameObject Fire = (GameObject)Instantiate(FIRE);
						Vector3 vPos = transform.position;
						vPos.y += m_fFireHeight;
						Fire.transform.position = vPos;
						Fire.SendMessage("SetObject", m_oGameManger);
						Fire.SendMessage("SetAttack", m_zInfo.Attack);
					}
					
					ChangeState(BOSSSTATE.NORMAL);
				}
			}
		}
		
		// After a hit, movement and attacks pause until m_bDamage has lasted 0.4 seconds.
		if(m_bDamage == true)
		{
			m_fDamageTime += Time.deltaTime;
			
			if(0.4f < m_fDamageTime)
			{			
				m_bDamage =  false;
				m_fDamageTime = 0;
			}
		}
		else if(m_bMoveEnd == true)
		{
			Attack();
		}
		else
		{
			Move();
		}	

	}

	public override void Move()
	{
		if(m_bDie == true)
			return;
		
		Vector3 vNow = transform.position;
		vNow = Vector3.MoveTowards(vNow, m_vTarget, m_zInfo.Speed * Time.deltaTime);
		transform.position = vNow;
		
		// MoveTowards returns the target itself once within one step, so exact equality detects
		// arrival.
		if(vNow == m_vTarget)
		{
			SetTarget();
			
			if(m_fEndTime < m_fTime)
			{
				SetEndTime();
				
				if(m_eState == BOSSSTATE.NORMAL)
				{
					ChangeState(BOSSSTATE.ATTACK);
				}
			}
		}
	}
	
	void ChangeState(BOSSSTATE eState)
	{
		m_eState = eState;
		SkinnedMeshRenderer render = GetComponentInChildren<SkinnedMeshRenderer>();
		
		if(BOSSSTATE.NORMAL == eState)
		{
			render.materials = arrNormal;
			SetEndTime();
		}
		else if(BOSSSTATE.ATTACK == eState)
		{
			render.materials = arrAttack;
			m_fAttackTime = 0;
			m_fAttackDamage = 0;
		}
	}
	
	/// <summary>
	/// Ends the stagger after one second: the root moves to the demon_ bone so the boss resumes
	/// where the body landed, then animation, kinematic bodies and tagged hitboxes are restored and
	/// m_bEffect cleared.
	/// </summary>
	protected IEnumerator EffectDamage()
	{
		m_bEffect = true;
		
		yield return new WaitForSeconds(1);
		
		transform.position = m_oAnimation.transform.FindChild("demon_").transform.position;
		m_oAnimation.animation.enabled = true;
			
		SetRagDollBox(false);
		
		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rigid in arrRigid)
		{
			rigid.GetComponent<Rigidbody>().isKinematic = true;
		}
		
		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider Box in arrBox)
		{
			if(Box.CompareTag("Enemy"))
				Box.enabled = true;
			else if(Box.CompareTag("EnemyHead"))
				Box.enabled = true;
			else if(Box.CompareTag("LEG"))
				Box.enabled = true;
		}
		
		m_bEffect = false;
		
		m_oAnimation.animation.Play(m_zInfo.strAniMove);
	}
	
	/// <summary>
	/// Returns to the move animation half a second after a hit reaction unless a stagger or death
	/// happened meanwhile.
	/// </summary>
	protected IEnumerator AniDefault()
	{
		yield return new WaitForSeconds(0.5f);
		
		if(m_bEffect == false && m_bDie == false)
			m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0);
	}
	
	/// <summary>
	/// Starts the stagger: ragdolls the body and pushes each rigidbody with force 100 along the
	/// camera-to-boss direction, with y set to -0.3, then switches off the tagged hitboxes that the
	/// coroutine later re-enables.
	/// </summary>
	protected void EffectDamage(Vector3 vHit)
	{
		m_oAnimation.animation.enabled = false;
		SoundManager.instance.Play((int)m_eDie);
		
		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		
		SetRagDollBox(true);
		
		Vector3 vGun = transform.position - Camera.mainCamera.transform.position;
		Vector3 vRay = vHit - transform.position;
		
		float fMagnitude = vGun.magnitude;
		Vector3 vDir = vGun / fMagnitude;
		vDir.x += vRay.normalized.x;
		
		float fForce = 100;
		vDir.y = -0.3f;
		
		foreach(Rigidbody RigidBox in arrRigid)
		{
			RigidBox.GetComponent<Rigidbody>().isKinematic = false;
			RigidBox.AddForce(vDir * fForce);
		}
		
		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider Box in arrBox)
		{
			if(Box.CompareTag("Enemy"))
				Box.enabled = false;
			else if(Box.CompareTag("EnemyHead"))
				Box.enabled = false;
			else if(Box.CompareTag("LEG"))
				Box.enabled = false;
		}
	}
	
	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		if(m_bEffect == true)
			return DAMAGEREACTION.NONE;
		
		if(m_bDie == true)
			return DAMAGEREACTION.NONE;
		
		
		// Damage only counts during ATTACK.
		if(m_eState == BOSSSTATE.NORMAL)
			return DAMAGEREACTION.ARMOR;
				
		m_bDamage = true;
		m_zInfo.Energy -= fDamage;
		
		

		if(m_eState == BOSSSTATE.ATTACK)
		{
			m_fAttackDamage += fDamage;
			
			// With a threshold of 200, hits of 120 and 90 total 210 and trigger the stagger. The
			// energy is already reduced, yet NONE is returned and the death check below is
			// skipped.
			if(m_zBossData.fAttackDamage < m_fAttackDamage)
			{
				EffectDamage(vHit);
				// The coroutine runs to its first wait at once, so m_bEffect is set before this
				// call returns and blocks Damage until it ends.
				StartCoroutine(EffectDamage());
				ChangeState(BOSSSTATE.NORMAL);
				return DAMAGEREACTION.NONE;
			}
		}
		
		
		if(0 < m_zInfo.Energy)
		{
			SoundManager.instance.Play((int)m_eHitBody);
		}
		
		m_oAnimation.animation.Stop();
		
		if(0 > m_zInfo.Energy)
		{
			m_oAnimation.animation.Stop();
		}		
		else if(eDamage == DAMAGE.BODY)
		{
			m_oAnimation.animation.Play(m_zInfo.strAnihit);
			
			StartCoroutine(AniDefault());
		}
		else if(eDamage == DAMAGE.HEAD || eDamage == DAMAGE.LEG)
		{
			m_oAnimation.animation.Play(m_zInfo.strAnihit1);
			
			StartCoroutine(AniDefault());
		}
		
		if(0 > m_zInfo.Energy)
		{
			// The gauge is hidden before Die runs.
			GameManager.instance.SetView(m_oGageBack, false);
			Die(fDamage, eDamage, vHit, gType);
			return DAMAGEREACTION.DIE;
		}
		else
		{
			StartCoroutine(ViewGage());
			return DAMAGEREACTION.DAMAGE;
		}
	}
}
