/*
 * Spins the Shell child at 500 degrees per second and, after two seconds, starts the asynchronous
 * Game scene load; m_bLoading limits this to one request.
 */
using UnityEngine;

public class LoadingScript : MonoBehaviour
{
	Camera m_cCamera;
	TextMesh m_tLoading;
	Sprite m_sBack;

	GameObject m_oShell;

	float m_fTime;
	bool m_bLoading;

	void Start()
	{
		m_oShell = transform.FindChild("Shell").gameObject;
	}

	void Update()
	{
		m_fTime+=Time.deltaTime;
		m_oShell.transform.Rotate(Vector3.forward, -Time.deltaTime*500);
		if( false == m_bLoading )
		{
			if( 2.0f < m_fTime )
			{
				m_bLoading = true;
				GameManager.instance.NextAsyncScene("Game");
			}
		}
	}
}
