/*
 * A spider variant that takes its animation from a PseudoSpider child, hides its gauge from Awake,
 * and on death either hides and destroys a missile kill at once or ragdolls the body with a weaker
 * push than the base.
 */
using UnityEngine;

public class ZombieSpiderScript : ZombieRagdollScript 
{
	/// <summary>
	/// Replaces the base Awake entirely, so every cached reference it needs is set here.
	/// </summary>
	protected override void Awake()
	{
		m_oAnimation = transform.FindChild("PseudoSpider").gameObject;
		m_sRender = GetComponentInChildren<SkinnedMeshRenderer>();
		m_bMoveEnd = false;
		m_fWaitTimeAttack = 0;

		m_cColor = Color.white;

		m_oGageBack = transform.FindChild("GageBack").gameObject;
		m_oGage = transform.FindChild("GageBack").transform.FindChild("Gage").gameObject;
		GameManager.instance.SetView(m_oGageBack, false);

		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rigid in arrRigid)
		{
			rigid.isKinematic = true;
		}
	}

	protected override void Die(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType)
	{
		m_bDie = true;
		SoundManager.instance.Play((int)m_eDie, false);
		if(gType == GUNTYPE.MISSILE)
		{		
			m_oAnimation.animation.Play(m_zInfo.strAniDie);
			// Hidden first so it vanishes in this frame, since Unity completes a Destroy only at
			// the end of the frame.
			GameManager.instance.SetView(gameObject, false);
			Destroy(gameObject);
			return;
		}

		m_oAnimation.animation.enabled = false;

		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		SetRagDollBox(true);

		Vector3 vFrom = transform.position - Camera.mainCamera.transform.position;
		Vector3 vHitTo = vHit - transform.position;
		float fMag = vFrom.magnitude;
		Vector3 vNormal = vFrom/fMag;
		vNormal.x += vHitTo.normalized.x;
		// The base push is 30, and 36 for head hits, against 50 and 60 in the base class.
		float fPowParam = 30;

		if(eDamage == DAMAGE.HEAD)
		{
			vNormal.y = 0.45f;
			fPowParam *= 1.2f;
		}
		else if(eDamage == DAMAGE.BODY)
		{
			vNormal.y = 0.3f;
		}
		foreach(Rigidbody rigid in arrRigid)
		{
			rigid.isKinematic = false;
			rigid.AddForce(vNormal * fPowParam);
		}

		BoxCollider[] arrBox = GetComponentsInChildren<BoxCollider>();
		foreach(BoxCollider collBox in arrBox)
		{
			if(collBox.CompareTag("Enemy") || collBox.CompareTag("EnemyHead") || collBox.CompareTag("LEG"))
			{
				collBox.enabled = false;
			}
		}
		Destroy(gameObject, 1.5f);
	}
}
