/*
 * Runs the lobby scene. Start queues the tutorial, sale and daily-bonus popups, builds mission
 * markers for the selected level and caches the upbar texts. It then starts ViewUi, which
 * refreshes those texts every frame. Update handles the back key first. Next it shows queued
 * popups one per frame, and only when the queue is empty does it process touch: dragging the map
 * moves this object within a clamp, and releasing over a named collider opens a scene or popup.
 * Pause disables the component, and Resume re-enables it and rebuilds the markers.
 */
using UnityEngine;
using System;
using System.Collections;

public class LobbyManagerScript : MonoBehaviour {
	/// <summary>
	/// Being static, this keeps its value across scene loads; Start pulses the Set button's New
	/// mark while it is true, and StartSet clears it.
	/// </summary>
	static public bool RESULTNEXTLEVEL = false;

	private const float	MOVESPEED	= 0.3f;
	private const float MOVEWAIT = 0.2f;

	private GameObject	m_oControlMission;
	public GameObject	MISSIONBLUE;
	public GameObject	MISSIONRED;

	public GameObject CLOUD;

	private TextMesh	m_tLevel;
	private TextMesh	m_tCash;
	private TextMesh	m_tMoney;
	private TextMesh	m_tLife;
	private TextMesh	m_tLifeTime;
	private TextMesh	m_tSet;
	private TextMesh	m_tSetShadow;

	private GameObject	m_oSetNew;

	/// <summary>
	/// Marker positions indexed by StageData.iPos, so iPos must stay within 0–19.
	/// </summary>
	private Vector3[]	MAPPOS = {
		new Vector3(29.76713f,-54,10),
		new Vector3(80,80.0f,10),
		new Vector3(-2.0f,20,10),
		new Vector3(0,-152.0f,10),
		new Vector3(135.0f,-120.0f,10),
		new Vector3(230.0f,120.0f,10),
		new Vector3(-200,-140.0f,10),
		new Vector3(250,-80.0f,10),
		new Vector3(-175.0f,-85.0f,10),
		new Vector3(-85.0f,-200.0f,10),
		new Vector3(-85.0f,90.0f,10),
		new Vector3(-200,30.0f,10), 
		new Vector3(207.0f,-2.5f,10), 
		new Vector3(-288,119.5f,10),
		new Vector3(174,-200.5f,10),
		new Vector3(36,-238.5f,10),
		new Vector3(-131,-28.5f,10),
		new Vector3(-169.4041f,-246.5f,10),
		new Vector3(359.4041f,-200.5f,10),
		new Vector3(-85.4041f,187.5f,10)
	};


	/// <summary>
	/// Markers built by LoadMapScript, kept so SetMission can destroy them before rebuilding.
	/// </summary>
	private ArrayList	m_arrMission = new ArrayList();

	/// <summary>
	/// Queued popup categories; Update creates one per frame and blocks input until the queue is
	/// empty.
	/// </summary>
	private ArrayList	m_arrPopUp	= new ArrayList();

	/// <summary>
	/// True only while a touch that began on a collider tagged MAP is held.
	/// </summary>
	private bool m_bMove	= false;

    /// <summary>
    /// Both flags act only when GameManager.instance.Test() returns true.
    /// </summary>
    public bool TESTDEL = false;
    public bool TESTCOMPLETE = false;

