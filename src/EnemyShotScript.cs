/*
 * Flies a spinning fireball along a curved iTween path from its spawn point to just below the main
 * camera. If the path completes, AttackUser sends Damage with the value from SetAttack to the
 * object from SetTarget and destroys the ball. If Shot is called first, it stops the tween, turns
 * physics back on and knocks the ball away before destroying it one second later.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnemyShotScript : MonoBehaviour
{
	protected GameObject m_oGameManger;
	protected float m_fAttack;
	protected Vector3 vRand;

	// Use this for initialization
	void Start ()
	{
		transform.LookAt(Camera.main.transform.position);

		// Each spin axis rate is between -2 and 2, which Ratate scales to at most 200 degrees per
		// second.
		vRand.x = UnityEngine.Random.Range(-2.0f, 2.0f);
		vRand.y = UnityEngine.Random.Range(-2.0f, 2.0f);
		vRand.z = UnityEngine.Random.Range(-2.0f, 2.0f);

		Vector3 vEnd;
		vEnd = Camera.main.transform.position;
		vEnd.y -= 0.2f;

		Vector3 vMiddle = (transform.position + vEnd) / 2;

		// The integer overloads exclude their maximum, so the arc is raised by 1 or 2 units and
		// shifted in z by -2 to 1.
		vMiddle.y += UnityEngine.Random.Range(1, 3);
		vMiddle.x += UnityEngine.Random.Range(-0.2f, 0.5f);
		vMiddle.z += UnityEngine.Random.Range(-2, 2);

		Vector3[] vPath = new Vector3[3];
		vPath[0] = transform.position;
		vPath[1] = vMiddle;
		vPath[2] = vEnd;

		float fDistance = Vector3.Distance(transform.position, vEnd);


		Hashtable hash = new Hashtable();
		// The duration scales with distance: a ball 16 units away takes 2 seconds.
		hash.Add("time", fDistance/8);
		hash.Add("path", vPath);
		hash.Add("movetopath", true);
		hash.Add("easetype", iTween.EaseType.easeInSine);
		hash.Add("oncompletetarget", gameObject);
		hash.Add("oncomplete", "AttackUser");

		iTween.MoveTo(gameObject, hash);

		//여기서 일단 충돌 체크를 꺼버린다
		Rigidbody rig = GetComponent<Rigidbody>();
		// The body is made kinematic so that physics does not pull it off the tweened path.
		rig.isKinematic = true;

		
	}

	void Shot(Vector3 vHit)
	{
		

		iTween.Stop(gameObject);
		Destroy(gameObject, 1.0f);

		//물리를 다시 켠다
		Rigidbody rig = GetComponent<Rigidbody>();
		rig.isKinematic = false;

		//방향...방향을 구하자...

		Vector3 vF = transform.position - Camera.mainCamera.transform.position;
		Vector3 vS = vHit - transform.position;

		float fMagnitude = vF.magnitude;
		// This is the unit direction from the camera to the ball, so the knock-back pushes the
		// ball away from the player.
		Vector3 vNorm = vF / fMagnitude;


		// Adding the x part of the ball-to-hit direction bends the push sideways toward the side
		// where the hit point lies.
		vNorm.x += vS.normalized.x;

		float fLength = 50;

		rig.AddForce(vNorm * fLength);

		SoundManager.instance.Play((int)ANISOUND.BURNBALL, false);
	}

	// Update is called once per frame
	void Update () {
		Ratate();
	}

	void SetAttack(float fAttack) {
		m_fAttack = fAttack;
	}

	void SetTarget(GameObject oManager) {
		m_oGameManger = oManager;
	}

	public void AttackUser() {
		SoundManager.instance.Play((int)ANISOUND.BURNBALL, false);
		m_oGameManger.SendMessage("Damage", m_fAttack);
		Destroy(gameObject);
	}

	void Ratate()
	{
		Vector3 vRot = transform.localEulerAngles;
		vRot += Time.deltaTime * vRand * 100.0f;
		transform.localEulerAngles = vRot;
	}
}
