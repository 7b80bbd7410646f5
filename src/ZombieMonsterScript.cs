/*
 * Walks a ground enemy along its waypoints and keeps it on the terrain. Move flattens each target
 * to the current height, steps toward it, then casts down from 100 units above and sets the
 * enemy's height to the highest MAP-tagged hit.
 */
using UnityEngine;

public class ZombieMonsterScript : ZombieRagdollScript 
{	
	protected override void Awake()
	{
		m_oAnimation = transform.FindChild ("monster").gameObject;
		m_sRender = GetComponentInChildren<SkinnedMeshRenderer>();
		m_bMoveEnd = false;
		m_fWaitTimeAttack = 0.0f;
		m_cColor = Color.white;
		
		m_oGageBack = transform.FindChild ("GageBack").gameObject;
		m_oGage = transform.FindChild ("GageBack").transform.FindChild ("Gage").gameObject;
		
		// Only bodies under the animated child are made kinematic, so they follow the animation.
		Rigidbody[] arrRigidbody = m_oAnimation.GetComponentsInChildren<Rigidbody> ();
		foreach(Rigidbody sData in arrRigidbody)
		{
			sData.isKinematic = true;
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
			
			vEnd.y = vStartPos.y;
			
			vStartPos = Vector3.MoveTowards(vStartPos,
											vEnd,
											m_zInfo.Speed * Time.deltaTime);
			
			if (1 == m_arrWay.Count)
			{
				float	fDis = Vector3.Distance (vStartPos, vEnd);
				// The last point stops within 2.2 units and hands over to SetMoveEnd.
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
				vMovePos.y = transform.position.y;
				transform.LookAt (vMovePos);
			}
		}
		
		
		
		Vector3 vStart = vStartPos;
		vStart.y += 100.0f;
		
		// The highest MAP hit becomes the new height; -5000 remains if none is hit.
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
		
		vStartPos.y = vMapPos.y;
		
		
		if (vStartPos.y <= vMapPos.y)
		{
			vStartPos.y = vMapPos.y;
		}
		else
		{
			m_fVerticalSpeed -= 3.0f * Time.deltaTime;

			vStartPos.y += m_fVerticalSpeed;
		}
		
		transform.position = vStartPos;
		
		if (vStartPos.y == vMapPos.y)
		{
			m_fVerticalSpeed = 0.0f;
		}
		
				
	}
	
}
