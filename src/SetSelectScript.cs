/*
 * Shows a stage-set picker with three mode tabs and a five-column grid of 20 set tiles. Start
 * caches the camera, backdrop, Control container and tabs, fades the backdrop in over 0.3 seconds
 * and builds the grid for GameManager.Mode through ChangeControl. ChangeControl clears the old
 * tiles, stores the mode, highlights the matching tab and calls one of three builders. Each
 * builder unlocks the first N tiles, where N is that mode's completed count. Update handles touch
 * releases: Close exits, the Normal tab rebuilds the grid, the other tabs show a notice, and an
 * unlocked normal tile sets SelectLevel after a gun purchase check.
 */
using UnityEngine;
using System.Collections;

public class SetSelectScript : MonoBehaviour 
{
    /// <summary>
    /// Prefab cloned once per tile; the builders expect it to have Back, Lock and txtSet children.
    /// </summary>
    public GameObject   SET;

    /// <summary>
    /// Row spacing: each row sits 70 units below the one before it.
    /// </summary>
    private const float HEIGHT      = 70.0f;
    /// <summary>
    /// Local x of the first column.
    /// </summary>
    private const float FIRSTWIDHTH = -280.0f;
    /// <summary>
    /// Column spacing; with five columns, x takes the values -280, -145, -10, 125 and 260.
    /// </summary>
    private const float WIDHTH      = 135.0f;    
    /// <summary>
    /// Tiles per row: index i goes to column i % 5 and row i / 5.
    /// </summary>
    private const int   MAX_WIDTH   = 5;

    private Camera  m_cCamera   = null;

    private Sprite  m_sBack     = null;
    
    private GameObject m_oControl = null;
    
    /// <summary>
    /// Tab objects; Update matches taps against their names Normal, Special and Infinity.
    /// </summary>
    private GameObject m_oNormal     = null;
    private GameObject m_oSpecial    = null;
    private GameObject m_oInfinity   = null;
    
    private Color COLOR_SELECT = new Color(60.0f/255.0f,210.0f/255.0f,200.0f/255.0f);
    private Color COLOR_UNSELECT = new Color(60.0f/255.0f,210.0f/255.0f,200.0f/255.0f,0.5f);
 
      private void Start()
    {
         m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();


        m_sBack = transform.FindChild("Back").GetComponent<Sprite>();

        m_oControl = transform.FindChild("Control").gameObject;

        m_oNormal = transform.FindChild("Normal").gameObject;
        m_oSpecial = transform.FindChild("Special").gameObject;
        m_oInfinity = transform.FindChild("Infinity").gameObject;

        Color Color = Color.black;       
        Color.a = 0;       
        m_sBack.SetColor(Color);        
        Hashtable Table = new Hashtable();        
        // Unlike the other popups, the timing and range are literals here: 0 to 255 over 0.3
        // seconds, matching the divide by 255 in OnUpdateScreen.
        Table["time"] = 0.3f;
        Table["easetype"] = iTween.EaseType.easeInQuart;
        Table["from"] = 0f;
        Table["to"] = 255f;        
        Table["onupdate"] ="OnUpdateScreen";
        Table["onupdatetarget"] = gameObject;
        iTween.ValueTo(gameObject,Table);

        // The first grid is built through ChangeControl, so it also gets its tab highlight and the
        // mode write.
        ChangeControl(GameManager.instance.Mode);
        
    }
    
   private void Select(GameObject oSelect)
   {
        // The selected tab is drawn in full white, while UnSelect gives the others
        // half-transparent grey.
        GameManager.instance.SetColor(oSelect,Color.white);
   }
    
   private void UnSelect(GameObject oSelect)
   {
        Color Color = Color.grey;
        Color.a = 0.5f;
        GameManager.instance.SetColor(oSelect,Color);
   }

    private void ChangeControl(SETMODE eMode)
    {
        //오브젝트 세팅
        for (int i = 0; i < m_oControl.transform.childCount; ++i)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop and indexing by i reaches every old tile.
            Destroy(m_oControl.transform.GetChild(i).gameObject);
        }

        // The mode is stored before the switch, which reads it back; a mode matching no case
        // leaves the grid empty.
        GameManager.instance.Mode = eMode;

