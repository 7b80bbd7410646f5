using UnityEngine;

/// <summary>
/// Empty item box with no behaviour of its own yet.
/// </summary>
public class ItemBoxScript : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
