/*
 * Shows a sale popup with a live countdown to the coming Monday midnight and an OK button that
 * leads to the shop. Start fades the backdrop in and starts the ViewUi coroutine. That coroutine
 * recomputes the countdown and rewrites its text at the end of every frame. Update gives press
 * feedback and, when a touch ends on OK, closes the popup and loads the Shop scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class SaleScript : MonoBehaviour
{
    private Camera  m_cCamera   = null;

    private Sprite  m_sBack     = null;
    
    /// <summary>
    /// Countdown label under ControlSub, rewritten by ViewUi on every frame.
    /// </summary>
    private TextMesh m_tTime    = null;
    
   private void Start()
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();

        GameObject oControlSub = transform.FindChild("ControlSub").gameObject;

        m_tTime = oControlSub.transform.FindChild("txtTime").GetComponent<TextMesh>();
        m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
        Color Color = Color.black;       
        Color.a = 0;       
        m_sBack.SetColor(Color);        
        Hashtable Table = new Hashtable();        
        Table["time"] = GameData.POPUPVIEWTIME;
        Table["easetype"] = iTween.EaseType.easeInQuart;
        Table["from"] = GameData.POPUPSTARTALPHA;
        Table["to"] = GameData.POPUPENDALPHA;        
        Table["onupdate"] ="OnUpdateScreen";
        Table["onupdatetarget"] = gameObject;
        iTween.ValueTo(gameObject,Table);

        StartCoroutine(ViewUi());
    }
    private IEnumerator ViewUi()
    {
        while(true)
        {
            DateTime dMonTime = DateTime.Now;
            // Days 1 to 7 ahead are tried, so on a Monday the target is the following week's
            // Monday, not today.
            for (int i = 1; 8 > i; i++)
            {
                DateTime dTime = DateTime.Now.AddDays(i);
                
                if (DayOfWeek.Monday == dTime.DayOfWeek)
                {
                    dMonTime = dTime;
                    // Subtracting that moment's hours, minutes and seconds moves it back to the
                    // start of Monday.
                    dMonTime = dMonTime.AddHours(-dTime.Hour);
                    dMonTime = dMonTime.AddMinutes(-dTime.Minute);
                    dMonTime = dMonTime.AddSeconds(-dTime.Second);
                    
                    break;
                }
            }
             
            // Example: on Saturday at 15:30:00 the loop finds Monday at i = 2, and the span is 32
            // hours 30 minutes.
            TimeSpan dView = dMonTime - DateTime.Now;
         
             // TotalHours is used for the first field, so whole days are added into the hours and
             // the text reads 32:30:00 instead of wrapping at 24.
             string strView = string.Format("{0:00}:{1:00}:{2:00}",(int)dView.TotalHours,dView.Minutes,dView.Seconds);
             m_tTime.text = strView;

             // Yields once per frame; the loop ends only when the GameObject is destroyed, which
             // stops its coroutines.
             yield return new WaitForEndOfFrame();
        }
    }
   private void OnUpdateScreen(float fValue)
   {
        Color Color = Color.black;       
        Color.a = fValue / 255.0f;
        m_sBack.SetColor(Color);   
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
    private void Update()
    {
        // Press highlighting runs before the tap check, as in the other popups.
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

                    // Only OK acts, and the popup is removed before the scene changes to Shop.
                    if ("OK" == sName)
                    {       
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        PopUpManager.instance.DeletePopUP(gameObject);
                        Destroy(gameObject);

                        GameManager.instance.NextScene("Shop");
                    }

                }
            }
        }

    }

}
