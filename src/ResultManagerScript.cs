/*
 * Shows the result of a mission, applies its rewards and stats to GameManager and animates the
 * numbers in a fixed chain. Awake reads the facebook bonus and item flags and adds the collected
 * items to GameManager. Start finds the UI, applies coin, cash and stats, saves, and begins an
 * iTween chain in which each completion callback starts the next counter: kills, headshots, cash,
 * coins, extra coin, then experience. The experience tween drives the level gauge and can raise
 * the level once. Only after it ends does Update show queued popups, one per frame, and then
 * accept taps on OK, BtnFreeGp and BtnFacebook.
 */
using UnityEngine;
using System.Collections;

public class ResultManagerScript : MonoBehaviour
{
	/// <summary>
	/// Length of most counter tweens; the cash and extra-coin counters use 0.1 seconds and
	/// experience uses 0.8.
	/// </summary>
	private const float ITWEENTIME = 0.3f;

	Camera m_cCamera;
	Sprite m_sBack;

	public AudioClip m_sndSucces;
	public AudioClip m_sndFail;

	private GameObject m_oMoney;
	private GameObject m_oGage;

	TextMesh m_tLevel;
	TextMesh m_tLevelCount;
	TextMesh m_tLevelPercent;

	TextMesh m_tKill;
	TextMesh m_tHeadShot;
	TextMesh m_tRewardCoin;
	TextMesh m_tRewardCash;
	TextMesh m_tRewardExtra;

	int m_iRewardCoin = 0;
	int m_iRewardCash = 0;
	int m_iRewardExtraCoin = 0;
	/// <summary>
	/// Experience shown on the gauge; ViewGage writes it back to GameManager.Exp on each call.
	/// </summary>
	int m_iViewExp = 0;
	/// <summary>
	/// Last tweened experience value, so OnLevelUpdate adds only the step since the previous
	/// callback.
	/// </summary>
	int m_iPreExp = 0;
	/// <summary>
	/// Experience earned this mission: the kill count, then multiplied in SetItem.
	/// </summary>
	int m_iUpgradeExp = 0;

	/// <summary>
	/// Allows only one level-up per result screen; after the first threshold crossing, further
	/// experience only fills the next gauge.
	/// </summary>
	bool m_bLevelUp = false;

	bool m_bItemDoubleMoney = false;
	bool m_bItemDoubleExp = false;

	/// <summary>
	/// Holds back Update's popups and input until the experience tween has finished.
	/// </summary>
	bool m_bTouch = false;

	/// <summary>
	/// Popup categories queued during the result; Update sorts them and opens the lowest enum value
	/// first.
	/// </summary>
	ArrayList m_arrPopUp = new ArrayList();

	void Awake()
	{
		m_oMoney = transform.FindChild("BtnFacebook").transform.FindChild("Money").gameObject;

		// When no bonus is available the money badge on the facebook button is hidden.
		if (PlatformManager.instance.CanFacebookBonus)
		{
			PlatformManager.instance.OnFacebookBonus = true;
		}
		else
		{
			PlatformManager.instance.OnFacebookBonus = false;
			GameManager.instance.SetView(m_oMoney, false);
		}

		m_bItemDoubleMoney = GameManager.instance.OnItems.Contains(ITEM.DOUBLECASH);
		m_bItemDoubleExp = GameManager.instance.OnItems.Contains(ITEM.DOUBLEEXP);

		GameObject oItemExp = transform.FindChild("ItemExp").gameObject;
		GameManager.instance.SetView(oItemExp, m_bItemDoubleExp);
		
		// OK stays hidden until OnCompleteLevel, so the screen cannot be left mid-animation.
		GameObject oBtnOk = transform.FindChild("OK").gameObject;
		GameManager.instance.SetView(oBtnOk, false);

		// Runs in Awake, before Start's SetData adds the rewards to GameManager.
		SetReward();
	}

