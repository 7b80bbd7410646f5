/*
 * Runs a weapon upgrade screen. On start it finds its named child objects, lays out one mini gun
 * tile per gun record in a two-column list, and shows gun 1 as a spinning model beside a stats
 * board. Each frame Update reads the first touch to scroll the tile list or press board buttons,
 * moves the mini bar to match the scroll, and enlarges the BTN-tagged object under the touch.
 * m_gData holds the shown gun and every handler reads it. Buying, upgrading, equipping and
 * repairing go through popups, and ChangeGunInfo redraws the board after each change.
 */
using UnityEngine;
using System.Collections;
using System;

public class UpgradeManagerScript : MonoBehaviour
{
	/// <summary>
	/// UPHEIGHT and DNHEIGHT clamp the tile list's local y while dragging, and MOVEDISTANCE is
	/// their gap (475 - 145 = 330), used to turn the scroll position into a 0..1 fraction.
	/// </summary>
	private const float UPHEIGHT = 145;
	private const float DNHEIGHT = 475;
	private const float MOVEDISTANCE = 330;	
	/// <summary>
	/// The mini bar sits at MINIBAR_UP minus the scroll fraction times this distance, so it runs
	/// from y 180 at the top of the list down to y -200 at the bottom.
	/// </summary>
	private const float MINIBARMOVEDISTANCE = 380;
	private const float MINIBAR_UP = 180.0f;
	/// <summary>
	/// Horizontal gap between the level marks that SetMark places in a row.
	/// </summary>
	private const float LEVELWIDTH = 15;
	/// <summary>
	/// Only used in Update, as the shown model's turn speed of 10 degrees per second around y.
	/// </summary>
	private const float MAXLEVELCOUNT = 10;
	
	private GameObject m_oControlViewGun;
	private GameObject m_oControlGun;
	private GameObject m_oSelectGun;
	private GameObject m_oMiniBar;
	private GameObject m_oBoard;
	private GameObject m_oEqipMark;
	/// <summary>
	/// Prefab cloned once per gun tile in CreateMiniGun; LEVELMARK is cloned once per stat mark in
	/// SetMark.
	/// </summary>
	public GameObject m_oMiniGun;
	
	public GameObject LEVELMARK;
	
	/// <summary>
	/// Tiles in creation order, so ChangeMiniGunInfo can refresh them all.
	/// </summary>
	System.Collections.ArrayList m_arrUiGun = new System.Collections.ArrayList();
	
    /// <summary>
    /// Gun shown on the board; null until Start calls ChangeGun, and every button handler reads it.
    /// </summary>
    private GunData m_gData = null;
	
	TextMesh m_tName;
	
	GameObject m_oBtnUpgrade;
	TextMesh m_tUpgrade;
	TextMesh m_tUpgradeCost;
	TextMesh m_tUnlockLv;
	
	GameObject m_oBtnEquip;
	TextMesh m_tEquip;
	
	GameObject m_oBtnAmmo;
	TextMesh m_tAmmo;
	TextMesh m_tAmmoCost;
	
	GameObject m_oBtnOverHeat;
	GameObject m_oOverHeatGage;
	
	/// <summary>
	/// True while a touch that began on a UIGUN collider is active; m_vMove keeps that touch's
	/// world hit point so release can tell a tap from a drag.
	/// </summary>
	bool m_bGunMove = false;
	Vector3 m_vMove;
	
	/// <summary>
	/// Coin prices are tinted blue and cash prices orange.
	/// </summary>
	Color COINCOLOR = new Color( 50.0f/255, 150.0f/255, 250.0f/255 );
	Color CASHCOLOR = new Color( 255.0f/255, 155.0f/255, 25.0f/255 );
	
	TextMesh m_tCash;
	TextMesh m_tMoney;
	TextMesh m_tLife;
	TextMesh m_tLifeTime;
	
	GameObject m_oControl;
	
		
	// Use this for initialization
	void Start ()
	{
		// Clears leftover popups and registers this object as the base control before any popup,
		// such as the tutorial, is created.
		PopUpManager.instance.DeleteAll();
		PopUpManager.instance.SetBaseControl( gameObject );
		
		SoundManager.instance.PlayLobby();
		if( false == GameManager.instance.CompletTutorial )
		{
			GameObject oTutorial = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.TUTORIAL );
			oTutorial.SendMessage( "SetControl" , gameObject  );
			// The tutorial popup gets this object and the state stored in the static
			// TutorialScript field.
			oTutorial.SendMessage( "SetState"   , TutorialScript.m_eState );
		}
		
