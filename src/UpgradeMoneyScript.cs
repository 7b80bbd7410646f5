/*
 * Builds a shop list of five cash rows and five money rows under ControlCash and ControlMoney at
 * Awake, filling each row from GameData's tables, then turns taps into purchase calls. SetObject
 * names the copies Cash0 to Cash4 and Money0 to Money4, and Update matches on those same names
 * after a raycast hit, so the two must stay in step. PlatformManager's CanSale flag picks between
 * the sale layout and the plain layout. Pause and Resume toggle enabled, which stops or restarts
 * touch polling in Update.
 */
using UnityEngine;

public class UpgradeMoneyScript : MonoBehaviour
{
	/// <summary>
	/// Vertical spacing in local units between stacked rows; row i sits at -(4-i)*HEIGHT, so row 0
	/// is at -320 and row 4 at 0.
	/// </summary>
	private const float HEIGHT = 80;

	public GameObject ITEMCASH;
	public GameObject ITEMONEY;

	/// <summary>
	/// Sale line widths per row: column 0 is for cash rows and column 1 for money rows, with five
	/// rows for the five items.
	/// </summary>
	private float[,] m_arrLineWidth =
	{
		{62.0f,100.0f},
		{62.0f,100.0f},
		{45.0f,80.0f},
		{45.0f,80.0f},
		{35.0f,70.0f}
	};

	void Awake()
	{
		SetObject();
	}

	/// <summary>
	/// Re-enabling lets Update poll touches again; both Resume and Pause also call
	/// Resources.UnloadUnusedAssets.
	/// </summary>
	void Resume()
	{
		enabled = true;

		Resources.UnloadUnusedAssets();
	}
	
	void Pause()
	{
		enabled = false;

		Resources.UnloadUnusedAssets();
	}

