/*
 * Flies toward the point set by SetTarget at 30 units per second. On collision it spawns
 * EXPLOSION, removes itself and deals 10000 head damage to each ZOMBIE-tagged object within 5
 * units, counting each resulting death as a kill and a headshot.
 */
using UnityEngine;

public class MissileScript : MonoBehaviour {
	
	Vector3 vTarget;
	
	public GameObject EXPLOSION;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	void SetTarget(Vector3 vPos)
	{
		vTarget = vPos;
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = Vector3.MoveTowards(transform.position, vTarget, Time.deltaTime * 30);
	}
	
	void OnCollisionStay(Collision collision)
	{
		GameObject Explosion = (GameObject)Instantiate(EXPLOSION, transform.position, transform.rotation);
		
		// Destroy waits until the frame ends, so the position used below is still valid.
		Destroy(gameObject);
		
		GameObject[] arrZombie = GameObject.FindGameObjectsWithTag("ZOMBIE");
		
		foreach (GameObject Zombie in arrZombie)
		{
			if(5 > Vector3.Distance(Zombie.transform.position, transform.position))
			{
				ZombieRagdollScript zScript = Zombie.GetComponent<ZombieRagdollScript>();
				if(DAMAGEREACTION.DIE == zScript.Damage(10000, DAMAGE.HEAD, transform.position, GUNTYPE.MISSILE, false))
				{
					GameManager.instance.ResultData.Kill++;
					GameManager.instance.ResultData.HeadShot++;
				}
			}
		}
	}
}
