/*
 * Flies an enemy along a jittered waypoint path, turns to the main camera to attack on a timer,
 * and drops as a physics ragdoll once its energy falls below zero. SetWay must run before Move,
 * because Move takes m_arrWay from the front and turns toward each next point. Reaching the last
 * point calls SetMoveEnd, which starts the first attack. After that, Attack repeats it. Damage
 * lowers energy, flashes the body through ViewDamage and shows the bar through ViewGage. The
 * power-up methods set m_cColor, which is the tint ViewDamage puts back.
 */
using UnityEngine;
using System.Collections;

public class ZombieFlyScript : ZombieRagdollScript 
{
	/// <summary>
	/// Indexed by the same value as AllMaterial in SetMaterial; fills the third of the renderer's
	/// three material slots.
	/// </summary>
	public Material[] AllWingMaterial;
	public Material[] AllBodyMaterial;
	
	protected override void Awake()
	{
		m_bMoveEnd = false;
		m_fWaitTimeAttack = 0.0f;
		
		m_oAnimation = transform.FindChild ("animation").gameObject;
		m_oGageBack = transform.FindChild ("GageBack").gameObject;
		m_oGage = transform.FindChild ("GageBack").transform.FindChild ("Gage").gameObject;
		
		// Triple speed makes the one-shot attack clip end sooner before the crossfade back to fly.
		m_oAnimation.animation ["attack"].speed = 3.0f;

		m_sRender = GetComponentInChildren<SkinnedMeshRenderer>();

		// Tint that ViewDamage restores after its red flash; SetSpeedUp and SetEnergyDoubleUp
		// replace it.
		m_cColor = Color.white;
		
		Rigidbody[] arrRigidbody = GetComponentsInChildren<Rigidbody> ();
		foreach(Rigidbody sData in arrRigidbody)
		{
			// Kinematic bodies follow the animated pose until Die releases them.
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
			// Play restarts the attack clip, then CrossFade blends back into the fly loop over 0.5
			// seconds.
			m_oAnimation.animation.Play ("attack");
			m_oAnimation.animation.CrossFade("fly", 0.5f);
			StartCoroutine (AttackUser());
			SoundManager.instance.Play((int)m_eAttack);
		}
	}
	
	protected override void SetSpeedUp()
	{
		// The flag makes this one-shot: a second call neither tints again nor doubles speed twice.
		if (!m_bSpeedUp)
		{
			for (int i=0; i < m_sRender.materials.Length; i++)
			{
				m_sRender.materials[i].color = Color.red;
			}
			// Stored so a hit flash returns to red rather than white.
			m_cColor = Color.red;
			m_bSpeedUp = true;

			SoundManager.instance.Play( (int)SOUNDINDEX.FEVER );

			if (m_zInfo != null)
			{
				// Move uses Speed for its MoveTowards step, so the flight step per frame doubles,
				// e.g. 4 to 8 units per second.
				m_zInfo.Speed *= 2.0f;
			}
		}
	}
	
	protected override void SetEnergyUp()
	{
		if (!m_bEnergyUp)
		{
			m_bEnergyUp = true;
			if (m_zInfo != null)
			{
			   m_zInfo.Energy = m_fBaseEnergy;

				StartCoroutine(ViewGage ());
			}
		}
	}

	protected override void SetEnergyDoubleUp()
	{
		if (!m_bEnergyDoulbe)
		{
			for (int i=0; i < m_sRender.materials.Length; i++)
			{
				m_sRender.materials[i].color = Color.green;
			}
			m_cColor = Color.green;
			m_bEnergyDoulbe = true;
			SoundManager.instance.Play( (int)SOUNDINDEX.FEVER );

			if (m_zInfo != null)
			{
				// Doubling the base before refilling keeps the bar full, e.g. base 100 becomes 200
				// and energy is set to 200.
				m_fBaseEnergy *= 2.0f;
				m_zInfo.Energy = m_fBaseEnergy;
				StartCoroutine(ViewGage ());
			}
		}
	}
	
