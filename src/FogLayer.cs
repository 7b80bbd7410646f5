/*
 * Enables scene fog only while this camera renders, when OnFog is set.
 */
using UnityEngine;

public class FogLayer : MonoBehaviour
{
	public bool OnFog = false;

	void OnPreRender()
	{
		if( OnFog )
		{
			RenderSettings.fog = true;
		}
	}

	void OnPostRender()
	{
		if( OnFog)
		{
			RenderSettings.fog = false;
		}
	}
}
