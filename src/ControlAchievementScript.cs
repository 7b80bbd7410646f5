/*
 * Builds the scrollable achievement list and turns taps on its rows into reward claims. Start
 * creates one row from the prefab for each AchievementData, passes the data by message, and places
 * the row under the kill, headshot or gun column by type. Update scrolls the Control container as
 * the touch moves up or down. A release close to its press point on a row's percent button counts
 * as a tap: Hit goes to that row and ChectNewMark goes to the object given through SetControl.
 */
using UnityEngine;
using System.Collections;

public class ControlAchievementScript : MonoBehaviour {
    
    /// <summary>
    /// Row spacing, plus the lowest and highest local y the container can be scrolled to.
    /// </summary>
    const float HEIGHT = 50f;
    const float UPHEIGHT = 0f;
    const float DNHEIGHT = 2254f;
    
    public GameObject ACHIEVEMENT;
    
    /// <summary>
    /// The target of ChectNewMark after each tap; it is set only through SetControl.
    /// </summary>
    private GameObject m_oControl;
    
    private GameObject m_oMoveControl;
    private bool m_bMove;
    private Vector3 m_vMove;
    

    void Start()
    {
        m_oMoveControl = transform.FindChild("Control").gameObject;
        GameObject oControlKill = m_oMoveControl.transform.FindChild("ControlKill").gameObject;
        GameObject oControlHeadshot = m_oMoveControl.transform.FindChild("ControlHeadShot").gameObject;
        GameObject oControlGun= m_oMoveControl.transform.FindChild("ControlGun").gameObject;
        
        ArrayList arrAchievement = GameManager.instance.GetAchievement();
        
        
        for (int i = 0; i < arrAchievement.Count; i ++)
        {
            AchievementData aData = (AchievementData)arrAchievement[i];
            
            GameObject oAchi = (GameObject)Instantiate(ACHIEVEMENT);
            // Sent right after Instantiate and before the row's Start runs, so the row has its
            // data when it builds its texts.
            oAchi.SendMessage("SetAchievement", aData);
            
            if (aData.eType == AchivementType.KILL)
            {
                oAchi.transform.parent = oControlKill.transform;
                // Rows are placed by id, not by loop order: id 3 sits at y = -150, with 50 units
                // between rows.
                oAchi.transform.localPosition = new Vector3(0, aData.iId * (HEIGHT * -1), 0);
                
            }
            else if (aData.eType == AchivementType.HEADSHOT)
            {
                oAchi.transform.parent = oControlHeadshot.transform;
                oAchi.transform.localPosition = new Vector3(0, aData.iId * (HEIGHT * -1), 0);
            }
            else if (aData.eType == AchivementType.GUNUPGRADE)
            {
                oAchi.transform.parent = oControlGun.transform;
                oAchi.transform.localPosition = new Vector3(0, aData.iId * (HEIGHT * -1), 0);
            }
        }
    }
    
    private void SetControl(GameObject oControl)
    {
        m_oControl = oControl;
    }

    void Update ()
    {
        if (0 < iPhoneToMouse.touchCount)
        {
            iPhoneToMouse.pos ptTouch = iPhoneToMouse.GetTouch(0);
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(ptTouch.position);
            if (Physics.Raycast(ray, out hit))
            {
                
                // A press must hit some collider to start a drag. The press point is kept so a tap
                // can be told apart from a drag later.
                if (ptTouch.phase == TouchPhase.Began)
                {
                    m_bMove = true;
                    m_vMove = hit.point;
                }
                
                if(ptTouch.phase == TouchPhase.Moved || ptTouch.phase == TouchPhase.Stationary)
                {
                    if (m_bMove)
                    {
                        Vector3 vPos = m_oMoveControl.transform.localPosition;
                        // The container follows the finger's vertical movement, kept within 0 to
                        // 2254.
                        vPos.y += ptTouch.deltaPosition.y;
                        if (vPos.y < UPHEIGHT) vPos.y = UPHEIGHT;
                        if (DNHEIGHT < vPos.y) vPos.y = DNHEIGHT;
                        m_oMoveControl.transform.localPosition = vPos;
                    }
                }

                if (ptTouch.phase == TouchPhase.Ended )
                {
                    if (m_bMove)
                    {
                        m_bMove = false;
                        
                        if(hit.collider.gameObject.name.Contains("BtnAchievement"))
                        {
                            // A release within 4 world units of the press point counts as a tap,
                            // so a scroll that ends on a row does not claim it.
                            if (4f > Vector3.Distance(m_vMove, hit.point))
                            {
                                SoundManager.instance.Play((int)SOUNDCLIP.BTN, false);
                                // The hit collider is the renamed percent button; its parent is
                                // the row that handles Hit.
                                GameObject oObject = hit.collider.transform.parent.gameObject;
                                oObject.SendMessage("Hit");
                                m_oControl.SendMessage("ChectNewMark");
                            }
                        }
                        
                    }
                }
            }
        }
    }
}
