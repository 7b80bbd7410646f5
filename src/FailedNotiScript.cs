/*
 * Shows an offer after a failed mission. On start it fades in the backdrop, and CheckNoti places
 * one model under the Control node with a matching title. A gun is offered first: the first
 * unpurchased gun whose lock level is above that of the first selected gun. Failing that, it
 * offers the first item the player lacks, in the order no-reload, armor-piercing bullet, armor.
 * m_bUpgradeScene records which case won. Update reads it when "OK" is released and loads the
 * Upgrade scene for a gun, or the Shop scene for an item.
 */
using UnityEngine;
using System.Collections;

public class FailedNotiScript : MonoBehaviour {
	Camera m_cCamera;
	Sprite m_sBack;
	TextMesh m_tTitle;

	GameObject m_oControl;
	public GameObject ITEMRELOADFREE;
	public GameObject ITEMIRONBULLET;
	public GameObject ITEMARMOR;
	/// <summary>
	/// True when a gun was offered and false for an item; only Update reads it.
	/// </summary>
	bool m_bUpgradeScene;
	void Start () {
		m_cCamera = transform.FindChild( "Camera" ).GetComponent<Camera>();
		m_oControl = transform.FindChild( "Control" ).gameObject;
		m_tTitle = transform.FindChild( "txtTitle" ).GetComponent<TextMesh>();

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

		CheckNoti();
	}

	void CheckNoti() {
		// SelectGun index 0 is the reference gun, and its iLockLv is the level a gun must exceed
		// to be offered.
		int[] arrGun = GameManager.instance.SelectGun;
		GunData __current = GameManager.instance.GetGunData( arrGun[0] );
		int __level = __current.iLockLv;

		ArrayList __gundatas = GameManager.instance.GetGunAllData();
		// Guns are checked in GetGunAllData order. The first match returns at once, so later guns
		// and all item offers are skipped.
		foreach( GunData gun in __gundatas ) {
			if( __level < gun.iLockLv &&  false == gun.Purchase ) {
				// The model is loaded by name from Resources under Game/Guns, so each gun's
				// strName must match a prefab there.
				GameObject __upgrade = (GameObject)Instantiate( Resources.Load( "Game/Guns/" + gun.strName ) );
				__upgrade.transform.parent = m_oControl.transform;
				__upgrade.transform.localPosition = Vector3.zero;
				__upgrade.transform.localEulerAngles = Vector3.zero;
				__upgrade.transform.localScale = new Vector3( 1f, 1f, 1f );
				m_tTitle.text = "PURCHASE GUN";
				m_bUpgradeScene = true;
				return;
			}
		}

		// Each item flag is checked in turn, and only the first missing item is shown.
		if( false == GameManager.instance.ItemReloadFree ) {
			GameObject __upgrade = (GameObject)Instantiate( ITEMRELOADFREE );
			__upgrade.transform.parent = m_oControl.transform;
			__upgrade.transform.localPosition = Vector3.zero;
			__upgrade.transform.localEulerAngles = Vector3.zero;
			__upgrade.transform.localScale = new Vector3( 1f, 1f, 1f );
			m_tTitle.text = "NO RELOAD";
			m_bUpgradeScene = false;
		}
		else if( false == GameManager.instance.ItemIronBullet ) {
			GameObject __upgrade = (GameObject)Instantiate( ITEMIRONBULLET );
			__upgrade.transform.parent = m_oControl.transform;
			__upgrade.transform.localPosition = Vector3.zero;
			__upgrade.transform.localEulerAngles = Vector3.zero;
			__upgrade.transform.localScale = new Vector3( 1f, 1f, 1f );
			m_tTitle.text = "ARMOR PIERCING BULLET";
			m_bUpgradeScene = false;
		}
		else {
			// Armor is the fallback when both other items are owned, and its model is shown at 1.5
			// times scale.
			GameObject __upgrade = (GameObject)Instantiate( ITEMARMOR );
			__upgrade.transform.parent = m_oControl.transform;
			__upgrade.transform.localPosition = Vector3.zero;
			__upgrade.transform.localEulerAngles = Vector3.zero;
			__upgrade.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
			m_tTitle.text = "ARMOR UPGRADE";
			m_bUpgradeScene = false;
		}
	}

	/// <summary>
	/// Alpha is fValue/255, so the tween runs on a 0–255 scale.
	/// </summary>
	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}

	void Exit() {
		PopUpManager.instance.DeletePopUP( gameObject );
		Destroy( gameObject );
	}

	/// <summary>
	/// All BTN-tagged objects return to unit scale, then the one under the first touch is drawn at
	/// BTN_PRESSSIZE.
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

	// Update is called once per frame
	void Update () {
		UpdateInputCheck();

		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			if( __pos.phase == TouchPhase.Ended ) {
				RaycastHit __hit;
				Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
				if( Physics.Raycast( __ray, out __hit ) ) {
					string __name = __hit.collider.gameObject.name;
					if( "OK" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						// The choice made in CheckNoti decides the destination scene.
						if( m_bUpgradeScene ) {
							GameManager.instance.NextScene( "Upgrade" );
						}
						else {
							GameManager.instance.NextScene( "Shop" );
							// The shop's category is a static field on ShopManagerScript, set here
							// so the shop opens on the extra items.
							ShopManagerScript.m_eCategory = SHOPCATEGORY.EXTRA;
						}
					}
				}
			}
		}
	}
}
