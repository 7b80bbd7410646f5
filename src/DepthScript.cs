/*
 * Shifts this object's material render queue by Depth at Awake, changing its draw order.
 */
using UnityEngine;

public class DepthScript : MonoBehaviour
{
	public int Depth;

	void Awake()
	{
		renderer.material.renderQueue += Depth;
	}
}
