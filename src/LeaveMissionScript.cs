/*
 * Confirms leaving a mission, fading in over POPUPINGAMEVIEWTIME. A released touch on "BtnNo"
 * closes the pop-up. "BtnYes" costs a life, then opens a failed-notice pop-up or goes to the
 * Lobby.
 */
using UnityEngine;
using System.Collections;

public class LeaveMissionScript : MonoBehaviour {
	Camera m_cCamera;
	Sprite m_sBack;

	// Use this for initialization
	void Start () {
		m_cCamera = transform.FindChild( "Camera" ).GetComponent<Camera>();
		m_sBack = transform.FindChild( "Back" ).GetComponent<Sprite>();
		Color __color = Color.black;
		__color.a = 0f;
		m_sBack.SetColor( __color );
		
		Hashtable __hash = new Hashtable();
		__hash["time"] = GameData.POPUPINGAMEVIEWTIME;
		__hash["easetype"] = iTween.EaseType.easeOutCubic;
		__hash["from"] = GameData.POPUPSTARTALPHA;
		__hash["to"] = GameData.POPUPENDALPHA;
		__hash["onupdate"] = "OnUpdateScreen";
		__hash["onupdatetarget"] = gameObject;
		iTween.ValueTo( gameObject, __hash );
	}

	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}

	/// <summary>
	/// Disabling the component stops Update, so touches are ignored until Resume re-enables it.
	/// </summary>
	void Pause() {
		enabled = false;
	}

	void Resume() {
		enabled = true;
	}
	
	void Update() {
		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);

			RaycastHit __hit;
			Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
			if( Physics.Raycast( __ray, out __hit ) ) {
				string __name = __hit.collider.gameObject.name;
				// The name is read on every touch, but answers act only on the release frame.
				if( __pos.phase == TouchPhase.Ended ) {
					if( "BtnNo" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						// The CLOCKLOOP sound is stopped on either answer.
						SoundManager.instance.Stop( (int)SOUNDINDEX.CLOCKLOOP );
						PopUpManager.instance.DeletePopUP( gameObject );
						Destroy( gameObject );
					}
					if( "BtnYes" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						SoundManager.instance.Stop( (int)SOUNDINDEX.CLOCKLOOP );
						// The life timer starts only when a life is taken from a full stock. At
						// MAXLIFE, LifeTime is set LIFE_TIME minutes from now before the
						// decrement; below it, only the decrement happens.
						if( GameManager.instance.Life == GameData.MAXLIFE ) {
							GameManager.instance.LifeTime = System.DateTime.Now.AddMinutes( GameData.LIFE_TIME );
						}
						GameManager.instance.Life--;

						// From level 3 up, a failure count above zero is reset and the FAILEDNOTI
						// pop-up is shown instead of loading the Lobby scene.
						if( GameManager.instance.SelectLevel >= 3 && GameManager.instance.FailedCount > 0 ) {
							GameManager.instance.FailedCount = 0;
							PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.FAILEDNOTI );
						}
						else {
							GameManager.instance.NextScene( "Lobby" );
						}
					}
				}
			}
		}
	}
}