	void SetObject()
	{
		GameObject Cash = transform.FindChild("ControlCash").gameObject;
		GameObject Money = transform.FindChild("ControlMoney").gameObject;

		// Y pixel offsets into the NormalSale sprite, one per row index, with x fixed at 267.
		int[] yValue = { 49, 94, 145, 197, 49 };

		

		for( int i = 0; i < 5; ++i)
		{
			GameObject CashItem = (GameObject)Instantiate(ITEMCASH);
			CashItem.transform.parent = Cash.transform;
			CashItem.transform.localPosition = new Vector3(0, -(4-i) * HEIGHT, 0);
			CashItem.name = "Cash" + i.ToString();

			// Column 0 of each GameData row is cast to int for the count, and column 1 is the
			// price shown with a trailing dollar sign.
			int cashCount = (int)GameData.m_arrCash[i,0];
			int cashSaleCount = (int)GameData.m_arrSaleCash[i,0];
			float cash = GameData.m_arrCash[i,1];

			CashItem.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x" + GameManager.instance.CommaCount(cashCount);
			CashItem.transform.FindChild("txtSaleCount").GetComponent<TextMesh>().text = "x" + GameManager.instance.CommaCount(cashSaleCount);
			CashItem.transform.FindChild("txtCash").GetComponent<TextMesh>().text = cash.ToString() + "$";

			// The Sale object starts off for every row and is switched back on only for row 0 when
			// CanSale is true.
			GameManager.instance.SetView(CashItem.transform.FindChild("Sale").gameObject , false);

			if(PlatformManager.instance.CanSale)
			{
				// In the sale layout the regular count is drawn at 20% alpha, and the sale line
				// width comes from column 0 of m_arrLineWidth.
				GameManager.instance.SetColor(CashItem.transform.FindChild("txtCount").gameObject, new Color(1,1,1, 0.2f));

				GameManager.instance.SetView(CashItem.transform.FindChild("NormalSale").gameObject , false);
					
				CashItem.transform.FindChild("SaleLine").GetComponent<Sprite>().width = m_arrLineWidth[i,0];

				if( 0 == i)
				{
					GameManager.instance.SetView(CashItem.transform.FindChild("Sale").gameObject, true);
				}
			}
			else
			{
				//세일상품이 없을 경우 상품이름 위치를 밑으로 조정함.
				Vector3 vPos = CashItem.transform.FindChild("txtCount").transform.localPosition;

				vPos.y = -0.5f;

				CashItem.transform.FindChild("txtCount").transform.localPosition = vPos;
	
				//세일 라인, Count 수량을 보여주지 않도록 처리.
				GameManager.instance.SetView(CashItem.transform.FindChild("SaleLine").gameObject, false);
				GameManager.instance.SetView(CashItem.transform.FindChild("txtSaleCount").gameObject, false);
	

				// In the plain layout the NormalSale frame is picked per row from yValue; for row
				// 4 it is then switched off just below.
				CashItem.transform.FindChild("NormalSale").GetComponent<Sprite>().SetLowerLeftPixel(267, yValue[i]);

				//마지막 아이템은 Sale 을 Disable
				if(4 == i)
				{
					GameManager.instance.SetView(CashItem.transform.FindChild("NormalSale").gameObject , false);
				}
			}

			// Money rows use the same positions and naming scheme as cash rows, but read the money
			// tables and column 1 of the line widths.
			GameObject MoneyItem = (GameObject)Instantiate(ITEMONEY);
			MoneyItem.transform.parent = Money.transform;
			MoneyItem.transform.localPosition = new Vector3(0, -(4-i) * HEIGHT, 0);
			MoneyItem.name = "Money" + i.ToString();

			int moneyCount = (int)GameData.m_arrMoney[i,0];
			int moneySaleCount = (int)GameData.m_arrSaleMoney[i,0];
			float money = GameData.m_arrMoney[i,1];

			MoneyItem.transform.FindChild("txtCount").GetComponent<TextMesh>().text = "x" + GameManager.instance.CommaCount(moneyCount);
			MoneyItem.transform.FindChild("txtSaleCount").GetComponent<TextMesh>().text = "x" + GameManager.instance.CommaCount(moneySaleCount);
			MoneyItem.transform.FindChild("txtCash").GetComponent<TextMesh>().text = money.ToString() + "$";

		

			GameManager.instance.SetView(MoneyItem.transform.FindChild("Sale").gameObject , false);
			
			if(PlatformManager.instance.CanSale)
			{
				GameManager.instance.SetColor(MoneyItem.transform.FindChild("txtCount").gameObject, new Color(1,1,1, 0.2f));

				GameManager.instance.SetView(MoneyItem.transform.FindChild("NormalSale").gameObject , false);

				MoneyItem.transform.FindChild("SaleLine").GetComponent<Sprite>().width =  m_arrLineWidth[i,1];
					
				MoneyItem.transform.FindChild("NormalSale").GetComponent<Sprite>().SetLowerLeftPixel(267, yValue[i]);
				
				if( 0 == i)
				{

					GameManager.instance.SetView(MoneyItem.transform.FindChild("Sale").gameObject, true);
				}
			}
			else
			{
				//세일상품이 없을 경우 상품이름 위치를 밑으로 조정함.
				Vector3 vPos = MoneyItem.transform.FindChild("txtCount").transform.localPosition;
				
				vPos.y = -0.5f;
				
				MoneyItem.transform.FindChild("txtCount").transform.localPosition = vPos;

				GameManager.instance.SetView(MoneyItem.transform.FindChild("SaleLine").gameObject , false);
				GameManager.instance.SetView(MoneyItem.transform.FindChild("txtSaleCount").gameObject, false);
				

				MoneyItem.transform.FindChild("NormalSale").GetComponent<Sprite>().SetLowerLeftPixel(267, yValue[i]);

				// As with cash, row 4 switches NormalSale off after its frame has been set.
				if(4 == i)
				{
					GameManager.instance.SetView(MoneyItem.transform.FindChild("NormalSale").gameObject , false);
				}
			}

		}
	
	}

	void Update()
	{
		
		// Only the first touch is read, and only in its Ended phase, so a tap acts on release.
		if( 0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);

			if( TouchPhase.Ended == touch.phase)
			{
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(touch.position);

				// The button sound plays on every release, whether or not the ray hits anything.
				SoundManager.instance.Play(eSOUNDINDEX.BUTTON ,false) ;

				// No hit, or a hit on any collider with another name, does nothing beyond the
				// sound.
				if( Physics.Raycast( ray , out hit ) )
				{
					// Names map in reverse: row i buys ITEM_CASH(4-i), so Cash0, the row at y
					// -320, buys ITEM_CASH4.
					if("Cash0" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH4);
					}
					else if( "Cash1" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH3);
					}
					else if( "Cash2" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH2);
					}
					else if( "Cash3" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH1);
					}
					else if( "Cash4" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH0);
					}
					else if( "Money0" == hit.collider.gameObject.name)
					{
						// Money rows follow the same reverse order, with Money i buying
						// ITEM_MONEY(4-i).
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY4);
					}
					else if( "Money1" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY3);
					}
					else if( "Money2" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY2);
					}
					else if( "Money3" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY1);
					}
					else if( "Money4" == hit.collider.gameObject.name)
					{
						PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY0);
					}
				}
			}
		}
	}
}
