/*
 * Pop-up that fades in a black backdrop on start and then waits for the "Close" button. Releasing
 * a touch on it plays the button sound, removes the pop-up from PopUpManager, destroys it and
 * moves to the Shop scene.
 */
using UnityEngine;
using System.Collections;

public class FirstEventBonusScript : MonoBehaviour {
	Camera m_cCamera;
	Sprite m_sBack;
	bool m_bPurchase = false;

	void Start () {
		m_cCamera = transform.FindChild( "Camera" ).GetComponent<Camera>();
		m_sBack = transform.FindChild( "Back" ).GetComponent<Sprite>();
		Color __color = Color.black;
		__color.a = 0f;
		m_sBack.SetColor( __color );
		
		Hashtable __hash = new Hashtable();
		__hash["time"] = GameData.POPUPVIEWTIME;
		__hash["easetype"] = iTween.EaseType.easeOutCubic;
		__hash["from"] = GameData.POPUPSTARTALPHA;
		__hash["to"] = GameData.POPUPENDALPHA;
		__hash["onupdate"] = "OnUpdateScreen";
		__hash["onupdatetarget"] = gameObject;
		iTween.ValueTo( gameObject, __hash );
	}

	void SetPurchase( bool bPurchase ) {
		m_bPurchase = true;
	}

	/// <summary>
	/// Alpha is fValue/255, so a tween value of 255 makes the backdrop fully opaque black.
	/// </summary>
	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}

	/// <summary>
	/// Every BTN-tagged object is reset to unit scale each frame, and only the one under the first
	/// touch is set to BTN_PRESSSIZE.
	/// </summary>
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
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			// Only a released touch counts, so dragging across buttons triggers nothing.
			if( __pos.phase == TouchPhase.Ended ) {
				RaycastHit __hit;
				Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
				if( Physics.Raycast( __ray, out __hit ) ) {
					string __name = __hit.collider.gameObject.name;
					// Closing here always leads to the Shop scene.
					if( "Close" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						PopUpManager.instance.DeletePopUP( gameObject );
						Destroy( gameObject );

						GameManager.instance.NextScene( "Shop" );
					}
				}
			}
		}
	}
}
