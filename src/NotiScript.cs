/*
 * Shows a guided hint for one UI action. Start places a cursor clone and the Back label panel
 * under the UI camera's parent at positions fixed per category, sets the label text, and bounces
 * the cursor's Cursor child with iTween. Each frame Update routes to the category's handler, which
 * waits for a released touch on one named collider. That tap removes the popup, panel and cursor,
 * then messages the control object or, for GUNCHANGE, may open the gun-change popup. SetCatagory
 * and SetUiCamere must run before Start, which reads both.
 */
using UnityEngine;
using System.Collections;

public class NotiScript : MonoBehaviour
{
	/// <summary>
	/// Prefab cloned once in Start as the pointing cursor; it must have a child named Cursor for
	/// the bounce tween.
	/// </summary>
	public GameObject CURSOR;

	public enum NOTICATAGORY
	{
		SET,
		FEVER,
		GUNCHANGE,
		ARMORREFAIR,
		INGAMEGUNCHANGE,
	}

	Camera m_cCamera;
	GameObject m_oControl;

	GameObject m_oBack;
	GameObject m_oCursor;
	/// <summary>
	/// Stays FEVER when SetCatagory is not called before Start.
	/// </summary>
	NOTICATAGORY m_eNoti = NOTICATAGORY.FEVER;


	void Start ()
	{
		m_oBack = transform.FindChild("Back").gameObject;
		GameManager.instance.SetView(m_oBack,false);

		// Each case repeats the same steps with its own cursor pose, panel position and label;
		// only ARMORREFAIR's cursor faces the other way, with yaw 0 instead of 180.
		switch(m_eNoti)
		{
		case NOTICATAGORY.FEVER:
			{
				m_oCursor = (GameObject)GameObject.Instantiate(CURSOR);
				// Cursor and panel are parented to the camera's parent rather than this object, so
				// they are placed in that space and must be destroyed separately.
				m_oCursor.transform.parent = m_cCamera.transform.parent;
				m_oCursor.transform.localPosition = new Vector3(-277.5232f,50.70996f,30);
				m_oCursor.transform.localEulerAngles = new Vector3(0,180,30);
			
				GameManager.instance.SetView(m_oBack,true);
				
				m_oBack.transform.parent = m_cCamera.transform.parent;
				m_oBack.transform.localPosition = new Vector3(-360.6571f,16.70996f,-30f);
				m_oBack.transform.FindChild("txtDesc").GetComponent<TextMesh>().text = "START FEVER MODE";
			}break;
		case NOTICATAGORY.INGAMEGUNCHANGE:
			{
				m_oCursor = (GameObject)GameObject.Instantiate(CURSOR);
				m_oCursor.transform.parent = m_cCamera.transform.parent;
				m_oCursor.transform.localPosition = new Vector3(-277.5232f,-30f,30);
				m_oCursor.transform.localEulerAngles = new Vector3(0,180,30);
				
				GameManager.instance.SetView(m_oBack,true);
				
				m_oBack.transform.parent = m_cCamera.transform.parent;
				m_oBack.transform.localPosition = new Vector3(-360.6571f,-64.70996f,-30f);
				m_oBack.transform.FindChild("txtDesc").GetComponent<TextMesh>().text = "GUN CHANGE";
			}break;
		case NOTICATAGORY.SET:
			{			
				m_oCursor = (GameObject)GameObject.Instantiate(CURSOR);
				m_oCursor.transform.parent = m_cCamera.transform.parent;
				m_oCursor.transform.localPosition = new Vector3(-220.9564f,123.6714f,-200);
				m_oCursor.transform.localEulerAngles = new Vector3(0,180,30);

				GameManager.instance.SetView(m_oBack,true);
				
				m_oBack.transform.parent = m_cCamera.transform.parent;
				m_oBack.transform.localPosition = new Vector3(-317.3278f,97.42551f,-30f);
				m_oBack.transform.FindChild("txtDesc").GetComponent<TextMesh>().text = "SET SELECT";
			}break;	
		case NOTICATAGORY.GUNCHANGE:
			{			
				m_oCursor = (GameObject)GameObject.Instantiate(CURSOR);
				m_oCursor.transform.parent = m_cCamera.transform.parent;
				m_oCursor.transform.localPosition = new Vector3(-113.1177f,-143.7444f,-200f);
				m_oCursor.transform.localEulerAngles = new Vector3(0,180,330);
				
				GameManager.instance.SetView(m_oBack,true);
				
				m_oBack.transform.parent = m_cCamera.transform.parent;
				m_oBack.transform.localPosition = new Vector3(-138.2202f,-169.1958f,-200f);
				m_oBack.transform.FindChild("txtDesc").GetComponent<TextMesh>().text = "GUN CHANGE";
			}break;	
		case NOTICATAGORY.ARMORREFAIR:
			{			
				m_oCursor = (GameObject)GameObject.Instantiate(CURSOR);
				m_oCursor.transform.parent = m_cCamera.transform.parent;
				m_oCursor.transform.localPosition = new Vector3(241.7938f,-161.333f,-200f);
				m_oCursor.transform.localEulerAngles = new Vector3(0,0,330);
				
				GameManager.instance.SetView(m_oBack,true);
				
				m_oBack.transform.parent = m_cCamera.transform.parent;
				m_oBack.transform.localPosition = new Vector3(81.2202f,-90.1958f,-200f);
				m_oBack.transform.FindChild("txtDesc").GetComponent<TextMesh>().text = "ARMOR REFAIR";
			}break;	
		}

		Hashtable hash = new Hashtable();
		hash["time"] 		= 0.5f;
		hash["position"] 	= new Vector3(10,0,0);
		hash["islocal"] 	= true;
		hash["easetype"] 	= iTween.EaseType.linear;
		// pingPong makes the Cursor child travel to local (10,0,0) in 0.5 seconds and back,
		// repeating until it is destroyed.
		hash["looptype"] 	= iTween.LoopType.pingPong.ToString();

		iTween.MoveTo(m_oCursor.transform.FindChild("Cursor").gameObject, hash);
	}