        //초기화
        switch(GameManager.instance.Mode)
        {
        case SETMODE.NORMAL:
            Select(m_oNormal);
            UnSelect(m_oSpecial);
            UnSelect(m_oInfinity);
            CreatNormalSet();
            break;
            
        case SETMODE.SPECIAL:
            UnSelect(m_oNormal);
            Select(m_oSpecial);
            UnSelect(m_oInfinity);
            CreateSpecialSet();
            break;

        case SETMODE.INFINITY:
            UnSelect(m_oNormal);
            UnSelect(m_oSpecial);
            Select(m_oInfinity);
            CreateInfinitySet();
            break;

        default:
            break;
        }
    }

    private void CreatNormalSet()
    {
            int iCompleteLevel = GameManager.instance.CompleteLevel;

            // There are always 20 tiles, four rows of five, whatever the completed count.
            int iMAXSET =  20;

            for (int i = 0; iMAXSET > i; ++i)
            {
                 GameObject oSet = (GameObject)Instantiate(SET);

                 // The name carries the 1-based set number, and Update identifies taps by
                 // comparing against this exact string.
                 oSet.name = "NORMALSET" + (i + 1).ToString();

                 // Parenting under Control lets ChangeControl find and remove these tiles on the
                 // next rebuild.
                 oSet.transform.parent = m_oControl.transform;

                string strViewSet = string.Empty;
                int iIndex = i % MAX_WIDTH;
                 int iFloor = i /  MAX_WIDTH;
                 // Example: i = 7 gives column 2 and row 1, so x = 2 * 135 - 280 = -10 and y =
                 // -70.
                 oSet.transform.localPosition = new Vector3(iIndex * WIDHTH + FIRSTWIDHTH, HEIGHT * -iFloor, 0);

                 // Only tiles below the completed count lose their lock and get a label. For
                 // example, a CompleteLevel of 3 unlocks SET 1 to SET 3, and the rest keep Lock
                 // and an empty label.
                 if (iCompleteLevel > i)
                 {
                     GameManager.instance.SetView(oSet.transform.FindChild("Lock").gameObject,false);

                     strViewSet = "SET " + (i + 1).ToString();
                 }

                 oSet.transform.FindChild("txtSet").GetComponent<TextMesh>().text = strViewSet;
            }
    }
    private void CreateSpecialSet()
    {
            int iCompleteLevel = GameManager.instance.CompleteSpecialLevel;

            int iMAXSET =  20;

            for (int i = 0; iMAXSET > i; ++i)
            {
                 GameObject oSet = (GameObject)Instantiate(SET);
                 
                // The layout matches the normal grid, but the tile back shows a different area of
                // the sprite sheet.
                oSet.transform.FindChild("Back").GetComponent<Sprite>().SetLowerLeftPixel(new Vector2(98.0f,130f));

                 oSet.name = "SPECIALSET" + (i + 1).ToString();

                 oSet.transform.parent = m_oControl.transform;

                string strViewSet = string.Empty;
                int iIndex = i % MAX_WIDTH;
                 int iFloor = i /  MAX_WIDTH;
                 oSet.transform.localPosition = new Vector3(iIndex * WIDHTH + FIRSTWIDHTH, HEIGHT * -iFloor, 0);

                 if (iCompleteLevel > i)
                 {
                     GameManager.instance.SetView(oSet.transform.FindChild("Lock").gameObject,false);

                     strViewSet = "SET " + (i + 1).ToString();
                 }

                 oSet.transform.FindChild("txtSet").GetComponent<TextMesh>().text = strViewSet;
            }
    }

    private void CreateInfinitySet()
    {
            // Same pattern as the special grid, but with another sprite-sheet area and the unlock
            // count taken from CompleteInfinityLevel.
            int iCompleteLevel = GameManager.instance.CompleteInfinityLevel;

            int iMAXSET =  20;

            for (int i = 0; iMAXSET > i; ++i)
            {
                 GameObject oSet = (GameObject)Instantiate(SET);

                 oSet.transform.FindChild("Back").GetComponent<Sprite>().SetLowerLeftPixel(new Vector2(241.0f,130f));

                 oSet.name = "INFINITYSET" + (i + 1).ToString();

                 oSet.transform.parent = m_oControl.transform;

                string strViewSet = string.Empty;
                int iIndex = i % MAX_WIDTH;
                 int iFloor = i /  MAX_WIDTH;
                 oSet.transform.localPosition = new Vector3(iIndex * WIDHTH + FIRSTWIDHTH, HEIGHT * -iFloor, 0);

                 if (iCompleteLevel > i)
                 {
                     GameManager.instance.SetView(oSet.transform.FindChild("Lock").gameObject,false);

                     strViewSet = "SET " + (i + 1).ToString();
                 }

                 oSet.transform.FindChild("txtSet").GetComponent<TextMesh>().text = strViewSet;
            }

    }
    
   private void OnUpdateScreen(float fValue)
   {
        Color Color = Color.black;       
        Color.a = fValue / 255.0f;
        m_sBack.SetColor(Color);   
   }   
   private void Exit()
    {
        // Removes the popup from PopUpManager before destroying its GameObject; both Close and a
        // successful level pick end here.
        PopUpManager.instance.DeletePopUP(gameObject);
        Destroy(gameObject);
    }

    private bool CheckGunPurchase(int iLevel)
    {
        bool bPurchase = false;
        GunData gun = null;
        // Scans from the requested level up to 20 inclusive, and a single bought gun anywhere in
        // that range allows the level. Example: iLevel 3 passes if any gun from level 3 to level
        // 20 is purchased.
        for (int  i = iLevel; 20 >= i; ++i)
        {
            GunData gData = GameManager.instance.GetGunLevelData(i);
            if (gData.Purchase)
            {
                bPurchase = true;
            }
            // Keeps the requested level's gun so that a refusal notice can name it.
            if (i == iLevel)
            {
                gun = gData;
            }
        }
        if (!bPurchase)
        {
                    // A failed check shows that gun's display name and leaves the picker open.
                    PlatformManager.instance.Noti("Gun Purchase",gun.strViewName,"Ok",string.Empty);
            return false;
        }


        return true;
    }
    private void Update()
    {
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos touch1 = iPhoneToMouse.GetTouch(0);

            if (TouchPhase.Ended == touch1.phase)
            {
                RaycastHit hit;
                
                Vector3 pos = new Vector3(touch1.position.x, touch1.position.y, 0);
                
                Ray ray = m_cCamera.ScreenPointToRay(pos);              
                
                if (Physics.Raycast(ray, out hit))
                {
                    string sName = hit.collider.gameObject.name;

                    // The click sound plays for any collider hit, button or not, before the name
                    // is checked.
                    SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                    if ("Close" == sName)
                    {                    
                        Exit();
                        
                    }

                    if ("Normal" == sName)
                    {
                       ChangeControl(SETMODE.NORMAL);
                    }
                    if ("Special" == sName)
                    {
                        // Special and Infinity only show a notice, and returning here also skips
                        // UpdateInputCheck for this frame.
                        PlatformManager.instance.Noti("Update","Comming Soon","Ok",string.Empty);
                        return ;
                    }
                    if ("Infinity" == sName)
                    {
                        PlatformManager.instance.Noti("Update","Comming Soon","Ok",string.Empty);
                        return;
                    }


                    // Contains matches every normal tile, and the loop below finds the exact set
                    // number.
                    if (sName.Contains("NORMALSET"))
                     {
                        int iCHECK = GameManager.instance.CompleteLevel;

                        // Counts down from the completed level to 1, so a locked tile never
                        // matches and tapping it does nothing. For example, with CompleteLevel 5,
                        // a tap on NORMALSET7 finds no match.
                        for (int i = iCHECK; 0 < i; --i)
                        {
                            string strCheck = "NORMALSET" + i.ToString();
    
                            if (strCheck == sName)
                            {
                                // Stages 11 and above only show a notice even when unlocked;
                                // stages 1 to 10 set SelectLevel and close the picker once a gun
                                // of that level or later is bought.
                                if (11 <= i)
                                {
                                    PlatformManager.instance.Noti("Update","Comming Soon","Ok",string.Empty);
                                    return ;
                                }
                                else if (CheckGunPurchase(i))
                                {
                                    GameManager.instance.SelectLevel = i;  

                                    Exit();
                                }
                            }
                        }
                     }
                }
            }
        }

        // Press feedback runs after tap handling here, unlike the other popups, where it runs
        // first.
        UpdateInputCheck();
    }
    
   private void UpdateInputCheck()
    {
        // Resets every BTN-tagged object, then scales up only the one under the current touch.
        GameObject[] Btns = GameObject.FindGameObjectsWithTag("BTN");

        foreach (GameObject Btn in Btns)
        {
            Btn.transform.localScale = Vector3.one;
        }

        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos touch1 = iPhoneToMouse.GetTouch(0);

            RaycastHit hit;

            Vector3 pos = new Vector3(touch1.position.x, touch1.position.y, 0);

            Ray ray = m_cCamera.ScreenPointToRay(pos);

            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.CompareTag("BTN"))
                {
                    hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE,GameData.BTN_PRESSSIZE,1f);
                }
            }
        }
    }


}
