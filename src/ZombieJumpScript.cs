/*
 * Moves a ground enemy in hops. Each started frame, Update calls AppliGravity, which counts
 * WAITTIME on the ground, launches a jump, applies GRAVITY and snaps the enemy onto the highest
 * MAP-tagged surface below. Move returns while m_bJumpWait is true, so forward progress only
 * happens between waits. After the last waypoint, SetMoveEnd switches Update from Move to Attack,
 * and landing no longer re-arms the wait. Death lifts the ragdoll by an amount chosen from the hit
 * zone; missile kills destroy the object with no delay.
 */
using UnityEngine;

public class ZombieJumpScript : ZombieRagdollScript 
{
	/// <summary>
	/// With JUMPSPEED 6, a jump rises for about 0.6 seconds to about 1.8 units.
	/// </summary>
	private float GRAVITY = 10.0f;
	private float WAITTIME = 0.5f;
	private float JUMPSPEED = 6.0f;
	private bool m_bJump;
	private float m_fWaitTime;
	
	/// <summary>
	/// Starts true so a new enemy waits WAITTIME before its first hop.
	/// </summary>
	public bool m_bJumpWait = true;
	
	public Material m_sSpeedUp;
	public Material m_sEnergyUp;
	
	public void JumpUp()
	{
		m_fVerticalSpeed = JUMPSPEED;
		m_bJump = true;
		m_oAnimation.animation.Play ("Jump");
		m_oAnimation.animation.CrossFade("JumpAttack", 0.3f);
	}
	
	protected override void SetSpeedUp()
	{
		if (!m_bSpeedUp)
		{
			// Replaces the main material outright instead of tinting it.
			m_sRender.material = m_sSpeedUp;
			m_bSpeedUp = true;
			if (m_zInfo != null)
			{
				m_zInfo.Speed *= 2.0f;
			}
		}
	}
	
	protected override void SetEnergyDoubleUp()
	{
		if (!m_bEnergyDoulbe)
		{
			m_sRender.material = m_sEnergyUp;
			m_bEnergyDoulbe = true;
			SoundManager.instance.Play( (int)SOUNDINDEX.FEVER );

			if (m_zInfo != null)
			{
				// Doubling base before refill keeps the bar full, e.g. 100 becomes 200.
				m_fBaseEnergy *= 2.0f;
				m_zInfo.Energy = m_fBaseEnergy;
				StartCoroutine(ViewGage ());
			}
		}
	}
	
	protected void AppliGravity()
	{
		if (m_bDie)
			return;

		if (m_bJumpWait)
		{
			m_fWaitTime += Time.deltaTime;
			// After more than 0.5 seconds grounded the jump fires, unless the path has ended.
			if (WAITTIME < m_fWaitTime)
			{
				m_bJumpWait = false;
				m_fWaitTime = 0.0f;

				if (!m_bMoveEnd)
					JumpUp();
			}
		}
		// Gravity also runs on the ground; the landing check below zeroes the speed again.
		m_fVerticalSpeed -= GRAVITY * Time.deltaTime;
		
		
		transform.Translate(new Vector3(0.0f, m_fVerticalSpeed) * Time.deltaTime);
		

		Vector3 vPos = transform.position;
		Vector3 vStart = vPos;
		// The ray starts 100 units up and runs 1000 down; the highest MAP hit wins, and -5000
		// remains if none is found.
		vStart.y += 100.0f;
		
		RaycastHit[]	arrRay = Physics.RaycastAll (vStart, Vector3.down, 1000.0f);
		Vector3			vMapPos = Vector3.zero;
		vMapPos.y = -5000.0f;
		
		foreach (RaycastHit sRay in arrRay)
		{
			if (sRay.collider.CompareTag ("MAP"))
			{
				if (vMapPos.y < sRay.point.y)
				{
					vMapPos = sRay.point;
				}
			}
		}
		
		// At or below ground, the enemy stops falling and is placed exactly on the surface.
		if (vPos.y <= vMapPos.y)
		{
			m_fVerticalSpeed = 0.0f;
			if (!m_bJumpWait && !m_bMoveEnd)
			{	m_oAnimation.animation.Play ("Land");	}
			
			// Re-arming the wait makes the next hop wait WAITTIME; skipped after the path ends so
			// it stays grounded.
			if(!m_bMoveEnd)
				m_bJumpWait = true;
			vPos.y = vMapPos.y;
			transform.position = vPos;
		}

	}
	