	void SetReward()
	{
		m_iRewardCoin = GameManager.instance.ResultData.RewardCoin;
		m_iRewardCash = GameManager.instance.ResultData.RewardCash;

		// Checked here, before SetData increments CompleteStage. Example: CompleteLevel 3 =
		// SelectLevel 3 and CompleteStage 5 = Stage 5 on a completed mission gives one extra cash;
		// replaying stage 4 gives none.
		if (GameManager.instance.ResultData.Complete &&
			GameManager.instance.CompleteLevel == GameManager.instance.SelectLevel && 
			GameManager.instance.CompleteStage == GameManager.instance.Stage)
		{
			m_iRewardCash++;
		}

		// The items collected during play are added to the stored stocks once, when the screen
		// wakes.
		GameManager.instance.ItemBomb += GameManager.instance.ResultData.ItemBomb;
		GameManager.instance.ItemLife += GameManager.instance.ResultData.ItemHealth;
		GameManager.instance.ItemPowerUp += GameManager.instance.ResultData.ItemPower;
		GameManager.instance.ItemSpeedUp += GameManager.instance.ResultData.ItemSpeed;
		GameManager.instance.ItemDoubleCash += GameManager.instance.ResultData.ItemDoubleMoney;
	}

	void Start ()
	{
		// Registers this screen with PopUpManager before Update creates any popup.
		PopUpManager.instance.SetBaseControl(gameObject);

		SetObject();
		SetData();
		// Shows the stored experience before any tween runs; m_iViewExp was just set from
		// GameManager.Exp, so the write-back leaves it unchanged.
		ViewGage();

		Color Cr = Color.black;
		// 225 on the 0–255 scale, as the fading popups end: about 88% opacity.
		Cr.a = GameData.POPUPENDALPHA / 255.0f;
		m_sBack.SetColor(Cr);

		Hashtable hash = new Hashtable();
		
		hash["time"] = ITWEENTIME;		
		hash["easetype"] = iTween.EaseType.linear;
		hash["looptype"] = iTween.LoopType.pingPong;
		hash["scale"] = Vector3.one * 1.2f;

		// The facebook money badge pulses between its current scale and 1.2 for as long as it is
		// shown.
		iTween.ScaleTo(m_oMoney, hash);

		// Starts the counter chain; each step is started by the previous step's completion
		// callback.
		StartKillUpdate();
	}

	void SetObject()
	{
		m_cCamera = transform.FindChild("Camera").GetComponent<Camera>();
		m_sBack = transform.FindChild("Back").GetComponent<Sprite>();

		GameObject oGameInfo = transform.FindChild("Control").gameObject;
		m_tKill = oGameInfo.transform.FindChild("txtKillCount").GetComponent<TextMesh>();
		m_tHeadShot = oGameInfo.transform.FindChild("txtHeadShotsCount").GetComponent<TextMesh>();

		m_tLevel = oGameInfo.transform.FindChild("txtLevel").GetComponent<TextMesh>();
		m_tLevelCount = oGameInfo.transform.FindChild("txtLevelCount").GetComponent<TextMesh>();

		m_tLevelPercent = oGameInfo.transform.FindChild("txtPerCent").GetComponent<TextMesh>();

		m_oGage = oGameInfo.transform.FindChild("Gage").gameObject;

		GameObject oRwardInfo = oGameInfo.transform.FindChild("txtReward").gameObject;
		GameObject oExtraItem = transform.FindChild("ExtraMoney").gameObject;

		m_tRewardCoin = oRwardInfo.transform.FindChild("txtMoneyCount").GetComponent<TextMesh>();
		m_tRewardCash = oRwardInfo.transform.FindChild("txtCashCount").GetComponent<TextMesh>();
		m_tRewardExtra = oExtraItem.transform.FindChild("txtMoney").GetComponent<TextMesh>();
	}

