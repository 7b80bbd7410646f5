/*
 * Drives the pre-battle loadout screen: it finds its child objects by name and fills the gun
 * slots, the item tiles, the inventory row and the armor panel from GameManager. Each frame, a
 * touch that ends over a collider is routed by that collider's name to a popup from PopUpManager,
 * a scene change, or SelectItem and EquipItem. Equipping a boost moves one unit from its
 * GameManager stock counter into GameManager.OnItems. The inventory row is rebuilt from OnItems,
 * where owned permanent items are also added and take up slots. Pause and Resume turn input off
 * and on, and Resume redraws every panel.
 */
using UnityEngine;
using System.Collections;

public class SelectWeaponScript : MonoBehaviour 
{
	#region Value
	/// <summary>
	/// Period in seconds of both the overheat button pulse and the selected tile's blink.
	/// </summary>
	private const float SELECTTIME = (0.5f);
	
	/// <summary>
	/// Item whose tile is highlighted and which BtnBuy and BtnEquip act on. It stays NONE only
	/// until Start selects RELOADFREE.
	/// </summary>
	private ITEM 		m_eItem = ITEM.NONE;
	
	private GameObject	m_oControlWeapon;
	private GameObject	m_oControlItem;
	private GameObject	m_oControlArmor;
	private GameObject	m_oControlInventory;
	private GameObject	m_oBtnArmorRefair;
	private TextMesh	m_tCash;
	private TextMesh	m_tMoney;
	private TextMesh	m_tLife;
	private TextMesh	m_tLifeTime;
	private TextMesh	m_tDescItem;
	private TextMesh	m_tEquipItem;
	/// <summary>
	/// The equip button. SelectItem hides it and turns off its BoxCollider, so the raycast cannot
	/// hit it, whenever equipping does not apply.
	/// </summary>
	private GameObject	m_oEquip;
	private GameObject	m_oBtnBuy;
	private TextMesh	m_tArmorDes;
	private TextMesh	m_tArmorHp;
	
	/// <summary>
	/// Prefabs placed into the inventory slots by SetInventory, one for each item kind that can sit
	/// in OnItems.
	/// </summary>
	public GameObject ONRELOAD;
	public GameObject ONIRONBULLET;
	public GameObject ONINFINITYBULLET;
	public GameObject ONSPEEDUP;
	public GameObject ONPOWERUP;
	public GameObject ONMONEYUP;
	public GameObject ONEXPUP;
	
	/// <summary>
	/// Tile that is blinking now. SelectItem stops and whitens it before it moves the highlight, so
	/// it must never be null when SelectItem runs.
	/// </summary>
	private GameObject	m_oSelect;
	private GameObject	m_oFreeReload;
	private GameObject	m_oIronBullet;
	private GameObject	m_oInfinityBullet;
	private GameObject	m_oPower;
	private GameObject	m_oSpeed;
	private GameObject	m_oMoney;
	private GameObject	m_oExp;
	private GameObject	m_oBomb;
	private GameObject	m_oHealth;
	
	private bool m_bGunRefair = false;
	// Set when Play opens the loading screen; the equipped boosts then go into the battle.
	private bool m_bPlay = false;
	
	private Color cEquip = new Color(60.0f / 255.0f, 210.0f / 255.0f, 200.0f / 255.0f, 1.0f);
	private Color cUnEquip = new Color(60.0f / 255.0f, 210.0f / 255.0f, 200.0f / 255.0f, 0.0f);
	/// <summary>
	/// Target colour of the selected tile's blink: white at alpha 0.2, reached and reversed in a
	/// ping-pong loop.
	/// </summary>
	private Color COLSELECT = new Color(1.0f, 1.0f, 1.0f, 0.2f);
		
	#endregion
	
	void Start()
	{
		// Clears popups left from the previous scene and makes this object the base control for
		// new ones.
		PopUpManager.instance.DeleteAll();
		PopUpManager.instance.SetBaseControl(gameObject);
		
		SoundManager.instance.PlayLobby();
		
		// The tutorial popup gets this object as its control and resumes from TutorialScript's
		// static state.
		if(!GameManager.instance.CompletTutorial)
		{
			GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.TUTORIAL);
			oTemp.SendMessage("SetControl", gameObject);
			oTemp.SendMessage("SetState", TutorialScript.m_eState);
		}
		
		SetObject();
		// OnItems is cleared before any panel is built, so equipped boosts never carry over into
		// this screen. SetInventory then adds back the permanent items the player owns.
		GameManager.instance.OnItems.Clear();
		
		// m_oSelect must be set before the first SelectItem, because SelectItem starts by stopping
		// the tween on the old selection.
		m_oSelect = m_oFreeReload;
		SelectItem(ITEM.RELOADFREE);
		SetInventory();
		
		
		// Refreshes the currency and life text at the end of every frame for as long as the object
		// lives. Setting enabled to false in Pause does not stop a coroutine, so the top bar keeps
		// updating while a popup is open.
		StartCoroutine(ViewUi());
		
