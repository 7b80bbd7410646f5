/*
 * Fills the player info panel once on Start with the level, the kill, head-shot and mission
 * totals, and experience progress shown as a gauge, a percentage and a fraction.
 */
using UnityEngine;

public class MyInfoScript : MonoBehaviour
{
	GameObject m_oControl;
	void Start ()
	{
		transform.FindChild("txtLevel").GetComponent<TextMesh>().text = "LEVEL " + GameManager.instance.Level.ToString();

		// Progress is Exp over the current level's iScore; for example, 30 of 120 gives 0.25,
		// which shows a quarter-width gauge, 25% and 30/120.
		float fPercent = (float)GameManager.instance.Exp / (float)GameManager.instance.CurLevelData.iScore;

		GameObject oGage = transform.FindChild("Gage").gameObject;
		Vector3 scale = oGage.transform.localScale;
		scale.x = fPercent;
		oGage.transform.localScale = scale;

		// The cast truncates, so 0.999 shows as 99%.
		int iPer = (int)(fPercent * 100);
		transform.FindChild("txtPerCent").GetComponent<TextMesh>().text = iPer.ToString() + "%";
		transform.FindChild("txtLevelPercent").GetComponent<TextMesh>().text = GameManager.instance.Exp + "/" + GameManager.instance.CurLevelData.iScore.ToString();

		transform.FindChild("txtKillCount").GetComponent<TextMesh>().text		 = GameManager.instance.TotalKill.ToString();
		transform.FindChild("txtHeadShotCount").GetComponent<TextMesh>().text	 = GameManager.instance.TotalHeadShot.ToString();
		transform.FindChild("txtMissionsCount").GetComponent<TextMesh>().text 	 = GameManager.instance.TotalMissions.ToString();
	}

	void SetControl(GameObject oControl)
	{
		m_oControl = oControl;
	}

	void Update ()
	{
	
	}
}