	protected override void SetMaterial(int iMaterial)
	{
		SkinnedMeshRenderer sRender = GetComponentInChildren<SkinnedMeshRenderer> ();
		// Slots are body, shared AllMaterial entry, then wing; iMaterial must be a valid index in
		// all three arrays.
		Material[] sMat = new Material[3];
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
			// Each axis is jittered by up to plus or minus vRand, e.g. x 10 with vRand.x 2 lands
			// between 8 and 12.
			vWayPos.x += Random.Range (-sPos.vRand.x, sPos.vRand.x);
			vWayPos.y += Random.Range (-sPos.vRand.y, sPos.vRand.y);
			vWayPos.z += Random.Range (-sPos.vRand.z, sPos.vRand.z);
			m_arrWay.Add(vWayPos );
		}
		// The first point becomes the spawn position and is dropped, so m_arrWay[0] is the first
		// target; the input needs at least two points.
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
			
			// Moves at most Speed times deltaTime and never overshoots, e.g. speed 5 at 0.02
			// seconds moves 0.1 units.
			vStartPos = Vector3.MoveTowards(vStartPos,
											vEnd,
											m_zInfo.Speed * Time.deltaTime);
			
			// Only the last point uses a 2.2 unit stop radius; earlier points must be hit exactly,
			// which MoveTowards does when the step reaches them.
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
				// Count was above one, so after removal a next point still exists to face.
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
		// Unit direction from camera to enemy, nudged sideways by the hit direction's x and
		// flattened so the push stays horizontal.
		Vector3 vDir = vA / fDistance;
		
		vDir.x += vB.normalized.x;
		vDir.y = 0.0f;

		// A missile hit mirrors the sideways push.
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
			// Hit colliders are switched off so the corpse takes no more hits in the 1.5 seconds
			// before removal.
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
		// A critical only counts while energy is still at full base, e.g. damage 5 becomes 5000.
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
			// Head hits cost 1.5 times damage, e.g. 10 removes 15.
			m_zInfo.Energy -= fDamage*1.5f;
			SoundManager.instance.Play((int)m_eHead);
		}
		else
		{
			m_zInfo.Energy -= fDamage;
			SoundManager.instance.Play((int)m_eHitBody);
		}
		
		
		iTween.Stop (gameObject);
		StartCoroutine(ViewDamage());
		
		// Death needs energy strictly below zero; exactly 0 survives.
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
	
	protected override IEnumerator ViewDamage()
	{
		// Red for 0.1 seconds, then back to m_cColor so power-up tints outlast hits.
		for (int i=0; i < m_sRender.materials.Length; i++)
		{
			m_sRender.materials[i].color = Color.red;
		}
		
		yield return new WaitForSeconds(0.1f);
		
		for (int i=0; i < m_sRender.materials.Length; i++)
		{
			m_sRender.materials[i].color = m_cColor;
		}
		
	}
	
	protected override IEnumerator ViewGage()
	{
		GameManager.instance.SetView(m_oGageBack, true);
		
		m_oGageBack.transform.LookAt (Camera.main.transform.position);
		Vector3 vRot = m_oGageBack.transform.localEulerAngles;
		m_oGageBack.transform.localEulerAngles = vRot;
		
		float fDistance = Vector3.Distance(transform.position, Camera.main.transform.position);
		
		// Bar grows with distance past GameData.VIEWDISTANCE, with a floor of 0.4 so near enemies
		// still show it.
		float fRate = (fDistance - GameData.VIEWDISTANCE) * GameData.INGAME_UIVIEWRATE;
		if (0.4f > fRate)
			fRate = 0.4f;
		
		m_oGageBack.transform.localScale = new Vector3(0.01f, 0.01f, 1.0f) * fRate;


		Vector3 vScale = m_oGage.transform.localScale;
		// Width is energy over base, e.g. 30 of 120 gives 0.25.
		vScale.x = (m_zInfo.Energy / m_fBaseEnergy);
		m_oGage.transform.localScale = vScale;
		    
		yield return new WaitForSeconds(0.6f);
		
		GameManager.instance.SetView(m_oGageBack, false);
	}
	
	
	public override void Attack()
	{	
		if (m_bDie)
			return;
		// Frame time adds up until it passes AttackTime, then resets to zero, so attacks repeat
		// about every AttackTime seconds.
		m_fWaitTimeAttack += Time.deltaTime;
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