		GameObject oUpBar = transform.FindChild( "Upbar" ).gameObject;
		
		GameObject oBtnCash =  oUpBar.transform.FindChild( "BtnMoney" ).gameObject;
		GameObject oBtnLevel = oUpBar.transform.FindChild( "BtnLevel" ).gameObject;
		GameObject oLife =     oUpBar.transform.FindChild( "BtnLife" ).gameObject;
		m_tCash     = oBtnCash.transform.FindChild( "txtCash" ).GetComponent<TextMesh>();
		m_tMoney    = oBtnCash.transform.FindChild( "txtMoney" ).GetComponent<TextMesh>();		
		m_tLife     = oLife.transform.FindChild( "txTitle" ).GetComponent<TextMesh>();
		m_tLifeTime = oLife.transform.FindChild( "txtTime" ).GetComponent<TextMesh>();
		oBtnLevel.transform.FindChild( "txLevel" ).GetComponent<TextMesh>().text = "LV. " + GameManager.instance.Level;
		// Started only after the four top bar text fields are found, because the coroutine writes
		// them every frame.
		StartCoroutine( ViewUi() );
		
		m_oControlViewGun = transform.FindChild( "ControlViewGun" ).gameObject;
		GameObject oControlGun = transform.FindChild( "ControlGun" ).gameObject;
		m_oMiniBar = transform.FindChild( "Bar" ).gameObject;
		
		m_oBoard = transform.FindChild( "Board" ).gameObject;
		
		m_tName = m_oBoard.transform.FindChild( "txtName" ).GetComponent<TextMesh>();
		
		m_oBtnUpgrade = m_oBoard.transform.FindChild( "BtnUpgrade" ).gameObject;
		m_tUpgrade = m_oBtnUpgrade.transform.FindChild( "txtUpgrade" ).GetComponent<TextMesh>();
		m_tUpgradeCost = m_oBtnUpgrade.transform.FindChild( "txtCost" ).GetComponent<TextMesh>();

		m_oBtnEquip = m_oBoard.transform.FindChild( "BtnEquip" ).gameObject;
		m_tEquip = m_oBtnEquip.transform.FindChild( "txtEquip" ).GetComponent<TextMesh>();
		m_oEqipMark = m_oBoard.transform.FindChild( "Equip" ).gameObject;
		m_tUnlockLv = m_oBoard.transform.FindChild( "txtUnLockLv" ).GetComponent<TextMesh>();
		
		m_oBtnAmmo = m_oBoard.transform.FindChild( "BtnAmmo" ).gameObject;
		m_tAmmo = m_oBtnAmmo.transform.FindChild( "txtAmmo" ).GetComponent<TextMesh>();
		m_tAmmoCost = m_oBtnAmmo.transform.FindChild( "txtCost" ).GetComponent<TextMesh>();
		
		GameObject oOverHeat = m_oBoard.transform.FindChild( "OverHeat" ).gameObject;
		m_oOverHeatGage = oOverHeat.transform.FindChild( "OverHeatGage" ).gameObject;
		m_oBtnOverHeat = oOverHeat.transform.FindChild( "BtnOverHeat" ).gameObject;
		
		
		// Tiles must exist before ChangeGun, whose ChangeGunInfo refreshes m_arrUiGun, and
		// CreateMiniGun also sets m_oControlGun, which Update reads.
		CreateMiniGun();
		
