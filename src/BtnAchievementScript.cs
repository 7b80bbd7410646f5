/*
 * Shows one achievement row and lets the player claim its coin reward. The creator hands over the
 * AchievementData through SetAchievement, which must arrive before Start so SetObject can read it;
 * sending it right after Instantiate works because Unity runs Start later. SetObject fills the
 * title, reward and progress texts from the game's running totals. It also renames the BtnPercent
 * child, so the scrolling list can find this row by name on a tap and send it Hit.
 */
using UnityEngine;

public class BtnAchievementScript : MonoBehaviour {
    
    /// <summary>
    /// Set only by SetAchievement; every other method reads it, so it must be assigned before Start
    /// runs.
    /// </summary>
    private AchievementData m_aData;
    
    private GameObject m_oBntPercent;
    
    void Start()
    {	
        SetObject();
    }
    
    private void SetObject()
    {
        m_oBntPercent = transform.FindChild("BtnPercent").gameObject;
        // The list's touch handler matches this name prefix on a released touch, then sends Hit to
        // the parent, which is this row.
        m_oBntPercent.name = "BtnAchievement" + m_aData.iId.ToString();
        
        
        string strPercent = string.Empty;
        
        if (m_aData.eType == AchivementType.KILL)
        {
            // Progress is kills over the goal, truncated to a whole percent: 30 kills of a goal of
            // 50 gives 0.6, then 60, shown as 60%.
            float fPercent = (float)GameManager.instance.TotalKill / (float)m_aData.iCount;
            fPercent *= 100f;
            int iPercent = (int)fPercent;
            
            // Reaching the goal exactly still shows a percentage (100%). The label switches to
            // REWARD only past the goal, and to SUCCESS once claimed.
            if (GameManager.instance.TotalKill <= m_aData.iCount)
            {
                strPercent = iPercent.ToString() + "%";
            }
            else
            {
                strPercent = "REWARD";
                if (m_aData.Success) strPercent = "SUCCESS";
            }

            //success percent text
            transform.FindChild("txtTitle").GetComponent<TextMesh>().text = m_aData.strTitle;
            transform.FindChild("txtReward").GetComponent<TextMesh>().text = m_aData.iRewardCoin.ToString();
            m_oBntPercent.transform.FindChild("txtPercent").GetComponent<TextMesh>().text = strPercent;
        }
        else if (m_aData.eType == AchivementType.HEADSHOT)
        {
            float fPercent = (float)GameManager.instance.TotalHeadShot / (float)m_aData.iCount;
            fPercent *= 100f;
            int iPercent = (int)fPercent;
            
            if (GameManager.instance.TotalHeadShot <= m_aData.iCount)
            {
                strPercent = iPercent.ToString() + "%";
            }
            else
            {
                strPercent = "REWARD";
                if (m_aData.Success) strPercent = "SUCCESS";
            }

            //success percent text
            transform.FindChild("txtTitle").GetComponent<TextMesh>().text = m_aData.strTitle;
            transform.FindChild("txtReward").GetComponent<TextMesh>().text = m_aData.iRewardCoin.ToString();
            m_oBntPercent.transform.FindChild("txtPercent").GetComponent<TextMesh>().text = strPercent;
        }
        else if (m_aData.eType == AchivementType.GUNUPGRADE)
        {
            //success percent text
            transform.FindChild("txtTitle").GetComponent<TextMesh>().text = m_aData.strTitle;
            transform.FindChild("txtReward").GetComponent<TextMesh>().text = m_aData.iRewardCoin.ToString();
            
            // For gun upgrades iCount is used as the gun's index. Progress is its level over its
            // maximum, so level 3 of 5 gives 60%.
            GunData gData = GameManager.instance.GetGunData(m_aData.iCount);
            float fPercent = (float)gData.Lv / (float)gData.MaxLv;
             fPercent *= 100f;
            int iPercent = (int)fPercent;
            
            if (gData.IsMaxLevel())
            {
                strPercent = "REWARD";
                if (m_aData.Success) strPercent = "SUCCESS";
            }
            else
            {
                strPercent = iPercent.ToString() + "%";
            }
            m_oBntPercent.transform.FindChild("txtPercent").GetComponent<TextMesh>().text = strPercent;
        }   
    }
    
    private void Hit()
    {
        // Claims at most once: Success blocks a second reward, and CanSuccess decides whether the
        // goal counts as met.
        if (m_aData.Success == false && m_aData.CanSuccess())
        {
            m_aData.Success = true;
            GameManager.instance.Coin += m_aData.iRewardCoin;
            m_oBntPercent.transform.FindChild("txtPercent").GetComponent<TextMesh>().text = "SUCCESS";

            // The bonus popup learns what to show and how much through messages sent after it is
            // created.
            GameObject oBonus = PopUpManager.instance.AddPopUp(POPUP_CATEGORY.BONUS);
            oBonus.SendMessage("SetCategory", BonusScript.BONUSITEM.COIN);
            oBonus.SendMessage("SetCount", m_aData.iRewardCoin);
        }
    }
    
    private void SetAchievement(AchievementData aData)
    {
        m_aData = aData;
    }

	void Update () 
    {
	
	}
}
