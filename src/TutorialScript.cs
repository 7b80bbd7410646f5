/*
 * Runs a step-by-step guided walkthrough as a state machine. Each frame, Update calls the per-step
 * handler stored in UpdateState; that handler raycasts touches against named colliders and, on the
 * expected hit, moves to the next TUTORIALSTATE. SetState is the only place that installs a
 * handler and rebuilds the hint: it spawns a fresh animated cursor and moves the text background
 * beside the target. Handlers that load a new scene only write the next value into the static
 * m_eState and leave UpdateState as it is. Game actions go out by SendMessage to the object passed
 * to SetControl and to popups created through PopUpManager.
 */
using UnityEngine;
using System.Collections;

public class TutorialScript : MonoBehaviour 
{
	/// <summary>
	/// Every transition in the handlers below moves to the next value in this declaration order,
	/// from GO_WEAPON (0) through INGAME_BOMB (20). Inserting a value therefore means changing the
	/// handler that leads into it and adding a case to SetState.
	/// </summary>
	public enum TUTORIALSTATE
	{
 		GO_WEAPON = 0,
		PURCHASEGUN,
		BUYGUN,
		UPGRADEGUN,
		BUYGUNUPGRADE,
		PURCHASEBULLET,
		EQUIPGUN,
		CHANGESLOT,
		QUITSLOT,
		QUITUPGRADE,
		GO_MISSION,
		GO_SELECTWEAPON,
		GO_INGAME,
		INGAME_MOVE,
		INGAME_FIRE,
		GO_SENSITIVITY,
		MOVE_SENSITIVITY,
		GO_RESUME,
		INGAME_BULLET,
		INGAME_OVERHEAT,
		INGAME_BOMB,
	
	}
	private delegate void ProcessUpdate();
	/// <summary>
	/// Holds the handler for the current step. Update calls it every frame, so it must be set from
	/// Awake onward; SetState is what replaces it.
	/// </summary>
	private ProcessUpdate UpdateState;

	/// <summary>
	/// Static, so one value is shared by every instance and survives when this component is
	/// destroyed. Handlers that call NextScene record the next step here instead of calling
	/// SetState.
	/// </summary>
	public static TUTORIALSTATE m_eState = TUTORIALSTATE.GO_WEAPON;

	/// <summary>
	/// Receives messages such as Move, Fire, ChangeGunInfo and PurchaseAmmo. It stays null until
	/// SetControl is called, so the handlers that send to it need that call first.
	/// </summary>
	private GameObject m_oControl;

	/// <summary>
	/// Prefab instantiated on every SetState call. It needs a child named "Cursor", which is the
	/// part the tween moves.
	/// </summary>
	public GameObject CURSOR;
	/// <summary>
	/// The live cursor instance. SetState destroys it before creating the next one, so only one
	/// exists at a time.
	/// </summary>
	private GameObject m_oCursor;
	/// <summary>
	/// Most recently created popup. GO_RESUME reuses the pause popup stored here by
	/// MOVE_SENSITIVITY, so that step depends on the previous one having run.
	/// </summary>
	private GameObject m_oPopUp;
	/// <summary>
	/// Camera used to raycast touches when the target belongs to a popup or to the "Ui" object
	/// rather than to Camera.main. It is always the child named "Camera" of that object.
	/// </summary>
	private Camera m_cPopUp;
	private Sprite m_sBack; // backGrond 
	private TextMesh m_tDesc;

	/// <summary>
	/// Marks that the player has performed the action of a timed step (INGAME_MOVE, INGAME_FIRE,
	/// MOVE_SENSITIVITY); from then on m_fTime counts seconds until the automatic advance. SetState
	/// resets both.
	/// </summary>
	private bool m_bEnd = false;
	private float m_fTime = 0f;





	// Use this for initialization
	void Awake () 
	{
		// Requires a child named "Back" carrying the background, with a "txtDesc" text under it;
		// both are looked up once here and reused by every step.
		m_sBack = transform.FindChild ("Back").GetComponent<Sprite> ();
		m_tDesc = m_sBack.transform.FindChild ("txtDesc").GetComponent<TextMesh> ();

	
		// Installs the first step's handler without calling SetState, so no cursor or hint layout
		// exists until SetState runs.
		UpdateState = UpdateGoWeapon;
	}


