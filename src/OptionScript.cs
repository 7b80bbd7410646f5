/*
 * Shows an options popup with three on/off settings held on GameManager. On start it fades a black
 * backdrop in through an iTween value tween and writes each setting's label. Every frame it
 * highlights the touched button and acts when a touch ends over one. A tap on a setting button
 * flips the matching GameManager flag and rewrites all three labels through SetObject, and a tap
 * on Close removes the popup from PopUpManager before destroying it. Every hit is found by
 * raycasting from the popup's own child camera, so that camera is looked up before anything else.
 */
using UnityEngine;
using System.Collections;

public class OptionScript : MonoBehaviour
{

    /// <summary>
    /// Child camera that turns touch positions into rays; every hit test in this popup goes through
    /// it.
    /// </summary>
    private Camera  m_cCamera   = null;

    private Sprite  m_sBack     = null;


 
    private void Start()
    {
        m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
        // Writes the three ON/OFF labels from the current flags before the popup is first drawn.
        SetObject();



        m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
        Color Color = Color.black;       
        // Alpha starts at zero so the backdrop stays invisible until the first tween update raises
        // it.
        Color.a = 0;       
        m_sBack.SetColor(Color);        
        Hashtable Table = new Hashtable();        
        Table["time"] = GameData.POPUPVIEWTIME;
        Table["easetype"] = iTween.EaseType.easeInQuart;
        Table["from"] = GameData.POPUPSTARTALPHA;
        Table["to"] = GameData.POPUPENDALPHA;        
        // iTween calls OnUpdateScreen on this object with each value it interpolates between
        // POPUPSTARTALPHA and POPUPENDALPHA.
        Table["onupdate"] ="OnUpdateScreen";
        Table["onupdatetarget"] = gameObject;
        iTween.ValueTo(gameObject,Table);

     }
   private void OnUpdateScreen(float fValue)
   {
        Color Color = Color.black;       
        // The tween runs on a 0 to 255 scale, and dividing by 255 maps it to Unity's 0 to 1 alpha;
        // for example, 127.5 gives 0.5.
        Color.a = fValue / 255.0f;
        m_sBack.SetColor(Color);   
   }
    private void SetObject()
    {
        GameObject oSound = transform.FindChild("BtnSound").gameObject;
        GameObject oNotification = transform.FindChild("BtnNotification").gameObject;
        GameObject oVibration = transform.FindChild("BtnVibration").gameObject;
        TextMesh tSound = oSound.transform.FindChild("txtOn").GetComponent<TextMesh>();
        TextMesh tVibration = oVibration.transform.FindChild("txtOn").GetComponent<TextMesh>();
        TextMesh tNotification = oNotification.transform.FindChild("txtOn").GetComponent<TextMesh>();

        // The ternary and comparison only test whether the flag is false: false gives 0, which
        // matches and shows OFF, while true gives 1 and shows ON.
        if (0 == (GameManager.instance.OptionSound ? 1 : 0))
        {
            tSound.text = "OFF";
        }
        else
        {
            tSound.text = "ON";
        }

        if (0 == (GameManager.instance.OptionNotification ? 1 : 0))
        {
            tNotification.text = "OFF";
        }
        else
        {
            tNotification.text = "ON";
        }

        if (0 == (GameManager.instance.OptionVibration ? 1 : 0))
        {
            tVibration.text = "OFF";
        }
        else
        {
            tVibration.text = "ON";
        }
    }
   private void UpdateInputCheck()
    {
        // Every tagged button is reset to normal scale first, so only the button under a held
        // touch stays enlarged and the pressed look ends on the frame the touch lifts.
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

            // Only the nearest collider on the ray counts, so a button behind another collider
            // gets no highlight.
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
        // Highlighting runs before tap handling on every frame, including the frame where the
        // touch ends.
        UpdateInputCheck();

        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos touch1 = iPhoneToMouse.GetTouch(0);

            // Actions fire only on the ending phase and use the release position, so the button
            // under the finger when it lifts is the one that acts.
            if (TouchPhase.Ended == touch1.phase)
            {
                RaycastHit hit;

                Vector3 pos = new Vector3(touch1.position.x, touch1.position.y, 0);

                Ray ray = m_cCamera.ScreenPointToRay(pos);              

                if (Physics.Raycast(ray, out hit))
                {
                    string sName = hit.collider.gameObject.name;

                    if ("Close" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        PopUpManager.instance.DeletePopUP(gameObject);
                        Destroy(gameObject);
                    }

                    if ("BtnSound" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        // Each setting tap inverts its flag and then calls SetObject to rewrite
                        // all three labels, so the text always follows GameManager rather than a
                        // local copy.
                        GameManager.instance.OptionSound = !GameManager.instance.OptionSound;
                        SetObject();
                    }

                    if ("BtnVibration" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        GameManager.instance.OptionVibration = !GameManager.instance.OptionVibration;
                        SetObject();
                    }

                    if ("BtnNotification" == sName)
                    {

                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        GameManager.instance.OptionNotification = !GameManager.instance.OptionNotification;
                        SetObject();
                    }

                }
            }
        }
    }

}
