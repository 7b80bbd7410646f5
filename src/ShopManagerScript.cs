/*
 * Runs the shop scene and its top bar. Start clears pop-ups, plays lobby music, caches the top-bar
 * texts and builds the tab panel for the category held in the static m_eCategory. A coroutine
 * copies cash, coin, life and life-timer values from GameManager into those texts every frame.
 * Update reads the first touch, scales pressed buttons and, when the touch ends, acts on the hit
 * object's name: it changes scene, swaps tabs through ChangeControl or opens a purchase pop-up.
 * Pause and Resume switch this component off and on and forward the same message to the live tab
 * panel.
 */
using UnityEngine;
using System.Collections;

public class ShopManagerScript : MonoBehaviour {


    /// <summary>
    /// Static, so the value outlives a scene reload: Start passes it to ChangeControl, and the shop
    /// opens on whatever tab was stored here last.
    /// </summary>
    public static SHOPCATEGORY m_eCategory = SHOPCATEGORY.MONEY;


#region Variable

    private TextMesh m_tCash;
    private TextMesh m_tMoney;
    private TextMesh m_tLife;
    private TextMesh m_tLifeTime;
    /// <summary>
    /// Panel instantiated for the current tab. Each ChangeControl call replaces it, and it receives
    /// the forwarded Pause and Resume messages.
    /// </summary>
    private GameObject m_oControl;

    public GameObject CONTROLMONEY;
    public GameObject CONTROLITEM;
    public GameObject CONTROLEXTRA;

    private GameObject m_oBank;
    private GameObject m_oItem;
    private GameObject m_oExtra;

    /// <summary>
    /// Both colours share one RGB value; only the alpha differs, 1 for the active tab header and
    /// 0.5 for the inactive ones.
    /// </summary>
    private Color COLOR_SELECT = new Color(0.23529412f, 0.8235294f, 0.78431374f, 1.0f);
    private Color COLOR_UNSELECT = new Color(0.23529412f, 0.8235294f, 0.78431374f, 0.5f);

#endregion

#region Initialize

    private void Start()
    {
        // Removes any pop-ups still open before this object is handed to the pop-up manager as its
        // base control.
        PopUpManager.instance.DeleteAll();
        PopUpManager.instance.SetBaseControl(this.gameObject);
        SoundManager.instance.PlayLobby();

        //UI
        GameObject oUpBar = this.transform.FindChild("Upbar").gameObject;

        GameObject oBtnMoney = oUpBar.transform.FindChild("BtnMoney").gameObject;
        GameObject oBtnLevel = oUpBar.transform.FindChild("BtnLevel").gameObject;
        GameObject oBtnLife = oUpBar.transform.FindChild("BtnLife").gameObject;

        // These fields must be set before StartCoroutine, because ViewUi's first pass runs inside
        // that call and writes to them.
        m_tCash = oBtnMoney.transform.FindChild("txtCash").GetComponent<TextMesh>();
        m_tMoney = oBtnMoney.transform.FindChild("txtMoney").GetComponent<TextMesh>();
        m_tLife = oBtnLife.transform.FindChild("txTitle").GetComponent<TextMesh>();
        m_tLifeTime = oBtnLife.transform.FindChild("txtTime").GetComponent<TextMesh>();
        TextMesh tLevel = oBtnLevel.transform.FindChild("txLevel").GetComponent<TextMesh>();
        // The level is written once here; ViewUi does not refresh it.
        tLevel.text = "LV. " + GameManager.instance.Level;

        // The headers must be found before ChangeControl, which calls Select and UnSelect on all
        // three.
        m_oBank = oUpBar.transform.FindChild("Bank").gameObject;
        m_oItem = oUpBar.transform.FindChild("Item").gameObject;
        m_oExtra = oUpBar.transform.FindChild("Extra").gameObject;
        
        //CORUTINE
        StartCoroutine(ViewUi());

        
        // After BtnMoney reloads the scene, for example, the field is MONEY, so CONTROLMONEY is
        // instantiated and Bank is highlighted.
        ChangeControl(m_eCategory);

        // The bonus pop-up opens only while no first purchase is recorded and the event flag is
        // still false; setting the flag right after keeps later Start calls from showing it again.
        if (PlatformManager.instance.FirstPurchase == false)
        {
            if (GameManager.instance.OnFirstPurchaseEvent == false)
            {
                PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.FIRSTPURCHASEBONUS);
                GameManager.instance.OnFirstPurchaseEvent = true;
            }
        }
    }



    #endregion



