/*
 * Runs the level-up popup. Start plays the level-up sound, shows the gun for the new level when it
 * has not been bought, fades in a black backdrop through iTween, then grants and lays out the
 * level's bonus through SetItem. Each frame Update refreshes button press scaling. When a touch is
 * released, it closes the popup on OK or moves to the Upgrade scene on Go.
 */
using UnityEngine;
using System.Collections;
public class LevelUpScript : MonoBehaviour
{
	Camera m_cCamera;
	Sprite m_sBack;
	/// <summary>
	/// Item slot objects in bonus-index order 0 to 4, filled by SetItem; entry i here is paired
	/// with arrLvUpBonus[i].
	/// </summary>
	ArrayList m_arrItem = new ArrayList();
	void Start()
	{
		m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
		int iLevel = GameManager.instance.Level;

		SoundManager.instance.Play((int)SOUNDINDEX.LEVELUP);

		GameObject oGunControl = transform.FindChild("GunBoard").transform.FindChild("Control").gameObject;

		// A null result or an already purchased gun leaves the GunBoard Control empty.
		GunData cData = GameManager.instance.GetGunLevelData(iLevel);
		if( null != cData ) // 구매 유무 확인
		{
			if( false == cData.Purchase )
			{
				GameObject oGun = (GameObject)GameObject.Instantiate(Resources.Load("Game/Guns/" + cData.strName));
				oGun.transform.parent = oGunControl.transform;
				oGun.transform.localPosition = Vector3.zero;
				oGun.transform.localEulerAngles = Vector3.zero;
				oGun.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
			}
		}

		m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
		Color color = Color.black;
		// The backdrop starts fully transparent, so no black shows before the tween's first
		// OnUpdateScreen call.
		color.a = 0;
		m_sBack.SetColor(color);

		Hashtable hash = new Hashtable();
		hash["time"] = GameData.POPUPVIEWTIME;
		hash["easetype"] = iTween.EaseType.easeInOutSine;
		hash["from"] = GameData.POPUPSTARTALPHA;
		hash["to"] = GameData.POPUPENDALPHA;
		hash["onupdate"] = "OnUpdateScreen";
		hash["onupdatetarget"] = gameObject;
		// iTween feeds each value between POPUPSTARTALPHA and POPUPENDALPHA to the method named by
		// onupdate, so OnUpdateScreen must keep that name.
		iTween.ValueTo(gameObject, hash);

		SetItem();
	}

