/*
 * Lets the player swap one equipped gun. Awake fades in the backdrop, lays out a mini slot for
 * each collected gun not already in SelectGun, then asks every slot to refresh its info. SetSlot
 * should be sent before a tap, since it picks which SelectGun entry is replaced. Update checks
 * every touch: releasing on a slot writes that gun's id into the chosen entry and closes, and
 * "Close" just closes.
 */
using UnityEngine;
using System.Collections;

public class GunChangeScript : MonoBehaviour {
	/// <summary>
	/// Index into SelectGun that a chosen gun replaces. It stays 0 unless SetSlot is sent.
	/// </summary>
	int m_iSlot;
	GameObject m_oControlMiniGun;
	Camera m_cCamera;
	public GameObject m_oMiniGun;
	Sprite m_sBack;

	/// <summary>
	/// The spawned mini slots, kept so ChangeMiniGunInfo can message each one.
	/// </summary>
	ArrayList m_arrUiGun = new ArrayList();

	// Use this for initialization
	void Awake () {
		m_oControlMiniGun = transform.FindChild( "ControlGun" ).gameObject;
		m_cCamera = transform.FindChild( "Camera" ).GetComponent<Camera>();
		m_sBack = transform.FindChild( "Back" ).GetComponent<Sprite>();
		Color __color = Color.black;
		__color.a = 0f;
		m_sBack.SetColor( __color );
		
		Hashtable __hash = new Hashtable();
		__hash["time"] = 0.3f;
		__hash["easetype"] = iTween.EaseType.easeOutCubic;
		__hash["from"] = GameData.POPUPSTARTALPHA;
		__hash["to"] = GameData.POPUPENDALPHA;
		__hash["onupdate"] = "OnUpdateScreen";
		__hash["onupdatetarget"] = gameObject;
		iTween.ValueTo( gameObject, __hash );

		ArrayList __list = GameManager.instance.CollectGun;
		int iShowCount = 0;

		int[] iSelects = GameManager.instance.SelectGun;
		for( int i = 0; i < __list.Count; i++ ) {
			GunData __data = (GunData)__list[i];

			bool bUse = false;
			foreach( int id in iSelects ) {
				if( __data.iId == id ) {
					bUse = true;
				}
			}
			// A gun equipped in any slot is skipped, so only unequipped guns are offered.
			if( true == bUse )
				continue;

			GameObject __minigun = (GameObject)Instantiate( m_oMiniGun );
			__minigun.name = "Gun" + iShowCount.ToString();
			__minigun.transform.parent = m_oControlMiniGun.transform;
			__minigun.SendMessage( "SetGunData", __data );
			// Five slots per row, 150 apart, with each row 75 lower: iShowCount 7 goes to (300,
			// -75).
			float x = (iShowCount%5)*150f;
			float y = (iShowCount/5)*-75f;
			__minigun.transform.localPosition = new Vector3( x, y, -1f );
			m_arrUiGun.Add( __minigun );
			iShowCount++;
		}

		ChangeMiniGunInfo();
	}

	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}
	
	void SetSlot( int iSlot ) {
		m_iSlot = iSlot;
	}

	void ChangeMiniGunInfo() {
		foreach( GameObject gun in m_arrUiGun ) {
			gun.SendMessage( "ChageGunInfo" );
		}
	}

	void Exit() {
		PopUpManager.instance.DeletePopUP( gameObject );
		Destroy( gameObject );
	}

	void UpdateInputCheck() {
		GameObject[] __btns = GameObject.FindGameObjectsWithTag( "BTN" );
		foreach( GameObject btn in __btns ) {
			btn.transform.localScale = Vector3.one;
		}
		
		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			
			RaycastHit __hit;
			Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
			if( Physics.Raycast( __ray, out __hit ) ) {
				if( __hit.collider.CompareTag( "BTN" ) ) {
					__hit.collider.transform.localScale = new Vector3( GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1f );
				}
			}
		}
	}

	void Update () {
		UpdateInputCheck();
		if( iPhoneToMouse.touchCount > 0 ) {
			// Every current touch is checked here, not only the first.
			for( int f = 0; f < iPhoneToMouse.touchCount; f++ ) {
				iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(f);
				if( __pos.phase == TouchPhase.Ended ) {
					
					RaycastHit __hit;
					Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
					if( Physics.Raycast( __ray, out __hit ) ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						string __name = __hit.collider.gameObject.name;
						if( __name.Contains( "Gun" ) ) {
							MiniGunSlotScript __script = __hit.collider.gameObject.GetComponent<MiniGunSlotScript>();
							int[] iSelects = GameManager.instance.SelectGun;
							// The array from SelectGun is changed and then assigned back through
							// the setter, so GameManager receives the new selection.
							iSelects[m_iSlot] = __script.GetGunData().iId;
							GameManager.instance.SelectGun = iSelects;

							Exit();
						}
						if( __name.Contains( "Close" ) ) {
							Exit();
						}
					}
				}
			}
		}
	}
}
