/*
 * Runs an in-game pause popup with a sensitivity slider, a Resume button and a Quit button. Awake
 * places the slider knob from GameManager.Sensitivity and starts the backdrop fade. Update
 * raycasts the first touch each frame, drags the knob while it is touched and handles button
 * releases. The knob's local x, from -MAX_VALUE to MAX_VALUE, maps linearly to Sensitivity, from
 * MIN_SENSITIVITY to MIN_SENSITIVITY plus SENSITIVITY_VALUE; Awake and MoveSensitivity each handle
 * one direction of that map.
 */
using UnityEngine;
using System.Collections;

public class PauseScript : MonoBehaviour
{
    /// <summary>
    /// Half the knob's travel: its local x runs from -100 to 100.
    /// </summary>
    private const float MAX_VALUE = 100.0f;
    /// <summary>
    /// Width of the sensitivity range above GameData.MIN_SENSITIVITY.
    /// </summary>
    private const float SENSITIVITY_VALUE = 9.0f;

    private Camera  m_cCamera   = null;

    private Sprite  m_sBack     = null;

    private GameObject m_oBtn = null;

 
  void Awake()
  {

      m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();

      GameObject oGage          = transform.FindChild("Slider").gameObject;

      m_oBtn = oGage.transform.FindChild("Gage").FindChild("Btn").gameObject;

      Vector3 vPosition = m_oBtn.transform.localPosition;

      // This is the inverse of MoveSensitivity: a Sensitivity of MIN plus 4.5 gives fValue 0.5, a
      // move of 100 and x 0, the slider centre. The value is not clamped here, so a stored value
      // outside the range places the knob off the track.
      float fValue = (GameManager.instance.Sensitivity - GameData.MIN_SENSITIVITY) / SENSITIVITY_VALUE; 
      float fMoveValue = 200.0f * fValue;

      vPosition.x = -MAX_VALUE + fMoveValue;
      
      m_oBtn.transform.localPosition = vPosition;

      m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
      Color Color = Color.black;       
      Color.a = 0;       
      m_sBack.SetColor(Color);        
      Hashtable Table = new Hashtable();        
      Table["time"] = GameData.POPUPINGAMEVIEWTIME;
      Table["easetype"] = iTween.EaseType.easeInQuart;
      Table["from"] = GameData.POPUPSTARTALPHA;
      Table["to"] = GameData.POPUPENDALPHA;        
      Table["onupdate"] ="OnUpdateScreen";
      Table["onupdatetarget"] = gameObject;
      iTween.ValueTo(gameObject,Table);     
  }
    private void Pause()
    {
        // Turning the component off stops Update, so the popup ignores touches until Resume turns
        // it back on.
        enabled = false;
    }
    private void Resume()
    {
        enabled = true;
    }
    private void OnUpdateScreen(float fValue)
    {
        Color Color = Color.black;       
        Color.a = fValue / 255.0f;
        m_sBack.SetColor(Color);   
   }
    private void MoveSensitivity(Vector2 vDelta)
    {
        Vector3 vPosition = m_oBtn.transform.localPosition;

        // Only horizontal drag moves the knob; the touch delta is added straight to local x.
        vPosition.x += vDelta.x;

        if (vPosition.x >= MAX_VALUE)
        {
            vPosition.x = MAX_VALUE;
        }
        
        if (vPosition.x <= -MAX_VALUE)
        {
            vPosition.x = -MAX_VALUE;
        }
        
        m_oBtn.transform.localPosition = vPosition;

        // Example: a clamped x of 50 gives 150 / 200 = 0.75, so Sensitivity becomes MIN plus 6.75.
        float fZeroValue = vPosition.x + MAX_VALUE;

        float fValue = fZeroValue / (MAX_VALUE * 2.0f);

        GameManager.instance.Sensitivity = GameData.MIN_SENSITIVITY + (SENSITIVITY_VALUE * fValue);
    }
    private void Update()
    {
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos touch1 = iPhoneToMouse.GetTouch(0);
            
             RaycastHit hit;

             Vector3 pos = new Vector3(touch1.position.x, touch1.position.y, 0);

             Ray ray = m_cCamera.ScreenPointToRay(pos);              

             if (Physics.Raycast(ray, out hit))
             {
                string sName = hit.collider.gameObject.name;

                // Buttons act only on release, but the knob drag below runs in every touch phase
                // while the ray hits the knob.
                if (TouchPhase.Ended == touch1.phase)
                {

                    if ("BtnResume" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        PopUpManager.instance.DeletePopUP(gameObject);
                        Destroy(gameObject);
                    }

                    if ("BtnQuit" == sName)
                    {
                        SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );

                        // Quit opens the leave confirmation on top, and this popup stays open.
                        PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.LEAVEMISSION);
                    }

                }

                // Dragging goes on only while the ray still lands on the knob, so a fast swipe
                // that leaves the knob stops moving it.
                if ("Btn" == sName)
                {
                    MoveSensitivity(touch1.deltaPosition);
                }                    
             }
        }

    }

}