	void Awake () 
	{
		PopUpManager.instance.DeleteAll();
		PopUpManager.instance.SetBaseControl(gameObject);
		SoundManager.instance.PlayLobby();
		PlatformManager.instance.ShowBanner();
	}
	// Use this for initialization
	void Start () 
	{
		PlatformManager.instance.CheckDate();
		PlatformManager.instance.AskForReview();

		if(GameManager.instance.Test()) {
            if(TESTCOMPLETE) GameManager.instance.CompletTutorial	= true;
            if(TESTDEL) {
				PlayerPrefs.DeleteAll();
			}
		}

		if(!GameManager.instance.CompletTutorial) {
			m_arrPopUp.Add(POPUP_CATEGORY.TUTORIAL);
		}
		// The sale popup is queued at most once while OnSaleEvent stays true, because it is set
		// right here.
		if(PlatformManager.instance.CanSale && !GameManager.instance.OnSaleEvent) {
			m_arrPopUp.Add(POPUP_CATEGORY.SALE);
			GameManager.instance.OnSaleEvent = true;
		}

		if(!GameManager.instance.OnDailyEvent) {
			string	StrTime = GameManager.instance.DailyBonusLastDay;
			// DailyBonusLastDay holds a DateTime.ToBinary value written as a decimal string, the
			// same form StrQuitTime is built in below.
			long	binaryTime	= System.Convert.ToInt64(StrTime);
			DateTime	LastTime	= DateTime.FromBinary(binaryTime);

			bool	bATTENDEVENT	= false;
			string	StrQuitTime = DateTime.Now.ToBinary().ToString();
			TimeSpan tSpan = DateTime.Now - LastTime; 
	
			// The gap runs from the last awarded visit, which only an award moves on.
			// Example: visits 1.5 days apart count as 1 day and extend the streak; 2+ days
			// restarts it at 1; under a day changes nothing.
			if(1 == tSpan.Days) {
				GameManager.instance.DailyBonusCount += 1;
				bATTENDEVENT = true;
			} else if(1 < tSpan.Days) {
				GameManager.instance.DailyBonusCount	= 1;
				bATTENDEVENT = true;
			}

			// The cap keeps the index into DailyBonusCoin within 0–4; for example, a count of 6
			// becomes 5 and pays DailyBonusCoin[4].
			if(5 <= GameManager.instance.DailyBonusCount) {
				GameManager.instance.DailyBonusCount = 5;
			}


			// The day's coin is paid with the award, as a popup shown before DAILY may leave the lobby.
			if(bATTENDEVENT) {
				GameManager.instance.Coin += GameData.DailyBonusCoin[GameManager.instance.DailyBonusCount - 1];
				GameManager.instance.DailyBonusLastDay = StrQuitTime;
				m_arrPopUp.Add(POPUP_CATEGORY.DAILY);
				GameManager.instance.DailyBonusTodayCount = 0;
			}

			// Setting this stops the daily check from running again while the flag stays true.
			GameManager.instance.OnDailyEvent = true;
		}

		m_oControlMission	= transform.FindChild("ControlMission").gameObject;

		GameObject	oUpbar	= transform.FindChild("Upbar").gameObject;

		GameObject oBtnQuest = oUpbar.transform.FindChild("Quest").gameObject;

		SetMission();

		// Detaching ControlMission means later drags of this transform no longer carry it.
		m_oControlMission.transform.parent = null;

		GameObject	Cash	= oUpbar.transform.FindChild("BtnMoney").gameObject;
		GameObject	Level	= oUpbar.transform.FindChild("BtnLevel").gameObject;
		GameObject	Set		= oUpbar.transform.FindChild("Set").gameObject;
		GameObject	Life	= oUpbar.transform.FindChild("BtnLife").gameObject;
		
		m_tCash					= Cash.transform.FindChild("txtCash").GetComponent<TextMesh>();
		m_tMoney				= Cash.transform.FindChild("txtMoney").GetComponent<TextMesh>();
		m_tLevel				= Level.transform.FindChild("txLevel").GetComponent<TextMesh>();
		m_tSet					= Set.transform.FindChild("txtSet").GetComponent<TextMesh>();
		// The shadow text is a child of the main Set text that shares its name; ViewUi copies the
		// main text into it.
		m_tSetShadow			= m_tSet.transform.FindChild("txtSet").GetComponent<TextMesh>();

		m_tLife					= Life.transform.FindChild("txTitle").GetComponent<TextMesh>();
		m_tLifeTime				= Life.transform.FindChild("txtTime").GetComponent<TextMesh>();

		m_oSetNew				= Set.transform.FindChild("New").gameObject;

		// The New mark starts hidden and is shown only when RESULTNEXTLEVEL is true.
		GameManager.instance.SetView(m_oSetNew,false);

		if(RESULTNEXTLEVEL) {
			GameManager.instance.SetView(m_oSetNew,true);
			// The mark scales between its current size and 0.8, each way taking 0.5 s, and repeats
			// indefinitely.
			Hashtable ht = new Hashtable();			ht["time"]		= 0.5f;			ht["scale"]	= Vector3.one*0.8f;
			ht["easetype"]	= iTween.EaseType.linear;			ht["looptype"]	= iTween.LoopType.pingPong;
			iTween.ScaleTo(m_oSetNew,ht);


			// Only the presence of NOTI_SET is checked, so the stored 0 just marks the notice as
			// shown once.
			if(!PlayerPrefs.HasKey("NOTI_SET")) {
				GameObject oNoti	= PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.NOTI);
				oNoti.SendMessage("SetCatagory",NotiScript.NOTICATAGORY.SET);
				oNoti.SendMessage("SetUiCamere",Camera.main);
				oNoti.SendMessage("SetControl",gameObject);

				PlayerPrefs.SetInt("NOTI_SET",0);
			}
		}




