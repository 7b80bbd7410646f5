/*
 * Runs the same jittered flight path, camera-facing attacks and ragdoll death as the flying enemy.
 * Body hits only lower energy while GameManager.instance.ItemIronBullet is set; otherwise Damage
 * returns ARMOR. Head hits always count. It has no power-up, tint or hit-flash overrides of its
 * own, and its Damage starts no ViewDamage.
 */
using UnityEngine;
using System.Collections;

public class ZombieIronDragonScript : ZombieRagdollScript 
{
	public Material[] AllWingMaterial;
	public Material[] AllBodyMaterial;
	
	protected override void Awake()
	{
		m_bMoveEnd = false;
		m_fWaitTimeAttack = 0.0f;
		
		m_oAnimation = transform.FindChild ("animation").gameObject;
		m_oGageBack = transform.FindChild ("GageBack").gameObject;
		m_oGage = transform.FindChild ("GageBack").transform.FindChild ("Gage").gameObject;
		
		// Triple speed makes the attack clip finish sooner before fading back to fly.
		m_oAnimation.animation ["attack"].speed = 3.0f;

		m_sRender = GetComponentInChildren<SkinnedMeshRenderer>();
		
		Rigidbody[] arrRigidbody = GetComponentsInChildren<Rigidbody> ();
		foreach(Rigidbody sData in arrRigidbody)
		{
			// Bodies stay on the animated pose until Die turns physics on.
			sData.isKinematic = true;
		}
	}
	
	public override void SetMoveEnd()
	{
		Vector3 vPos = Camera.main.transform.position;
		transform.LookAt (vPos);

		m_bMoveEnd = true;
		
		if (!m_bDie)
		{
			m_oAnimation.animation.Play ("attack");
			m_oAnimation.animation.CrossFade("fly", 0.5f);
			StartCoroutine (AttackUser());
			SoundManager.instance.Play((int)m_eAttack);
		}
	}
	
	protected override void SetMaterial(int iMaterial)
	{
		SkinnedMeshRenderer sRender = GetComponentInChildren<SkinnedMeshRenderer> ();
		Material[] sMat = new Material[3];
		// Three slots, body then shared AllMaterial entry then wing; iMaterial must index all
		// three arrays.
		sMat[0] = AllBodyMaterial[iMaterial];
		sMat[1] = AllMaterial[iMaterial];
		sMat[2] = AllWingMaterial[iMaterial];
		sRender.materials = sMat;
	}
	
	protected override void SetWay(ArrayList	arrWay)
	{
		for (int i=0; i < arrWay.Count; i++)
		{
			RoutePos	sPos = (RoutePos)arrWay[i];
			Vector3		vWayPos = sPos.vPos;
			// Jitter of up to plus or minus vRand per axis around each route point.
			vWayPos.x += Random.Range (-sPos.vRand.x, sPos.vRand.x);
			vWayPos.y += Random.Range (-sPos.vRand.y, sPos.vRand.y);
			vWayPos.z += Random.Range (-sPos.vRand.z, sPos.vRand.z);
			m_arrWay.Add(vWayPos );
		}
		// First point is the spawn spot and is removed; at least two points are needed so a first
		// target remains.
		transform.position = (Vector3)m_arrWay[0];
		m_arrWay.RemoveAt (0);
		Vector3		vMovePos = (Vector3)m_arrWay[0];
		transform.LookAt (vMovePos);
	}
	
	public override void DefaultAnimation()
	{
		if (m_bMoveEnd)
		{	m_oAnimation.animation.Play ("fly");	}
		else
		{
			m_oAnimation.animation.Play ("fly");
		}
	}
	