	/// <summary>
	/// Called by message; stores the object that the handlers forward game and shop actions to.
	/// </summary>
	void SetControl(GameObject oControl)
	{
		m_oControl = oControl;
	}

	void Resume()
	{
		// Resume and Pause both only free assets that are no longer referenced; neither one stops
		// or swaps the step handler.
		Resources.UnloadUnusedAssets();
	}
	
	void Pause()
	{
		Resources.UnloadUnusedAssets();
	}


	/// <summary>
	/// Switches the tutorial to eState and prepares its step. It records the state in the static
	/// field, replaces the cursor, and clears the timed-step flag and timer. For each known state
	/// it then installs the handler, places the cursor and background, and sets the hint text;
	/// finally it starts the cursor's bobbing tween. A value with no case keeps the old handler but
	/// still gets a new cursor at the prefab's own position.
	/// </summary>
	void SetState(TUTORIALSTATE eState)
	{
		m_eState = eState;
		if(m_oCursor)
		{
			Destroy (m_oCursor);
		}
		// Cleared here so that a timed step never inherits a running flag or timer from the
		// previous step.
		m_bEnd = false;
		m_fTime = 0f;

		// Instantiated without a parent, so in cases that never reparent it, localPosition is
		// effectively a world position.
		m_oCursor = (GameObject)Instantiate (CURSOR);

		switch(m_eState)
		{
		case TUTORIALSTATE.GO_WEAPON :

			UpdateState = UpdateGoWeapon;

			m_oCursor.transform.localPosition = new Vector3(94, 158, -200);
			m_oCursor.transform.localEulerAngles = new Vector3 (0, 0, 30);

			m_tDesc.text = "WELCOME TO LASTSTAND: ZOMBIE!! \n FIRST BUY WEAPON!";
			m_sBack.transform.localPosition = new Vector3 (-18, 117 ,0);
			m_sBack.width = 300;
			m_sBack.height = 50;

			break;

		case TUTORIALSTATE.PURCHASEGUN :
			UpdateState = UpdatePurchaseGun;
			m_oCursor.transform.localPosition = new Vector3(192.5049f,-204.6905f, -200);
			m_sBack.transform.localPosition = new Vector3 (-97.58139f, -125.4081f, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "PURCHASE GUN!";
			break;

		case TUTORIALSTATE.BUYGUN :
			
			// Gun id 1 is requested directly. The popup is then driven by messages in this order:
			// gun data, category, Start, Pause.
			GunData cData = GameManager.instance.GetGunData(1);
			m_oPopUp = PopUpManager.instance.CreatePopUp (POPUP_CATEGORY.BUYITEM);
			m_oPopUp.SendMessage ("SetGunData", cData);
			m_oPopUp.SendMessage ("SetCategory",BuyScript.PURCHASECATEGORY.GUNBUY);
			m_oPopUp.SendMessage ("Start");
			m_oPopUp.SendMessage ("Pause");
			
			// Buttons on this popup are raycast through its own camera in UpdateBuyGun, not
			// through Camera.main.
			m_cPopUp = m_oPopUp.transform.FindChild("Camera").GetComponent<Camera>();

			UpdateState = UpdateBuyGun;

			// Setting the parent first makes localPosition relative to the popup. Moving the
			// cursor back under this object afterwards keeps its world placement, so the popup
			// serves only as a reference frame.
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localPosition = new Vector3 (18.34375f ,-27.20689f, -300);
			m_oCursor.transform.localEulerAngles = new Vector3(0, 0, 330);

			// Hides the hint background while the popup is open; UPGRADEGUN shows it again.
			GameManager.instance.SetView(m_sBack.gameObject, false);
			m_oCursor.transform.parent = transform;
			break;

		case TUTORIALSTATE.UPGRADEGUN :
			GameManager.instance.SetView(m_sBack.gameObject, true);
			UpdateState = UpdateUpgradeGun;
			m_oCursor.transform.localPosition = new Vector3(192.5049f,-97, -200);
			m_sBack.transform.localPosition = new Vector3 (-97.58139f, -125.4081f, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;

			m_tDesc.text = "UPGRADE GUN!";

			break;

		case TUTORIALSTATE.BUYGUNUPGRADE :
			GunData cUpgradeData = GameManager.instance.GetGunData(1);
			m_oPopUp = PopUpManager.instance.CreatePopUp (POPUP_CATEGORY.BUYITEM);
			m_oPopUp.SendMessage ("SetGunData", cUpgradeData);
			m_oPopUp.SendMessage ("SetCategory",BuyScript.PURCHASECATEGORY.GUNUPGRADE);
			m_oPopUp.SendMessage ("Start");
			m_oPopUp.SendMessage ("Pause");
			
			m_cPopUp = m_oPopUp.transform.FindChild("Camera").GetComponent<Camera>();
			
			UpdateState = UpdateBuyGunUpgrade;
			
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localPosition = new Vector3 (18.34375f ,-27.20689f, -300);
			m_oCursor.transform.localEulerAngles = new Vector3(0, 0, 330);

			GameManager.instance.SetView(m_sBack.gameObject, false);
			m_oCursor.transform.parent = transform;
			break;

		case TUTORIALSTATE.PURCHASEBULLET :
			GameManager.instance.SetView(m_sBack.gameObject, true);
			UpdateState = UpdatePurchaseBullet;
			m_oCursor.transform.localPosition = new Vector3(192.5049f,-204.6905f, -500);
			m_sBack.transform.localPosition = new Vector3 (-97.58139f, -125.4081f, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "PURCHASE BULLET!";
			break;

		case TUTORIALSTATE.EQUIPGUN :
			UpdateState = UpdateEquipGun;
			m_oCursor.transform.localPosition = new Vector3(192.5049f,-151, -500);
			m_sBack.transform.localPosition = new Vector3 (-97.58139f, -125.4081f, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;

			m_tDesc.text = "EQUIP GUN!";

			break;

		case TUTORIALSTATE.CHANGESLOT :
			GameManager.instance.SetView(m_sBack.gameObject, false);
			m_oPopUp = PopUpManager.instance.CreatePopUp (POPUP_CATEGORY.SLOTCHANGE);

			GunData gGunData = GameManager.instance.GetGunData(1);

			m_oPopUp.SendMessage("SetSelect", gGunData.iId);
			m_oPopUp.SendMessage("SetControl", gameObject);
			m_oPopUp.SendMessage("Pause");
			
			m_cPopUp = m_oPopUp.transform.FindChild("Camera").GetComponent<Camera>();

			UpdateState = UpdateChangeSlot;
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localPosition = new Vector3(-127.5391f,-63.79834f, -300);
			// The background becomes a child of the slot popup. QUITSLOT positions it in that
			// frame and then moves it back under this object.
			m_sBack.transform.parent = m_oPopUp.transform;
			m_sBack.transform.localPosition = new Vector3(-242.6045f, 21.9303f, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;

			m_tDesc.text = "Press Button!";
			break;

		case TUTORIALSTATE.QUITSLOT :
			GameManager.instance.SetView(m_sBack.gameObject, false);
			UpdateState = UpdateQuitSlot;
			m_oCursor.transform.localPosition = new Vector3(8892.842f,-152, -300);
			m_sBack.transform.localPosition = new Vector3 (-186.4092f, -67, -400.2603f);
			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "Press Button!";

			m_sBack.transform.parent = transform;
			break;

		case TUTORIALSTATE.QUITUPGRADE :
			UpdateState = UpdateQuitUpgrade;
			m_oCursor.transform.localPosition = new Vector3(-292.7226f,210.6397f, -1678.195f);
			m_oCursor.transform.localEulerAngles = new Vector3(180, 0, 180);
			m_sBack.transform.localPosition = new Vector3(-292.7226f,210.6397f, -1678.195f);

			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "Press Button!";
			m_sBack.transform.parent = transform;
			break;

		case TUTORIALSTATE.GO_MISSION :

			UpdateState = UpdateGoMission;
			m_oCursor.transform.localPosition = new Vector3(-35f,-52, -200);
			m_sBack.transform.localPosition = new Vector3 (-10.84299f, -93.4335f, -200);
			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "START MISSION!";

			m_sBack.transform.parent = transform;
			break;	
			
		case TUTORIALSTATE.GO_SELECTWEAPON :
			GameManager.instance.SetView(m_sBack.gameObject, false);
			m_oPopUp = PopUpManager.instance.CreatePopUp (POPUP_CATEGORY.MISSION);
			m_oPopUp.SendMessage("Pause");

			UpdateState = UpdateGoSelectWeapon;
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localEulerAngles = new Vector3(0,0,330);
			m_oCursor.transform.localPosition = new Vector3(-9.078125f, -71.98488f, -500);
			m_cPopUp = m_oPopUp.transform.FindChild("Camera").GetComponent<Camera>();
			// Unlike the earlier popup steps, the background is not moved back out here, so it
			// stays under the mission popup.
			m_sBack.transform.parent = m_oPopUp.transform;
			m_sBack.transform.localPosition = new Vector3(-9.078125f, -71.98488f,  -500);
			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "Press Button!";
			break;

		case TUTORIALSTATE.GO_INGAME:
			GameManager.instance.SetView(m_sBack.gameObject, false);
			UpdateState = UpdateGoIngame;
			m_oCursor.transform.localPosition = new Vector3 (266.9755f, 175.3761f, -1600);
			m_oCursor.transform.localEulerAngles = new Vector3(0, 0, 30);
			m_sBack.transform.localPosition = new Vector3 (175.2339f, 182.9051f, -1600);

			m_sBack.width = 300;
			m_sBack.height = 50;
			
			m_tDesc.text = "NOW PLAY!";
			break;


		case TUTORIALSTATE.INGAME_MOVE:
			UpdateState = UpdateIngameMove;
			// GameObject.Find returns only an active object named "Ui". Its transform is used as
			// the reference frame for both the cursor and the background, which are then moved
			// back under this object.
			GameObject oUIGamemove = GameObject.Find ("Ui").gameObject;
			m_oCursor.transform.parent = oUIGamemove.transform;
			m_oCursor.transform.localPosition = new Vector3 (-245.3246f, -80.77734f, 0);
			m_oCursor.transform.parent = transform;
			m_sBack.transform.parent = oUIGamemove.transform;
			m_sBack.transform.localPosition = new Vector3 ( -279.2482f, -117.6836f, 0);
			m_sBack.transform.parent = transform;
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "MOVE TO AIM ZOMBIE";
			break;


		case TUTORIALSTATE.INGAME_FIRE:
			UpdateState = UpdateIngameFire;
			GameObject oUIGameFire = GameObject.Find ("Ui").gameObject;
			m_cPopUp = oUIGameFire.transform.FindChild("Camera").GetComponent<Camera>();
			m_oCursor.transform.parent = oUIGameFire.transform;
			m_oCursor.transform.localPosition = new Vector3 (215.7657f, -166.4785f, 0);
			m_oCursor.transform.parent = transform;
			m_sBack.transform.parent = oUIGameFire.transform;
			m_sBack.transform.localPosition = new Vector3 (148.6393f, -55.4785f, 0);
			m_sBack.transform.parent = transform;
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "FIRE BUTTON";
			break;


		case TUTORIALSTATE.GO_SENSITIVITY:
			UpdateState = UpdateGoSensitivity;
			GameObject oUIGameSensitivity = GameObject.Find ("Ui").gameObject;
			m_cPopUp = oUIGameSensitivity.transform.FindChild("Camera").GetComponent<Camera>();
			m_oCursor.transform.parent = oUIGameSensitivity.transform;
			m_oCursor.transform.localPosition = new Vector3 (-278.3325f, 163.2373f, 0);
			m_oCursor.transform.parent = transform;
			m_oCursor.transform.localEulerAngles = new Vector3(0, 180, 30);
			GameManager.instance.SetView(m_sBack.gameObject, false);
			m_sBack.transform.parent = oUIGameSensitivity.transform;
			m_sBack.transform.localPosition = new Vector3 (-275.7663f, 209.7168f, 0);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "PAUSE";
			m_sBack.transform.parent = transform;
			break;

		case TUTORIALSTATE.MOVE_SENSITIVITY:
			GameManager.instance.SetView(m_sBack.gameObject, true);
			// The pause popup stored here is reused by GO_RESUME and closed by UpdateGoResume.
			m_oPopUp = PopUpManager.instance.CreatePopUp (POPUP_CATEGORY.PAUSE);
			UpdateState = UpdateMoveSensitivity;
			m_cPopUp = m_oPopUp.transform.FindChild("Camera").GetComponent<Camera>();
			m_oPopUp.SendMessage ("Pause");
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localPosition = new Vector3 (-251.8682f , 47.67578f , 0);
			m_sBack.transform.parent = m_oPopUp.transform;
			m_sBack.transform.localPosition = new Vector3 (-124.0098f, 121.3457f, 0);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "DRAG TO CHANGE THE AIMING SENSITIVITY!";
			break;
		case TUTORIALSTATE.GO_RESUME:
			GameManager.instance.SetView(m_sBack.gameObject, false);
			UpdateState = UpdateGoResume;
			// Expects m_oPopUp still to be the pause popup created in MOVE_SENSITIVITY.
			m_oCursor.transform.parent = m_oPopUp.transform;
			m_oCursor.transform.localPosition = new Vector3 (	-111.0127f, -35f, 0);
			m_sBack.transform.localPosition = new Vector3 (-160.0586f , -36.4707f, 0);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "Resume";

			break;

		case TUTORIALSTATE.INGAME_BULLET:
			GameManager.instance.SetView(m_sBack.gameObject, true);
			UpdateState = UpdateIngameBullet;
			// From this step on, the cursor and background stay parented to the "Ui" object rather
			// than returning under this object.
			GameObject oUIGameIngameBullet = GameObject.Find ("Ui").gameObject;
			m_cPopUp = oUIGameIngameBullet.transform.FindChild("Camera").GetComponent<Camera>();
			m_oCursor.transform.parent = oUIGameIngameBullet.transform;
			m_oCursor.transform.localPosition = new Vector3 (205.2811f, 132.0225f, 0);
			m_oCursor.transform.localEulerAngles = new Vector3 (0, 0, 30);
			m_sBack.transform.parent = oUIGameIngameBullet.transform;
			m_sBack.transform.localPosition = new Vector3 (238.7447f, 137.2666f, 0);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "BUY BULLET";
			break;
			
		case TUTORIALSTATE.INGAME_OVERHEAT:
			GameManager.instance.SetView(m_sBack.gameObject, true);
			UpdateState = UpdateIngameOverHeat;
			GameObject oUIGameOverHeat = GameObject.Find ("Ui").gameObject;
			m_cPopUp = oUIGameOverHeat.transform.FindChild("Camera").GetComponent<Camera>();
			m_oCursor.transform.parent = oUIGameOverHeat.transform;
			m_oCursor.transform.localPosition = new Vector3 (210.6587f, 152.9287f, 0);
			m_sBack.transform.parent = oUIGameOverHeat.transform;
			m_sBack.transform.localPosition = new Vector3 (240.9348f, 138.4922f, 0);
			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "GUN OVERHEAT";
			break;
		case TUTORIALSTATE.INGAME_BOMB:
			UpdateState = UpdateIngameBomb;
			GameObject oUIGameBomb = GameObject.Find ("Ui").gameObject;
			m_cPopUp = oUIGameBomb.transform.FindChild("Camera").GetComponent<Camera>();
			m_oCursor.transform.parent = oUIGameBomb.transform;
			m_oCursor.transform.localPosition = new Vector3 (256.5576f, 84.11523f, 0);
			m_sBack.transform.parent = oUIGameBomb.transform;
			m_sBack.transform.localPosition = new Vector3 (235.7657f , 55.66309f, -50);

			m_sBack.width = 300;
			m_sBack.height = 50;
			m_tDesc.text = "BOMB BUTTON";
			break;
		}


		// Moves the prefab's "Cursor" child linearly toward local (10, 0, 0) over 0.5 s and back,
		// repeating, so one round trip takes 1 s. Each new cursor from this call gets its own
		// tween.
		Hashtable cTween = new Hashtable();
		cTween["time"] = 0.5f;
		cTween["position"] = new Vector3(10, 0, 0);
		cTween["islocal"] = true;
		cTween["easetype"] = iTween.EaseType.linear;
		cTween["looptype"] = iTween.LoopType.pingPong.ToString();
		iTween.MoveTo (m_oCursor.transform.FindChild("Cursor").gameObject , cTween);

	}




	/// <summary>
	/// Acts only on an ended touch over a collider named exactly "Weapon", as seen by Camera.main.
	/// It loads the "Upgrade" scene and records PURCHASEGUN, but leaves UpdateState unchanged.
	/// </summary>
	void UpdateGoWeapon()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					// 무기 가이드
					if( "Weapon" == strHit )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						GameManager.instance.NextScene("Upgrade");
						m_eState = TUTORIALSTATE.PURCHASEGUN;

					}
				}
			}
		}
	}

