/*
 * An enemy variant that walks at half its listed speed until its first hit after start, then
 * switches to full speed and to a replacement material. Its walk repeats the base route following
 * but reads its own speed field and casts for ground from 100 units up instead of 3.
 */
using UnityEngine;

public class ZombieSpeedChangeScript : ZombieRagdollScript 
{
	/// <summary>
	/// Speed read by Move; SetInfo sets it to half of ZombieInfo.Speed, so 4 gives 2.
	/// </summary>
	private float m_fSpeed;
	private bool m_bChange;
	public Material[] matChange;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void SetInfo(ZombieInfo zInfo)
	{
		base.SetInfo(zInfo);
		m_fSpeed = m_zInfo.Speed*0.5f;
	}

	public override DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		// A bomb also hits the hidden ones not yet started; they keep their slow start.
		if(m_bChange == false && m_bStart)
		{
			m_bChange = true;
			// Takes the listed speed as it stands at this moment; the switch happens once, guarded
			// by m_bChange.
			m_fSpeed = m_zInfo.Speed;
			SkinnedMeshRenderer render = GetComponentInChildren<SkinnedMeshRenderer>();
			// matChange is indexed by SelectMaterial; the new material loses the bonus tint, so
			// the tint is reapplied, and red wins when both bonuses are active.
			render.renderer.material = matChange[m_zInfo.SelectMaterial];
			if(m_bEnergyDoulbe)
			{
				m_sRender.material.color = Color.green;
			}
			if(m_bSpeedUp)
			{
				m_sRender.material.color = Color.red;
			}
		}
		return base.Damage(fDamage, eDamage, vHit, gType, bCritical);
	}

	public override void Move()
	{
		if(m_bDie == true){
			return ;
		}
		Vector3 vCurPos = transform.position;
		if(0 < m_arrWay.Count){
			Vector3 vMovePos = (Vector3)m_arrWay[0];
			vMovePos.y = vCurPos.y;
			// Uses the switchable speed in place of ZombieInfo.Speed; the rest follows the base
			// walk.
			vCurPos = Vector3.MoveTowards(vCurPos, vMovePos, m_fSpeed*Time.deltaTime);
			if(m_arrWay.Count == 1){
				float fDistance = Vector3.Distance(vCurPos, vMovePos);
				if(2.2f > fDistance){
					m_arrWay.RemoveAt(0);
					SetMoveEnd();
				}
			}
			else if(vMovePos == vCurPos){
				m_arrWay.RemoveAt(0);
				Vector3 vBase = (Vector3)m_arrWay[0];
				vBase.y = transform.position.y;
				transform.LookAt(vBase);
			}
		}

		Vector3 vPos = vCurPos;
		vPos.y += 100;
		RaycastHit[] arrHit = Physics.RaycastAll(vPos, Vector3.down, 1000);
		Vector3 vRet = Vector3.zero;
		vRet.y = -5000;
		foreach(RaycastHit hit in arrHit){
			if(hit.collider.CompareTag("MAP")){
				if(vRet.y < hit.point.y){
					vRet = hit.point;
				}
			}
		}
		
		vCurPos.y = vRet.y;

		if(vCurPos.y <= vRet.y){
			vCurPos.y = vRet.y;
		}
		else{
			m_fVerticalSpeed -= 3.0f*Time.deltaTime;
			vCurPos.y += m_fVerticalSpeed;
		}
		transform.position = vCurPos;
		if(vCurPos.y == vRet.y){
			m_fVerticalSpeed = 0.0f;
		}
	}
}
