/*
 * Shows a popup offering to restore life for REFILLCASH units of cash. Start shows the txtSub text
 * only when cash is short. Each frame, UpdateInputCheck enlarges the touched button and Update
 * handles releases. When cash is short, BtnRefill switches to the Shop scene; otherwise it spends
 * the cash, sets Life to GameData.MAXLIFE and closes the popup, while BtnQuit just closes it.
 * Pause and Resume turn the component off and on, which stops and restarts that input handling.
 */
using UnityEngine;

public class RefillScript : MonoBehaviour
{
    /// <summary>
    /// Price in cash of one refill; both Start and the BtnRefill handler compare against it.
    /// </summary>
    private const int REFILLCASH    = 1;

    private Camera      m_cCamera   = null;

    private GameObject  m_oBack     = null;
    
    private GameObject  m_oControl  = null;


   private void Start()
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();


         // The text is hidden first so that it shows only when the check below finds cash below
         // the price, for example cash 0 against a price of 1.
         GameManager.instance.SetView(transform.FindChild("txtSub").gameObject,false);
        if (REFILLCASH > GameManager.instance.Cash)
        {
            GameManager.instance.SetView(transform.FindChild("txtSub").gameObject,true);
        }

    }
    private void Pause()
    {
        enabled = false;
    }
    private void Resume()
    {
        enabled = true;
    }
    private void SetControl(GameObject oControl)
    {
        m_oControl = oControl;
    }
   private void UpdateInputCheck()
    {
        // Press feedback: all BTN-tagged objects are reset to scale one, then the one under the
        // touch is scaled to BTN_PRESSSIZE.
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
    private void Update()
    {
        UpdateInputCheck();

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

                    if ("BtnRefill" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        // With too little cash the scene changes to Shop and nothing is spent.
                        if (REFILLCASH > GameManager.instance.Cash)
                        {               
                           GameManager.instance.NextScene("Shop");
                        }
                        else
                        {
                           // Cash is taken before life is refilled, and life is set to the maximum
                           // rather than raised by a step.
                           GameManager.instance.Cash -= REFILLCASH;
                           GameManager.instance.Life = GameData.MAXLIFE;

                           PopUpManager.instance.DeletePopUP(gameObject);
                           Destroy(gameObject);

                           Destroy(m_oBack);
                        }
                    }

                    if ("BtnQuit" == sName)
                    {                        
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        PopUpManager.instance.DeletePopUP(gameObject);
                        Destroy(gameObject);
                    }

                }
            }
        }

    }
    
}
