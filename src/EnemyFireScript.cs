/*
 * Moves a projectile in a straight line at 20 units per second toward a point set at spawn, just
 * below and in front of the main camera. On arrival it sends one Damage message to the object
 * given through SetObject, plays a sound and removes itself three seconds later.
 */
using UnityEngine;

public class EnemyFireScript : MonoBehaviour
{
	Vector3 m_vTarget;
	GameObject m_oUser;
	bool m_bAttack;

	private float m_fAttack = 10.0f;

	// Use this for initialization
	void Start ()
	{
		m_vTarget = Camera.main.transform.position;
		m_vTarget.y -= 0.1f;
		m_vTarget.z -= 0.3f;

		transform.LookAt(m_vTarget);
		m_bAttack = false;
		SoundManager.instance.Play((int)ANISOUND.APS, false);
	}


	void SetObject(GameObject oUser) {
		m_oUser = oUser;
	}

	void SetAttack(float fAttack) {
		m_fAttack = fAttack;
	}

	// Update is called once per frame
	void Update () {
		transform.position = Vector3.MoveTowards(transform.position, m_vTarget, Time.deltaTime * 20);

		// The exact comparison works because MoveTowards returns the target itself once the
		// remaining distance is within one step.
		if(transform.position == m_vTarget)
		{
			Destroy(gameObject, 3.0f);

			// Update keeps running during the three-second destroy delay, so this flag limits the
			// damage to one hit.
			if(m_bAttack == false)
			{
				m_bAttack = true;
				m_oUser.SendMessage("Damage", m_fAttack);
				SoundManager.instance.Play((int)ANISOUND.BOOM, false);
			}
		}
	}
}
