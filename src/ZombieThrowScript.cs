/*
 * A ranged variant that never walks: it stands at the first route point, faces the camera and
 * starts attacking at once, each attack spawning a FIRE object aimed at the target given in
 * SetUser.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZombieThrowScript : ZombieRagdollScript 
{
	public GameObject FIRE;

	protected override void SetWay(ArrayList arrWay)
	{
		for(int i=0; i<arrWay.Count; i++)
		{
			RoutePos vArea = (RoutePos)arrWay[i];
			Vector3 vPos = vArea.vPos;
			vPos.x += Random.Range(-vArea.vRand.x, vArea.vRand.x);
			vPos.y += Random.Range(-vArea.vRand.y, vArea.vRand.y);
			vPos.z += Random.Range(-vArea.vRand.z, vArea.vRand.z);
			m_arrWay.Add(vPos);
		}
	
		// The first point stays in the route, and SetMoveEnd runs right after placement, so Update
		// goes straight to Attack.
		Vector3 vStart = (Vector3)m_arrWay[0];
		vStart.y += 100;
		RaycastHit[] arrHit = Physics.RaycastAll(vStart, Vector3.down, 1000);
		Vector3 vRet = Vector3.zero;
		vRet.y = -5000;
		foreach(RaycastHit hit in arrHit){
			if(hit.collider.CompareTag("MAP")){
				if(vRet.y < hit.point.y){
					vRet = hit.point;
				}
			}
		}
		vStart.y = vRet.y;
		transform.position = vStart;
		
		Vector3 vBase = (Vector3)m_arrWay[0];
		Vector3 vCamPos = Camera.main.transform.position;
		vCamPos.y = vBase.y;
		transform.LookAt(vCamPos);
		SetMoveEnd();
	}

	public override void SetMoveEnd()
	{
		Vector3 vCamPos = Camera.main.transform.position;
		vCamPos.y = transform.position.y;
		transform.LookAt(vCamPos);

		m_bMoveEnd = true;

		if(m_bDie == false)
		{
			m_oAnimation.animation.Stop();
			m_oAnimation.animation.Play(m_zInfo.strAniAttack);
			m_oAnimation.animation.CrossFade(m_zInfo.strAniDefault, 2.0f);
			StartCoroutine(AttackUser());
			// SetWay can run before the start, so the attack sound waits for m_bStart; the
			// animation and the projectile coroutine still begin.
			if(m_bStart)
			{
				SoundManager.instance.Play((int)m_eAttack, false);
			}
		}
	}

	public override IEnumerator AttackUser()
	{
		// A fixed 0.1 second delay, in place of AttackAniTime. Before start, or after a death or
		// pause in the meantime, nothing is spawned.
		yield return new WaitForSeconds(0.1f);
		if(m_bStart && m_bDie == false && m_bPause == false)
		{
			// The spawned projectile appears 1.8 units above the enemy and receives its target and
			// damage by message.
			GameObject oFire = Instantiate(FIRE) as GameObject;

			Vector3 vPos = transform.position;
		    vPos.y += 1.8f;
		
			oFire.transform.position = vPos;
			oFire.SendMessage("SetTarget", m_oGameManger);		
			oFire.SendMessage("SetAttack", m_zInfo.Attack);		
			SoundManager.instance.Play((int)m_eAttack, false);
		}
	}
}