		if(2 <= GameManager.instance.CollectGun.Count)
		{
			// The PlayerPrefs key is only a one-time flag: HasKey is checked and the stored 0 is
			// never read. The gun-change notice therefore shows once per install, after the player
			// owns at least two guns.
			if(!PlayerPrefs.HasKey("NOTI_GUNCHANGE"))
			{
				GameObject oPopObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.NOTI);
				oPopObj.SendMessage("SetCatagory", NotiScript.NOTICATAGORY.GUNCHANGE);
				oPopObj.SendMessage("SetUiCamere", Camera.main);
				oPopObj.SendMessage("SetControl", gameObject);
				PlayerPrefs.SetInt("NOTI_GUNCHANGE",0);
			}
		}
		
		// The armor-repair notice uses the same level and CanRefairArmor conditions as the pulse
		// on the repair button in SetArmor.
		if(2 <= GameManager.instance.SelectLevel)
		{
			if(GameManager.instance.CanRefairArmor())
			{
				if(!PlayerPrefs.HasKey("NOTI_ARMORREFAIR"))
				{
					GameObject oPopObj = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.NOTI);
					oPopObj.SendMessage("SetCatagory", NotiScript.NOTICATAGORY.ARMORREFAIR);
					oPopObj.SendMessage("SetUiCamere", Camera.main);
					oPopObj.SendMessage("SetControl", gameObject);
					PlayerPrefs.SetInt("NOTI_ARMORREFAIR",0);
				}
			}
		}
	}
	
	IEnumerator ViewUi()
	{
		while(true)
		{
			m_tCash.text = GameManager.instance.Cash.ToString();
			m_tMoney.text = GameManager.instance.Coin.ToString();
			m_tLife.text = GameManager.instance.Life.ToString();
			m_tLifeTime.text = GameManager.instance.ViewLifeTime.ToString();
			
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Looks up every child by a fixed name, so a renamed child in the prefab throws a
	/// NullReferenceException here. SetWeapon, SetItemState, SetInventorySlot and SetArmor run only
	/// after the objects they use are found.
	/// </summary>
	private void SetObject()
	{
		GameObject oUpbar = transform.FindChild("Upbar").gameObject;
		
		GameObject oBtnMoney = oUpbar.transform.FindChild("BtnMoney").gameObject;
		GameObject oBtnLife = oUpbar.transform.FindChild("BtnLife").gameObject;
		
		m_tCash = oBtnMoney.transform.FindChild("txtCash").GetComponent<TextMesh>();
		m_tMoney = oBtnMoney.transform.FindChild("txtMoney").GetComponent<TextMesh>();
		m_tLife = oBtnLife.transform.FindChild("txTitle").GetComponent<TextMesh>();
		m_tLifeTime = oBtnLife.transform.FindChild("txtTime").GetComponent<TextMesh>();
		
		GameObject oBtnLevel = oUpbar.transform.FindChild("BtnLevel").gameObject;
		oBtnLevel.transform.FindChild("txLevel").GetComponent<TextMesh>().text = "LV. " + GameManager.instance.Level.ToString();
		
		m_oControlWeapon = transform.FindChild("Weapon").gameObject;
		SetWeapon();
		
		m_oControlItem = transform.FindChild("Item").gameObject;
		
		m_oControlInventory = m_oControlItem.transform.FindChild("ControlInventory").gameObject;
		
		m_tDescItem = m_oControlItem.transform.FindChild("ItemDesc").transform.FindChild("txtDesc").GetComponent<TextMesh>();
		
		m_oEquip = m_oControlItem.transform.FindChild("BtnEquip").gameObject;
		m_tEquipItem = m_oEquip.transform.FindChild("txtEquip").GetComponent<TextMesh>();
		m_oBtnBuy = m_oControlItem.transform.FindChild("BtnBuy").gameObject;
		
		m_oFreeReload = m_oControlItem.transform.FindChild("ReloadFree").gameObject;
		m_oIronBullet = m_oControlItem.transform.FindChild("IronBullet").gameObject;
		m_oInfinityBullet = m_oControlItem.transform.FindChild("InfinityBullet").gameObject;
		
		m_oPower = m_oControlItem.transform.FindChild("Power").gameObject;
		m_oSpeed = m_oControlItem.transform.FindChild("Speed").gameObject;
		m_oMoney = m_oControlItem.transform.FindChild("Money").gameObject;
		m_oExp = m_oControlItem.transform.FindChild("Exp").gameObject;
		
		m_oBomb = m_oControlItem.transform.FindChild("ItemBomb").gameObject;
		m_oHealth = m_oControlItem.transform.FindChild("ItemHealth").gameObject;
		
		SetItemState();
		SetInventorySlot();
		
		m_oControlArmor = transform.FindChild("Armor").gameObject;
		m_tArmorDes = m_oControlArmor.transform.FindChild("txtDec").GetComponent<TextMesh>();
		m_tArmorHp = m_oControlArmor.transform.FindChild("txtHp").GetComponent<TextMesh>();
		m_oBtnArmorRefair = m_oControlArmor.transform.FindChild("BtnRepair").gameObject;
		SetArmor();
	}
	
	/// <summary>
	/// Re-selecting m_eItem first recomputes the equip and buy buttons. The other calls then redraw
	/// counts, guns, slot locks, armor and inventory from GameManager.
	/// </summary>
	private void Resume()
	{
		enabled = true;
		SelectItem(m_eItem);
		SetItemState();
		
		SetWeapon();
		SetInventorySlot();
		SetArmor();
		SetInventory();
		
		Resources.UnloadUnusedAssets();
	}
	
	private void Pause()
	{
		// Disabling the component stops Update, so no touch reaches this screen while it is
		// paused.
		enabled = false;
		Resources.UnloadUnusedAssets();
	}
	
	#region update
	private void UpdateInput()
	{
		// Acts only on a touch whose phase is Ended, so a button fires when the finger lifts. The
		// tap is then matched against names in a fixed order.
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos oFirstTouch = iPhoneToMouse.GetTouch(0);
			
			if(oFirstTouch.phase == TouchPhase.Ended)
			{
				RaycastHit Hit;
				Ray ray = Camera.main.ScreenPointToRay(oFirstTouch.position);
				if(Physics.Raycast(ray, out Hit))
				{
					SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
					
					string Name = Hit.collider.gameObject.name;
					if("BtnBuy" == Name)
					{
						// Opens the purchase popup for the item selected now, which is m_eItem.
						GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
						oTemp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
						oTemp.SendMessage("SetItem", m_eItem);
					}	
					
					// Life can be refilled only below GameData.MAXLIFE. The return skips the name
					// checks below for this tap.
					if("BtnLife" == Hit.collider.gameObject.name)
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
						if(GameManager.instance.Life < GameData.MAXLIFE)
						{
							PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
						}
						return;
					}
					else if("BtnEquip" == Name)
					{	
						EquipItem();
					}
					else if("BtnWeapon" == Name)
					{
						GameManager.instance.NextScene("Upgrade");
					}
					else if("BtnRepair" == Name)
					{
						if(GameManager.instance.CanRefairArmor() == true)
						{
							ArmorRepair();
						}
					}
					else if("BtnUpgrade" == Name)
					{
						ArmorUpgrade();
					}
					else if("BtnFreeGp" == Hit.collider.gameObject.name)
					{
						PlatformManager.instance.ShowOffer();
					}
					else if("BtnPlay" == Name)
					{	
						// Slot 0 must hold a gun id above zero. An empty slot holds zero or less
						// and only raises a warning.
						int[] iSlots = GameManager.instance.SelectGun;
						
						if(0 >= iSlots[0])
						{
							PlatformManager.instance.Noti("Warning", "Select a Gun!", "OK");
						}
						else
						{
							if(m_bGunRefair == false)
							{
								GunData oData = GameManager.instance.GetGunData(iSlots[0]);
								m_bGunRefair = true;
								if(oData.OverHeatState == GUNOVERHEATSTATE.NOT)
								{
								}
								else
								{
									PlatformManager.instance.Noti("Warning", "Repair Gun!", "OK");
									return;
								}
							}
							
							// Marks that the boosts go into battle before the loading popup opens,
							// so OnDestroy does not hand them back.
							m_bPlay = true;
							PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.LOADING);
						}
					}
					else if("BtnBack" == Name)
					{
						// ExitItem runs right after NextScene requests the scene change. ExitItem
						// only refunds boosts still in OnItems, so when OnDestroy calls it again
						// it finds nothing and adds nothing.
						GameManager.instance.NextScene("Lobby");
						ExitItem();
					}
					else if("BtnMoney" == Name)
					{
						GameManager.instance.NextScene("Shop");
						ExitItem();
					}
					
					if(Name.Contains("InventoryLock"))
					{
						GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
						oTemp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEMSLOT);
					}
					
					if(Name.Contains("Change"))
					{
						// The slot index comes from a digit in the collider name: "Change1" gives
						// 1, and a name with neither 0 nor 1 gives 0. The popup opens only for a
						// slot that exists in SelectGun, so "Change1" does nothing while only one
						// slot is bought.
						int iMaxCount = GameManager.instance.SelectGun.Length;
						int iSlotIndex = 0;
						
						if(Name.Contains("0"))
						{
							iSlotIndex = 0;
						}
						else if(Name.Contains("1"))
						{
							iSlotIndex = 1;
						}
						
						if(iSlotIndex < iMaxCount)
						{
							GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.GUNCHANGE);
							oTemp.SendMessage("SetSlot", iSlotIndex);
						}
					}
					
					if(Name.Contains("BtnOverHeat"))
					{
						GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
						oTemp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.OVERHEAT);
						
						// The slot is read from the parent's name, for example "Slot1" gives 1,
						// and that slot's GunData is sent to the overheat purchase popup.
						string strName = Hit.collider.transform.parent.name;
						
						int iSlotIndex = 0;
						if(strName.Contains("0"))
						{
							iSlotIndex = 0;
						}
						else if(strName.Contains("1"))
						{
							iSlotIndex = 1;
						}
						
						int[] iSelectGun = GameManager.instance.SelectGun;
						GunData oGunData = GameManager.instance.GetGunData(iSelectGun[iSlotIndex]);
						oTemp.SendMessage("SetGunData", oGunData);
					}
					
					if(Name.Contains("Slot1"))
					{
						int iMaxCount = GameManager.instance.SelectGun.Length;
						
						// A SelectGun of length one means the second slot is not bought yet, so
						// tapping Slot1 offers it for sale.
						if(iMaxCount == 1)
						{
							GameObject oTemp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
							oTemp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.GUNSLOT);
						}
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Runs on the same ended touch as UpdateInput and maps the nine tile names to items. At most
	/// one name matches, so the separate ifs select at most one item.
	/// </summary>
	private void UpdateItem()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos oFirstTouch = iPhoneToMouse.GetTouch(0);
			
			if(oFirstTouch.phase == TouchPhase.Ended)
			{
				RaycastHit Hit;
				Ray ray = Camera.main.ScreenPointToRay(oFirstTouch.position);
				if(Physics.Raycast(ray, out Hit))
				{
					SoundManager.instance.Play(eSOUNDINDEX.BUTTON,false);
					
					
					string Name = Hit.collider.gameObject.name;
					if("ReloadFree" == Name)
					{
						SelectItem(ITEM.RELOADFREE);
					}
					if("IronBullet" == Name)
					{
						SelectItem(ITEM.IRONBULLET);
					}
					if("InfinityBullet" == Name)
					{
						SelectItem(ITEM.INFINITYBULLET);
					}
					if("Speed" == Name)
					{
						SelectItem(ITEM.SPEEDUP);
					}
					if("Power" == Name)
					{
						SelectItem(ITEM.POWERUP);
					}
					if("Money" == Name)
					{
						SelectItem(ITEM.DOUBLECASH);
					}
					if("Exp" == Name)
					{
						SelectItem(ITEM.DOUBLEEXP);
					}
					if("ItemBomb" == Name)
					{
						SelectItem(ITEM.GRENADE);
					}
					if("ItemHealth" == Name)
					{
						SelectItem(ITEM.HP);
					}
				}
			}
		}
	}
	
	private void Update () 
	{
		UpdateInput();
		UpdateItem();
		UpdateInputCheck();
	}
	
	private void UpdateInputCheck()
	{
		// Every BTN-tagged object is reset to unit scale each frame. The one under any current
		// touch, in any phase, is then shrunk or grown to GameData.BTN_PRESSSIZE, so a button
		// looks pressed only while it is held.
		GameObject[] oList = GameObject.FindGameObjectsWithTag("BTN");
		foreach(GameObject oBtn in oList)
		{
			oBtn.transform.localScale = Vector3.one;
		}
		
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos oFirstTouch = iPhoneToMouse.GetTouch(0);
			RaycastHit Hit;
			Ray ray = Camera.main.ScreenPointToRay(oFirstTouch.position);
			if(Physics.Raycast(ray, out Hit))
			{
				if(Hit.collider.CompareTag("BTN"))
				{
					Hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE,GameData.BTN_PRESSSIZE,1.0f);
				}
			}
		}
	}
	#endregion
	
	
	#region Weapon
	
	/// <summary>
	/// Both overheat buttons are hidden first, and SetSlot shows one again only for an overheated
	/// gun.
	/// </summary>
	private void SetWeapon()
	{
		int[] iSlots = GameManager.instance.SelectGun;
		
		//slot0
		GameObject oSlot1 = m_oControlWeapon.transform.FindChild("Slot0").gameObject;
		
		//slot1
		GameObject oSlot2 = m_oControlWeapon.transform.FindChild("Slot1").gameObject;
		
		GameManager.instance.SetView(oSlot1.transform.FindChild("BtnOverHeat").gameObject, false);
		GameManager.instance.SetView(oSlot2.transform.FindChild("BtnOverHeat").gameObject, false);
		
		// Index 1 of SelectGun is read only when its length equals GameData.MAXSLOT. Otherwise
		// only slot 0 is drawn.
		if(iSlots.Length == GameData.MAXSLOT)
		{
			int iGunSlot = iSlots[0];
			if(0 < iGunSlot)
			{
				GunData oData = GameManager.instance.GetGunData(iGunSlot);
				SetSlot(oSlot1, oData);
			}
			else
			{
				GameManager.instance.SetView(oSlot1.transform.FindChild("Lock").gameObject, false);
			}
			
			int iGunSlot2 = iSlots[1];
			if(0 < iGunSlot2)
			{
				GunData oData = GameManager.instance.GetGunData(iGunSlot2);
				SetSlot(oSlot2, oData);
			}
			else
			{
				GameManager.instance.SetView(oSlot2.transform.FindChild("Lock").gameObject, false);
			}
		}
		else
		{
			int iGunSlot = iSlots[0];
			
			if(0 < iGunSlot)
			{
				GunData oData = GameManager.instance.GetGunData(iGunSlot);
				SetSlot(oSlot1, oData);
			}
			else
			{
				GameManager.instance.SetView(oSlot1.transform.FindChild("Lock").gameObject, false);
			}
		}
	}
	
	/// <summary>
	/// Replaces the slot's gun model with a new one loaded from Resources under "Game/Guns/" plus
	/// the gun's strName. Only the first child of ControlGun is destroyed, and Destroy takes effect
	/// at the end of the frame.
	/// </summary>
	private void SetSlot(GameObject oSlot, GunData gData)
	{
		GameObject oControlGun = oSlot.transform.FindChild("ControlGun").gameObject;
		if(0 < oControlGun.transform.childCount)
		{
			Destroy(oControlGun.transform.GetChild(0).gameObject);
		}
		
		GameObject oBtnHeat = oSlot.transform.FindChild("BtnOverHeat").gameObject;
		oBtnHeat.transform.localScale = Vector3.one;
		// Stops any earlier pulse and resets the scale, so redrawing a gun that is no longer
		// overheated leaves the button still.
		iTween.Stop(oBtnHeat);
		
		// An overheated gun's button pulses between scale 1 and 1.2, taking SELECTTIME per
		// direction.
		if(gData.OverHeatState != GUNOVERHEATSTATE.NOT)
		{
			GameManager.instance.SetView(oBtnHeat, true);
			
			Hashtable oParam = new Hashtable();
			oParam["time"] = SELECTTIME;
			oParam["easetype"] = iTween.EaseType.linear;
			oParam["looptype"] = iTween.LoopType.pingPong;
			oParam["scale"] = Vector3.one * 1.2f;
			
			iTween.ScaleTo(oBtnHeat, oParam);
		}

		GameObject oAsset = (GameObject)Object.Instantiate(Resources.Load("Game/Guns/" + gData.strName));
		GameObject oText = oSlot.transform.FindChild("txtName").gameObject;
		oText.GetComponent<TextMesh>().text = gData.strViewName;
		
		oAsset.transform.parent = oControlGun.transform;
		oControlGun.transform.localPosition = new Vector3(0,0,0);
		
		// The container takes half the gun's UI scale, for example a vUiScale of (2,2,2) gives
		// (1,1,1). The model and its first child are reset to the container's origin and unit
		// scale.
		oControlGun.transform.localScale = gData.vUiScale * 0.5f;
		oAsset.transform.localScale = Vector3.one;
		oAsset.transform.localPosition = Vector3.zero;
		oAsset.transform.localEulerAngles = Vector3.zero;
		oAsset.transform.GetChild(0).transform.localPosition = Vector3.zero;
		oAsset.transform.GetChild(0).transform.localScale = Vector3.one;
		
		GameManager.instance.SetView(oSlot.transform.FindChild("Lock").gameObject, false);
	}
	
	#endregion

	#region Item
	/// <summary>
	/// Before leaving this screen, each equipped boost is taken out of OnItems and its unit
	/// returned to stock, so going back, to the shop or to Upgrade never consumes a boost.
	/// </summary>
	private void ExitItem()
	{
		// Only the four stock-counted boosts are refunded. Permanent items in OnItems are left
		// there.
		ITEM[] eSelectList = {
			ITEM.POWERUP,
			ITEM.SPEEDUP,
			ITEM.DOUBLECASH,
			ITEM.DOUBLEEXP
		};
		
		foreach(ITEM eItem in eSelectList)
		{
			if(GameManager.instance.OnItems.Contains(eItem) == true)
			{
				RemoveItem(eItem);
				
				switch(eItem)
				{
				case ITEM.POWERUP:
					GameManager.instance.ItemPowerUp += 1;
					break;
				case ITEM.SPEEDUP:
					GameManager.instance.ItemSpeedUp += 1;
					break;
				case ITEM.DOUBLECASH:
					GameManager.instance.ItemDoubleCash += 1;
					break;
				case ITEM.DOUBLEEXP:
					GameManager.instance.ItemDoubleExp += 1;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Every way off this screen gives the boosts back here unless they go into the battle: BtnWeapon,
	/// and a popup that leaves for another screen, such as the shop from a buy or refill popup.
	/// </summary>
	void OnDestroy()
	{
		// m_bPlay is set only by the Play button, so any other way this object is destroyed
		// refunds equipped boosts.
		if(!m_bPlay)
		{
			ExitItem();
		}
	}
	
	/// <summary>
	/// Permanent items show EQUIP or UNEQUIP as owned or not owned. Counted items show "X " plus
	/// their stock, which for a boost excludes the unit already in OnItems.
	/// </summary>
	private void SetItemState()
	{
		//reload free
		string strFreeReload = "UNEQUIP";
		if(GameManager.instance.ItemReloadFree == true)
		{
			strFreeReload = "EQUIP";
		}
		
		//iron bullet
		string strIronBullet = "UNEQUIP";
		if(GameManager.instance.ItemIronBullet == true)
		{
			strIronBullet = "EQUIP";
		}

		//Infinity Bullet.
		string strInfinityBullet = "UNEQUIP";
		if(GameManager.instance.ItemInfinityBullet == true)
		{
			strInfinityBullet = "EQUIP";
		}
		
		m_oFreeReload.transform.FindChild("txtCount").GetComponent<TextMesh>().text = strFreeReload;
		m_oIronBullet.transform.FindChild("txtCount").GetComponent<TextMesh>().text = strIronBullet;
		m_oInfinityBullet.transform.FindChild("txtCount").GetComponent<TextMesh>().text = strInfinityBullet;
		
		
		m_oPower.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemPowerUp.ToString();
		m_oSpeed.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemSpeedUp.ToString();
		m_oMoney.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemDoubleCash.ToString();
		m_oExp.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemDoubleExp.ToString();
		
		m_oBomb.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemBomb.ToString();
		m_oHealth.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "X " + GameManager.instance.ItemLife.ToString();
	}
	
	/// <summary>
	/// Hides the lock on the first ItemSlot children and shows it on the rest. For example, with 4
	/// children and ItemSlot 2, Inventory0 and Inventory1 are open and Inventory2 and Inventory3
	/// are locked. The children must be named Inventory0 up to childCount minus one.
	/// </summary>
	private void SetInventorySlot()
	{
		int iMaxCount = m_oControlInventory.transform.childCount;
		int iOpenItemCount = GameManager.instance.ItemSlot;
		for(int iIndex = 0 ; iIndex < iMaxCount ; iIndex++)
		{
			GameObject oInventory = m_oControlInventory.transform.FindChild("Inventory" + iIndex.ToString()).gameObject;
			if(iOpenItemCount > iIndex)
			{
				GameManager.instance.SetView(oInventory.transform.FindChild("InventoryLock").gameObject, false);
			}
			else
			{
				GameManager.instance.SetView(oInventory.transform.FindChild("InventoryLock").gameObject, true);
			}
		}
	}
	
	/// <summary>
	/// Keeps OnItems free of duplicates, so each item kind takes at most one inventory slot.
	/// </summary>
	private void AddItem(ITEM eItem)
	{
		if(false == ContainItem(eItem))
		{
			GameManager.instance.OnItems.Add(eItem);
		}
	}
	
	private void RemoveItem(ITEM eItem)
	{
		if(true == ContainItem(eItem))
		{
			GameManager.instance.OnItems.Remove(eItem);
		}
	}
	
	private bool ContainItem(ITEM eItem)
	{
		if(true == GameManager.instance.OnItems.Contains(eItem))
		{
			return true;
		}
		
		return false;
	}
	
	private void SelectItem(ITEM eItem)
	{
		// The old tile and its count text are set back to white with zero duration before the
		// highlight moves.
		iTween.Stop(m_oSelect);
		iTween.ColorTo(m_oSelect, Color.white, 0.0f);
		
		iTween.Stop(m_oSelect.transform.FindChild("txtCount").gameObject);
		iTween.ColorTo(m_oSelect.transform.FindChild("txtCount").gameObject, Color.white, 0.0f);
		
		// Both buttons start visible with the label EQUIP, and each case below hides what does not
		// apply.
		GameManager.instance.SetView(m_oEquip, true);
		GameManager.instance.SetView(m_oBtnBuy, true);
		
		m_eItem = eItem;
		m_oEquip.GetComponent<BoxCollider>().enabled = true;
		m_tEquipItem.text = "EQUIP";
		
		switch(m_eItem)
		{
		case ITEM.RELOADFREE:
			
			m_oSelect = m_oFreeReload;
			m_tDescItem.text = "NO RELOAD";
			
			// Permanent items cannot be equipped or unequipped; buy is offered only while the item
			// is not owned.
			GameManager.instance.SetView(m_oEquip, false);
			m_oEquip.GetComponent<BoxCollider>().enabled = false;
			
			if(GameManager.instance.ItemReloadFree == true)
			{
				GameManager.instance.SetView(m_oBtnBuy, false);
			}
			
			break;
			
		case ITEM.IRONBULLET:
			
			m_oSelect = m_oIronBullet;
			m_tDescItem.text = "ARMOR PIERCING BULLET";
			
			GameManager.instance.SetView(m_oEquip, false);
			m_oEquip.GetComponent<BoxCollider>().enabled = false;
			
			if(GameManager.instance.ItemIronBullet == true)
			{
				GameManager.instance.SetView(m_oBtnBuy, false);
			}
			
			break;
			
		case ITEM.INFINITYBULLET:
			
			m_oSelect = m_oInfinityBullet;
			m_tDescItem.text = "INFINITY BULLET";
			
			GameManager.instance.SetView(m_oEquip, false);
			m_oEquip.GetComponent<BoxCollider>().enabled = false;
			
			if(GameManager.instance.ItemInfinityBullet == true)
			{
				GameManager.instance.SetView(m_oBtnBuy, false);
			}
			
			break;
			
		case ITEM.POWERUP:
			
			m_oSelect = m_oPower;
			m_tDescItem.text = "50% POWER UP";
			
			// A boost shows UNEQUIP while it is in OnItems. The equip button is hidden only when
			// the stock is zero and the boost is not equipped, so an equipped boost whose last
			// unit moved into OnItems can still be taken off.
			if(true == ContainItem(m_eItem))
			{
				m_tEquipItem.text = "UNEQUIP";
			}
			else
			{
				m_tEquipItem.text = "EQUIP";
			}
			
			if(0 >= GameManager.instance.ItemPowerUp && false == ContainItem(m_eItem))
			{
				GameManager.instance.SetView(m_oEquip, false);
				m_oEquip.GetComponent<BoxCollider>().enabled = false;
			}
			
			break;
			
		case ITEM.SPEEDUP:
			
			m_oSelect = m_oSpeed;
			m_tDescItem.text = "30% RATEUP";
			
			if(true == ContainItem(m_eItem))
			{
				m_tEquipItem.text = "UNEQUIP";
			}
			else
			{
				m_tEquipItem.text = "EQUIP";
			}
			
			if(0 >= GameManager.instance.ItemSpeedUp && false == ContainItem(m_eItem))
			{
				GameManager.instance.SetView(m_oEquip, false);
				m_oEquip.GetComponent<BoxCollider>().enabled = false;
			}
			
			break;
			
		case ITEM.DOUBLECASH:
			
			m_oSelect = m_oMoney;
			m_tDescItem.text = "DOUBLE CASH";
			
			if(true == ContainItem(m_eItem))
			{
				m_tEquipItem.text = "UNEQUIP";
			}
			else
			{
				m_tEquipItem.text = "EQUIP";
			}

			if(0 >= GameManager.instance.ItemDoubleCash && false == ContainItem(m_eItem))
			{
				GameManager.instance.SetView(m_oEquip, false);
				m_oEquip.GetComponent<BoxCollider>().enabled = false;
			}
			
			break;
			
		case ITEM.DOUBLEEXP:
			
			m_oSelect = m_oExp;
			m_tDescItem.text = "DOUBLE EXP";
			
			if(true == ContainItem(m_eItem))
			{
				m_tEquipItem.text = "UNEQUIP";
			}
			else
			{
				m_tEquipItem.text = "EQUIP";
			}
			
			if(0 >= GameManager.instance.ItemDoubleExp && false == ContainItem(m_eItem))
			{	
				GameManager.instance.SetView(m_oEquip, false);
				m_oEquip.GetComponent<BoxCollider>().enabled = false;
			}
			
			break;
			
		case ITEM.GRENADE:
			
			m_oSelect = m_oBomb;
			m_tDescItem.text = "GRENADE";
			
			// Grenades and health are only bought here, never equipped.
			GameManager.instance.SetView(m_oEquip, false);
			m_oEquip.GetComponent<BoxCollider>().enabled = false;
			
			break;
			
		case ITEM.HP:
			
			m_oSelect = m_oHealth;
			m_tDescItem.text = "HEALTH UP";
			
			GameManager.instance.SetView(m_oEquip, false);
			m_oEquip.GetComponent<BoxCollider>().enabled = false;
			
			break;
		}
		
		
		
		Hashtable oParam = new Hashtable();
		oParam["time"] = SELECTTIME;
		oParam["delay"] = 0.1f;
		oParam["easetype"] = iTween.EaseType.easeInOutSine;
		oParam["looptype"] = iTween.LoopType.pingPong;
		oParam["color"] = COLSELECT;
		
		// The blink waits 0.1 s, then fades to COLSELECT and back in a loop of SELECTTIME per
		// direction.
		iTween.ColorTo(m_oSelect, oParam);
	}
	
	private void EquipItem()
	{
		ArrayList oSlots = GameManager.instance.OnItems;
		int iSlotCount = GameManager.instance.ItemSlot;
		
		// The slot limit counts everything in OnItems, permanent items included. For example, with
		// ItemSlot 3 and two permanent items owned, only one boost fits, and a further equip
		// returns without a change. Unequipping is always allowed.
		if(true != GameManager.instance.OnItems.Contains(m_eItem))
		{
			if(oSlots.Count >= iSlotCount)
			{
				return;
			}
		}
		
		// Toggling moves one unit between stock and OnItems: unequip adds 1 back to stock, and
		// equip takes 1 out. Other item kinds match no case and change nothing.
		if(true == GameManager.instance.OnItems.Contains(m_eItem))
		{
			switch(m_eItem)
			{
			case ITEM.POWERUP:
				GameManager.instance.ItemPowerUp += 1;
				RemoveItem(m_eItem);
				break;
			case ITEM.SPEEDUP:
				GameManager.instance.ItemSpeedUp += 1;
				RemoveItem(m_eItem);
				break;
			case ITEM.DOUBLECASH:
				GameManager.instance.ItemDoubleCash += 1;
				RemoveItem(m_eItem);
				break;
			case ITEM.DOUBLEEXP:
				GameManager.instance.ItemDoubleExp += 1;
				RemoveItem(m_eItem);
				break;
			}
		}
		else
		{
			switch(m_eItem)
			{
			case ITEM.POWERUP:
				GameManager.instance.ItemPowerUp -= 1;
				AddItem(m_eItem);
				break;
			case ITEM.SPEEDUP:
				GameManager.instance.ItemSpeedUp -= 1;
				AddItem(m_eItem);
				break;
			case ITEM.DOUBLECASH:
				GameManager.instance.ItemDoubleCash -= 1;
				AddItem(m_eItem);
				break;
			case ITEM.DOUBLEEXP:
				GameManager.instance.ItemDoubleExp -= 1;
				AddItem(m_eItem);
				break;
			}
		}
		
		// The inventory row is rebuilt, then the counts, then the buttons, so the label flips
		// between EQUIP and UNEQUIP straight after the tap.
		SetInventory();
		SetItemState();
		SelectItem(m_eItem);
	}
	
	private void SetInventory()
	{
		int iMaxCount = m_oControlInventory.transform.childCount;
		int iOpenItemCount = GameManager.instance.ItemSlot;
		
		// Owned permanent items are added to OnItems here, ahead of any boost equipped later, so
		// they fill the first slots.
		if(GameManager.instance.ItemReloadFree == true)
		{
			AddItem(ITEM.RELOADFREE);
		}
		
		if(GameManager.instance.ItemIronBullet == true)
		{
			AddItem(ITEM.IRONBULLET);
		}
		
		if(GameManager.instance.ItemInfinityBullet == true)
		{
			AddItem(ITEM.INFINITYBULLET);
		}	
		
		ArrayList oSlots = GameManager.instance.OnItems;
		
		
		for(int iIndex = 0 ; iIndex < iMaxCount ; iIndex++)
		{
			GameObject oInventory = m_oControlInventory.transform.FindChild("Inventory" + iIndex.ToString()).gameObject;
			
			if(iOpenItemCount > iIndex)
			{
				GameManager.instance.SetView(oInventory.transform.FindChild("InventoryLock").gameObject, false);
			}
			else
			{
				GameManager.instance.SetView(oInventory.transform.FindChild("InventoryLock").gameObject, true);
			}
			
			
			// Each slot's icon is destroyed before new icons are placed. The slot locks are set
			// again as in SetInventorySlot.
			GameObject oControl = oInventory.transform.FindChild("ControlItem").gameObject;
			
			if(0 < oControl.transform.childCount)
			{
				Destroy(oControl.transform.GetChild(0).gameObject);
			}
		}
		
		// Slot i shows OnItems[i], for i up to both ItemSlot and the length of OnItems; extra
		// entries get no icon.
		for(int iIndex = 0 ; iIndex < iOpenItemCount ; iIndex++)
		{
			if(iIndex < oSlots.Count)
			{
				GameObject oInventory = m_oControlInventory.transform.FindChild("Inventory" + iIndex.ToString()).gameObject;
				GameObject oControl = oInventory.transform.FindChild("ControlItem").gameObject;
				
				// OnItems is an untyped ArrayList, so each entry is unboxed to int and then cast
				// to ITEM.
				ITEM eItem = (ITEM)(int)oSlots[iIndex];
				
				GameObject oItem = null;
				
				switch(eItem)
				{
				case ITEM.RELOADFREE:
					oItem = (GameObject)Instantiate(ONRELOAD);
					break;
					
				case ITEM.IRONBULLET:
					oItem = (GameObject)Instantiate(ONIRONBULLET);
					break;
					
				case ITEM.INFINITYBULLET:
					oItem = (GameObject)Instantiate(ONINFINITYBULLET);
					break;
					
				case ITEM.SPEEDUP:
					oItem = (GameObject)Instantiate(ONSPEEDUP);
					break;
					
				case ITEM.POWERUP:
					oItem = (GameObject)Instantiate(ONPOWERUP);
					break;
					
				case ITEM.DOUBLECASH:
					oItem = (GameObject)Instantiate(ONMONEYUP);
					break;
					
				case ITEM.DOUBLEEXP:
					oItem = (GameObject)Instantiate(ONEXPUP);
					break;
				}
				
				oItem.transform.parent = oControl.transform;
				oItem.transform.localPosition = Vector3.zero;
			}
		}
	}

	#endregion
	
	#region Armor
	private void SetArmor()
	{
		m_tArmorDes.text = "ARMOR  LV." + GameManager.instance.ArmorLevel.ToString();
		m_tArmorHp.text = "HP  " + GameManager.instance.Armor.ToString() + "/" + GameManager.instance.ArmorMaxEnergy.ToString();
		
		// From SelectLevel 2 up, the repair button pulses to 1.05 times its size while
		// CanRefairArmor allows a repair. Otherwise the pulse is stopped and the scale reset.
		if(2 <= GameManager.instance.SelectLevel)
		{
			if(GameManager.instance.CanRefairArmor())
			{
				Hashtable oParam = new Hashtable();
				oParam["time"] = 0.3f;
				oParam["easetype"] = iTween.EaseType.linear;
				oParam["looptype"] = iTween.LoopType.pingPong;
				oParam["scale"] = Vector3.one * 1.05f;
				iTween.ScaleTo(m_oBtnArmorRefair, oParam);
			}
			else
			{
				iTween.Stop(m_oBtnArmorRefair);
				m_oBtnArmorRefair.transform.localScale = Vector3.one;
			}
		}
	}
	
	/// <summary>
	/// Only opens the repair purchase popup. The caller has already checked CanRefairArmor.
	/// </summary>
	private void ArmorRepair()
	{
		GameObject oPopArmorRepair = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
		oPopArmorRepair.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ARMORREPAIR);
	}
	
	/// <summary>
	/// Opens the armor upgrade purchase popup. Unlike repair, BtnUpgrade checks no condition first.
	/// </summary>
	private void ArmorUpgrade()
	{
		GameObject oPopArmorUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
		oPopArmorUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ARMORUPGRADE);
	}
	#endregion
}
