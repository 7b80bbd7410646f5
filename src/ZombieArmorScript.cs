/*
 * Handles damage for an armored zombie. Head hits always hurt at 1.5 times the damage, while body
 * and leg hits return ARMOR unless the iron bullet item or fever is active. A hit that drops
 * energy below zero calls Die, which ragdolls the body with a push away from the camera and
 * removes it after 1.5 seconds.
 */
using UnityEngine;

public class ZombieArmorScript : ZombieRagdollScript {

	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		if(m_bStart == false)
			return DAMAGEREACTION.NONE;
		
		bool bCri = false;
		// A critical hit counts only while energy still equals its starting value; a critical head
		// hit of 20 removes 20 * 1000 * 1.5 = 30000.
		if(bCritical == true && m_fBaseEnergy == m_zInfo.Energy)
		{
			fDamage *= 1000;
			bCri = true;
		}
		
		if(m_bDie == true)
			return DAMAGEREACTION.NONE;
				
		m_bDamage = true;
		
		if(eDamage == DAMAGE.HEAD)
		{
			m_zInfo.Energy -= fDamage * 1.5f;
			SoundManager.instance.Play((int)m_eHead);
		}
		else if(GameManager.instance.ItemIronBullet == true)
		{
			m_zInfo.Energy -= fDamage;
			SoundManager.instance.Play((int)m_eHitBody);
		}
		else if(GameData.FEVER == true)
		{
			m_zInfo.Energy -= fDamage;
			SoundManager.instance.Play((int)m_eHitBody);
		}
		else
			return DAMAGEREACTION.ARMOR;
		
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
			m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
		}
		else if(eDamage == DAMAGE.HEAD || eDamage == DAMAGE.LEG)
		{
			m_oAnimation.animation.Play(m_zInfo.strAnihit1);
			m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
		}
		
		// Stopping iTween first cancels a shake that is still running before a new one starts
		// below.
		iTween.Stop(gameObject);
		StartCoroutine(ViewDamage());
		
		
		// Death needs energy strictly below zero, so a hit leaving exactly 0 returns DAMAGE.
		if(0 > m_zInfo.Energy)
		{
			Die(fDamage, eDamage, vHit, gType);
			
			if(bCri == true)
			{
				return DAMAGEREACTION.CRITICAL;
			}
			else
			{
				return DAMAGEREACTION.DIE;
			}
		}
		else
		{
			iTween.ShakePosition(gameObject, Vector3.one * 0.05f, 0.4f);
			
			Vector3 vPos = transform.localPosition;
			vPos.z += 0.01f;
			transform.localPosition = vPos;
			
			StartCoroutine(ViewGage());
			return DAMAGEREACTION.DAMAGE;
		}
	}
	
	protected override void Die(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType)
	{
		m_bDie = true;
		SoundManager.instance.Play((int)m_eDie);
		
		m_oAnimation.animation.enabled = false;
				
		
		Vector3 vGun = transform.position - Camera.mainCamera.transform.position;
		Vector3 vRay = vHit - transform.position;
		
		float fMagnitude = vGun.magnitude;
		// vDir is the unit direction from the camera to the zombie, with x shifted by the
		// horizontal part of the hit direction; its y is then replaced for head and body hits,
		// while leg hits keep it.
		Vector3 vDir = vGun / fMagnitude;
		vDir.x += vRay.normalized.x;
			
		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		
		SetRagDollBox(true);
		
		float fForce = 50;
		
		if(eDamage == DAMAGE.HEAD)
		{
			vDir.y = 0.45f;
			fForce *= 1.2f;
		}
		else if(eDamage == DAMAGE.BODY)
		{
			vDir.y = 0.3f;
		}
		
		foreach(Rigidbody RigidBox in arrRigid)
		{
			RigidBox.GetComponent<Rigidbody>().isKinematic = false;
			RigidBox.AddForce(vDir * fForce);
		}
		
		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		
		foreach(BoxCollider Box in arrBox)
		{
			if(Box.CompareTag("Enemy") || Box.CompareTag("EnemyHead") || Box.CompareTag("LEG"))
			{
				Box.enabled = false;
			}
		}
		
		Destroy(gameObject, 1.5f);
	}
}