	void SetData()
	{
		TextMesh tTitle = transform.FindChild("txtMissionResult").GetComponent<TextMesh>();
		TextMesh tBlack = tTitle.transform.FindChild("txtMissionResult").GetComponent<TextMesh>();

		m_iViewExp = GameManager.instance.Exp;
		m_iUpgradeExp = GameManager.instance.ResultData.Kill;
		m_iRewardExtraCoin = 0;

		if (GameManager.instance.ResultData.Complete)
		{
			tTitle.text = "MISSION COMPLETE";
			tBlack.text = tTitle.text;

			m_sBack.audio.clip = m_sndSucces;

			// First completed mission only: with TotalMissions at 0 the player gets 2000 coins, 2
			// bombs and 2 lives and a popup is queued; the increment just below keeps this from
			// repeating.
			if (0 == GameManager.instance.TotalMissions)
			{
				GameManager.instance.Coin += 2000;
				GameManager.instance.ItemBomb += 2;
				GameManager.instance.ItemLife += 2;

				m_arrPopUp.Add(POPUP_CATEGORY.TUTORIALBONUS);
			}

			GameManager.instance.TotalMissions++;
			GameManager.instance.TodayTotalMission++;

			PlatformManager.instance.LogPlayCount();
			PlatformManager.instance.LocalyticsEvent("TOTALMISSION", "mission", GameManager.instance.TotalMissions.ToString());

			GameManager.instance.FailedCount = 0;

			// The stage moves forward only when the mission played was the newest one, e.g.
			// CompleteStage 5 with Stage 5 becomes 6; the lobby then gets CheckNextLevel's result.
			if (GameManager.instance.CompleteLevel == GameManager.instance.SelectLevel)
			{
				if (GameManager.instance.CompleteStage == GameManager.instance.Stage)
				{
					GameManager.instance.CompleteStage++;
				}
				LobbyManagerScript.RESULTNEXTLEVEL = GameManager.instance.CheckNextLevel();
			}
		}

		m_iUpgradeExp = GameManager.instance.ResultData.Kill;

		m_tRewardCoin.text = "0";
		m_tRewardCash.text = "0";

		// Must follow the assignment of m_iUpgradeExp from kills, because SetItem multiplies that
		// value.
		SetItem();

		// The base rewards and the extra coin (daily bonus or double-cash item) SetItem worked out.
		GameManager.instance.Coin += m_iRewardCoin;
		GameManager.instance.Coin += m_iRewardExtraCoin;
		GameManager.instance.Cash += m_iRewardCash;

		SaveData();

		m_sBack.audio.loop = true;
		m_sBack.audio.Play();

		// Saves coin, cash, stats and stage progress; level and experience changed later by the
		// tweens are written to GameManager after this save.
		GameManager.instance.SaveGameData();
	}

	/// <summary>
	/// Example: 100 base coins, 10 kills, double-exp item, DailyBonusCount 3 and today's count
	/// below the maximum: experience 10 becomes 20, extra coin becomes 100 and then 300; with the
	/// double-cash item as well, extra coin is set to 200.
	/// </summary>
	void SetItem()
	{
		if (m_bItemDoubleExp)
		{
			m_iUpgradeExp *= 2;
		}		

		// Once today's count reaches GameData.MAXDAILYBONUSCOUNT there is no daily extra, and
		// extra coin stays 0 unless the double-cash item is on. DailyBonusCount values other than
		// 1–5 give extra coin equal to the base coin.
		if(GameData.MAXDAILYBONUSCOUNT > GameManager.instance.DailyBonusTodayCount)
		{
			m_iRewardExtraCoin = m_iRewardCoin;
			GameManager.instance.DailyBonusTodayCount++;

			switch(GameManager.instance.DailyBonusCount)
			{
			case 1: m_iRewardExtraCoin *= 2; break;			
			case 2: m_iUpgradeExp *= 2; break;
			case 3: m_iRewardExtraCoin *= 3; break;
			case 4: m_iUpgradeExp *= 3; break;
			case 5: 
				m_iRewardExtraCoin *= 4; 
			    m_iUpgradeExp *= 4;
				break;
			}
		}

		// Replaces, not adds to, any daily bonus coin worked out above.
		if (m_bItemDoubleMoney)
		{
			m_iRewardExtraCoin = (m_iRewardCoin * 2);
		}
	}

	/// <summary>
	/// Sets the backdrop's alpha from a 0–255 value; 128, for example, gives about 0.5.
	/// </summary>
	void OnUpdateScreen(int iValue)
	{
		Color Cr = Color.black;
		Cr.a = (float)iValue / 255.0f;
		m_sBack.SetColor(Cr);
	}

	/// <summary>
	/// m_oMoney is found in Awake, which runs before the first OnEnable; the badge is shown only
	/// while both facebook flags are true, and this also runs again after Resume.
	/// </summary>
	void  OnEnable ()
	{
		bool bFacebook = false;

		if (PlatformManager.instance.OnFacebookBonus && PlatformManager.instance.CanFacebookBonus)
		{		
			bFacebook = true;
		}

		GameManager.instance.SetView(m_oMoney, bFacebook);
	}

	/// <summary>
	/// Turning enabled off in Pause stops Update, and so all input, until Resume; each also unloads
	/// unused assets.
	/// </summary>
	void Resume()
	{
		enabled = true;
		Resources.UnloadUnusedAssets();
	}