	//	이동
	public override void Move()
	{
		if (m_bDie)
			return;

		if (m_bJumpWait )
			return;

		Vector3 vStartPos = transform.position;
		
		if (0 < m_arrWay.Count)
		{	
			Vector3 vEnd = (Vector3)m_arrWay[0];
			
			// Flattening the target leaves height to AppliGravity and moves only horizontally.
			vEnd.y = vStartPos.y;
			
			vStartPos = Vector3.MoveTowards(vStartPos,
											vEnd,
											m_zInfo.Speed * Time.deltaTime);
			
			if (1 == m_arrWay.Count)
			{
				float	fDis = Vector3.Distance (vStartPos, vEnd);
				// Within 2.2 units of the last point it plays the default clip and starts
				// attacking.
				if (2.2f > fDis)
				{
					m_arrWay.RemoveAt (0);
					m_oAnimation.animation.CrossFade(m_zInfo.strAniDefault, 0.0f);
					SetMoveEnd();
				}
			}
			else if (vEnd == vStartPos)
			{
				m_arrWay.RemoveAt (0);
				
				Vector3 vMovePos = (Vector3)m_arrWay[0];
				// Facing stays level by using the current height.
				vMovePos.y = transform.position.y;
				transform.LookAt (vMovePos);
			}
		}
		
		transform.position = vStartPos;

	}
	
	public override void Update()
	{
		if (!m_bStart)
			return;
	
		// Gravity runs before the move or attack of the same frame.
		AppliGravity();
		if (m_bMoveEnd)
			Attack();	// 공격
		else
			Move();		// 이동
				
	}
	
	protected override void Die(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType)
	{	
		m_bDie = true;
		SoundManager.instance.Play((int)m_eDie);
		m_oAnimation.animation.enabled = false;
		Vector3 vA = transform.position - Camera.mainCamera.transform.position;
		Vector3 vB = vHit - transform.position;
		
		float fDistance = vA.magnitude;
		Vector3 vDir = vA / fDistance;
		
		vDir.x += vB.normalized.x;
		
		Rigidbody[] arrRigidBody = GetComponentsInChildren<Rigidbody>();
		SetRagDollBox(true);
		
		float fForce = 50.0f;
		
		// Head kills lift more, with y 0.45 and force 60; body kills use y 0.3 and force 50.
		if (DAMAGE.HEAD == eDamage)
		{
			vDir.y = 0.45f;
			fForce *= 1.2f;
		}
		else if (eDamage == DAMAGE.BODY)
		{
			vDir.y = 0.3f;
		}
		
		foreach(Rigidbody sRigid in arrRigidBody)
		{
			sRigid.isKinematic = false;
			sRigid.AddForce(vDir *fForce);
		}
		
		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider sBox in arrBox)
		{
			if (sBox.CompareTag("Enemy") || sBox.CompareTag ("EnemyHead") || sBox.CompareTag ("LEG"))
				sBox.enabled = false;
		}
		
		if (gType == GUNTYPE.MISSILE)
		{
			Object.Destroy(gameObject, 0.0f);
			return;
		}
		
		Object.Destroy(this.gameObject, 1.5f);
	}
	
	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		if (!m_bStart)
			return DAMAGEREACTION.NONE;
	
		bool	bCri = false;
		// Criticals only apply at full energy, multiplying damage by 1000.
		if (bCritical && m_fBaseEnergy == m_zInfo.Energy)
		{
			fDamage *= 1000.0f;
			bCri = true;
		}

		if (m_bDie)
			return DAMAGEREACTION.NONE;
		
		m_bDamage = true;

		if (DAMAGE.HEAD == eDamage)
		{
			m_zInfo.Energy -= fDamage*1.5f;
		}
		else
		{
			m_zInfo.Energy -= fDamage;
		}

		// The hit sound plays only while energy stays above zero.
		if (0.0f < m_zInfo.Energy)
		{
			SoundManager.instance.Play((int)m_eHitBody);
		}
			

		m_oAnimation.animation.Stop ();
		
		if (0.0f > m_zInfo.Energy)
		{
			m_oAnimation.animation.Stop ();
		}
		else
		{
			// Body hits play strAnihit; head and leg hits play strAnihit1; both blend back to
			// strAniMove.
			if (eDamage == DAMAGE.BODY)
			{
				m_oAnimation.animation.Play (m_zInfo.strAnihit);
				m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
			}
			else if (eDamage == DAMAGE.HEAD || eDamage == DAMAGE.LEG)
			{
				m_oAnimation.animation.Play (m_zInfo.strAnihit1);
				m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
			}
		}
		
		
		iTween.Stop (gameObject);
		
		// Strictly below zero kills.
		if (0.0f > m_zInfo.Energy)
		{
			GameManager.instance.SetView(m_oGageBack, false);
			Die(fDamage, eDamage, vHit, gType);
			if (bCri)
				return DAMAGEREACTION.CRITICAL;
			return DAMAGEREACTION.DIE;
		}
		

		
		Vector3 vPos = transform.localPosition;
		vPos.z += 0.01f;
		transform.localPosition = vPos;


		StartCoroutine(ViewGage());
		
		return DAMAGEREACTION.DAMAGE;
	}
	
}
