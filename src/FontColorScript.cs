/*
 * Applies textcolor to the material at Awake and again on each Refresh call.
 */
using UnityEngine;

public class FontColorScript : MonoBehaviour {
	public Color textcolor;

	void Awake ()
	{
		renderer.material.color = textcolor;
	}
	public void Refresh()
	{
		renderer.material.color = textcolor;
	}
}
