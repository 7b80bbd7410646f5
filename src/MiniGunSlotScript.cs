/*
 * Fills one gun slot from a GunData. SetGunData stores the data and starts CreateMiniGun, which
 * loads "Game/Guns/" plus strName from Resources and places it at the slot's origin. ChageGunInfo
 * reads the same data to set the name, its colour, the overheat button, the lock level and the
 * lock's visibility, so it needs SetGunData to have run first.
 */
using UnityEngine;
using System.Collections;

public class MiniGunSlotScript : MonoBehaviour {
	private GunData	m_gData;
	private TextMesh	m_tName;

	void Awake () 
	{
		m_tName			= transform.FindChild("txtName").GetComponent<TextMesh>();
	}
	
	void SetGunData(GunData gData) 
	{
		m_gData	= gData;
		StartCoroutine(CreateMiniGun());
	}

	public GunData GetGunData()
	{
		return m_gData;
	}

	IEnumerator CreateMiniGun()
	{
		// The wait grows by 1 ms per id, so id 30 loads 0.03 s after a slot set at the same time
		// with id 0.
		yield return new WaitForSeconds(0.001f*m_gData.iId);
		
		GameObject	oGun=(GameObject)Instantiate(Resources.Load("Game/Guns/" + m_gData.strName));
		oGun.transform.parent			= transform;
		oGun.transform.localPosition	= Vector3.zero;
		oGun.transform.localEulerAngles = Vector3.zero;
		oGun.transform.localScale		= Vector3.one;
	}

	void ChageGunInfo()
	{
		m_tName.text					= m_gData.strViewName.ToString();


		GameObject oLock = transform.FindChild("Lock").gameObject;
		GameObject oLockImg = oLock.transform.FindChild("Lock").gameObject;
		GameObject oBtn = transform.FindChild("BtnOverHeat").gameObject;

		// The overheat button shows for any state other than NORMAL.
		if(GUNOVERHEATCATEGORY.NORMAL == m_gData.OverHeatState) {
			GameManager.instance.SetView(oBtn, false);
		} else {
			GameManager.instance.SetView(oBtn, true);
		}
		oLock.transform.FindChild("txtLevel").GetComponent<TextMesh>().text = "Lv. " + m_gData.iLockLv;

		if(GameManager.instance.IsEquip(m_gData.iId)) {
			// Equipped guns get a blue name; unequipped ones get the normal colour back.
			m_tName.renderer.material.color	= new Color(12/255.0f, 155/255.0f, 222/255.0f, 1);
		} else {
			m_tName.renderer.material.color	= Color.white;
		}

		// A purchased gun hides the lock. A gun buyable at its level hides the lock but shows the
		// inner Lock image, centred at 1.5 scale. Any other gun leaves the lock as it was.
		if(m_gData.Purchase) {
			GameManager.instance.SetView(oLock,false);
		} else if(m_gData.CanPurchaseLv) {
			GameManager.instance.SetView(oLock,false);
			GameManager.instance.SetView(oLockImg, true);
			oLockImg.transform.localPosition = Vector3.zero;
			oLockImg.transform.localScale = Vector3.one* 1.5f;
		} else { 
			//게임 락
			//		ㄴ레벨에 상관없이 잠겨있으나. 구입을 하게되면 풀리는 아이템
		}

	}

	// Update is called once per frame
	void Update () 
	{
	}
}
