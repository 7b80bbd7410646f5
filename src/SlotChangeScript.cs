/*
 * Shows the player's equipped guns in two slots of a popup and lets a touch on a change button put
 * the gun set through SetSelect into slot 0 or slot 1. Awake, and Resume later, fill both slots
 * from GameManager.instance.SelectGun, where a value of 0 or less means the slot is empty. Each
 * frame Update first gives pressed-button feedback and then acts on a released touch by the name
 * of the collider hit from the popup camera. m_bChange is only ever set to true, so only one slot
 * change is made during the life of this component.
 */
using UnityEngine;

public class SlotChangeScript : MonoBehaviour {
	
	Camera m_cCamera;
	
	int m_iSelectGun;
	/// <summary>
	/// Object handed back to PopUpManager as base control when this popup closes; it must be set
	/// through SetControl before Close is used.
	/// </summary>
	GameObject m_oControl;
	
	GameObject m_oSlot0;
	GameObject m_oSlot1;
	/// <summary>
	/// Set after the first successful slot change and never cleared here, so further change buttons
	/// do nothing.
	/// </summary>
	bool m_bChange;
	
	void Awake() {
		
		m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
		m_oSlot0 = transform.FindChild("Slot0").gameObject;
		m_oSlot1 = transform.FindChild("Slot1").gameObject;
		
		// Slots are filled in Awake so they are ready before Start hands base control to this
		// object.
		SetWeapon();
	}
	
	void Start () {
		
		PopUpManager.instance.SetBaseControl(gameObject);
	}

	void SetControl(GameObject oControl) {
		m_oControl = oControl;
	}
	
	void Resume() {
		enabled = true;
		SetWeapon();
		Resources.UnloadUnusedAssets();
	}
	
	void Pause() {		
		enabled = false;
		Resources.UnloadUnusedAssets();
	}
	
	void SetSelect(int iSelect) {
		m_iSelectGun = iSelect;
	}

	/// <summary>
	/// Only arrays of length 1 or 2 are handled; any other length leaves both slots as they are.
	/// </summary>
	void SetWeapon() {
		
		int[] arrGun = GameManager.instance.SelectGun;
		
		if(2 == arrGun.Length) {
			
			int iGun0 = arrGun[0];
			if(0 < iGun0) {
				GunData gData = GameManager.instance.GetGunData(iGun0 );
				SetSlot( m_oSlot0, gData );
			}
			else
				GameManager.instance.SetView(m_oSlot0.transform.FindChild("Lock").gameObject, false);
				
			int iGun1 = arrGun[1];
			if(0 < iGun1) {
				GunData gData = GameManager.instance.GetGunData(iGun1);
				SetSlot( m_oSlot1, gData );
			}
			else
				GameManager.instance.SetView(m_oSlot1.transform.FindChild("Lock").gameObject, false);
		}
		else if( 1 == arrGun.Length) {
			
			int iGun = arrGun[0];
			if( 0 < iGun) {
				GunData gData = GameManager.instance.GetGunData(iGun);
				SetSlot( m_oSlot0, gData);
			}
			else
				GameManager.instance.SetView(m_oSlot0.transform.FindChild("Lock").gameObject, false);
		}
	}
	
	/// <summary>
	/// Replaces whatever gun model the slot's ControlGun holds with the prefab at Resources path
	/// "Game/Guns/" plus gData.strName. Only child 0 is destroyed, so the holder is expected to
	/// hold at most one model.
	/// </summary>
	void SetSlot(GameObject oSlot, GunData gData) {
		
		GameObject oControl = oSlot.transform.FindChild("ControlGun").gameObject;
		
		if(0 < oControl.transform.childCount ) {
			Destroy(oControl.transform.GetChild(0).gameObject);
		}
		
		GameObject oGun = (GameObject)Instantiate(Resources.Load("Game/Guns/"+gData.strName));
		
		GameObject oName = oSlot.transform.FindChild("txtName").gameObject;
		oName.GetComponent<TextMesh>().text = gData.strViewName;
		
		oGun.transform.parent = oControl.transform;
		oControl.transform.localPosition = new Vector3(0, 10, 0);
		// The holder, not the gun, carries the per-gun scale; a vUiScale of (1,1,1) gives a holder
		// scale of 0.4 on each axis.
		oControl.transform.localScale = gData.vUiScale*0.4f;
		
		// Resets the gun and its first child so the model sits at the holder's origin at the
		// holder's scale.
		oGun.transform.localScale = Vector3.one;
		oGun.transform.localPosition = Vector3.zero;
		oGun.transform.localEulerAngles = Vector3.zero;
		oGun.transform.GetChild(0).transform.localPosition = Vector3.zero;
		oGun.transform.GetChild(0).transform.localScale = Vector3.one;
		
		GameManager.instance.SetView(oSlot.transform.FindChild("Lock").gameObject, false);
	}
	
	/// <summary>
	/// Press feedback: every BTN-tagged object returns to scale one, then the one under the first
	/// touch is set to BTN_PRESSSIZE.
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
	
	void ChangeSlot0() {

		GunData gData = GameManager.instance.GetGunData(m_iSelectGun);
		int[] iArrGuns= GameManager.instance.SelectGun;
		iArrGuns[0] = m_iSelectGun;
		GameManager.instance.SelectGun = iArrGuns;
		
		SetSlot(m_oSlot0, gData);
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
					
					if("Close" == strBtnName) {
						
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON );
						PopUpManager.instance.SetBaseControl(m_oControl);
						PopUpManager.instance.DeletePopUP(gameObject);

						Destroy(gameObject);
					}
					
					if(strBtnName.Contains("Change")) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON );
						// "0" is tested before "1", so a name holding both digits acts on slot 0.
						if(strBtnName.Contains("0")) {
							
							if(!m_bChange) {
								ChangeSlot0();
								m_bChange = true;
							}
							
						}else if(strBtnName.Contains("1")) {
							
							GunData gData = GameManager.instance.GetGunData(m_iSelectGun);
							int[] iArrGuns= GameManager.instance.SelectGun;
							// With fewer than two slots the gun can't go in slot 1, so a buy popup
							// for a gun slot opens instead.
							if(1 < iArrGuns.Length) {

								// Slot 1 may not be filled while slot 0 is empty; return leaves
								// Update for this frame.
								if(0 >= iArrGuns[0]) {
									// slot0 zero .. cant set zero
									return;
								}
								
								if(!m_bChange) {
									iArrGuns[1] = m_iSelectGun;
									GameManager.instance.SelectGun = iArrGuns;
									SetSlot(m_oSlot1, gData);
									m_bChange = true;
								}
							}
							else {
								
								// need more solt.
								GameObject oPopUp = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.BUYITEM );
								oPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.GUNSLOT);
								
							}
						}
					}
				}
			}
		}
	}
}
