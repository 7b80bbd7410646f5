using UnityEngine;

/// <summary>
/// The game's bridge to the phone's services (PlatformServices): store, ads, offer wall, leaderboard,
/// posting, analytics, review, vibration and the native dialog. Made on first use and kept across levels.
/// </summary>
public class PlatformManager : MonoBehaviour
{
	private static PlatformManager s_Instance;

	// Saved state with no GameData key.
	private const string NAME_FIRSTPURCHASE = "FIRSTPURCHASE";

	private bool m_bOnFacebookBonus;

	public static PlatformManager instance
	{
		get
		{
			if(null == s_Instance)
			{
				s_Instance = FindObjectOfType(typeof(PlatformManager)) as PlatformManager;
			}
			if(null == s_Instance)
			{
				GameObject gameObject = new GameObject("PlatformManager");
				s_Instance = gameObject.AddComponent(typeof(PlatformManager)) as PlatformManager;
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	/// <summary>
	/// The phone the game runs on: its touches are the input.
	/// </summary>
	public PLATFORM APPLICATION_PLATFORM
	{
		get
		{
			if(RuntimePlatform.Android == Application.platform)
				return PLATFORM.ANDROID;
			return PLATFORM.IPHONE;
		}
	}

	#region Store
	// ITEM_CASHk buys row 4-k of GameData.m_arrCash (ITEM_CASH0 is the smallest pack), ITEM_MONEYk row 4-k of m_arrMoney.
	public string ITEM_CASH0 { get { return "cash0"; } }
	public string ITEM_CASH1 { get { return "cash1"; } }
	public string ITEM_CASH2 { get { return "cash2"; } }
	public string ITEM_CASH3 { get { return "cash3"; } }
	public string ITEM_CASH4 { get { return "cash4"; } }
	public string ITEM_MONEY0 { get { return "money0"; } }
	public string ITEM_MONEY1 { get { return "money1"; } }
	public string ITEM_MONEY2 { get { return "money2"; } }
	public string ITEM_MONEY3 { get { return "money3"; } }
	public string ITEM_MONEY4 { get { return "money4"; } }

	public bool FirstPurchase { get { return 1 == PlayerPrefs.GetInt(NAME_FIRSTPURCHASE, 0); } }

	/// <summary>
	/// A sale runs while the remote setting says so: the packs then give the sale amounts.
	/// </summary>
	public bool CanSale { get { return PlatformServices.Remote.Sale; } }

	/// <summary>
	/// The day's remote settings (the sale) are asked for.
	/// </summary>
	public void CheckDate()
	{
		PlatformServices.Remote.Fetch();
	}

	public void Purchase(string strProduct)
	{
		PlatformServices.Store.Purchase(strProduct, OnPurchase);
	}

	/// <summary>
	/// The store's answer: a paid pack is credited and the first purchase recorded.
	/// </summary>
	void OnPurchase(string strProduct, bool bPaid)
	{
		if(!bPaid)
			return;

		float[,] arrCash = CanSale ? GameData.m_arrSaleCash : GameData.m_arrCash;
		float[,] arrMoney = CanSale ? GameData.m_arrSaleMoney : GameData.m_arrMoney;
		for(int i = 0; i < 5; ++i)
		{
			if("cash" + i.ToString() == strProduct)
				GameManager.instance.Cash += (int)arrCash[4 - i, 0];
			if("money" + i.ToString() == strProduct)
				GameManager.instance.Coin += (int)arrMoney[4 - i, 0];
		}
		PlayerPrefs.SetInt(NAME_FIRSTPURCHASE, 1);
	}
	#endregion

	#region Services
	public void ShowBanner()
	{
		PlatformServices.Ads.ShowBanner();
	}

	public void ShowOffer()
	{
		PlatformServices.OfferWall.Show(OnOfferReward);
	}

	/// <summary>
	/// The offer wall's reward: the gold (coin) is credited and shown in FreeGoldScript.
	/// </summary>
	void OnOfferReward(int iGold)
	{
		GameManager.instance.Coin += iGold;
		GameObject goPopUp = PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.FREEGOLD);
		goPopUp.SendMessage("SetTitle", iGold);
	}

	public void ShowRank()
	{
		PlatformServices.Leaderboard.Show();
	}

	public void AskForReview()
	{
		PlatformServices.Review.Ask();
	}

	public void Vibration()
	{
		PlatformServices.Vibrator.Vibrate();
	}

	// Posting never reports back a finished post, so no posting bonus is on offer.
	public bool CanFacebookBonus { get { return false; } }
	public bool OnFacebookBonus { get { return m_bOnFacebookBonus; } set { m_bOnFacebookBonus = value; } }

	public void PostUpdate()
	{
		PlatformServices.Posting.Post();
	}

	public void LogPlayCount()
	{
		PlatformServices.Analytics.Log("play count");
	}

	public void LogLevelEvent()
	{
		PlatformServices.Analytics.Log("level");
	}

	public void LogCompleteTutorialEvent()
	{
		PlatformServices.Analytics.Log("tutorial complete");
	}

	public void LocalyticsEvent(string strEvent)
	{
		PlatformServices.Analytics.Log(strEvent);
	}

	public void LocalyticsEvent(string strEvent, string strKey, string strValue)
	{
		PlatformServices.Analytics.Log(strEvent + " " + strKey + "=" + strValue);
	}
	#endregion

	#region Dialog
	/// <summary>
	/// A native alert with one or two buttons; pressing "Quit" (GameData.BTN_QUIT) ends the game.
	/// </summary>
	public void Noti(string strTitle, string strMessage, string strOk, string strCancel = "")
	{
		string[] arrButton = string.IsNullOrEmpty(strCancel) ? new string[] { strOk } : new string[] { strOk, strCancel };
		PlatformServices.Dialog.Show(strTitle, strMessage, arrButton, OnNoti);
	}

	void OnNoti(string strButton)
	{
		if(GameData.BTN_QUIT == strButton)
			Application.Quit();
	}
	#endregion
}