		// ViewUi dereferences the cached TextMesh fields, so it must start after they are
		// assigned.
		StartCoroutine(ViewUi());
		ChecKNewMark();
	}


	void ChecKNewMark()
	{
		GameObject	oUpbar	= transform.FindChild("Upbar").gameObject;

		GameObject oBtnQuest = oUpbar.transform.FindChild("Quest").gameObject;
		GameObject oBtnQuestNew = oBtnQuest.transform.FindChild("New").gameObject;

		GameObject oAchievement = oUpbar.transform.FindChild("Info").gameObject;
		GameObject oAchievementNew = oAchievement.transform.FindChild("New").gameObject;
		

		Hashtable ht = new Hashtable();
		ht["time"]		= 0.5f;			ht["scale"]	= Vector3.one*0.8f;
		ht["easetype"]	= iTween.EaseType.linear;			ht["looptype"]	= iTween.LoopType.pingPong;


		// The quest and achievement New marks each pulse when something can be claimed and are
		// hidden otherwise; both share one tween table.
		DailyTaskData task = GameManager.instance.GetTask();
		if(task.CanSuccess()) {
			iTween.ScaleTo(oBtnQuestNew,ht);
		} else {
			GameManager.instance.SetView(oBtnQuestNew,false);
		}



		if(GameManager.instance.CanAchievementSucces()) {
			iTween.ScaleTo(oAchievementNew,ht);
		} else {
			GameManager.instance.SetView(oAchievementNew,false);
		}
	}



	/*
		LOAD 해야하는 것은..
			스테이지 모형과 숫자는 생성해야 한다
			글자는 세팅해야한다.
	*/
	private void LoadMapScript()
	{
		// For the cleared level, only stages 0..CompleteStage get markers, with CompleteStage red
		// and full-opacity text and earlier ones blue with half-alpha text. Any other level shows
		// every stage in blue. For example, with CompleteStage 2, stages 0 and 1 are blue, 2 is
		// red, and the loop returns at stage 3.
		int	iClearLevel	= GameManager.instance.CompleteLevel;
		int	iClearStage	= GameManager.instance.CompleteStage;

		bool	bDraw	= false;
		bool	bLastPos	= false;

		ArrayList	arrMis	= GameManager.instance.ArrLevelMission(GameManager.instance.SelectLevel);


		for(int i =0 ; i< arrMis.Count;++i) {
			GameObject	oMap	= null;
			StageData	data	= (StageData)arrMis[i];

			bDraw		= true;
			bLastPos	= false;
			
			if(GameManager.instance.SelectLevel == iClearLevel) {	
				if(iClearStage >= i) {
					bDraw	= true;

					if(iClearStage == i) {
						bLastPos = true;
					}
				} else {
					bDraw = false;
				}
			} 


			if(bDraw) {
				if(bLastPos) {
					oMap = (GameObject)Instantiate(MISSIONRED);
				
					oMap.transform.FindChild("txtMission").renderer.material.color = Color.white;

						
				} else {
					oMap = GameObject.Instantiate(MISSIONBLUE) as GameObject;

					oMap.transform.FindChild("txtMission").renderer.material.color = new Color(1,1,1,0.5f);

					
				}

			} else {
				// Returning, rather than skipping, ends the loop because every later stage index
				// is also past CompleteStage.
				return;
			}


			oMap.transform.position		= MAPPOS[data.iPos];
			// These messages reach MissionScript right after instantiation, before its Start, so
			// Start already sees the stage.
			oMap.SendMessage("SetMap",data.iMap);
			oMap.SendMessage("SetStage",data.iId);

			oMap.SendMessage("SetBattle",data.iBattle);

			oMap.SendMessage("SetColor",data.iColor);
			// UpdateInput recognises marker taps by a "Mission" substring in the collider's object
			// name.
			oMap.name	= "Mission";

			m_arrMission.Add(oMap);
		}
	}
	
	private void SetMission()
	{
		// Old markers are destroyed and forgotten before the new ones are built.
		for(int i = 0 ; i < m_arrMission.Count;++i) {
			GameObject	oMap	= (GameObject)m_arrMission[i];
			Destroy(oMap);
		}
		m_arrMission.Clear();
		LoadMapScript();
	}



	void Resume() 
	{
		// Pause disables this component, which stops Update but not the ViewUi coroutine.
		// Re-enabling it and rebuilding the markers makes them match the current SelectLevel and
		// progress.
		enabled = true;
		SetMission();

		ChecKNewMark();

		Resources.UnloadUnusedAssets();
	}

	void Pause()
	{
		enabled = false;

		Resources.UnloadUnusedAssets();
	}

	IEnumerator ViewUi()
	{
		while(true) {
			m_tCash.text		= GameManager.instance.Cash.ToString();
			m_tMoney.text		= GameManager.instance.Coin.ToString();
			m_tLevel.text		= "LV."+GameManager.instance.Level.ToString();
			m_tSet.text			= "SET "+GameManager.instance.SelectLevel.ToString();
			m_tSetShadow.text	= m_tSet.text;
			m_tLife.text		= GameManager.instance.Life.ToString();
			m_tLifeTime.text	= GameManager.instance.ViewLifeTime.ToString();


			// Yielding WaitForEndOfFrame refreshes the texts once per frame for as long as the
			// object lives.
			yield return new WaitForEndOfFrame();
		}
	}

	Vector3 ChectMaxMove(Vector3 vPos)
	{
		// Each axis is clamped on its own; for example, (150, -90) becomes (115, -80).
		if(-115 > vPos.x) vPos.x = -115;
		if(115 < vPos.x) vPos.x = 115;
		if(-80 > vPos.y) vPos.y = -80;
		if(80 < vPos.y) vPos.y = 80;
		return vPos;
	}

	//          현재 자기가 위치에서 상,하 만큼	왼쪽 오른쪽 만큼만 움직일수 있다면
	//	x축은 -115 - 115		= 230			y축은 -80 - 80 = 160

	void StartSet() 
	{
		PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.SETSELECT);

		GameManager.instance.SetView(m_oSetNew,false);
		// Clearing the flag stops the New mark from pulsing on the next lobby entry.
		RESULTNEXTLEVEL	= false;
	}

	void	UpdateInput()
	{
		// Only the first touch is read.
		if(0 < iPhoneToMouse.touchCount) {
			iPhoneToMouse.pos touch		= iPhoneToMouse.GetTouch(0);

			if(TouchPhase.Began == touch.phase) {
				RaycastHit		hit;

				Ray		ray	= Camera.main.ScreenPointToRay(touch.position);

				if(Physics.Raycast(ray,out hit)) {
					if(hit.collider.CompareTag("MAP")) {
						m_bMove	= true;
					}
				}
			}
			
			
			
			
			// The finger's delta is subtracted unscaled, so a 10-unit drag right moves this object
			// 10 units left before clamping.
			if(TouchPhase.Moved == touch.phase || TouchPhase.Stationary == touch.phase) {
				if(m_bMove) {
					Vector3	vPos	= transform.position;
					Vector3	vMove	= Vector3.zero;

					vMove.x	= touch.deltaPosition.x;
					vMove.y	= touch.deltaPosition.y;

					vPos	-= vMove;

					//	최대크기 이상으로 움직이지 못하게 한다.
					vPos	= ChectMaxMove(vPos);

					transform.position = vPos;
				}
			}

			// The drag ends and the release point is then hit-tested, so a drag that ends over a
			// button still triggers it; each branch returns, allowing one action per release.
			if(TouchPhase.Ended == touch.phase) {
				m_bMove	= false;
				RaycastHit	hit;

				Ray		ray	= Camera.main.ScreenPointToRay(touch.position);

					// 레이캐스팅을 사용해 애니메이션이 없었던 UI들을 터치가 되도록 처리한다.
				if(Physics.Raycast(ray,out hit)) {
					string	strName	= hit.collider.gameObject.name;

					if( "BtnShop" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						ShopManagerScript.m_eCategory	= SHOPCATEGORY.MONEY;
						GameManager.instance.NextScene("Shop");
						return;
					}
					if( "BtnLife" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						// The refill popup opens only when Life is below MAXLIFE.
						if(GameData.MAXLIFE > GameManager.instance.Life) {
							PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
						}
						return;
					}
					if( "Set" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						StartSet();
						return;
					}
					if("Info" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						GameManager.instance.NextScene("Profile");
						return;
					} 
					if("Option" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.OPTION);
					  	return;
					}
					if("BtnCash" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						ShopManagerScript.m_eCategory	= SHOPCATEGORY.MONEY;
						GameManager.instance.NextScene("Shop");
						return;
					}
					if("BtnMoney" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						ShopManagerScript.m_eCategory	= SHOPCATEGORY.MONEY;
						GameManager.instance.NextScene("Shop");
						return;
					}
					if ( "Weapon" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						GameManager.instance.NextScene("Upgrade");
						return;
					}
					if ( "Rank" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						PlatformManager.instance.ShowRank();
						return;
					}
					if ( "Achievement" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						GameManager.instance.NextScene("Profile");
						return;
					}
					if("Quest" == strName) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.QUEST);
						return;
					}

					// This is a substring match. With no life left, the refill popup opens
					// instead. Otherwise the marker's map, stage and colour go to GameManager, and
					// its battle value goes to the new popup.
					if(strName.Contains("Mission")) {
						SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
						if(0 >= GameManager.instance.Life) {
							PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
							return;
						}

						MissionScript	script	= hit.collider.gameObject.GetComponent<MissionScript>();
						GameManager.instance.Map	= script.GetMap();
						GameManager.instance.Stage	= script.GetStage();
						GameManager.instance.Color	= script.GetColor();

						GameObject	oPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.MISSION);
						oPopUp.SendMessage("SetBattle",script.GetBattle());
					}
				}
			}
		}
	}
	// Update is called once per frame
	void Update () 
	{
		// 안드로이드의 BACK 버튼이랑 키셋팅의 "BACK"this 일치한다.
		// 이 BACK 은 BACK BUTTON 이지 키보드의 백스페이스버튼이 아님
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Returning here skips the popup queue and input for this frame.
			PlatformManager.instance.Noti("Quit","Want to Quit?","Quit","No");
			return;
		}

		if(0 < m_arrPopUp.Count) {
			// The queue is re-sorted every frame, so the category that SortPopUpClass puts first
			// is shown first. Each entry is removed as soon as its popup is created.
			m_arrPopUp.Sort(new SortPopUpClass());
			POPUP_CATEGORY	eType		= (POPUP_CATEGORY)m_arrPopUp[0];
			GameObject	PopUpObject		= PopUpManager.instance.CreatePopUp(eType);
			if(eType ==	POPUP_CATEGORY.TUTORIAL) {
				PopUpObject.SendMessage("SetControl",gameObject);
				PopUpObject.SendMessage("SetState",TutorialScript.m_eState);
			} 
			m_arrPopUp.RemoveAt(0);
			return;
		}

		UpdateInput();
		UpdateInputCheck();
	}

	/// <summary>
	/// Every BTN-tagged object is reset to scale 1 each frame, so the pressed size applies only
	/// while a touch stays over a button.
	/// </summary>
	void UpdateInputCheck()
	{
		// BUTTON TOUCH
		GameObject[] Buttons = GameObject.FindGameObjectsWithTag("BTN");

		foreach(GameObject button in Buttons) {
			button.transform.localScale = Vector3.one;
		}

		if(0 < iPhoneToMouse.touchCount) {
			iPhoneToMouse.pos	Touch	= iPhoneToMouse.GetTouch(0);

			RaycastHit		hit;

			Ray		ray	= Camera.main.ScreenPointToRay(Touch.position);

			if(Physics.Raycast(ray,out hit)) {
				if(hit.collider.CompareTag("BTN")) {
					//	터치했을 때 버튼의 크기 조정 해주기 (눌리는 것 처럼 보이기)
					hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE,GameData.BTN_PRESSSIZE,1);
				}
			}
		}
	}
}
