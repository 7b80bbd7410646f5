/*
 * Shows an object briefly, as for a muzzle flash. Fire makes it visible, a coroutine arms the
 * timer one frame later, and Update hides it again once more than 0.01 seconds have added up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FireScript : MonoBehaviour
{
	float m_fTime;
	bool m_bFire;

	// Use this for initialization
	void Start ()
	{
		m_bFire = false;
		GameManager.instance.SetView(gameObject, false);
	}
	
	// Update is called once per frame
	void Update () {
		if(m_bFire == true)
		{
			m_fTime += Time.deltaTime;

			if(m_fTime > 0.01f)
			{
				m_bFire = false;
				GameManager.instance.SetView(gameObject, false);
			}
		}
	}

	void Fire()
	{
		// Resetting the flag and timer lets a repeated Fire restart the flash.
		m_bFire = false;
		m_fTime = 0;

		GameManager.instance.SetView(gameObject, true);

		StartCoroutine(StartFire());
	}

	IEnumerator StartFire()
	{
		// Waiting one frame keeps the object visible for at least one full frame before Update can
		// hide it.
		yield return null;

		m_bFire = true;
	}
}