	/// <summary>
	/// Grants the level's bonus and arranges the nonzero item slots. arrLvUpBonus holds items at 0
	/// to 4, cash at 5 and coin at 6; every value is added to GameManager on each call, so calling
	/// this twice grants twice.
	/// </summary>
	void SetItem()
	{		
		float fMargin = 65;
		float fBuyMargin = 40;
		float fY = -5;
		Vector3[] vPosBuyTwo = new Vector3[2]{new Vector3(-fBuyMargin,fY,0), new Vector3(fBuyMargin,fY,0)};

		Vector3[] vPosThree = new Vector3[3]{new Vector3(-fMargin,fY,0), new Vector3(0,fY,0), new Vector3(fMargin,fY,0)};
		Vector3[] vPosFour = new Vector3[4]{new Vector3(-fBuyMargin*2,fY,0), new Vector3(-fBuyMargin,fY,0), new Vector3(fBuyMargin,fY,0), new Vector3(fBuyMargin*2,fY,0)};
		Vector3[] vPosFive = new Vector3[5]{new Vector3(-fMargin*2,fY,0), new Vector3(-fMargin,fY,0), new Vector3(0,fY,0), new Vector3(fMargin,fY,0), new Vector3(fMargin*2,fY,0)};

		LevelData levelData = GameManager.instance.GetLevelData(GameManager.instance.Level);
		GameObject itemControl = transform.FindChild("ControlItem").gameObject;

		int iMoney = levelData.arrLvUpBonus[5];
		int iCoin = levelData.arrLvUpBonus[6];

		GameManager.instance.Cash += iMoney;
		GameManager.instance.Coin += iCoin;

		GameManager.instance.ItemBomb      += levelData.arrLvUpBonus[0];
		GameManager.instance.ItemLife      += levelData.arrLvUpBonus[1];
		GameManager.instance.ItemSpeedUp   += levelData.arrLvUpBonus[2];
		GameManager.instance.ItemPowerUp   += levelData.arrLvUpBonus[3];
		GameManager.instance.ItemDoubleCash+= levelData.arrLvUpBonus[4];

		GameObject oMoney = itemControl.transform.FindChild("Cash").gameObject;
		oMoney.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x" + iMoney.ToString();
		
		GameObject oCoin = itemControl.transform.FindChild("Money").gameObject;
		oCoin.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x" + iCoin.ToString();


		m_arrItem.Add(itemControl.transform.FindChild("ItemBomb").gameObject);
		m_arrItem.Add(itemControl.transform.FindChild("ItemHealth").gameObject);
		m_arrItem.Add(itemControl.transform.FindChild("Speed").gameObject);
		m_arrItem.Add(itemControl.transform.FindChild("Power").gameObject);		
		m_arrItem.Add(itemControl.transform.FindChild("ItemMoney").gameObject);

		ArrayList arrSetItem = new ArrayList();

		for( int i = 0 ; i < m_arrItem.Count ; i++ )
		{
			int iCount = levelData.arrLvUpBonus[i];
			GameObject item = (GameObject)m_arrItem[i];
			item.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x" + iCount.ToString();
			// Zero or negative counts hide the slot and leave it out of the layout.
			if( 0 >= iCount )
			{
				GameManager.instance.SetView(item,false);
			}
			else
			{
				arrSetItem.Add(item);
			}
		}

		// Shown slots are spread by count, all at y -5: one is centered, two sit at -40 and 40,
		// three at -65, 0, 65, four at -80, -40, 40, 80, and five run from -130 to 130 in steps of
		// 65. Example: bonuses {0,2,0,1,3} keep ItemHealth, Power and ItemMoney, which go to -65,
		// 0 and 65. With no slots shown, no case matches and nothing moves.
		switch(arrSetItem.Count)
		{
		case 1:
		{
			GameObject one = (GameObject)arrSetItem[0];
			one.transform.localPosition = new Vector3(0,fY,0);
				
		}break;
		case 2:
		{
			for( int i = 0 ; i < arrSetItem.Count ; i++ )
			{
				GameObject one = (GameObject)arrSetItem[i];
				one.transform.localPosition = vPosBuyTwo[i];
				
			}
		}break;
		case 3:
		{
			for( int i = 0 ; i < arrSetItem.Count ; i++ )
			{
				GameObject one = (GameObject)arrSetItem[i];
				one.transform.localPosition = vPosThree[i];
				
			}
		}break;
		case 4:
		{
			for( int i = 0 ; i < arrSetItem.Count ; i++ )
			{
				GameObject one = (GameObject)arrSetItem[i];
				one.transform.localPosition = vPosFour[i];
				
			}
		}break;
			case 5:
			{
				for( int i = 0 ; i < arrSetItem.Count ; i++ )
				{
					GameObject one = (GameObject)arrSetItem[i];
					one.transform.localPosition = vPosFive[i];			
				}
			}break;
		}
	}

	void OnUpdateScreen(float fValue)
	{
		Color color = Color.black;
		// fValue arrives on a 0 to 255 scale; dividing by 255 maps it to alpha 0 to 1, so 127.5
		// gives half opacity.
		color.a = fValue/255f;
		m_sBack.SetColor(color);
	}

	void Exit()
	{
		PopUpManager.instance.DeletePopUP(gameObject);
		GameObject.Destroy(gameObject);
	}

	void UpdateInputCheck()
	{
		// Every BTN-tagged object in the scene is reset to normal size each frame, so only the one
		// under the current touch stays enlarged.
		GameObject[] arrBTN = GameObject.FindGameObjectsWithTag("BTN");
		foreach(GameObject o in arrBTN)
		{
			o.transform.localScale = Vector3.one;	
		}
		
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);							
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);

				RaycastHit hit;
				if( Physics.Raycast(ray,out hit) )
				{	
					if( hit.collider.CompareTag("BTN") )
					{
						hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE,GameData.BTN_PRESSSIZE,1);
					}
				}
		}
	}
 
	void Update()
	{
		UpdateInputCheck();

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
					if("OK" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						Exit();
					}
					if("Go" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						GameManager.instance.NextScene("Upgrade");
					}
				}
			}
		}
	}
}