	/// <summary>
	/// Raycasts on every frame that has a touch, but acts only on an ended touch over the collider
	/// named "BtnAmmo", which opens the BUYGUN step.
	/// </summary>
	void UpdatePurchaseGun()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
				if("BtnAmmo" == cHit.collider.name)
				{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
					 SetState(TUTORIALSTATE.BUYGUN);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only hits seen by the popup's camera count. Purchase is sent while the popup is still
	/// registered; the popup is then removed from PopUpManager and destroyed, and only after that
	/// is ChangeGunInfo sent and UPGRADEGUN started.
	/// </summary>
	void UpdateBuyGun()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnBuy" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						m_oPopUp.SendMessage ("Purchase");
						
						PopUpManager.instance.DeletePopUP(m_oPopUp);
						Destroy (m_oPopUp);
						m_oControl.SendMessage ("ChangeGunInfo");
						
						SetState(TUTORIALSTATE.UPGRADEGUN);
									
			
					}
				}
			}
		}
	}

	/// <summary>
	/// A hit on "BtnUpgrade" through Camera.main opens the upgrade purchase step.
	/// </summary>
	void UpdateUpgradeGun()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{

				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnUpgrade" == cHit.collider.name)
					{
						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						SetState(TUTORIALSTATE.BUYGUNUPGRADE);
	

					}
				}
			}
		}
	}

	/// <summary>
	/// Same flow as UpdateBuyGun, but the popup was opened with the GUNUPGRADE category and the
	/// next step is PURCHASEBULLET.
	/// </summary>
	void UpdateBuyGunUpgrade()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnBuy" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						m_oPopUp.SendMessage ("Purchase");
						
						PopUpManager.instance.DeletePopUP(m_oPopUp);
						Destroy (m_oPopUp);
						m_oControl.SendMessage ("ChangeGunInfo");
						
						SetState(TUTORIALSTATE.PURCHASEBULLET);
						
						
					}
				}
			}
		}
	}

	/// <summary>
	/// The same "BtnAmmo" name that opened the buy popup in PURCHASEGUN here buys ammo through the
	/// controller and moves on to EQUIPGUN.
	/// </summary>
	void UpdatePurchaseBullet()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnAmmo" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						m_oControl.SendMessage ("PurchaseAmmo");
						SetState(TUTORIALSTATE.EQUIPGUN);
					
					}
				}
			}
		}
	}

	void UpdateEquipGun()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnEquip" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						SetState(TUTORIALSTATE.CHANGESLOT);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the slot-0 button counts. ChangeSlot0 is sent to the slot popup before QUITSLOT starts.
	/// </summary>
	void UpdateChangeSlot()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("Change0" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						m_oPopUp.SendMessage ("ChangeSlot0");
						SetState(TUTORIALSTATE.QUITSLOT);
				
			
					}
				}
			}
		}
	}

	/// <summary>
	/// Still raycasts through the slot popup's camera. A hit on "Close" unregisters and destroys
	/// that popup, then QUITUPGRADE starts.
	/// </summary>
	void UpdateQuitSlot()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("Close" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						PopUpManager.instance.DeletePopUP(m_oPopUp);
						Destroy(m_oPopUp);
						SetState(TUTORIALSTATE.QUITUPGRADE);			

					}
				}
			}
		}
	}

	/// <summary>
	/// "BtnBack" loads the "Lobby" scene and records GO_MISSION in the static field only.
	/// </summary>
	void UpdateQuitUpgrade()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치한 무엇이 있다면..
			RaycastHit cHit;
			Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
			if( Physics.Raycast(cRay, out cHit) )
			{
				if(pTouch.phase == TouchPhase.Ended)
				{
					if("BtnBack" == cHit.collider.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						GameManager.instance.NextScene("Lobby");
						m_eState = TUTORIALSTATE.GO_MISSION;
					}
				}
			}
		}
	}


	/// <summary>
	/// Accepts any collider whose name contains "Mission", but only when its MissionScript reports
	/// stage 0; for example, a mission whose GetStage returns 2 is ignored. The chosen map and
	/// stage are copied to GameManager before the mission popup opens.
	/// </summary>
	void UpdateGoMission()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Mission") )
					{
						MissionScript cMission = cHit.collider.gameObject.GetComponent<MissionScript>();
						
						if(0 == cMission.GetStage())
						{ 

						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						GameManager.instance.Map = cMission.GetMap();
						GameManager.instance.Stage = cMission.GetStage();

						SetState(TUTORIALSTATE.GO_SELECTWEAPON);
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Any name containing "Accept", hit through the mission popup's camera, loads "SelectWeapon"
	/// and records GO_INGAME.
	/// </summary>
	void UpdateGoSelectWeapon()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Accept") )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						GameManager.instance.NextScene("SelectWeapon");
						m_eState = TUTORIALSTATE.GO_INGAME;
	

					}
				}
			}
		}
	}

	/// <summary>
	/// Any name containing "BtnPlay" loads the "Game" scene and records INGAME_MOVE.
	/// </summary>
	void UpdateGoIngame()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = Camera.main.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("BtnPlay") )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						GameManager.instance.NextScene("Game");
						m_eState = TUTORIALSTATE.INGAME_MOVE;


					}
				}
			}
		}
	}

	/// <summary>
	/// Forwards every touch that begins or moves as Move with its frame delta, so the player can
	/// aim throughout this step. The first such touch sets m_bEnd; from the next frame m_fTime
	/// counts up, and INGAME_FIRE starts once it exceeds 2 s.
	/// </summary>
	void UpdateIngameMove()
	{
		
		if(m_bEnd)
		{
			m_fTime += Time.deltaTime;
			if(m_fTime > 2f)
			{
				SetState(TUTORIALSTATE.INGAME_FIRE);
			}
		}

		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			if( pTouch.phase == TouchPhase.Began ||
			   pTouch.phase == TouchPhase.Moved)
			{
				// The state check matters on the frame the timer fires. SetState has already
				// switched to INGAME_FIRE and cleared m_bEnd, and without the check this touch
				// would mark the new step as done at once.
				if(m_eState == TUTORIALSTATE.INGAME_MOVE && !m_bEnd)
				{
					m_bEnd = true;
				}
				Vector2 vMove = pTouch.deltaPosition; 
				m_oControl.SendMessage ("Move", vMove);
			}
		}

	}

	/// <summary>
	/// After the first hit on a "Fire" collider, touches are ignored and the controller gets
	/// UpdateGun every frame. The check runs before the increment, so at 60 frames per second
	/// (0.0167 s each) the switch comes about 62 frames after the hit. On that frame UpdateGun is
	/// still sent once more after SetState.
	/// </summary>
	void UpdateIngameFire()
	{
		if(m_bEnd)
		{
			if(m_fTime > 1f)
			{
				SetState(TUTORIALSTATE.GO_SENSITIVITY);
			}
			m_fTime += Time.deltaTime;
			m_oControl.SendMessage("UpdateGun");
			return;
		}

		// 터치 정보 구조체 불러옴
		for( int i = 0; i < iPhoneToMouse.touchCount; i ++ )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( i );
			if( pTouch.phase == TouchPhase.Ended  )
			{
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);

				if( Physics.Raycast(cRay, out cHit) )
				{
					// 발사에 사용되는거라면..
						string strHit = cHit.collider.gameObject.name;

						if(strHit.Contains ("Fire"))
						{
							if(!m_bEnd)
							{
							   m_bEnd = true;

						}
							// The early return stops touch handling once m_bEnd is set, so this
							// reset only happens for hits in that first frame.
							m_fTime = 0f;
						SoundManager.instance.PlayFire();
						m_oControl.SendMessage ("Fire");
						}

				}
			}
		}
	}
	

	/// <summary>
	/// A name containing "Pause", hit through the "Ui" camera, opens the pause popup step.
	/// </summary>
	void UpdateGoSensitivity()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Pause") )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						SetState(TUTORIALSTATE.MOVE_SENSITIVITY);


					}
				}
			}
		}
	}

	/// <summary>
	/// Dragging over any pause-popup collider whose name contains "Btn" forwards the drag delta as
	/// MoveSensitivity. The first such touch sets m_bEnd, and GO_RESUME follows once m_fTime passes
	/// 1 s.
	/// </summary>
	void UpdateMoveSensitivity()
	{
		if(m_bEnd)
		{
			m_fTime += Time.deltaTime;
			if(m_fTime > 1f)
			{
				SetState(TUTORIALSTATE.GO_RESUME);
			}
		}
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			if( pTouch.phase == TouchPhase.Began ||
			   pTouch.phase == TouchPhase.Moved)
			{
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Btn") )
					{
						if(!m_bEnd)
						{
							m_bEnd = true;
						
						}
						Vector2 vMove = pTouch.deltaPosition;
						m_oPopUp.SendMessage("MoveSensitivity", vMove);
					}
				}
			}
		}
	}

	/// <summary>
	/// A hit on "BtnResume" unregisters and destroys the pause popup, then moves to INGAME_BULLET.
	/// </summary>
	void UpdateGoResume()
	{

		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("BtnResume") )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						PopUpManager.instance.DeletePopUP(m_oPopUp);
						Destroy (m_oPopUp);
						SetState(TUTORIALSTATE.INGAME_BULLET);
	
					}
				}
			}
		}
	}

	/// <summary>
	/// PurchaseBullet is sent to the controller before the sound plays and INGAME_OVERHEAT starts.
	/// </summary>
	void UpdateIngameBullet()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Bullet") )
					{
						m_oControl.SendMessage("PurchaseBullet");
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						SetState(TUTORIALSTATE.INGAME_OVERHEAT);

					}
				}
			}
		}
	}

	/// <summary>
	/// Takes no input: SetState zeroed m_fTime, so INGAME_BOMB starts on the first frame where the
	/// elapsed time exceeds 2 s.
	/// </summary>
	void UpdateIngameOverHeat()
	{
		m_fTime += Time.deltaTime;
		if(m_fTime > 2f)
		{
			SetState(TUTORIALSTATE.INGAME_BOMB);
		}
	}

	/// <summary>
	/// Final step. A "Bomb" hit triggers the bomb, sends ViewBattle false, marks the tutorial
	/// complete in GameManager and logs completion through PlatformManager. The cursor and
	/// background sit under the "Ui" object rather than this one, so they are destroyed separately
	/// from this object.
	/// </summary>
	void UpdateIngameBomb()
	{
		if( iPhoneToMouse.touchCount > 0 )
		{
			iPhoneToMouse.pos pTouch = iPhoneToMouse.GetTouch( 0 );
			// 터치가 끝난경우
			if( pTouch.phase == TouchPhase.Ended )
			{
				// 터치한 무엇이 있다면..
				RaycastHit cHit;
				Ray cRay = m_cPopUp.ScreenPointToRay(pTouch.position);
				if( Physics.Raycast(cRay, out cHit) )
				{
					string strHit = cHit.collider.gameObject.name;

					if( strHit.Contains("Bomb") )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
						m_oControl.SendMessage("Bomb", true);
						m_oControl.SendMessage ("ViewBattle", false);
						GameManager.instance.CompletTutorial = true;
						PlatformManager.instance.LogCompleteTutorialEvent();
						PopUpManager.instance.DeletePopUP(gameObject);
						Destroy (gameObject);
						Destroy (m_oCursor);
						Destroy (m_sBack.gameObject);
						PlatformManager.instance.LocalyticsEvent("CompletTutorial");


					}
				}
			}
		}
	}
	/// <summary>
	/// Runs the current step's handler once per frame; replacing UpdateState is how SetState
	/// changes what happens here.
	/// </summary>
	void Update () 
	{
		UpdateState ();
	}

	
 
}
