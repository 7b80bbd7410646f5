/*
 * Shows the daily bonus popup. It tweens the alpha of a black backdrop, colors the day marker that
 * matches the current daily bonus count, and closes when a touch is released on the Close button.
 * Each frame, every BTN-tagged object is reset to normal size and the one under the touch is
 * enlarged.
 */
using UnityEngine;
using System.Collections;

public class DailyPopUpScript : MonoBehaviour {

    private Camera m_cCamera;
    private Sprite m_sBack;
    
    void Start()
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
        m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
        
        Color backColor = Color.black;
        backColor.a = 0f;
        m_sBack.SetColor(backColor);
        
        
        Color enableColor = new Color(50f / 255f, 150f / 255f, 250f / 255f);
        Color disableColor = new Color(180f / 255f, 20f / 255f, 20f / 255f);
        // Only Day1 to Day5 are checked, so a count outside 1 to 5 highlights no day. The other
        // days keep their scene color.
        for (int i = 1; i < 6; i ++)
        {
            GameObject oDay = transform.FindChild("Day" + i.ToString()).gameObject;
            if (GameManager.instance.DailyBonusCount == i)
            {
                GameManager.instance.SetColor(oDay, enableColor);
            }
        }

        // These are the same fade settings as the purchase popup; iTween calls OnUpdateScreen each
        // frame with the tweened value.
        Hashtable ht = new Hashtable();
        ht["time"] = GameData.POPUPVIEWTIME;
        ht["easetype"] = iTween.EaseType.easeInOutSine;
        ht["from"] = GameData.POPUPSTARTALPHA;
        ht["to"] =GameData.POPUPENDALPHA;
        ht["onupdate"] = "OnUpdateScreen";
        ht["onupdatetarget"] = gameObject;
        
        iTween.ValueTo(gameObject, ht);
    }
    
    private void OnUpdateScreen(float fValue)
    {
        Color backColor = Color.black;
        // The tweened value is on a 0 to 255 scale, so dividing it gives an alpha between 0 and 1.
        backColor.a = fValue / 255f;
        m_sBack.SetColor(backColor); 
    }
    
    private void Exit()
    {
        // The popup is removed from the manager before its object is destroyed at the end of the
        // frame.
        PopUpManager.instance.DeletePopUP(gameObject);
        Destroy(gameObject);
    }
    
    private void UpdateInputCheck()
    {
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
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.CompareTag("BTN"))
                {
                    hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1f);
                }
            }
        }
    }
    
    void Update()
    {
        UpdateInputCheck();
        
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos ptTouch = iPhoneToMouse.GetTouch(0);
            // Only a released touch acts, so sliding off the button before lifting the finger does
            // not close the popup.
            if (ptTouch.phase == TouchPhase.Ended)
            {
                RaycastHit hit;
                Ray ray = m_cCamera.ScreenPointToRay(ptTouch.position);
                if (Physics.Raycast(ray, out hit))
                {
                    string sName = hit.collider.gameObject.name;
                    
                    if ("Close" == sName)
                    {
                        SoundManager.instance.Play((int)SOUNDCLIP.BTN, false);
                        Exit();
                        return;
                    }
                }
            }
        }
    }
}