	void Pause()
	{
		enabled = false;
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// ValueTo counts from 0 to the kill count, calling OnKillUpdate with each int value;
	/// CompleteKill then starts the headshot counter.
	/// </summary>
	void StartKillUpdate()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = ITWEENTIME;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;
		hash["to"] = GameManager.instance.ResultData.Kill;
		
		hash["onupdate"] = "OnKillUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "CompleteKill";
		hash["oncompletetarget"] = gameObject;
		
		iTween.ValueTo(gameObject, hash);	
	}

	void OnKillUpdate(int iValue)
	{
		m_tKill.text = iValue.ToString();
	}

	void CompleteKill()
	{
		StartHeadShotUpdate();
	}

	void StartHeadShotUpdate()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = ITWEENTIME;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;
		hash["to"] = GameManager.instance.ResultData.HeadShot;
		
		hash["onupdate"] = "OnHeadShotUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "CompleteHeadShot";
		hash["oncompletetarget"] = gameObject;
		
		iTween.ValueTo(gameObject, hash);	
	}

	void OnHeadShotUpdate(int iHead)
	{
		m_tHeadShot.text = iHead.ToString();
	}

	void CompleteHeadShot()
	{
		StartRewardCash();
	}

	void StartRewardCash()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = 0.1f;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;
		hash["to"] = m_iRewardCash;
		
		hash["onupdate"] = "OnRewardCashUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "CompleteRewardCash";
		hash["oncompletetarget"] = gameObject;
		
		iTween.ValueTo(gameObject, hash);	
	}

	void OnRewardCashUpdate(int iCash)
	{
		m_tRewardCash.text = iCash.ToString();
	}

	void CompleteRewardCash()
	{
		StartRewardCoin();
	}	

	void StartRewardCoin()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = ITWEENTIME;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;
		hash["to"] = m_iRewardCoin;
		
		hash["onupdate"] = "OnRewardCoinUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "CompleteRewardCoin";
		hash["oncompletetarget"] = gameObject;
		
		iTween.ValueTo(gameObject, hash);	
	}

	void OnRewardCoinUpdate(int iCoin)
	{
		m_tRewardCoin.text = iCoin.ToString();
	}

	void CompleteRewardCoin()
	{
		StartExtraReward();
	}

	void StartExtraReward()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = 0.1f;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;
		hash["to"] = m_iRewardExtraCoin;
		
		hash["onupdate"] = "OnRewardExtraUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "CompleteExtraReward";
		hash["oncompletetarget"] = gameObject;
		
		iTween.ValueTo(gameObject, hash);	
	}

	void OnRewardExtraUpdate(int iCoin)
	{
		m_tRewardExtra.text = iCoin.ToString();
	}

	void CompleteExtraReward()
	{
		StartLevel();
	}

	void StartLevel()
	{
		Hashtable hash = new Hashtable();
		
		hash["time"] = 0.8f;		
		hash["easetype"] = iTween.EaseType.linear;
		
		hash["from"] = 0;		
		hash["to"] = m_iUpgradeExp;

		hash["onupdate"] = "OnLevelUpdate";
		hash["onupdatetarget"] = gameObject;
		hash["oncomplete"] = "OnCompleteLevel";
		hash["oncompletetarget"] = gameObject;

		// Reset so the first OnLevelUpdate step is measured from 0.
		m_iPreExp = 0;
		
		iTween.ValueTo(gameObject, hash);	
	}

	/// <summary>
	/// Example: tween to 30 with callbacks 0, 12, 30 gives steps 0, 12, 18. With m_iViewExp 90 and
	/// iScore 100, the step of 12 reaches 102 &gt; 100, so Level goes up, the gauge resets to 0 and
	/// the remaining 18 fill the new level; the 2 points over the threshold are dropped.
	/// </summary>
	void OnLevelUpdate(int iValue)
	{
		int iView = iValue - m_iPreExp;
		m_iPreExp = iValue;
		
		m_iViewExp += iView;
		LevelData NewLevel = GameManager.instance.CurLevelData;
		
		if (false == m_bLevelUp && m_iViewExp > NewLevel.iScore)
		{
			GameManager.instance.Level++;
			
			PlatformManager.instance.LocalyticsEvent("LEVEL", "level", GameManager.instance.Level.ToString());
			
			// CurLevelData depends on Level, so it is read again after the increment.
			NewLevel =  GameManager.instance.CurLevelData;
			
			m_bLevelUp = true;
			m_iViewExp = 0;
			
			PlatformManager.instance.LogLevelEvent();
			
			SoundManager.instance.Play((int)SOUNDINDEX.BONUS);
		}

		ViewGage();
	}

	void OnCompleteLevel()
	{
		m_bTouch = true;

		GameObject oOk = transform.FindChild("OK").gameObject;
		GameManager.instance.SetView(oOk, true);
		
		if (m_bLevelUp)
		{
			m_arrPopUp.Add(POPUP_CATEGORY.LEVELUP);
		}
	}

	/// <summary>
	/// Example: 45 of iScore 150 gives 0.3, shown as "45/150" and "30%", and the gauge's x scale
	/// becomes 0.3.
	/// </summary>
	void ViewGage()
	{
		LevelData CurLevel = GameManager.instance.CurLevelData;
		
		m_tLevel.text = "LEVEL " + GameManager.instance.Level.ToString();
		
		GameManager.instance.Exp = m_iViewExp;
		
		float fPer = (float)m_iViewExp/(float)GameManager.instance.CurLevelData.iScore;
		
		m_tLevelCount.text = m_iViewExp.ToString() + "/" + CurLevel.iScore.ToString();
		
		int iPercent = (int)(fPer * 100.0f);
		
		m_tLevelPercent.text = iPercent.ToString() + "%";
		
		Vector3 vScale = m_oGage.transform.localScale;
		vScale.x = fPer;
		m_oGage.transform.localScale = vScale;
	}

	/// <summary>
	/// Adds the mission's kills and headshots to both the lifetime and today's totals.
	/// </summary>
	void SaveData()
	{
		GameManager.instance.TotalKill += GameManager.instance.ResultData.Kill;
		GameManager.instance.TotalHeadShot += GameManager.instance.ResultData.HeadShot;

		GameManager.instance.TodayTotalKill += GameManager.instance.ResultData.Kill;
		GameManager.instance.TodayTotalHeadShot += GameManager.instance.ResultData.HeadShot;
	}

	/// <summary>
	/// Same press feedback as other screens, but rays come from this screen's own camera.
	/// </summary>
	void UpdateInputCheck()
	{
		GameObject[] oButtons = GameObject.FindGameObjectsWithTag("BTN");

		foreach(GameObject oBtn in oButtons)
		{
			oBtn.transform.localScale = Vector3.one;
		}

		if (0 < iPhoneToMouse.touchCount)
		{
			iPhoneToMouse.pos Touch = iPhoneToMouse.GetTouch(0);
			
			RaycastHit hit;
			Ray ray = m_cCamera.ScreenPointToRay(Touch.position);
			
			if (Physics.Raycast(ray, out hit))
			{
				if (hit.collider.CompareTag("BTN"))
				{
					hit.collider.transform.localScale = new Vector3(GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1.0f);
				}
				
			}
		}
	}

	void Update ()
	{
		// Hides the badge on any frame where OnFacebookBonus is false, even while the animation
		// runs.
		if (false == PlatformManager.instance.OnFacebookBonus)
		{
			GameManager.instance.SetView(m_oMoney, false);
		}

		if (false == m_bTouch)
			return;

		// One queued popup opens per frame, and taps are ignored until the queue is empty.
		if (0 < m_arrPopUp.Count)
		{
			m_arrPopUp.Sort();
			POPUP_CATEGORY eType = (POPUP_CATEGORY)(int)m_arrPopUp[0];
			PopUpManager.instance.CreatePopUp(eType);
			m_arrPopUp.RemoveAt(0);
			return;
		}

		UpdateInputCheck();

		if ((iPhoneToMouse.touchCount > 0))
		{
			iPhoneToMouse.pos Touch = iPhoneToMouse.GetTouch(0);
			
			if (Touch.phase == TouchPhase.Ended)
			{
				RaycastHit hit;
				Ray ray = m_cCamera.ScreenPointToRay(Touch.position);
				
				if (Physics.Raycast(ray, out hit))
				{
					// The click sound plays for any collider hit, not only for the buttons checked
					// below.
					SoundManager.instance.Play(eSOUNDINDEX.BUTTON);

					string sName = hit.collider.gameObject.name;

					if ("OK" == sName)
					{
						GameManager.instance.NextScene("Lobby");
						return;
					}

					// BtnFreeGp and BtnFacebook do not return, so the result screen stays open
					// after them.
					if ("BtnFreeGp" == sName)
					{
						PlatformManager.instance.ShowOffer();
					}

					if ("BtnFacebook" == sName)
					{
						PlatformManager.instance.PostUpdate();
					}
				}
			}
		}
	}
}
