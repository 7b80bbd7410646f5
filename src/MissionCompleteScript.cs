/*
 * Shows the end-of-mission overlay. Start clears open popups, styles the title and sound for
 * success or failure, and fades the background in over 0.6 seconds through iTween calling
 * OnUpdateScreen. Update runs a clock: on failure it opens the revival popup after 1.5 seconds,
 * and in both cases it replaces itself with the result popup after 3 seconds.
 */
using UnityEngine;
using System.Collections;

public class MissionCompleteScript : MonoBehaviour {
	
	GameObject m_oControl;
	TextMesh m_tTitle;
	TextMesh m_tTitleShadow;
	Sprite m_sBack;
	bool m_bComplete;
			
	float m_fTime;
	
	public AudioClip m_sndComplete;
	public AudioClip m_sndFail;
		
	bool m_bRestartPopUp;
	
	/// <summary>
	/// Overlay tint; Start replaces it with black or a red tint before the alpha is set.
	/// </summary>
	Color m_cBlack = Color.red;
	
	// Use this for initialization
	void Start () 
	{
		PopUpManager.instance.DeleteAll();
		PopUpManager.instance.SetBaseControl(gameObject);
		
		m_tTitle		= transform.FindChild("Title").GetComponent<TextMesh>();
		m_tTitleShadow	= m_tTitle.transform.FindChild("TitleShadow").GetComponent<TextMesh>();
		m_sBack			= transform.FindChild("Back").GetComponent<Sprite>();
		
		// m_bComplete is read here once, so SetComplete has to arrive before Start for the title,
		// sound and tint to match.
		if(m_bComplete)
		{
			m_tTitle.text							= "MISSION COMPLETE";
			m_tTitleShadow.text						= "MISSION COMPLETE";
			m_tTitle.renderer.material.color		= new Color(0, 150.0f/255.0f, 250.0f/255, 255.0f/255.0f);
			audio.clip = m_sndComplete;
			m_cBlack = Color.black;
		}
		else
		{
			m_tTitle.text							= "MISSION FAILED";
			m_tTitleShadow.text						= "MISSION FAILED";
			m_tTitle.renderer.material.color		= new Color(1.0f, 20.0f/255.0f, 20.0f/255.0f, 255.0f/255.0f);
			audio.clip = m_sndFail;
			m_cBlack = new Color(1, 20.0f/255.0f, 20.0f/255.0f);
			// The failure title stays hidden until Update shows it together with the revival
			// popup.
			m_tTitle.renderer.enabled = false;
			m_tTitleShadow.renderer.enabled = false;
		}
		
		m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
		
		// The tint starts fully transparent so the tween can fade it in.
		m_cBlack.a = 0;
		m_sBack.SetColor(m_cBlack);
		
		Hashtable hTable = new Hashtable();
		hTable["time"] = 0.6f;
		hTable["easetype"] = iTween.EaseType.easeInOutSine;
		hTable["from"] = 0f;
		// The tween runs in 0 to 255 units and OnUpdateScreen divides by 255, so the overlay ends
		// at 190/255, about 0.75 alpha.
		hTable["to"] = 190f;
		hTable["onupdate"] = "OnUpdateScreen";
		hTable["onupdatetarget"] = gameObject;
											
		iTween.ValueTo(gameObject, hTable);
		
		audio.Play();
	}
	
	/// <summary>
	/// iTween passes the tweened float, e.g. 95 gives 95/255, about 0.37.
	/// </summary>
	void OnUpdateScreen(float fValue)
	{
		m_cBlack.a = fValue / 255.0f;
		m_sBack.SetColor(m_cBlack);
	}
	
	void SetControl(GameObject oControl){ m_oControl = oControl;}
	void SetComplete(bool bComplete){ m_bComplete = bComplete;}
	
	void Resume(){ enabled = true; Resources.UnloadUnusedAssets(); }
	/// <summary>
	/// Disabling the component stops Update, which freezes m_fTime and so delays both popups.
	/// </summary>
	void Pause(){ enabled = false; Resources.UnloadUnusedAssets(); }
	// Update is called once per frame
	void Update () 
	{
		m_fTime += Time.deltaTime;
		
		if(m_bComplete == false)
		{
			// m_bRestartPopUp limits the revival popup to one creation.
			if(m_bRestartPopUp == false && 1.5f < m_fTime)
			{
				GameObject oPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REVIVAL);
				oPopUp.SendMessage("SetControl", m_oControl);
				oPopUp.SendMessage("SetBack", gameObject);
				
				m_tTitle.renderer.enabled = true;
				m_tTitleShadow.renderer.enabled = true;
				
				m_bRestartPopUp = true;
			}
		}
		
		if(3.0f < m_fTime)
		{
			// Update is not called again once the deferred Destroy completes, so the result popup
			// is created once.
			Destroy(gameObject);
			
			PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.RESULT);	
		}
	}
}
