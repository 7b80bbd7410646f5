/*
 * Shows the mission briefing popup for the current map and stage. Awake loads the map's screenshot
 * texture, sets the MISSION title and the map description, and fades in a black backdrop through
 * iTween. Each frame Update handles a released touch on Accept or Close, then UpdateInputCheck
 * enlarges the BTN-tagged collider under the touch. Accept goes to the SelectWeapon scene only
 * while GameManager.Life is above zero; otherwise it shows a notice.
 */
using UnityEngine;
using System.Collections;

public class MissionPopUpScript : MonoBehaviour
{
	Camera m_cCamera;
	GameObject m_oAccept;
	Sprite m_sBack;
	TextMesh m_tDesc;
	TextMesh m_tDifficult;
	TextMesh m_tDifficultShadow;

	int m_iTotal;
	int m_iMap; // 맵번호
	float m_fContent;
	GAMEMODE m_eMode;
	StageInfo m_sInfo;

	void Awake()
	{
		m_oAccept = transform.FindChild("Accept").gameObject;
		m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
		m_tDesc = transform.FindChild("txtDesc").GetComponent<TextMesh>();
		m_tDifficult = transform.FindChild("txtDifficult").GetComponent<TextMesh>();
		m_tDifficultShadow = m_tDifficult.transform.FindChild("txtDifficult").GetComponent<TextMesh>();

		GameObject oScreen = transform.FindChild("Screen").gameObject;
		// The texture is looked up by map number, so each map needs a texture of that name under
		// Resources/Textures/MapScreenShot.
		oScreen.renderer.material.mainTexture = (Texture)Resources.Load("Textures/MapScreenShot/" + GameManager.instance.Map.ToString());

		// Stage is shown one-based, so stage 0 appears as MISSION 1.
		string strTitle = "MISSION " + (GameManager.instance.Stage + 1).ToString();
		TextMesh tTitle = transform.FindChild("txtTitle").GetComponent<TextMesh>();
		tTitle.text = strTitle;

		SetTitle();

		m_sBack = transform.FindChild("Back").GetComponent<Sprite>();
		Color color = Color.black;
		color.a = 0;
		m_sBack.SetColor(color);
		
		Hashtable hash = new Hashtable();
		hash["time"] = GameData.POPUPVIEWTIME;
		hash["easetype"] = iTween.EaseType.easeInOutSine;
		hash["from"] = GameData.POPUPSTARTALPHA;
		hash["to"] = GameData.POPUPENDALPHA;
		hash["onupdate"] = "OnUpdateScreen";
		hash["onupdatetarget"] = gameObject;
		iTween.ValueTo(gameObject, hash);
	}

	// Use this for initialization
	void Start ()
	{
	}

	void Pause() // PopUpManager에서 호출됨
	{
		// Disabling the component stops Update, so taps are ignored until it is enabled again.
		base.enabled = false;
	}

	/// <summary>
	/// Picks the description by map number; maps with no case, such as 0 or 2, keep the opening
	/// default text.
	/// </summary>
	void SetTitle()
	{
		string strDesc = "You are standing outside a highrise \nbuilding that has been gutted by fire"; 
		switch(GameManager.instance.Map)
		{
		case 1:
			{
				strDesc = "You are standing on the road.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 3:
			{
				strDesc = "You are standing in the camps.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 5:
			{
				strDesc = "You are standing in the desert.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 6:
			{
				strDesc = "You are standing in the tunnel.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 7:
			{
				strDesc = "You are standing in the lair.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 9:
			{
				strDesc = "You are standing at the crossroads.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 10:
			{
				strDesc = "You are standing outside a highrise \nbuilding. You are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 12:
			{
				strDesc = "You are standing on a hill.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;
		case 13:
			{
				strDesc = "You are standing in the canyons.\nYou are one of the last survivors.\nPull the trigger. You must survive.";		
			}
			break;	
		}
		m_tDesc.text = strDesc;
	}

	/// <summary>
	/// Writes the same text to the label and its shadow copy so the two stay in step; for example,
	/// 3 gives BATTLE 3 on both.
	/// </summary>
	void SetBattle(int iBattle)
	{
		m_tDifficult.text = "BATTLE " + iBattle.ToString();
		m_tDifficultShadow.text = "BATTLE " + iBattle.ToString();
	}

	void OnUpdateScreen(float fValue)
	{
		Color color = Color.black;
		// fValue is on a 0 to 255 scale and is mapped to alpha 0 to 1, so 51 gives 0.2.
		color.a = fValue/255f;
		m_sBack.SetColor(color);
	}

	void Exit()
	{
		// Unregisters from PopUpManager before destroying, so the manager no longer holds this
		// popup.
		PopUpManager.instance.DeletePopUP(gameObject);
		GameObject.Destroy(gameObject);
	}

	void Update()
	{
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);			
			if(touch.phase == TouchPhase.Ended)
			{			
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit))
				{
					string strName = hit.collider.gameObject.name;
					if("Accept" == strName )
					{						
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭
						// With no life left, the scene does not change and the popup stays open
						// behind the platform notice.
						if( 0 < GameManager.instance.Life )
						{
							GameManager.instance.NextScene("SelectWeapon");
						}
						else 
						{
							PlatformManager.instance.Noti("Empty Life","Refill Life","OK",string.Empty);
						}
					}

					if("Close" == strName )
					{
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON); // 버튼클릭

						Exit();
					}
				}
			}
		}
	
		UpdateInputCheck();
	}

	void UpdateInputCheck()
	{
		// Every BTN-tagged object in the scene, not only this popup's, is reset to normal size
		// before the one under the touch is enlarged.
		GameObject[] arrBTN = GameObject.FindGameObjectsWithTag("BTN");
		foreach(GameObject o in arrBTN)
		{
			o.transform.localScale = Vector3.one;	
		}
		
		if(0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos touch = iPhoneToMouse.GetTouch(0);							
				Ray ray = m_cCamera.ScreenPointToRay(touch.position);
				
				RaycastHit hit;
				if( Physics.Raycast(ray,out hit) )
				{	
					if( hit.collider.CompareTag("BTN") )
					{
						hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE,GameData.BTN_PRESSSIZE,1);
					}
				}
		}
	}
}
