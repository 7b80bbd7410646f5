/*
 * Runs a confirmation popup for one purchase: a gun slot, upgrade, ammo or gun, an item slot or
 * item, an armor repair or upgrade, a gun repair, a shop bundle, or an out-of-coins notice.
 * Callers set the category and any gun, item or shop index through the Set methods before Start.
 * Start then prices the purchase in SetCoin, writes the title in SetTitle and tweens the
 * backdrop's alpha. Each frame Update highlights the touched button and handles a release on Buy
 * or Cancel. Buy either applies the purchase and deducts its price, sends the player to the shop,
 * or starts a platform coin purchase that UpdatePurchaseCheck watches.
 */
using UnityEngine;
using System.Collections;

public class BuyScript : MonoBehaviour {
    
    /// <summary>
    /// Picks both the price rule in SetCoin and the effect that Purchase applies.
    /// </summary>
    public enum PURCHASECATEGORY
    {
        GUNSLOT,
        GUNUPGRADE,
        GUNAMMO,
        GUNBUY,
        ITEMSLOT,
        ITEM,
        ARMORREPAIR,
        ARMORUPGRADE,
        OVERHEAT,
        NOTI_INGAMEBULLET,
        SHOPITEM,
    }
    
    /// <summary>
    /// Fixed cash prices for the two slot categories, assigned in SetCoin.
    /// </summary>
    private const int CASH_GUNSLOT = 3;
    private const int CASH_ITEMSLOT = 2;
    
    /// <summary>
    /// Cash prices for the three one-time items, assigned in SetItem.
    /// </summary>
    private const int PRICENORELOAD = 150;
    
    private const int IRONBULLET = 250;
    private const int INFINITYBULLET = 700;
    
    private const string NOTENOUGHT_COIN = "NOT ENOUGH COIN";
    private const string NOTENOUGHT_CASH = "NOT ENOUGH CASH";
    
    private const string PURCHASEGUNSLOT = "BUY GUNSLOT";
    private const string PURCHASEGUNUPGRADE = "GUN UPGRADE";
    private const string PURCHASEITEMSLOT = "BUY ITEMSLOT";
    private const string PURCHASEITEM = "BUY ITEM";
    private const string PURCHASEARMORREPAIR = "ARMOR REPAIR";
    private const string PURCHASEARMORUPGRADE = "ARMOR UPGRADE";
    private const string PURCHASEOVERHEAT = "GUN REPAIR";
    private const string PURCHASEGUNBUY = "PURCHASE GUN";
    
    private Camera m_cCamera;
    /// <summary>
    /// Holds the first enum value, GUNSLOT, unless SetCategory is called before Start.
    /// </summary>
    private PURCHASECATEGORY m_eCategory;
    
    /// <summary>
    /// The price in coins and in cash. Purchase subtracts both. For the coin notice, m_iCoin
    /// instead holds the coin balance recorded when the platform purchase starts.
    /// </summary>
    private int m_iCoin;
    private int m_iCash;
    
    private TextMesh m_tTitle;
    private TextMesh m_tCoin;
    
    private ITEM m_eItem;
    
    private Sprite m_sBack;

    private GunData m_gData;

    private int m_iShopSelectItem;

    /// <summary>
    /// Set when the notice popup starts a platform coin purchase; UpdatePurchaseCheck acts only
    /// while it is true.
    /// </summary>
    private bool m_bPurchase;
    
	void Start () 
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
        m_tTitle = transform.FindChild("txtTitle").GetComponent<TextMesh>();
        
        m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
        Color backColor = Color.black;
        // The backdrop starts fully transparent until the tween's first update sets its alpha.
        backColor.a = 0f;
        m_sBack.SetColor(backColor);
        
        Hashtable ht = new Hashtable();
        ht["time"] = GameData.POPUPVIEWTIME;
        ht["easetype"] = iTween.EaseType.easeInOutSine;
        ht["from"] = GameData.POPUPSTARTALPHA;
        ht["to"] =GameData.POPUPENDALPHA;
        ht["onupdate"] = "OnUpdateScreen";
        ht["onupdatetarget"] = gameObject;
        
