/*
 * Bomb spawns the explosion effect at a fixed spot and plays the bomb sound. It then deals a head
 * hit to every object tagged ZOMBIE, counting each death as both a kill and a headshot, and
 * finally removes every object tagged ENEMYSHOT.
 */
using UnityEngine;

public class BombBoxScript : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}

	void Bomb(Vector3 vPos)
	{
		GameObject oBomb = Instantiate(Resources.Load("Game/FireExplosion")) as GameObject;
		oBomb.transform.position = new Vector3(0, -3.488972F, 5);

		SoundManager.instance.Play((int)ANISOUND.BOMB, false);

		GameObject[] obj = GameObject.FindGameObjectsWithTag("ZOMBIE");
		foreach (var o in obj)
		{
			ZombieRagdollScript zombieRagdoll = o.GetComponent<ZombieRagdollScript>();
			// Each zombie takes 10000 head damage, and only a DIE reaction updates the result
			// counters.
			DAMAGEREACTION dr = zombieRagdoll.Damage(10000.0f, DAMAGE.HEAD, oBomb.transform.position, GUNTYPE.MISSILE, false);

			if(dr == DAMAGEREACTION.DIE)
			{
				GameManager.instance.ResultData.Kill++;
				GameManager.instance.ResultData.HeadShot++;
			}
		}



		// Enemy projectiles still in flight are destroyed here, so none of them can land after the
		// bomb.
		GameObject[] EnemyObj = GameObject.FindGameObjectsWithTag("ENEMYSHOT");
		foreach (var o in EnemyObj)
		{
			Destroy(o);
		}
	}
	// Update is called once per frame
	void Update () {
	
	}
}
