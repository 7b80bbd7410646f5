/*
 * Drives one enemy through its life: it is placed on a jittered route, walks it waypoint by
 * waypoint while standing on the highest MAP-tagged ground below it, then faces the camera and
 * attacks on a timer. Damage lowers the energy held in the ZombieInfo, flashes the mesh, briefly
 * shows a health gauge and freezes movement for about 0.4 seconds. Energy below zero turns
 * animation off and hands the bones to the physics ragdoll before the object is destroyed. Update
 * does nothing until SetStart has run, and SetUser, SetInfo and SetWay must have supplied the
 * target, the stats and the route before movement or attacks use them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZombieRagdollScript : MonoBehaviour 
{
	//캐싱
	protected GameObject m_oGameManger;
	protected GameManagerScript m_sGameManger;
	protected GameObject m_oAnimation;
	protected GameObject m_oGage;
	protected GameObject m_oGageBack;
	protected SkinnedMeshRenderer m_sRender;
	/// <summary>
	/// Queue of Vector3 waypoints; index 0 is the current target, and entries are removed as they
	/// are reached.
	/// </summary>
	protected ArrayList m_arrWay = new ArrayList();
	public	SOUNDINDEX m_eHead;
	public	SOUNDINDEX m_eHitBody;
	public	SOUNDINDEX m_eDie;
	public SOUNDINDEX m_eAttack;
	public	SOUNDINDEX[] arrStart;

	//원본
	public Material[] AllMaterial;
	protected ZombieData m_zData;
	protected ZombieInfo m_zInfo;
	/// <summary>
	/// Base tint of the mesh; ViewDamage restores it after the red flash, so the bonus skills store
	/// their tint here to keep it.
	/// </summary>
	protected Color m_cColor = new Color();
	protected bool m_bMoveEnd;

	protected float m_fWaitTimeAttack;
	protected float m_fDamageTime;
	protected float m_fVerticalSpeed;
	/// <summary>
	/// Full energy, used as the gauge denominator and as the test for a full-energy critical hit.
	/// </summary>
	protected float m_fBaseEnergy;
	protected bool m_bDie;
	protected bool m_bDamage;
	protected bool m_bOnAttack;
	protected float m_fAttackTime;
	protected bool m_bPause;
	protected bool m_bStart;
	
	protected bool m_bSpeedUp;
	protected bool m_bEnergyUp;
	protected bool m_bEnergyDoulbe;
	protected bool m_bPosWarp;

	protected virtual void Awake()
	{
		m_oAnimation = transform.FindChild("Animation").gameObject;
		m_sRender = GetComponentInChildren<SkinnedMeshRenderer>();
		m_oGageBack = transform.FindChild("GageBack").gameObject;
		m_oGage = transform.FindChild("GageBack").transform.FindChild("Gage").gameObject;
		m_bMoveEnd = false;
		m_fWaitTimeAttack = 0;

		m_cColor = Color.white;

		// Bones start kinematic so the animation, not physics, moves them until Die releases them.
		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rigid in arrRigid)
		{
			rigid.isKinematic = true;
		}
	}

	// bonus skills
	protected virtual void SetSpeedUp()
	{
		// Each bonus runs only once, guarded by its flag; here the speed is doubled in place on
		// the ZombieInfo, so 3 becomes 6.
		if(m_bSpeedUp == false)
		{
			m_sRender.material.color = Color.red;
			m_bSpeedUp = true;
			m_cColor = Color.red;
			SoundManager.instance.Play((int)SOUNDINDEX.FEVER, false);
			if(m_zInfo != null)
			{
				m_zInfo.Speed *= 2;
			}
		}
	}

	protected virtual void SetEnergyUp()
	{
		if(m_bEnergyUp == false)
		{
			m_bEnergyUp = true;
			if(m_zInfo != null)
			{	

				// Refills energy to the current full value, then shows the gauge.
				m_zInfo.Energy = m_fBaseEnergy;
				StartCoroutine(ViewGage());
			}
		}
	}

	protected virtual void SetEnergyDoubleUp()
	{
		if(m_bEnergyDoulbe == false)
		{
			m_sRender.material.color = Color.green;
			m_cColor = Color.green;
			m_bEnergyDoulbe = true;
			SoundManager.instance.Play((int)SOUNDINDEX.FEVER, false);
			if(m_zInfo != null)
			{		
				// Doubles the full value and refills to it, so 100 becomes 200 and the gauge ratio
				// restarts at 1.
				m_fBaseEnergy *= 2;
				m_zInfo.Energy = m_fBaseEnergy;
				StartCoroutine(ViewGage());
			}
		}
	}

	protected virtual void SetPosWarp(Vector3 vWarp)
	{
		if(m_bPosWarp == false)
		{
			m_bPosWarp = true;
			SoundManager.instance.Play((int)SOUNDINDEX.FEVER, false);
			transform.position += vWarp;
			// Needs a non-empty route; only the final waypoint is kept, so after the jump the
			// enemy heads straight for its destination.
			Vector3 vPos = (Vector3)m_arrWay[m_arrWay.Count-1];
			m_arrWay.Clear();
			m_arrWay.Add(vPos);
			vPos.y = transform.position.y;
			transform.LookAt(vPos);
		}
	}
	// bonus skills end

	protected virtual void Start() {	}

	protected virtual void SetStart()
	{
		GameManager.instance.SetView(this.gameObject, true);
		GameManager.instance.SetView(m_oGageBack, false);

		// Plays one start sound picked at random; an empty array plays none.
		if(0 < arrStart.Length)
		{
			int iSelect = Random.Range(0, arrStart.Length);
			SoundManager.instance.Play((int)arrStart[iSelect], false);
		}
		// Ragdoll colliders stay off while alive so only the tagged hit colliders take shots.
		SetRagDollBox(false);
		m_bStart = true;
		enabled = true;
		m_oAnimation.animation.enabled = true;
		DefaultAnimation();
	}

	protected virtual void SetFirst()
	{
		enabled = false;
		m_oAnimation.animation.enabled = false;
		m_oAnimation.animation.Stop();
	}

	public virtual void Pause(bool bPause)
	{
		m_bPause = bPause;
		// Before start the animation stays off whatever the pause state; m_bPause itself is read
		// by AttackUser to withhold damage.
		if(m_bStart)
		{
			m_oAnimation.animation.enabled = !bPause;
		}
	}

	public int GetCoin()
	{
		return m_zInfo.RewardCoin;
	}

	protected void SetRagDollBox(bool bOn)
	{
		// The search includes this object's own Transform; every collider except those on Enemy,
		// EnemyHead or LEG tagged objects is switched, leaving the hit colliders alone.
		Component[] arrCom = GetComponentsInChildren<Transform>();
		foreach(Transform trans in arrCom)
		{
			if(!trans.CompareTag("Enemy") && !trans.CompareTag("EnemyHead") && !trans.CompareTag("LEG"))
			{
				BoxCollider collBox = trans.GetComponent<BoxCollider>();
				if(collBox)
				{
					collBox.enabled = bOn;
                }

				CapsuleCollider collCapsule = trans.GetComponent<CapsuleCollider>();
				if(collCapsule)
				{
					collCapsule.enabled = bOn;
                }
                
                SphereCollider collSphere = trans.GetComponent<SphereCollider>();
				if(collSphere)
				{
					collSphere.enabled = bOn;
				}
			}
		}
	}

	protected virtual void SetUser(GameObject objUser)
	{
		m_oGameManger = objUser;
		m_sGameManger = m_oGameManger.GetComponent<GameManagerScript>();
	}

	protected virtual void SetData(ZombieData zData)
	{
		m_zData = zData;
	}

	protected virtual void SetInfo(ZombieInfo zInfo)
	{
		m_zInfo = zInfo;

		// The starting energy becomes the full value behind the gauge ratio and the critical
		// check.
		m_fBaseEnergy = m_zInfo.Energy;
		DefaultAnimation();
	}

	protected virtual void SetMaterial(int iMaterial)
	{
		if(0 < AllMaterial.Length)
		{
			SkinnedMeshRenderer render = GetComponentInChildren<SkinnedMeshRenderer>();
			render.material = AllMaterial[iMaterial];
		}
	}

	protected virtual void SetWay(ArrayList arrWay)
	{
		// Each route point is jittered within plus or minus its vRand on each axis, so x 10 with
		// vRand.x 2 lands between 8 and 12.
		for(int i=0; i<arrWay.Count; i++)
		{
			RoutePos vArea = (RoutePos)arrWay[i];
			Vector3 vPos = vArea.vPos;
			vPos.x += Random.Range(-vArea.vRand.x, vArea.vRand.x);
			vPos.y += Random.Range(-vArea.vRand.y, vArea.vRand.y);
			vPos.z += Random.Range(-vArea.vRand.z, vArea.vRand.z);
			m_arrWay.Add(vPos);
		}
	
		// Casts down from 100 units above the first point and stands the enemy on the highest MAP
		// hit; with no hit the height falls to -5000.
		Vector3 vStart = (Vector3)m_arrWay[0];
		vStart.y += 100;
		RaycastHit[] arrHit = Physics.RaycastAll(vStart, Vector3.down, 1000);
		Vector3 vRet = Vector3.zero;
		vRet.y = -5000;
		foreach(RaycastHit hit in arrHit)
		{
			if(hit.collider.CompareTag("MAP"))
			{
				if(vRet.y < hit.point.y)
				{
					vRet = hit.point;
				}
			}
		}
		vStart.y = vRet.y;
		transform.position = vStart;
		// The start point is consumed, so the route needs at least two points for the read that
		// follows.
		m_arrWay.RemoveAt(0);
		Vector3 vBase = (Vector3)m_arrWay[0];
		vBase.y = transform.position.y;
		transform.LookAt(vBase);
	}

	public virtual void SetMoveEnd()
	{
		// Faces the camera on the horizontal plane and fires the first attack at once; later
		// attacks come from Attack's timer.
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
			SoundManager.instance.Play((int)m_eAttack, false);
		}
	}

	protected virtual IEnumerator ViewDamage()
	{
		m_sRender.material.color = Color.red;
		yield return new WaitForSeconds(0.1f);
		m_sRender.material.color = m_cColor;
	}

	protected virtual IEnumerator ViewGage()
	{
		GameManager.instance.SetView(m_oGageBack, true);
		m_oGageBack.transform.LookAt(Camera.main.transform.position);
		Vector3 vRot = m_oGageBack.transform.localEulerAngles;
		m_oGageBack.transform.localEulerAngles = vRot;
		// The gauge grows with distance beyond VIEWDISTANCE and never drops below 0.4 of its base
		// scale.
		float fRate = (Vector3.Distance(transform.position, Camera.main.transform.position) - GameData.VIEWDISTANCE) *GameData.INGAME_UIVIEWRATE;
		if(0.4f > fRate)
		{
			fRate = 0.4f;
		}
		m_oGageBack.transform.localScale = new Vector3(0.01f, 0.01f, 1.0f) * fRate;
		Vector3 vScale = m_oGage.transform.localScale;
		// Bar width is the energy ratio, so 30 left of 120 gives 0.25.
		vScale.x = m_zInfo.Energy / m_fBaseEnergy;
		m_oGage.transform.localScale = vScale;

		yield return new WaitForSeconds(0.6f);
		GameManager.instance.SetView(m_oGageBack, false);
	}

	public virtual DAMAGEREACTION Damage(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType, bool bCritical)
	{
		if(m_bStart == false)
		{
			return DAMAGEREACTION.NONE;
		}
		bool bCri = false;
		// A critical counts only at full energy and multiplies damage by 1000, so 10 becomes
		// 10000.
		if(bCritical && m_fBaseEnergy == m_zInfo.Energy)
		{
			fDamage *= 1000;
			bCri = true;
		}

		if(m_bDie == true)
		{
			return DAMAGEREACTION.NONE;
		}

		// Makes Update skip movement and attacks for about 0.4 seconds.
		m_bDamage = true;
		if(eDamage == DAMAGE.HEAD)
		{
			// Head shots cost 1.5 times, so 20 damage removes 30 energy.
			m_zInfo.Energy -= fDamage * 1.5f;
			SoundManager.instance.Play((int)m_eHead, false);
		}
		else
		{
			m_zInfo.Energy -= fDamage;
			SoundManager.instance.Play((int)m_eHitBody, false);
		}

		m_oAnimation.animation.Stop();
		// Death needs energy strictly below zero; exactly 0 survives with a DAMAGE result.
		if(0.0f > m_zInfo.Energy)
		{
			m_oAnimation.animation.Stop();
		}
		else if(eDamage == DAMAGE.BODY)
		{
			m_oAnimation.animation.Play(m_zInfo.strAnihit);
			m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
		}
		else if(eDamage == DAMAGE.HEAD ||
				eDamage == DAMAGE.LEG)
		{
			m_oAnimation.animation.Play(m_zInfo.strAnihit1);
			m_oAnimation.animation.CrossFade(m_zInfo.strAniMove, 0.2f);
		}

		// Stops any running iTween on this object before the shake starts or the body is
		// ragdolled.
		iTween.Stop(gameObject);
		StartCoroutine(ViewDamage());
		if(0.0f > m_zInfo.Energy)
		{
			GameManager.instance.SetView(m_oGageBack, false);
			Die(fDamage, eDamage, vHit, gType);
			if(bCri)
			{
				return DAMAGEREACTION.CRITICAL;
			}
			return DAMAGEREACTION.DIE;
		}

		iTween.ShakePosition(gameObject, Vector3.one*0.05f, 0.4f);
		// Nudges the enemy 0.03 along its local z as knockback.
		Vector3 vPos = transform.localPosition;
		vPos.z += 0.03f;
		transform.localPosition = vPos;
		StartCoroutine(ViewGage());
		return DAMAGEREACTION.DAMAGE;
	}

	protected virtual void Die(float fDamage, DAMAGE eDamage, Vector3 vHit, GUNTYPE gType)
	{
		m_bDie = true;
		SoundManager.instance.Play((int)m_eDie, false);

		// A missile kill skips the ragdoll and removes the object at once.
		if(gType == GUNTYPE.MISSILE)
		{		
			m_oAnimation.animation.Play(m_zInfo.strAniDie);
			Destroy(gameObject, 0.0f);
			return;
		}

		m_oAnimation.animation.enabled = false;

		// The push direction is the unit vector from the camera to the enemy, plus the x of the
		// direction to the hit point; head and body hits then replace y with a fixed lift, while
		// other hits keep the camera-relative y.
		Vector3 vFrom = transform.position - Camera.mainCamera.transform.position;
		Vector3 vHitTo = vHit - transform.position;
		float fMag = vFrom.magnitude;
		Vector3 vNormal = vFrom/fMag;
		vNormal.x += vHitTo.normalized.x;
		Rigidbody[] arrRigid = GetComponentsInChildren<Rigidbody>();
		SetRagDollBox(true);
		float fPowParam = 50;

		if(eDamage == DAMAGE.HEAD)
		{
			vNormal.y = 0.45f;
			// Head hits push 20% harder, 60 instead of 50.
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
			// Hit colliders are turned off so the falling body takes no further shots; the object
			// is removed 1.5 seconds later.
			if(collBox.CompareTag("Enemy") || collBox.CompareTag("EnemyHead") || collBox.CompareTag("LEG"))
			{
				collBox.enabled = false;
			}
		}
		Destroy(gameObject, 1.5f);
	}

	public virtual void Move()
	{
		if(m_bDie == true)
		{
			return ;
		}
		Vector3 vCurPos = transform.position;

		if(0 < m_arrWay.Count)
		{
			Vector3 vMovePos = (Vector3)m_arrWay[0];
			vMovePos.y = vCurPos.y;
			// Moves only horizontally at Speed units per second; the height is settled by the
			// ground cast below.
			vCurPos = Vector3.MoveTowards(vCurPos, vMovePos, m_zInfo.Speed*Time.deltaTime);
			// The last waypoint counts as reached within 2.2 units, which ends the route and
			// starts attacking; earlier waypoints must be met exactly, which MoveTowards does once
			// the remaining distance fits in one step.
			if(m_arrWay.Count == 1)
			{
				float fDistance = Vector3.Distance(vCurPos, vMovePos);
				if(2.2f > fDistance)
				{
					m_arrWay.RemoveAt(0);
					SetMoveEnd();
				}
			}
			else if(vMovePos == vCurPos)
			{
				m_arrWay.RemoveAt(0);
				Vector3 vBase = (Vector3)m_arrWay[0];
				vBase.y = transform.position.y;
				transform.LookAt(vBase);
			}
		}

		Vector3 vPos = vCurPos;
		vPos.y += 3;
		// Casts from 3 units above the new position and keeps the highest MAP hit; without one the
		// height becomes -5000.
		RaycastHit[] arrHit = Physics.RaycastAll(vPos, Vector3.down, 1000);
		Vector3 vRet = Vector3.zero;
		vRet.y = -5000;
		foreach(RaycastHit hit in arrHit)
		{
			if(hit.collider.CompareTag("MAP"))
			{
				if(vRet.y < hit.point.y)
				{
					vRet = hit.point;
				}
			}
		}
		vCurPos.y = vRet.y;

		if(vCurPos.y <= vRet.y)
		{
			vCurPos.y = vRet.y;
        }
		else
		{
			m_fVerticalSpeed -= 3.0f*Time.deltaTime;
			vCurPos.y += m_fVerticalSpeed;
		}
		transform.position = vCurPos;
		if(vCurPos.y == vRet.y)
		{
			m_fVerticalSpeed = 0.0f;
		}
	}

	public virtual void Update()
	{
		if(m_bStart == false)
		{
			return;
		}
		// A hit freezes both movement and attack until more than 0.4 seconds have built up.
		if(m_bDamage)
		{
			m_fDamageTime += Time.deltaTime;
			if(0.4f < m_fDamageTime)
			{
				m_bDamage = false;
				m_fDamageTime = 0;
			}
			return ;
		}

		if(m_bMoveEnd == false)
		{
			Move();
		}
		else
		{
			Attack();
		}
	}

	public virtual IEnumerator AttackUser()
	{
		// Damage lands after the attack animation time and is skipped if the enemy died or the
		// game was paused meanwhile; it goes by message to the object given in SetUser.
		yield return new WaitForSeconds(m_zInfo.AttackAniTime);
		if(m_bDie == false && m_bPause == false)
		{
			m_oGameManger.SendMessage("Damage", m_zInfo.Attack);
		}
	}
	
	public virtual void Attack()
	{
		if(m_bDie == true)
		{
			return ;
		}
		// Time builds up only while attacking; each time it passes AttackTime it resets and a new
		// attack starts.
		m_fWaitTimeAttack += Time.deltaTime;
		
		if(m_zInfo.AttackTime < m_fWaitTimeAttack)
		{
			m_fWaitTimeAttack = 0;
			m_oAnimation.animation.Stop();
			m_oAnimation.animation.Play(m_zInfo.strAniAttack);
			m_oAnimation.animation.CrossFade(m_zInfo.strAniDefault, 2.0f);
			StartCoroutine(AttackUser());
			SoundManager.instance.Play((int)m_eAttack, false);
		}
	}

	public virtual void DefaultAnimation()
	{
		// Picks the walking clip before the route ends and the idle clip after.
		if(m_bMoveEnd == false)
		{
			m_oAnimation.animation.Play(m_zInfo.strAniMove);
		}
		else
		{
			m_oAnimation.animation.Play(m_zInfo.strAniDefault);
		}
	}
}
