/*
 * Offers a restart for 3 cash after a failed run. Start shows the price, shows the txtSub text
 * when cash is short and increments GameManager.FailedCount each time the popup starts. If
 * BtnRestart is tapped with too little cash, it starts a platform purchase and sets m_bPurchase,
 * after which UpdatePurchase hides txtSub every frame once cash reaches 3. With enough cash it
 * spends 3, closes itself and the object stored by SetBack, and sends "Revival" to the object
 * stored by SetControl.
 */
using UnityEngine;

public class RevivalScript : MonoBehaviour
{
    private Camera      m_cCamera   = null;

    private GameObject  m_oBack     = null;
    
    private GameObject  m_oControl  = null;

    /// <summary>
    /// Set once a purchase starts and never cleared, so UpdatePurchase runs on every later frame.
    /// </summary>
    private bool        m_bPurchase = false;

   private void Start()
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();

         GameManager.instance.SetView(transform.FindChild("txtSub").gameObject,false);

         // The price 3 appears as a literal here and again in the checks and the deduction below,
         // so every one of them must change together.
         transform.FindChild("txtCash").GetComponent<TextMesh>().text = 3.ToString();
         if (3 > GameManager.instance.Cash)
         {
             GameManager.instance.SetView(transform.FindChild("txtSub").gameObject,true);
         }

         // Counted on each opening, whether the player later revives or quits.
         GameManager.instance.FailedCount++;
    }
     private void Pause()
    {
        enabled = false;
    }
    private void Resume()
    {
        enabled = true;
    }
   private void SetBack(GameObject oBack)
    {
        m_oBack = oBack;
    }
   private void SetControl(GameObject oControl)
    {
        m_oControl = oControl;
    }
   private void UpdateInputCheck()
    {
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
    private void
    UpdatePurchase()
    {
         // This only hides the notice: the popup stays open, and the player must tap Restart again
         // to spend the new cash.
         if (3 <= GameManager.instance.Cash)
         {
            GameManager.instance.SetView(transform.FindChild("txtSub").gameObject,false);
         }
    }
    private void Update()
    {
        UpdateInputCheck();

        if (m_bPurchase)
        {
           UpdatePurchase(); 
        }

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

                    if ("BtnRestart" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        // Example: with cash 2, the purchase of ITEM_CASH0 starts; with cash 5, 2
                        // is left and the player revives.
                        if (3 > GameManager.instance.Cash)
                        {
                            m_bPurchase = true;
                            PlatformManager.instance.Purchase(PlatformManager.instance.ITEM_CASH0);
                        }
                        else
                        {                            
                            GameManager.instance.Cash -= 3;
                            
                            PopUpManager.instance.DeletePopUP(gameObject);
                            Destroy(gameObject);

                            // The backdrop destroyed here and the target of the message below are
                            // the objects stored by SetBack and SetControl.
                            Destroy(m_oBack);

                            // SendMessage looks for a method named Revival on the control object's
                            // components, and nothing comes back here.
                            m_oControl.SendMessage("Revival");
                        }

                    }

                    if ("BtnQuit" == sName)
                    {                        
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        // Opens the leave confirmation over this popup without closing it.
                        PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.LEAVEMISSION);
                    }

                }
            }
        }

    }

}
