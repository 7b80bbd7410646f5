/*
 * Popup that fades a black backdrop in and plays a level-up sound when it starts, then removes
 * itself when a touch on BtnOk is released. Start sets the backdrop fully transparent before
 * iTween drives OnUpdateScreen from POPUPSTARTALPHA to POPUPENDALPHA over POPUPVIEWTIME.
 */
using UnityEngine;
using System.Collections;

public class TutorialBonusScript : MonoBehaviour {

	Camera m_cCamera;
	Sprite m_sBack;
	
	void Start () {
		
		m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
		m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
		
		// Alpha starts at 0 so the backdrop doesn't show before the first tween update.
		Color color = Color.black;
		color.a = 0f;
		m_sBack.SetColor(color);
		
		Hashtable oTable = new Hashtable();
		oTable["time"] = GameData.POPUPVIEWTIME;
		oTable["easetype"] = iTween.EaseType.easeInOutSine;
		oTable["from"] = GameData.POPUPSTARTALPHA;
		oTable["to"] = GameData.POPUPENDALPHA;
		oTable["onupdate"] = "OnUpdateScreen";
		oTable["onupdatetarget"] = gameObject;
		iTween.ValueTo(gameObject, oTable);
		
		SoundManager.instance.Play( (int)SOUNDINDEX.LEVELUP );
	}
	
	/// <summary>
	/// The tweened value is on a 0 to 255 scale; a value of 128 gives an alpha of about 0.5.
	/// </summary>
	void OnUpdateScreen(float fValue) {
		
		Color color = Color.black;
		color.a = fValue/255f;
		m_sBack.SetColor(color);
	}
	
	/// <summary>
	/// Resets all BTN-tagged objects to scale one, then shrinks or grows the one under the first
	/// touch to BTN_PRESSSIZE.
	/// </summary>
	void UpdateInputCheck() {
		
		GameObject[] arrButton = GameObject.FindGameObjectsWithTag("BTN");
		foreach(GameObject oBtn in arrButton)
		{
			oBtn.transform.localScale = Vector3.one;
		}
		
		if(0 < iPhoneToMouse.touchCount) {
			
			iPhoneToMouse.pos pos = iPhoneToMouse.GetTouch(0);
			
			RaycastHit hit;
			Ray ray = m_cCamera.ScreenPointToRay( pos.position );
			
			if(Physics.Raycast(ray, out hit)) {
				if( hit.collider.CompareTag("BTN"))
					hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1f);
			}
			
		}
	}

	void Update () {
		
		UpdateInputCheck();
		
		if(0 < iPhoneToMouse.touchCount ) {
			
			iPhoneToMouse.pos pos = iPhoneToMouse.GetTouch(0);
			
			if(pos.phase == TouchPhase.Ended) {
				
				RaycastHit hit;
				Ray ray = m_cCamera.ScreenPointToRay( pos.position );

				if(Physics.Raycast(ray, out hit)) {
					
					string strBtnName = hit.collider.gameObject.name;
					
					// Only a release over BtnOk closes the popup, after PopUpManager drops it from
					// its list.
					if("BtnOk" == strBtnName) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON );
						PopUpManager.instance.DeletePopUP(gameObject);
						Destroy(gameObject);
					}
				}
			}
		}
	}
}
