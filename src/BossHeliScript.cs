/*
 * Moves a boss helicopter between random points near z 33 and fires a projectile at intervals.
 * Move picks a new point on each arrival. Once the random end time has passed, it switches NORMAL
 * to ATTACK; Update then waits ATTACKWAIT seconds, spawns FIRE and returns to NORMAL, which
 * schedules the next end time. Damage returns NONE for every hit, so the helicopter never loses
 * energy.
 */
using UnityEngine;

public class BossHeliScript : ZombieRagdollScript {
	
	enum BOSSSTATE
	{
		NORMAL,
		ATTACK,
	}
	
	/// <summary>
	/// Update compares this with a strict less-than, so the projectile spawns on the first frame
	/// more than 3 seconds into ATTACK.
	/// </summary>
	const float ATTACKWAIT = 3.0f;
	const float ATTACKDAMAGE = 70;
	
	Vector3 m_vTarget;
	
	GameObject m_oControl;
	
	GameObject m_oBone;
	GameObject m_oBoneBack;
	GameObject m_oUp;
	public GameObject FIRE;
	
	float m_fTime;
	float m_fEndTime;
	float m_fBossAttackTime;
	
	BOSSSTATE m_eState;
	
	bool m_bEffect;
	
	protected override void Awake()
	{
		SetTarget();
		transform.position = m_vTarget;
	
		m_oBone = transform.FindChild("heli").gameObject;
		m_oUp = m_oBone.transform.FindChild("Object10").gameObject;
		m_oBoneBack = m_oBone.transform.FindChild("Back").gameObject;
		
		m_bEffect = false;
		
		ChangeState(BOSSSTATE.NORMAL);
		SetEndTime();
	}
	
	void SetControl(GameObject oControl){ m_oControl = oControl; }
	
	void SetHpRate(float fRate){ m_zInfo.Energy *= fRate; }
	void SetSpRate(float fRate){ m_zInfo.Speed *= fRate; }
	
	void SetEndTime()
	{
		// With int arguments Random.Range excludes the upper bound, so the wait is 4 to 7 whole
		// seconds; at m_fTime 10 the end time is 14 to 17.
		m_fEndTime = m_fTime + Random.Range(4, 8);
	}
	
	public override void Pause(bool bPause){}
	
	void SetTarget()
	{
		m_vTarget = new Vector3(Random.Range(-5.0f, 5.0f), -2.5f, 33);	
	}
	
	public override void Update()
	{
		m_fTime += Time.deltaTime;
		
		if(m_bEffect == false)
		{
			if(m_eState == BOSSSTATE.ATTACK)
			{
				m_fBossAttackTime += Time.deltaTime;
				
				if(ATTACKWAIT <  m_fBossAttackTime)
				{
					GameObject Fire = (GameObject)Instantiate(FIRE);
					Fire.transform.position = transform.position;
					// SendMessage hands the projectile the game manager and this boss's attack
					// value.
					Fire.SendMessage("SetObject", m_oGameManger);
					Fire.SendMessage("SetAttack", m_zInfo.Attack);
					
					ChangeState(BOSSSTATE.NORMAL);
				}
			}
		}
		
		Move();
		
		m_oUp.transform.RotateAroundLocal(Vector3.up, Time.deltaTime * 20);
		m_oBoneBack.transform.RotateAroundLocal(Vector3.left, Time.deltaTime * 20);
		
		m_oBone.transform.LookAt(Camera.main.transform);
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
				m_bEffect = false;
				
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
		
		if(BOSSSTATE.NORMAL == eState)
		{
			SetEndTime();
		}
		else if(BOSSSTATE.ATTACK == eState)
		{
			m_fBossAttackTime = 0;
		}
	}
	
	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		return DAMAGEREACTION.NONE;
	}
	
	public override void DefaultAnimation()
	{
		
	}
}