        iTween.ValueTo(gameObject, ht);
        
        // SetCoin must run before SetTitle, because the title compares the prices that SetCoin
        // fills in.
        SetCoin();
        SetTitle();

        GameObject oPurchaseMoney = transform.FindChild("PurchaseMoney").gameObject;
        // The purchase-money block is hidden for every category except the coin notice. The notice
        // also hides both price displays and shows its own red title.
        GameManager.instance.SetView(oPurchaseMoney, false);
        if (m_eCategory == PURCHASECATEGORY.NOTI_INGAMEBULLET)
        {
            m_tTitle.text = NOTENOUGHT_COIN;
            GameObject cash = transform.FindChild("Cash").gameObject;
            GameObject money = transform.FindChild("Money").gameObject;
            GameManager.instance.SetView(cash, false);
            GameManager.instance.SetView(money, false);
            m_tTitle.renderer.material.color = new Color(0.85f, 0.2f, 0.2f);
            GameManager.instance.SetView(oPurchaseMoney, true);
        }
	}
    
    private void Pause()
    {
        // Turning the component off stops Update, so touches are ignored until it is enabled
        // again.
        enabled = false;
    }
    
    /// <summary>
    /// Called by iTween each frame with the tweened float; it is scaled to an alpha of 0 to 1.
    /// </summary>
    private void OnUpdateScreen(float fValue)
    {
        Color backColor = Color.black;
        backColor.a = fValue / 255f;
        m_sBack.SetColor(backColor); 
    }
    
    private void SetShopSelectItem(int iSelectItem)
    {
        m_iShopSelectItem = iSelectItem;
    }
    
    private void SetCategory(PURCHASECATEGORY eCategory)
    {
        m_eCategory = eCategory;
    }
    
    private void SetGunData(GunData gData)
    {
        m_gData = gData;
    }
    
    private void SetItem(ITEM eItem)
    {
        // The item price is set here rather than in SetCoin, which has no ITEM case, so SetItem
        // must be called before Start for the price to show. An item missing from this switch
        // keeps a cash price of zero.
        m_eItem = eItem;
        
        switch (m_eItem)
        {
            case ITEM.RELOADFREE:
                m_iCash = PRICENORELOAD;
            break;
            
            case ITEM.IRONBULLET:
                m_iCash = IRONBULLET;
            break;
            
            case ITEM.INFINITYBULLET:
                m_iCash = INFINITYBULLET;
            break;
            
            case ITEM.SPEEDUP:
                m_iCash = 5;
            break;
            
            case ITEM.POWERUP:
                m_iCash = 5;
            break;
            
            case ITEM.DOUBLECASH:
                m_iCash = 5;
            break;
            
            case ITEM.DOUBLEEXP:
                m_iCash = 5;
            break;
                
            case ITEM.GRENADE:
                m_iCash = 3;
            break;
            
            case ITEM.HP:
                m_iCash = 2;
            break;
        }
    }
    
    private void PurchaseItem()
    {
        switch (m_eItem)
        {
            case ITEM.RELOADFREE:
                // Reload-free, iron and infinity bullets are flags, so buying one again changes
                // nothing. The other items are counters that go up by one per purchase.
                GameManager.instance.ItemReloadFree = true;
            break;
            
            case ITEM.IRONBULLET:
                GameManager.instance.ItemIronBullet = true;
            break;
            
            case ITEM.INFINITYBULLET:
                GameManager.instance.ItemInfinityBullet = true;
            break;
            
            case ITEM.SPEEDUP:
                GameManager.instance.ItemSpeedUp ++;
            break;
            
            case ITEM.POWERUP:
                GameManager.instance.ItemPowerUp ++;
            break;
            
            case ITEM.DOUBLECASH:
                GameManager.instance.ItemDoubleCash ++;
            break;
            
            case ITEM.GRENADE:
                GameManager.instance.ItemBomb ++;
            break;
            
            case ITEM.DOUBLEEXP:
                GameManager.instance.ItemDoubleExp++;
            break;
            case ITEM.HP:
                GameManager.instance.ItemLife++;
            break;
        }
    }
    
    private void PurchaseGunSlot()
    {
        // Rebuilds the selection array with a second, zero-valued slot: {3} becomes {3, 0}, and an
        // empty array becomes {0}.
        int[] arrGun = GameManager.instance.SelectGun;
        int[] arrTmp = null;
        
        
        if (arrGun.Length == 0)
        {
            arrTmp = new int[1];
        }
        else
        {
            arrTmp = new int[]{arrGun[0], 0};
        }
        
        GameManager.instance.SelectGun = arrTmp;
    }
    
    private void PurchaseGunUpgrade()
    {
        // Raises the level by one but never past MaxLv: level 4 of 5 becomes 5, and level 5 of 5
        // stays at 5.
        m_gData.Lv ++;
        if (m_gData.MaxLv <= m_gData.Lv)
        {
            m_gData.Lv = m_gData.MaxLv;
        }
        
        m_gData.SetLevel();
        m_gData.SaveLevel();
    }
    
    private void PurchaseItemSlot()
    {
        GameManager.instance.ItemSlot ++;
    }
    
    private void PurcahseArmorRefair()
    {
        // A repair refills armor to its maximum; an upgrade raises the level and then refills the
        // armor too.
        GameManager.instance.Armor = GameManager.instance.ArmorMaxEnergy;
    }
    
    private void PurcahseArmorUpgrade()
    {
        GameManager.instance.ArmorLevel ++;
        PurcahseArmorRefair();
    }
    
    private void PurchaseOverHeat()
    {
        m_gData.OverHeat = 0f;
    }
    
    private void PurchaseGun()
    {
        // Marks the gun as owned before its level and ammo state are saved.
        m_gData.Purchase = true;
        m_gData.SetLevel();
        m_gData.SaveLevel();
        m_gData.SaveTotalBullet();
    }
    
    private void PurchaseShopItem()
    {
        // ArrItemCount rows are read as column 0 to bombs and column 1 to lives.
        int iBombCount = GameData.ArrItemCount[m_iShopSelectItem, 0];
        int iLifeCount = GameData.ArrItemCount[m_iShopSelectItem, 1];

        // The same index also picks the cash price from ArrItemCash in SetCoin, so the price and
        // the contents come from one row.
        GameManager.instance.ItemBomb += iBombCount;
        GameManager.instance.ItemLife += iLifeCount;
    }
    
    private void UpdateInputCheck()
    {
        // Every BTN-tagged object goes back to normal size each frame, so only the button under a
        // current touch stays enlarged.
        GameObject[] arrBtn = GameObject.FindGameObjectsWithTag("BTN");
        foreach (GameObject btn in arrBtn)
        {
            btn.transform.localScale = Vector3.one;
        }
        
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos ptTouch = iPhoneToMouse.GetTouch(0);
            RaycastHit hit;
            Ray ray = m_cCamera.ScreenPointToRay(ptTouch.position);
            // Only the nearest collider under the touch is tested, through this popup's own
            // camera.
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.CompareTag("BTN"))
                {
                    hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1f);
                }
            }
        }
    }
    
    private void SetTitle()
    {
        string strText = string.Empty;
        switch (m_eCategory)
        {
            case PURCHASECATEGORY.ITEM:
                strText = PURCHASEITEM;
            break;
            
            case PURCHASECATEGORY.GUNSLOT:
                strText = PURCHASEGUNSLOT;
            break;
            
            case PURCHASECATEGORY.GUNUPGRADE:
                strText = PURCHASEGUNUPGRADE;
            break;
            
            case PURCHASECATEGORY.ITEMSLOT:
                strText = PURCHASEITEMSLOT;
            break;
            
            case PURCHASECATEGORY.ARMORREPAIR:
                strText = PURCHASEARMORREPAIR;
            break;
            
            case PURCHASECATEGORY.ARMORUPGRADE:
                strText = PURCHASEARMORUPGRADE;
            break;
            
            case PURCHASECATEGORY.OVERHEAT:
                strText = PURCHASEOVERHEAT;
            break;
            
            case PURCHASECATEGORY.GUNBUY:
                strText = PURCHASEGUNBUY;
            break;

            case PURCHASECATEGORY.SHOPITEM:
                strText = PURCHASEITEM;
            break;
        }
        
        m_tTitle.text = strText;
        
        // The coin check runs last, so when both balances fall short the title reads NOT ENOUGH
        // COIN. GUNAMMO and the coin notice have no case above, so their title stays empty unless
        // a price check or Start replaces it.
        if (m_iCash > GameManager.instance.Cash)
        {
            m_tTitle.text = NOTENOUGHT_CASH;
        }
        
        if (m_iCoin > GameManager.instance.Coin)
        {
            m_tTitle.text = NOTENOUGHT_COIN;
        }
    }
    
    private void SetCoin()
    {
        GameObject oCash = transform.FindChild("Cash").gameObject;
        GameObject oMoney = transform.FindChild("Money").gameObject;
        
        switch (m_eCategory)
        {
            case PURCHASECATEGORY.GUNSLOT:
                m_iCash = CASH_GUNSLOT;
            break;
            
            case PURCHASECATEGORY.GUNUPGRADE:
                // Most categories set only one of the two prices; the other keeps its earlier
                // value.
                m_iCoin = m_gData.LevelGp;
            break;
            
            case PURCHASECATEGORY.ITEMSLOT:
                m_iCash = CASH_ITEMSLOT;
            break;
            
            case PURCHASECATEGORY.ARMORREPAIR:
                
                // Repair cost scales with missing armor: 30 of 100 armor with a full repair cost
                // of 200 gives (1 - 0.3) * 200 = 140 coins, truncated to an int.
                float fPercent = (float)GameManager.instance.Armor / (float)GameManager.instance.ArmorMaxEnergy;
                float fCoin = (1f - fPercent) * GameManager.instance.ArmorRepairCoin;
                m_iCoin = (int)fCoin;
            break;
            
            case PURCHASECATEGORY.ARMORUPGRADE:
                m_iCash = GameManager.instance.ArmorUpgradeCash;
            break;
            
            case PURCHASECATEGORY.OVERHEAT:
                // Without gun data the repair price stays at zero.
                if (m_gData != null)
                {
                    m_iCoin = m_gData.RefairGp;
                }
            break;
            
            case PURCHASECATEGORY.GUNBUY:
                
                // A gun is bought with coins when CanPurchaseLv holds, and with cash otherwise.
                if (m_gData.CanPurchaseLv)
                {
                    m_iCoin = m_gData.PurchaseGp;
                }
                else
                {
                    m_iCash = m_gData.PurchaseCash;
                }
            break;
            
            case PURCHASECATEGORY.GUNAMMO:
                m_iCoin = m_gData.PurchaseBullet;
            break;

            case PURCHASECATEGORY.SHOPITEM:
                m_iCash = GameData.ArrItemCash[m_iShopSelectItem];
            break;
        }
            
        // The display for the unused currency is hidden, and cash wins when both prices are set.
        // When both are zero, neither display is hidden or filled in.
        if (0 < m_iCash)
        {
            GameManager.instance.SetView(oMoney, false);
            oCash.transform.FindChild("txtCount").GetComponent<TextMesh>().text = m_iCash.ToString();
        }
        else if (0 < m_iCoin)
        {
            GameManager.instance.SetView(oCash, false);
            oMoney.transform.FindChild("txtCount").GetComponent<TextMesh>().text = m_iCoin.ToString();
        }

        // A price the player can't afford turns the title red, on top of the NOT ENOUGH text from
        // SetTitle.
        if (!CanPurchase())
        {
            m_tTitle.renderer.material.color = new Color(0.85f, 0.2f, 0.2f);
        }
    }
    
    private void Purchase()
    {
        // Both prices are deducted before the effect is applied; a price of zero leaves its
        // balance unchanged.
        GameManager.instance.Cash -= m_iCash;
        GameManager.instance.Coin -= m_iCoin;
        
        switch (m_eCategory)
        {
            case PURCHASECATEGORY.ITEM:
            	PurchaseItem();
            break;
            
            case PURCHASECATEGORY.GUNSLOT:
            	PurchaseGunSlot();
            break;
            
            case PURCHASECATEGORY.GUNUPGRADE:
                PurchaseGunUpgrade();
            break;
            
            case PURCHASECATEGORY.ITEMSLOT:
                PurchaseItemSlot();
            break;
            
            case PURCHASECATEGORY.ARMORREPAIR:
                PurcahseArmorRefair();
            break;
            
            case PURCHASECATEGORY.ARMORUPGRADE:
                PurcahseArmorUpgrade();
            break;
            
            case PURCHASECATEGORY.OVERHEAT:
                PurchaseOverHeat();
            break;
            
            case PURCHASECATEGORY.GUNBUY:
                PurchaseGun();
            break;

            case PURCHASECATEGORY.GUNAMMO:
                // Each ammo purchase adds one cartridge's worth of bullets.
                m_gData.TotalBullet += m_gData.Catridge;
            break;

            case PURCHASECATEGORY.SHOPITEM:
                PurchaseShopItem();
            break;
        }
    }
    
    /// <summary>
    /// True only when each balance covers its price, so a price of zero always passes.
    /// </summary>
    private bool CanPurchase()
    {
        if (GameManager.instance.Cash < m_iCash) return false;
        if (GameManager.instance.Coin < m_iCoin) return false;
        
        return true;
    }

    private void UpdatePurchaseCheck()
    {
        // After a store purchase starts, the popup closes once coins rise above m_iCoin, the coins
        // recorded when it started, which detects the platform purchase landing.
        if (m_bPurchase && GameManager.instance.Coin > m_iCoin)
        {
            // Destroy waits until the end of the frame, so the object is still valid when it is
            // passed to DeletePopUP.
            Destroy(gameObject);
            PopUpManager.instance.DeletePopUP(gameObject);
        }
    }
    
	void Update () 
    {
        // Highlighting runs every frame, while the button actions below fire only when a touch
        // ends.
        UpdateInputCheck();
        UpdatePurchaseCheck();
        
        
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos ptTouch = iPhoneToMouse.GetTouch(0);
            if (ptTouch.phase == TouchPhase.Ended)
            {
                RaycastHit hit;
                Ray ray = m_cCamera.ScreenPointToRay(ptTouch.position);
                if (Physics.Raycast(ray, out hit))
                {
                    string sName = hit.collider.gameObject.name;
                    
                    // Buttons are told apart by the name of the object the ray hits.
                    if ("BtnCancel" == sName)
                    {
                        SoundManager.instance.Play((int)SOUNDCLIP.BTN, false);
                        Destroy(gameObject);
                        PopUpManager.instance.DeletePopUP(gameObject);
                        return;
                    }
                    else if ("BtnBuy" == sName)
                    {
                        SoundManager.instance.Play((int)SOUNDCLIP.BTN, false);

                        if (m_eCategory == PURCHASECATEGORY.NOTI_INGAMEBULLET)
                        {
                            // The notice popup stays open. It records the current coins as a
                            // baseline and starts the platform coin purchase, and
                            // UpdatePurchaseCheck closes it once the coins rise.
                            m_bPurchase = true;
                            m_iCoin = GameManager.instance.Coin;
                            PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_MONEY0);
                        }
                        else if (!CanPurchase())
                        {
                            // When the player can't pay, the popup closes and the shop scene opens
                            // on its money page instead of buying.
                            Destroy(gameObject);
                            PopUpManager.instance.DeletePopUP(gameObject);
                            GameManager.instance.NextScene("Shop");
                            ShopManagerScript.m_eCategory = SHOPCATEGORY.MONEY;
                        }
                        else
                        {
                            // The button sound plays a second time here, after the purchase is
                            // applied.
                            Purchase();
                            SoundManager.instance.Play((int)SOUNDCLIP.BTN, false);
                            
                            Destroy(gameObject);
                            PopUpManager.instance.DeletePopUP(gameObject);
                        }
                    }
                }
            }
        }
	}
}