		ChangeGun( 1 );
	}
	
	/// <summary>
	/// Turns Update and input back on and redraws the board and tiles from the current gun data.
	/// </summary>
	void Resume()
	{
		enabled = true;
		ChangeGunInfo();
		Resources.UnloadUnusedAssets();
	}
	
	void Pause()
	{
		// Disabling stops Update, so the model stops spinning and touches are ignored; the ViewUi
		// coroutine keeps running, since disabling a MonoBehaviour does not stop its coroutines.
		enabled = false;
		Resources.UnloadUnusedAssets();
	}	
	
	IEnumerator ViewUi()
	{
		// Never exits; it copies cash, coin, life and life timer into the top bar once per frame,
		// at end of frame.
		while( true )
		{
			m_tCash.text = GameManager.instance.Cash.ToString();
			m_tMoney.text = GameManager.instance.Coin.ToString();
			m_tLife.text = GameManager.instance.Life.ToString();
			m_tLifeTime.text = GameManager.instance.ViewLifeTime.ToString();
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	void CreateMiniGun()
	{
		ArrayList arrData = GameManager.instance.GetGunAllData();
		m_oControlGun = transform.FindChild( "ControlGun" ).gameObject;
		int iCount = 0;
		foreach( GunData gData in arrData )
		{
			GameObject oGun = (GameObject)Instantiate( m_oMiniGun );
			// The name "Gun" plus the id is what UpdateInput later searches to find which gun a
			// tapped tile stands for.
			oGun.name = "Gun" + gData.iId;
			oGun.transform.parent = m_oControlGun.transform;
			oGun.SendMessage( "SetGunData" , gData );
			// Two columns 150.5 apart and rows 75 apart going down, using integer division for the
			// row; the fourth gun (iCount 3) lands at (150.5, -75), and z -1 keeps it in front of
			// its parent.
			float fx = ( iCount % 2 * 150.5f );
			float fy = ( iCount / 2 * -75f );
			oGun.transform.localPosition = new Vector3( fx , fy , -1 );
			m_arrUiGun.Add( oGun );
			
			iCount++;
		}
		ChangeMiniGunInfo();
	}
	
	void ChangeMiniGunInfo()
	{
		foreach( GameObject oGun in m_arrUiGun )
		{
			oGun.SendMessage( "ChageGunInfo");
		}
	}
	
	void ChangeGun( int iNum )
	{
		if( m_oSelectGun )
		{
			// The previous model is destroyed so only one gun model sits under ControlViewGun.
			Destroy( m_oSelectGun );	
		}
		
		m_gData = GameManager.instance.GetGunData( iNum );
		m_gData.SetLevel();
        // The prefab is loaded by the gun's name from the Game/Guns resource folder.
        m_oSelectGun = (GameObject)Instantiate( Resources.Load( "Game/Guns/" + m_gData.strName ) );
		m_oSelectGun.transform.parent = m_oControlViewGun.transform;
		
		// Position and scale come from the gun record and are applied to the holder; the model and
		// its first child are then reset to identity, so only the holder sets placement. The
		// prefab needs at least one child for GetChild(0).
		m_oControlViewGun.transform.localPosition = m_gData.vUiPos;
		m_oControlViewGun.transform.localScale = m_gData.vUiScale;

		m_oSelectGun.transform.localScale = Vector3.one;
		m_oSelectGun.transform.localPosition = Vector3.zero;
		m_oSelectGun.transform.localEulerAngles = Vector3.zero;
		m_oSelectGun.transform.GetChild(0).transform.localPosition = Vector3.zero;
		m_oSelectGun.transform.GetChild(0).transform.localScale = Vector3.one;
		
		ChangeGunInfo();
	}
	
	void SetMark( GameObject oControl , int iMax  )
	{
		// Clears every child of the stat's Control object, then builds iMax marks at x 0, 15, 30
		// and so on; zero or a negative count leaves the row empty.
		GameObject oMarkControl = oControl.transform.FindChild( "Control" ).gameObject;
		for( int i = 0 ; i < oMarkControl.transform.GetChildCount() ; i++ )
		{
			// Destroy takes effect at end of frame, so the child count and indexes stay stable
			// while this loop runs.
			Destroy( oMarkControl.transform.GetChild( i ).gameObject );
		}
		
		for( int i = 0 ; i < iMax ; i++ )
		{
			GameObject oLevel = (GameObject)Instantiate(LEVELMARK);
			oLevel.transform.parent = oMarkControl.transform;
			oLevel.transform.localPosition = new Vector3( LEVELWIDTH * i , 0 , 0 );
			oLevel.GetComponent<Sprite>().SetLowerLeftPixel( 412 , 272 );
		}
	}
	
	void CheckOverHeat()
	{
		// The old pulse is stopped and the button's scale reset first, so repeated calls neither
		// stack tweens nor leave it enlarged.
		iTween.Stop( m_oBtnOverHeat );
		m_oBtnOverHeat.transform.localScale = Vector3.one ;
		// Normal state tints the gauge cyan, first overheat yellow, second red; any other state
		// leaves the tint as it was.
		if( OVERHEATSTATE.NOMAL == m_gData.OverHeatState )
		{
			m_oOverHeatGage.GetComponent<Sprite>().SetColor( Color.cyan );
		}
		else if( OVERHEATSTATE.OVERHEAT_ONE == m_gData.OverHeatState )
		{
			m_oOverHeatGage.GetComponent<Sprite>().SetColor( Color.yellow );
		}
		else if( OVERHEATSTATE.OVERHEAT_TWO == m_gData.OverHeatState )
		{
			m_oOverHeatGage.GetComponent<Sprite>().SetColor( Color.red );
			Hashtable cArg = new Hashtable();
			cArg[ "time"] = 0.5f;
			cArg[ "scale"] = Vector3.one * 1.2f;
			cArg[ "islocal" ] = true;
			cArg[ "easetype"] = iTween.EaseType.linear ;
			cArg[ "looptype"] = iTween.LoopType.pingPong.ToString();
			// Only the second overheat state pulses the repair button between scale 1 and 1.2,
			// every 0.5 seconds, looping.
			iTween.ScaleTo( m_oBtnOverHeat , cArg );
		}		
	}
	
	void ChangeGunInfo()
	{
		m_tName.text = m_gData.strViewName;
		
		GameObject oLv = m_oBoard.transform.FindChild( "Lv" ).gameObject;
		GameObject oDamage = m_oBoard.transform.FindChild( "Damage" ).gameObject;
		GameObject oRate = m_oBoard.transform.FindChild( "Rate" ).gameObject;
		GameObject oMagazine = m_oBoard.transform.FindChild( "Magazine" ).gameObject;
		GameObject oReload = m_oBoard.transform.FindChild( "Reload" ).gameObject;
		GameObject oCritical = m_oBoard.transform.FindChild( "Critical" ).gameObject;
		GameObject oTotalAmmo = m_oBoard.transform.FindChild( "TotalAmmo" ).gameObject;
		
		
		
		// One mark more than Lv, so level 0 shows a single mark.
		SetMark( oLv , m_gData.Lv + 1 );
		
		const int MAXCOUNT = 15;
		
		const float MAXDAMAGE = 387;
		// The gap below MAX_DAMAGE is scaled over 387 and then to 14 marks, and the count is
		// inverted, so a gun at MAX_DAMAGE gets 14 marks and one 387 below it gets 0.
		float fDamagePer = ( GameData.MAX_DAMAGE - m_gData.Damage) / MAXDAMAGE;
		int idamage = (int)((float)( MAXCOUNT - 1) * fDamagePer);
		SetMark( oDamage , MAXCOUNT - 1 - idamage );
		
		
		const float MAXRATE = 0.17f;
		// Not inverted: a Speed 0.085 below MAX_RATE gives 0.5 of 14, so 7 marks; the int cast
		// truncates toward zero.
		float fRatePer = ( GameData.MAX_RATE - m_gData.Speed ) / MAXRATE;
		int iRate = (int)( ( MAXCOUNT  -1) * fRatePer);
		SetMark( oRate , iRate );
	
		const float MAXRATELOAD = 1.2f;
		// Same scheme as rate over a range of 1.2: a reload time 0.6 under MAX_RELOAD shows 7
		// marks.
		float fReloadPer = ( GameData.MAX_RELOAD - m_gData.ReloadTime ) / MAXRATELOAD;
		int iReload = (int)( ( MAXCOUNT - 1 ) * fReloadPer);
		SetMark( oReload , iReload );
		
	
		const float MAXCRI = 0.31f;
		float fCri = ( GameData.MAX_CRITICAL - m_gData.Critical) / MAXCRI;
		// Inverted like damage, over a range of 0.31, so a Critical equal to MAX_CRITICAL shows 14
		// marks.
		int iCri = MAXCOUNT - 1 - ( (int)((float)( MAXCOUNT - 1 ) * fCri));
		SetMark( oCritical  , iCri );
		
		// The gauge's x scale is OverHeat as a fraction of 100, capped only above, so 150 still
		// gives full width 1.
		float fOverHeat = m_gData.OverHeat / 100;
		if( 1 < fOverHeat )
		{
			fOverHeat = 1;
		}
		Vector3 vScale = m_oOverHeatGage.transform.localScale;
		vScale.x = fOverHeat;
		m_oOverHeatGage.transform.localScale = vScale;
		CheckOverHeat();		
		
		oMagazine.transform.FindChild( "txtBullet" ).GetComponent<TextMesh>().text = m_gData.Catridge.ToString();
		oTotalAmmo.transform.FindChild( "txtRate" ).GetComponent<TextMesh>().text = m_gData.TotalBullet.ToString();
		
		
		// With the infinite bullet item the total ammo number is hidden and an infinity icon is
		// shown instead.
		if( GameManager.instance.ItemInfinityBullet )
		{
			GameManager.instance.SetView( oTotalAmmo.transform.FindChild( "txtRate" ).gameObject , false );
			GameManager.instance.SetView( oTotalAmmo.transform.FindChild( "InfinityBullet" ).gameObject , true );
		}
		else
		{
			GameManager.instance.SetView( oTotalAmmo.transform.FindChild( "txtRate" ).gameObject , true );
			GameManager.instance.SetView( oTotalAmmo.transform.FindChild( "InfinityBullet" ).gameObject , false );
		}		
		
		// These lines reset the board to one baseline on every call; the branches below then hide
		// or change only what differs.
		GameManager.instance.SetView( m_tUnlockLv.gameObject , false );
		
		GameManager.instance.SetView( m_oEqipMark , false );
		
		GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Cash").gameObject , true );
		GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Money").gameObject , true );
		GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("InfinityBullet").gameObject , false );
		GameManager.instance.SetView( m_tAmmoCost.gameObject , true );
		
		// The upgrade pulse is stopped and the label moved back to y 9 here, because only the
		// affordable upgrade case below starts it again.
		iTween.Stop( m_oBtnUpgrade );
		m_oBtnUpgrade.transform.localScale = Vector3.one;
		m_tUpgrade.transform.localPosition = new Vector3( 0 , 9 , -1 );
		
		// An owned gun shows Upgrade and Equip, and its ammo button sells one refill for coins.
		if( m_gData.Purchase )
		{
			GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Cash").gameObject , false );
			m_tAmmoCost.renderer.material.color = COINCOLOR;
			m_tAmmoCost.text = m_gData.PurchaseBullet.ToString();
			GameManager.instance.SetView( m_oBtnUpgrade , true );
			GameManager.instance.SetView( m_oBtnEquip , true );
			m_tAmmo.text = "AMMO";
			
			if( GameManager.instance.ItemInfinityBullet )
			{
				GameManager.instance.SetView( m_tAmmoCost.gameObject , false );
				GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Money").gameObject , false );
				GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("InfinityBullet").gameObject , true );				
			}
			else
			{
				GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Money").gameObject , true );
			}
			
			if(  GameManager.instance.IsEquip( m_gData.iId ) )
			{
				GameManager.instance.SetView( m_oEqipMark , true );
				m_tEquip.text = "UNLOAD";
			}
			else
			{
				m_tEquip.text = "EQUIP";
			}
			
			// At max level the label moves to the centre and the cost is hidden.
			if( m_gData.IsMaxLevel() )
			{
				m_tUpgrade.text = "MAXLEVEL";
				m_tUpgrade.transform.localPosition = new Vector3( 0 , 0 , -1 );
				GameManager.instance.SetView( m_tUpgradeCost.gameObject , false );
			}
			else
			{
				m_tUpgrade.text = "UPGRADE";
				m_tUpgradeCost.text =  m_gData.LevelGp.ToString();
				m_tUpgradeCost.renderer.material.color = COINCOLOR;
				// The upgrade button pulses only when the player has enough coins for the next
				// level.
				if( GameManager.instance.Coin >= m_gData.LevelGp )
				{
					Hashtable cArg = new Hashtable();
					cArg[ "time"] = 0.5f;
					cArg[ "scale"] = Vector3.one * 1.1f;
					cArg[ "islocal" ] = true;
					cArg[ "easetype"] = iTween.EaseType.linear ;
					cArg[ "looptype"] = iTween.LoopType.pingPong.ToString();
					iTween.ScaleTo( m_oBtnUpgrade , cArg );
				}
			}
		}
		else
		{
			// A gun not owned hides Upgrade and Equip, and the ammo button becomes a coin purchase
			// if CanPurchaseLv is set, otherwise a cash unlock showing the required level.
			GameManager.instance.SetView( m_oBtnUpgrade , false );
			GameManager.instance.SetView( m_oBtnEquip , false );
			if( m_gData.CanPurchaseLv )
			{
				m_tAmmo.text = "PURCHASE";
				m_tAmmoCost.text = m_gData.PurchaseGp.ToString();
				m_tAmmoCost.renderer.material.color = COINCOLOR;
				GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Cash").gameObject , false );
			}
			else
			{
				GameManager.instance.SetView( m_tUnlockLv.gameObject , true );
				m_tUnlockLv.text = "UNLOCK LV" + m_gData.iLockLv;
				m_tAmmo.text = "UNLOCK";
				m_tAmmoCost.text = m_gData.PurchaseCash.ToString();
				m_tAmmoCost.renderer.material.color = CASHCOLOR;
				GameManager.instance.SetView( m_oBtnAmmo.transform.FindChild("Money").gameObject , false );
			}
		}	
		
		ChangeMiniGunInfo();
	}
	
	void PurchaseGun()
	{
		GameObject oBuyItem = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.BUYITEM );
		oBuyItem.SendMessage( "SetCategory" , BuyScript.PURCHASECATEGORY.GUNBUY );
		oBuyItem.SendMessage( "SetGunData" , m_gData );
	}
	
	/// <summary>
	/// Does nothing at max level; otherwise opens an upgrade purchase popup for the shown gun. It
	/// returns false either way, and UpdateInput ignores the result.
	/// </summary>
	bool Upgrade()
	{
		if( m_gData.IsMaxLevel() )
			return false;
		
		GameObject oBuyItem = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.BUYITEM );
		oBuyItem.SendMessage( "SetCategory" , BuyScript.PURCHASECATEGORY.GUNUPGRADE );
		oBuyItem.SendMessage( "SetGunData" , m_gData );
		
		return false;
	}
	
	void UpdateMiniBar()
	{
		Vector3 vGunPos = m_oControlGun.transform.localPosition;
		// A list at y 310 gives a fraction of 0.5, so the bar goes to 180 - 190 = -10.
		float fPer = ( vGunPos.y - UPHEIGHT )/ MOVEDISTANCE;
		float fY = MINIBAR_UP- ( fPer * MINIBARMOVEDISTANCE );
		Vector3 vPos = m_oMiniBar.transform.localPosition;
		vPos.y = fY;
		m_oMiniBar.transform.localPosition = vPos;
	}
	
	void PurchaseAmmo()
	{
		// Callers check Coin against PurchaseBullet before calling; the purchase adds one magazine
		// (Catridge) to TotalBullet.
		GameManager.instance.Coin -= m_gData.PurchaseBullet;
		m_gData.TotalBullet += m_gData.Catridge;
		
		ChangeGunInfo();
	}	
	
	void UpdateInput()
	{
		// Only the first touch is read, and nothing happens when the ray hits no collider.
		if( 0 < iPhoneToMouse.touchCount )
		{
			iPhoneToMouse.pos t = iPhoneToMouse.GetTouch( 0 );
			// Each new touch starts as no drag; only one that begins on a gun scrolls the list.
			if( t.phase == TouchPhase.Began ) m_bGunMove = false;
			//The position that on screen we will touch.
			
			RaycastHit hit;

			Vector3 vPos = (Vector3)t.position;
			Ray ray = Camera.main.ScreenPointToRay(vPos);
			if(Physics.Raycast(ray, out hit))
			{
				string strName = hit.collider.gameObject.name;
				if( t.phase ==  TouchPhase.Began )
				{
					if( true == hit.collider.CompareTag("UIGUN" ) )
					{
						m_bGunMove = true;
						m_vMove = hit.point;
					}
				}
				else if( t.phase == TouchPhase.Ended )
				{
					// On release, buttons are matched by the name of the collider under the
					// finger, not the one where the touch began.
					if( "BtnBack" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						GameManager.instance.NextScene( "Lobby" );
					}
					else if( "BtnLife" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						// The refill popup opens only when life is below the maximum.
						if( GameData.MAXLIFE > GameManager.instance.Life )
							PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.REFILL );
					}
					else if( "BtnShop" == strName  )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						// The static category is set before loading the Shop scene, so it is in
						// place when that scene starts.
						ShopManagerScript.m_eCategory = SHOPCATEGORY.MONEY;
						GameManager.instance.NextScene( "Shop" );
					}
					else if( "BtnWeapon" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						// Loads the Upgrade scene.
						GameManager.instance.NextScene( "Upgrade" );
					}
					else if( "BtnMoney" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						ShopManagerScript.m_eCategory = SHOPCATEGORY.MONEY;
						GameManager.instance.NextScene( "Shop" );
					}
					else if( "BtnUpgrade" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						if( true == m_gData.Purchase )
						{
							Upgrade();	
						}
					}
					else if( "BtnEquip" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						// An equipped gun is unequipped at once and the board redrawn; otherwise
						// the slot change popup gets the gun id and this object as its control.
						if( GameManager.instance.IsEquip( m_gData.iId ) )
						{
							GameManager.instance.UnEquip( m_gData.iId );
							ChangeGunInfo();			
						}
						else
						{
							GameObject oSlotChange = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.SLOTCHANGE );
							oSlotChange.SendMessage( "SetSelect" , m_gData.iId );
							oSlotChange.SendMessage( "SetControl" , gameObject );
						}
					}
					else if( "BtnOverHeat" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						if( m_gData.CanRefair )
						{
							GameObject oBuyItem = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.BUYITEM );
							oBuyItem.SendMessage( "SetCategory" , BuyScript.PURCHASECATEGORY.OVERHEAT );
							oBuyItem.SendMessage( "SetGunData" , m_gData );
						}
					}
					else if( "BtnAmmo" == strName )
					{
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
						
						if( true == m_gData.Purchase )
						{
							// With infinite bullets the ammo button does nothing.
							if( true == GameManager.instance.ItemInfinityBullet)
								return;

							// Enough coins buys ammo at once; otherwise the purchase popup opens
							// for this gun.
							if( GameManager.instance.Coin >= m_gData.PurchaseBullet )
							{
								PurchaseAmmo();
							}
							else 
							{
								GameObject oBuyItem = PopUpManager.instance.CreatePopUp( POPUP_CATEGORY.BUYITEM );
								oBuyItem.SendMessage( "SetCategory" , BuyScript.PURCHASECATEGORY.GUNAMMO );
								oBuyItem.SendMessage( "SetGunData" , m_gData );
							}
						}
						else
						{
							PurchaseGun();	
						}
					}
					else if( m_bGunMove )
					{
						m_bGunMove = false;
						if( true == hit.collider.CompareTag("UIGUN") )
						{
							if( 4 > Vector3.Distance( m_vMove , hit.point ) )
							{
								// Ids are tried from MAX_GUN down, so a tile named "Gun12" matches
								// 12 before 1 or 2.
								for( int i = GameData.MAX_GUN ; 0 < i ; i-- )
								{
									if( hit.collider.name.Contains( i.ToString() ) )
									{
										SoundManager.instance.Play( eSOUNDINDEX.BUTTON , false );
										ChangeGun( i );
										return;
									}
								}
							}
						}
					}
				}
				else if( t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary )
				{
					// Dragging adds the touch's vertical screen delta to the list's y, clamped to
					// 145..475.
					if( true == m_bGunMove )
					{
						Vector3 vMove = m_oControlGun.transform.localPosition;
						vMove.y += t.deltaPosition.y;
						if( UPHEIGHT > vMove.y )
						{
							vMove.y = UPHEIGHT;
						}
						if( DNHEIGHT < vMove.y )
						{
							vMove.y = DNHEIGHT;
						}
						m_oControlGun.transform.localPosition = vMove;
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Turns the model 10 degrees per second around y.
		m_oControlViewGun.transform.localEulerAngles += new Vector3( 0 , MAXLEVELCOUNT , 0 ) * Time.deltaTime;
		UpdateInput();
		UpdateMiniBar();
		// Runs after input, so the pressed look is drawn from the same touch position.
		UpdateInputCheck();
	}
	
	void UpdateInputCheck()
	{
        // Every BTN object is reset to full size each frame and only the one under the current
        // touch is enlarged, so buttons go back to normal as soon as the finger leaves them.
        GameObject[] objectsWithTag = GameObject.FindGameObjectsWithTag("BTN");
		foreach (GameObject go in objectsWithTag ) 
		{
			 go.transform.localScale = Vector3.one;
		}
		
		if( 0 < iPhoneToMouse.touchCount )
		{
			iPhoneToMouse.pos t = iPhoneToMouse.GetTouch( 0 );
			RaycastHit hit;
			Vector3 vPos = (Vector3)t.position;
			Ray ray = Camera.main.ScreenPointToRay(vPos);
			if(Physics.Raycast(ray, out hit))
			{
				if( hit.collider.CompareTag("BTN") )
				{
					hit.collider.transform.localScale = new Vector3( GameData.BTN_PRESSSIZE , GameData.BTN_PRESSSIZE , 1.0f );
				}
			}
		}
	}
}