	/// <summary>
	/// Start reads the category once to build the layout, and Update reads it every frame to pick
	/// the handler.
	/// </summary>
	void SetCatagory(NOTICATAGORY eCategory)
	{
		m_eNoti = eCategory;
	}

	/// <summary>
	/// Start places objects under this camera's parent, and every handler raycasts through it.
	/// </summary>
	void SetUiCamere(Camera cUi)
	{
		m_cCamera = cUi;
	}

	/// <summary>
	/// Receiver of the StartFiver, ChangeSlotGun, StartSet and ArmorRepair messages sent on the
	/// matching taps.
	/// </summary>
	void SetControl(GameObject oControl)
	{
		m_oControl = oControl;
	}

	void UpdateFever()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					// Only a release over Steam ends this hint; taps elsewhere are ignored and the
					// hint stays up.
					if("Steam" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						// Unregistering from PopUpManager comes before the Destroy calls, so the
						// manager stops tracking this popup.
						PopUpManager.instance.DeletePopUP(gameObject);
						GameObject.Destroy(gameObject);
						GameObject.Destroy(m_oBack);
						GameObject.Destroy(m_oCursor);
						// Destroy takes effect at the end of the frame, so this message still goes
						// out after the calls above.
						m_oControl.SendMessage("StartFiver");
					}
				}
			}
		}
	}

	void UpdateIngameGunChange()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					// The in-game case listens for Change, while GUNCHANGE listens for Change1.
					if("Change" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						PopUpManager.instance.DeletePopUP(gameObject);
						GameObject.Destroy(gameObject);
						GameObject.Destroy(m_oBack);
						GameObject.Destroy(m_oCursor);
						m_oControl.SendMessage("ChangeSlotGun");
					}
				}
			}
		}
	}

	void UpdateSet()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					if("Set" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						PopUpManager.instance.DeletePopUP(gameObject);
						GameObject.Destroy(gameObject);
						GameObject.Destroy(m_oBack);
						GameObject.Destroy(m_oCursor);
						m_oControl.SendMessage("StartSet");
					}
				}
			}
		}
	}

	/// <summary>
	/// Tapping Change1 removes the hint and, when a second gun slot exists, opens the gun-change
	/// popup set to slot 1 instead of messaging the control.
	/// </summary>
	void UpdateGunChange()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					if("Change1" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						PopUpManager.instance.DeletePopUP(gameObject);
						GameObject.Destroy(gameObject);
						GameObject.Destroy(m_oBack);
						GameObject.Destroy(m_oCursor);
						// As SelectWeaponScript's Change1: no popup when only one gun slot exists.
						if(1 < GameManager.instance.SelectGun.Length)
						{
							GameObject go = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.GUNCHANGE);
							go.SendMessage("SetSlot",1);
						}
					}
				}
			}
		}
	}

	void UpdateArmorRefair()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					if("BtnRepair" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						PopUpManager.instance.DeletePopUP(gameObject);
						GameObject.Destroy(gameObject);
						GameObject.Destroy(m_oBack);
						GameObject.Destroy(m_oCursor);

						m_oControl.SendMessage("ArmorRepair");
					}
				}
			}
		}
	}

	/// <summary>
	/// Dispatches to one handler by category; each checks its own button name, so only that button
	/// ends the hint.
	/// </summary>
	void Update ()
	{
		switch( m_eNoti )
		{
		case NOTICATAGORY.FEVER:
			{
				UpdateFever();
			}break;
		case NOTICATAGORY.SET:
			{
				UpdateSet();
			}break;	
		case NOTICATAGORY.GUNCHANGE:
			{
				UpdateGunChange();	
			}break;
		case NOTICATAGORY.INGAMEGUNCHANGE:
			{
				UpdateIngameGunChange();	
			}break;
		case NOTICATAGORY.ARMORREFAIR:
			{
				UpdateArmorRefair();	
			}break;	
		}
	}
}
