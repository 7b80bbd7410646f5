/*
 * Coin reward pop-up. On creation it fades in the backdrop, SetTitle writes the amount into
 * txtCash, and releasing a touch on "Close" removes and destroys it.
 */
using UnityEngine;
using System.Collections;

public class FreeGoldScript : MonoBehaviour {
	Camera m_cCamera;
	Sprite m_sBack;
	TextMesh m_tCash;

	/// <summary>
	/// Setup runs in Awake rather than Start, so m_tCash is already found if SetTitle is sent right
	/// after the pop-up is instantiated.
	/// </summary>
	void Awake() {
		m_tCash = transform.FindChild( "txtCash" ).GetComponent<TextMesh>();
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

		// The LEVELUP sound plays as soon as the pop-up is created.
		SoundManager.instance.Play( (int)SOUNDINDEX.LEVELUP, false );
	}

	/// <summary>
	/// Alpha is fValue/255, so the tween's values run on a 0–255 scale: 51 gives alpha 0.2.
	/// </summary>
	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}

	/// <summary>
	/// Shows the count after "x ", so 250 appears as "x 250".
	/// </summary>
	void SetTitle( int iCount ) {
		m_tCash.text = "x " + iCount.ToString();
	}

	/// <summary>
	/// Each frame all BTN-tagged objects return to unit scale, then the BTN collider under the
	/// first touch is drawn at BTN_PRESSSIZE.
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

	void Update() {
		UpdateInputCheck();
		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			// Only the frame a touch is released acts, and only a hit on the object named "Close"
			// closes the pop-up.
			if( __pos.phase == TouchPhase.Ended ) {
				RaycastHit __hit;
				Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
				if( Physics.Raycast( __ray, out __hit ) ) {
					string __name = __hit.collider.gameObject.name;
					if( "Close" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						PopUpManager.instance.DeletePopUP( gameObject );
						Destroy( gameObject );
					}
				}
			}
		}
	}
}