	//	이동
	public override void Move()
	{
		if (m_bDie)
			return;

		Vector3 vStartPos = transform.position;
		
		if (0 < m_arrWay.Count)
		{	
			Vector3 vEnd = (Vector3)m_arrWay[0];
			
			vStartPos = Vector3.MoveTowards(vStartPos,
											vEnd,
											m_zInfo.Speed * Time.deltaTime);
			
			// The last point stops within 2.2 units and switches to attacking; earlier points need
			// exact arrival.
			if (1 == m_arrWay.Count)
			{
				float	fDis = Vector3.Distance (vStartPos, vEnd);
				if (2.2f > fDis)
				{
					m_arrWay.RemoveAt (0);
					SetMoveEnd();
				}
			}
			else if (vEnd == vStartPos)
			{
				m_arrWay.RemoveAt (0);
				
				Vector3 vMovePos = (Vector3)m_arrWay[0];
				transform.LookAt (vMovePos);
			}
		}
		
		transform.position = vStartPos;

	}
	
	protected override void Die(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType)
	{
		m_oAnimation.animation.enabled = false;
		m_bDie = true;
		SoundManager.instance.Play((int)m_eDie);
		Vector3 vA = transform.position - Camera.mainCamera.transform.position;
		Vector3 vB = vHit - transform.position;
		
		float fDistance = vA.magnitude;
		// Direction from camera to enemy plus the hit's sideways offset, kept horizontal; missiles
		// flip the sideways part.
		Vector3 vDir = vA / fDistance;
		
		vDir.x += vB.normalized.x;
		vDir.y = 0.0f;

		if (gType == GUNTYPE.MISSILE)
			vDir.x *= -1.0f;

		float fForce = 50.0f;
		
		Rigidbody[] arrRigidBody = GetComponentsInChildren<Rigidbody>();
		
		SetRagDollBox(true);

		foreach(Rigidbody sRigid in arrRigidBody)
		{
			sRigid.isKinematic = false;
			sRigid.AddForce(vDir *fForce);
		}
		
		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider sBox in arrBox)
		{
			// Disabling hit colliders keeps the falling body from taking more hits before removal
			// 1.5 seconds later.
			if (sBox.CompareTag("Enemy") || sBox.CompareTag ("EnemyHead") || sBox.CompareTag ("LEG"))
				sBox.enabled = false;
		}
		
		Object.Destroy(this.gameObject, 1.5f);
	}
	
	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		if (!m_bStart)
			return DAMAGEREACTION.NONE;
	
		bool	bCri = false;
		// Criticals only apply at full energy and multiply damage by 1000.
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
			// Head hits bypass the armor rule and cost 1.5 times damage.
			m_zInfo.Energy -= fDamage*1.5f;
			SoundManager.instance.Play((int)SOUNDINDEX.HEADSHOT);
		}
		else
		{
			// Without this flag body hits are blocked entirely.
			if (GameManager.instance.ItemIronBullet)
			{
				m_zInfo.Energy -= fDamage;
				SoundManager.instance.Play((int)m_eHitBody);
			}
			else
			{
				// m_bDamage is already set, but energy, shake and gauge are left untouched.
				return	DAMAGEREACTION.ARMOR;
			}

		}
		
		
		iTween.Stop (gameObject);
		
		// Energy must go below zero to kill; exactly 0 survives.
		if (0.0f > m_zInfo.Energy)
		{
			GameManager.instance.SetView(m_oGageBack, false);
			Die(fDamage, eDamage, vHit, gType);
			if (bCri)
				return DAMAGEREACTION.CRITICAL;
			return DAMAGEREACTION.DIE;
		}

		iTween.ShakePosition (gameObject, Vector3.one*0.05f, 0.4f);

		Vector3 vPos = transform.localPosition;
		vPos.z += 0.01f;
		transform.localPosition = vPos;

		StartCoroutine(ViewGage());
		
		return DAMAGEREACTION.DAMAGE;
	}
	
	public override void Attack()
	{	
		if (m_bDie)
			return;
		m_fWaitTimeAttack += Time.deltaTime;
		// Attacks repeat each time the accumulated time passes AttackTime, with the timer reset to
		// zero.
		if (m_zInfo.AttackTime < m_fWaitTimeAttack)
		{
			m_oAnimation.animation.Play ("attack");
			m_oAnimation.animation.CrossFade("fly", 0.5f);
			m_fWaitTimeAttack = 0.0f;
			SoundManager.instance.Play((int)SOUNDINDEX.DRAGONATTACK);
			StartCoroutine (AttackUser());
		}
	}
	
}
