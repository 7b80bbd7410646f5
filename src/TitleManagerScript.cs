/*
 * Checks every current touch each frame; the first touch that begins over an object named Play
 * plays the attached AudioSource and loads the Lobby scene.
 */
using UnityEngine;

public class TitleManagerScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (0 < iPhoneToMouse.touchCount)
        {
            for (int i = 0; i < iPhoneToMouse.touchCount; ++i)
            {
                iPhoneToMouse.pos pos = iPhoneToMouse.GetTouch(i);

                if (pos.phase == TouchPhase.Began)
                {
                    RaycastHit hit;
                    Ray ray = Camera.main.ScreenPointToRay(pos.position);

                    if (Physics.Raycast(ray, out hit))
                    {
                        string strHitName = hit.collider.gameObject.name;
                        if ("Play" == strHitName)
                        {
                            audio.Play();
                            GameManager.instance.NextScene("Lobby");
                            // Returning stops the loop, so a second touch in the same frame cannot
                            // request the scene change again.
                            return;
                        }
                    }
                }
            }
        }
	}
}