#region Control

    void Resume()
    {
        this.enabled = true;
        m_oControl.SendMessage("Resume");
        Resources.UnloadUnusedAssets();
    }

    
    /// <summary>
    /// Disabling stops Update and so all touch handling here, but the ViewUi coroutine keeps
    /// running, so the top bar stays current while paused.
    /// </summary>
    void Pause()
    {
        this.enabled = false;
        m_oControl.SendMessage("Pause");
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Active look for a tab header: full scale and opaque colour, applied through
    /// GameManager.SetColor and to the Sprite on its Back child.
    /// </summary>
    void Select(GameObject oSelect)
    {
        oSelect.transform.localScale = Vector3.one;
        GameManager.instance.SetColor(oSelect, COLOR_SELECT);
        oSelect.transform.FindChild("Back").GetComponent<Sprite>().SetColor(COLOR_SELECT);
    }

    
    /// <summary>
    /// Inactive look: the header shrinks to 85 percent and is drawn at half alpha.
    /// </summary>
    void UnSelect(GameObject oSelect)
    {
        oSelect.transform.localScale = Vector3.one * 0.85f;
        GameManager.instance.SetColor(oSelect, COLOR_UNSELECT);
        oSelect.transform.FindChild("Back").GetComponent<Sprite>().SetColor(COLOR_UNSELECT);
    }


    /// <summary>
    /// The old panel is destroyed and the matching prefab instantiated, and exactly one header is
    /// highlighted. For ITEM, CONTROLITEM is created, Bank and Extra are dimmed and Item is
    /// highlighted.
    /// </summary>
    void ChangeControl(SHOPCATEGORY eChagnge)
    {
        if (m_oControl)
        {
            // Destroy takes effect at the end of the frame, so the old and new panels both exist
            // for the rest of this frame.
            Destroy(m_oControl);
        }

        m_eCategory = eChagnge;

        switch (m_eCategory)
        {
            case SHOPCATEGORY.MONEY:
                m_oControl = (GameObject)Instantiate(CONTROLMONEY);
                Select(m_oBank);
                UnSelect(m_oItem);
                UnSelect(m_oExtra);
                break;
            case SHOPCATEGORY.EXTRA:
                m_oControl = (GameObject)Instantiate(CONTROLEXTRA);
                UnSelect(m_oBank);
                UnSelect(m_oItem);
                Select(m_oExtra);
                break;
            case SHOPCATEGORY.ITEM:
                m_oControl = (GameObject)Instantiate(CONTROLITEM);
                UnSelect(m_oBank);
                Select(m_oItem);
                UnSelect(m_oExtra);
                break;
        }

        m_oControl.transform.parent = transform;
    }
    #endregion




    #region ViewUi
    /// <summary>
    /// Polls GameManager once per frame, at the end of the frame, so values changed anywhere show
    /// by the next frame. The loop ends only when this object is destroyed.
    /// </summary>
    IEnumerator ViewUi()
    {
        while (true)
        {
            m_tCash.text = GameManager.instance.Cash.ToString();
            m_tMoney.text = GameManager.instance.Coin.ToString();

            m_tLife.text = GameManager.instance.Life.ToString();
            m_tLifeTime.text = GameManager.instance.ViewLifeTime.ToString();
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Every frame, all BTN-tagged objects are reset to normal scale. Then the BTN-tagged object
    /// under the first touch is set to GameData.BTN_PRESSSIZE, so it stays resized only while a
    /// finger is on it. This runs in every touch phase, not only on release.
    /// </summary>
    void UpdateInputCheck()
    {
        GameObject[] goArrBtn = GameObject.FindGameObjectsWithTag("BTN");

        foreach (GameObject goBtn in goArrBtn)
        {
            goBtn.transform.localScale = Vector3.one;
        }

        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos pos = iPhoneToMouse.GetTouch(0);
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(pos.position);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.CompareTag("BTN"))
                {
                    hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1);
                }
            }
        }
    }
    #endregion



    /// <summary>
    /// A tap counts only when the first touch reaches TouchPhase.Ended over a collider, and the
    /// collider's object name chooses the action. Every name except the numbered pack entries must
    /// match exactly.
    /// </summary>
    private void Update()
    {
        UpdateInputCheck();

        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos pos = iPhoneToMouse.GetTouch(0);

            if (pos.phase == TouchPhase.Ended)
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(pos.position);

                if (Physics.Raycast(ray, out hit))
                {
                    string strHitName = hit.collider.gameObject.name;
                    if ("BtnBack" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        GameManager.instance.NextScene("Lobby");
                        return;
                    }
                    else if ("BtnMoney" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        // The static category is set after the reload request, and the new scene's
                        // Start reads it, so the reload opens on the money tab.
                        GameManager.instance.NextScene("Shop");
                        m_eCategory = SHOPCATEGORY.MONEY;
                    }
                    else if ("BtnShop" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        GameManager.instance.NextScene("Shop");
                        m_eCategory = SHOPCATEGORY.MONEY;
                    }
                    else if ("BtnLife" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        // A refill pop-up is offered only while lives are below GameData.MAXLIFE;
                        // at full lives the tap just plays the sound.
                        if (GameManager.instance.Life < GameData.MAXLIFE)
                        {
                            PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
                        }
                        return;
                    }
                    else if ("BtnWeapon" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        GameManager.instance.NextScene("Upgrade");
                        return;
                    }
                    else if ("Bank" == strHitName)
                    {
                        // Tab switches rebuild the panel in place, with no scene load.
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        ChangeControl(SHOPCATEGORY.MONEY);
                        return;
                    }
                    else if ("Item" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        ChangeControl(SHOPCATEGORY.ITEM);
                        return;
                    }
                    else if ("BtnFreeGp" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        PlatformManager.instance.ShowOffer();
                        return;
                    }
                    else if ("Extra" == strHitName)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        ChangeControl(SHOPCATEGORY.EXTRA);
                        return;
                    }
                    else if (strHitName.Contains("Item"))
                    {
                        // This test must stay after the exact "Item" check, or the Item tab header
                        // would be caught here. Names such as Item0 to Item7, which
                        // UpgradeItemScript gives its pack entries, open a buy pop-up for that
                        // index. For "Item5", Contains fails for 0 to 4 and matches at i = 5. A
                        // name such as ItemBomb, with no digit 0 to 7, only plays the sound.
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        for (int i = 0; i < 8; i++)
                        {
                            if (hit.collider.name.Contains(i.ToString()))
                            {
                                GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                                goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.SHOPITEM);
                                goPopUp.SendMessage("SetShopSelectItem", i);
                                return;
                            }
                        }
                    }
                    else if ("ReloadFree" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        // A buy pop-up for this item opens only while its GameManager flag is
                        // false, so a tap on an owned item just plays the sound; IronBullet and
                        // InfinityBullet follow the same rule.
                        if (GameManager.instance.ItemReloadFree == false)
                        {
                            GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                            goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                            goPopUp.SendMessage("SetItem", ITEM.RELOADFREE);
                        }
                    }
                    else if ("IronBullet" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        if (GameManager.instance.ItemIronBullet == false)
                        {
                            GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                            goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                            goPopUp.SendMessage("SetItem", ITEM.IRONBULLET);
                        }
                    }
                    else if ("InfinityBullet" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);
                        if (GameManager.instance.ItemInfinityBullet == false)
                        {
                            GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                            goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                            goPopUp.SendMessage("SetItem", ITEM.INFINITYBULLET);
                        }
                    }
                    else if ("Power" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        // Power, Speed, Money and Exp have no ownership check, so their pop-up
                        // opens on every tap.
                        GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                        goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                        goPopUp.SendMessage("SetItem", ITEM.POWERUP);
                    }
                    else if ("Speed" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                        goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                        goPopUp.SendMessage("SetItem", ITEM.SPEEDUP);
                    }
                    else if ("Money" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                        goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                        goPopUp.SendMessage("SetItem", ITEM.DOUBLECASH);
                    }
                    else if ("Exp" == hit.collider.gameObject.name)
                    {
                        SoundManager.instance.Play(eSOUNDINDEX.BUTTON, false);

                        GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.BUYITEM);
                        goPopUp.SendMessage("SetCategory", BuyScript.PURCHASECATEGORY.ITEM);
                        goPopUp.SendMessage("SetItem", ITEM.DOUBLEEXP);
                    }


                }
            }
        }
    }


}
