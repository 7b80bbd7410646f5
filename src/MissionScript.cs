/*
 * Holds one mission marker's values: the lobby sends SetMap, SetStage, SetBattle and SetColor
 * right after instantiation and reads them back through the getters when the marker is tapped.
 * Update makes the "Ani" and "Ani2" sprites grow and fade in one-second cycles, offset by half a
 * cycle.
 */
using UnityEngine;

public class MissionScript : MonoBehaviour {
	public Color	BASECOLOR;
	private int		m_iMap;
	private int		m_iStage;
	private int		m_iBattle;
	private int		m_iColor;

	public bool		m_bStart;

	private GameObject	m_oMission;

	public bool		Blue;

	Sprite[]	m_sAni	= new Sprite[2];
	float[]		arrTime	= new float[2];

	void Start() {
		m_sAni[0]		= transform.FindChild("Ani").GetComponent<Sprite>();
		m_sAni[1]		= transform.FindChild("Ani2").GetComponent<Sprite>();

		m_oMission		= transform.FindChild("txtMission").gameObject;

		arrTime[0]		= 0;
		arrTime[1]		= 0.5f;


		// This hides the txtClear child on a blue marker whose stage equals CompleteStage on the
		// completed level; it relies on SetStage having run before Start.
		if(Blue && GameManager.instance.SelectLevel == GameManager.instance.CompleteLevel && GameManager.instance.CompleteStage == m_iStage) {
			GameManager.instance.SetView(transform.FindChild("txtClear").gameObject, false);
		}

	}

	void SetMap(int iMap)
	{
		m_iMap		= iMap;
	}
	void SetStage(int iStage)
	{
		m_iStage	= iStage;

		// m_iStage is zero-based, so stage 0 is labelled "MISSION 1".
		transform.FindChild("txtMission").GetComponent<TextMesh>().text	= "MISSION " + (m_iStage + 1).ToString(); 
	}
	void SetBattle(int iBattle)
	{
		m_iBattle	= iBattle;
	}
	void SetColor(int iColor)
	{
		m_iColor	= iColor;
	}

	public int GetMap()
	{
		return m_iMap;
	}
	public int GetStage()
	{
		return m_iStage;
	}
	public int GetBattle()
	{
		return m_iBattle;
	}
	public int GetColor()
	{
		return m_iColor;
	}
	public bool GetBlue()
	{
		return Blue;
	}

	// Update is called once per frame
	void Update () 
	{
		// Starting values of 0 and 0.5 keep the sprites half a cycle apart. At time t, scale is
		// 2.5t and alpha is 1 − t; for example, at t = 0.4 the scale is 1 and alpha is 0.6. Past
		// 1, the scale and timer reset to zero.
		arrTime[0] += Time.deltaTime;
		arrTime[1] += Time.deltaTime;

		for(int i = 0; i < 2; ++i) {
			Vector3	vScale	= m_sAni[i].transform.localScale;

			vScale	= Vector3.one*arrTime[i]*2.5f;

			Color	color	= m_sAni[i].color;
			color.a	= 1-arrTime[i]*1;
			m_sAni[i].color = color;

			m_sAni[i].transform.localScale = vScale;

			
			if(1 < arrTime[i]) {
				m_sAni[i].transform.localScale	= Vector3.zero;
				arrTime[i]	= 0;

				color.a = 1;
			}

			m_sAni[i].ColorUpdate();
		}
	}
}
