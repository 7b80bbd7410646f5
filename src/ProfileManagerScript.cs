/*
 * Runs a profile screen that switches between a profile panel and an achievement panel and sends
 * taps to other scenes. Start caches the top bar's text meshes and starts a coroutine that copies
 * cash, coin, life and the life timer from GameManager into them every frame. It then opens the
 * profile panel. ChangeControl destroys the current panel, instantiates the prefab for the chosen
 * category, hands it this object through "SetControl" and re-tints both tab buttons. Update first
 * resets and press-scales tagged buttons, then acts on an ended touch whose ray hits a known
 * button name.
 */
using UnityEngine;
using System.Collections;

public class ProfileManagerScript : MonoBehaviour
{
	/// <summary>
	/// Static, so the last chosen category outlives this object and other scripts can read it
	/// without a reference; every ChangeControl call overwrites it.
	/// </summary>
	public static PROFILECATEGORY m_eCategory = PROFILECATEGORY.PROFILE;

	TextMesh m_tCash;
	TextMesh m_tMoney;
	TextMesh m_tLife;
	TextMesh m_tLifeTime;

	/// <summary>
	/// The panel instance currently shown, which ChangeControl destroys before creating the next
	/// one.
	/// </summary>
	GameObject m_oControl;
	public GameObject CONTROLPROFILE;
	public GameObject CONTROLACHIEVEMENT;

	/// <summary>
	/// Both tab colors share the same RGB, so the unselected tab is the same tint at half opacity.
	/// </summary>
	private Color COLOR_SELECT = new Color(0.235f, 0.8235f, 0.784f, 1.0f);
	private Color COLOR_UNSELECT = new Color(0.235f, 0.8235f, 0.784f, 0.5f);

	private GameObject m_oAchievement;
	private GameObject m_oProFile;

	void Start()
	{
		SoundManager.instance.PlayLobby();

		GameObject oUpBar = transform.FindChild("Upbar").gameObject;
		GameObject oCash = oUpBar.transform.FindChild("BtnMoney").gameObject;
		GameObject oLife = oUpBar.transform.FindChild("BtnLife").gameObject;

		m_tCash = oCash.transform.FindChild("txtCash").GetComponent<TextMesh>();
		m_tMoney = oCash.transform.FindChild("txtMoney").GetComponent<TextMesh>();
		m_tLife = oLife.transform.FindChild("txTitle").GetComponent<TextMesh>();
		m_tLifeTime = oLife.transform.FindChild("txtTime").GetComponent<TextMesh>();

		GameObject oLevel = oUpBar.transform.FindChild("BtnLevel").gameObject;
		TextMesh tLevel = oLevel.transform.FindChild("txLevel").GetComponent<TextMesh>();
		tLevel.text = "LV. " + GameManager.instance.Level.ToString();

		m_oAchievement = oUpBar.transform.FindChild("Achievement").gameObject;
		m_oProFile = oUpBar.transform.FindChild("Profile").gameObject;

		// Started only after the text meshes above are found, because the coroutine's first pass
		// writes to them at once.
		StartCoroutine(ViewUi());

		ChangeControl(PROFILECATEGORY.PROFILE);

		ChectNewMark();
	}

	void ChectNewMark()
	{
		GameObject oUpBar = transform.FindChild("Upbar").gameObject;
		GameObject oAchievement = oUpBar.transform.FindChild("Achievement").gameObject;
		GameObject oNew = oAchievement.transform.FindChild("New").gameObject;

		// Each call starts the badge from full size; with achievements pending it then ping-pongs
		// down to 0.8 scale every 0.5 seconds, otherwise it is hidden.
		oNew.transform.localScale = Vector3.one;

		Hashtable hash = new Hashtable();

		hash["time"] = 0.5f;
		hash["scale"] = Vector3.one * 0.8f;
		hash["easetype"] = iTween.EaseType.linear;
		hash["looptype"] = iTween.LoopType.pingPong;

		if (GameManager.instance.CanAchievementSucces())
		{
			iTween.ScaleTo(oNew, hash);
		}
		else
		{
			GameManager.instance.SetView(oNew, false);
		}
	}

	void Select(GameObject oSelect)
	{		
		oSelect.transform.localScale = Vector3.one;

		GameManager.instance.SetColor(oSelect, COLOR_SELECT);
		oSelect.transform.FindChild("Back").GetComponent<Sprite>().SetColor(COLOR_SELECT);
	}

	/// <summary>
	/// Mirrors Select: the tab shrinks to 0.85 and takes the half-alpha tint, with its "Back"
	/// sprite tinted to match.
	/// </summary>
	void UnSelect(GameObject oSelect)
	{
		oSelect.transform.localScale = Vector3.one * 0.85f;

		GameManager.instance.SetColor(oSelect, COLOR_UNSELECT);
		oSelect.transform.FindChild("Back").GetComponent<Sprite>().SetColor(COLOR_UNSELECT);
	}

	void ChangeControl(PROFILECATEGORY eChagnge)
	{
		if (m_oControl)
			GameObject.Destroy(m_oControl);

		m_eCategory = eChagnge;

		switch (m_eCategory)
		{
		case PROFILECATEGORY.PROFILE:
			m_oControl = (GameObject)GameObject.Instantiate(CONTROLPROFILE);
			Select(m_oProFile);
			UnSelect(m_oAchievement);
			break;
		case PROFILECATEGORY.ACHIEVEMENT:
			m_oControl = (GameObject)GameObject.Instantiate(CONTROLACHIEVEMENT);
			Select(m_oAchievement);
			UnSelect(m_oProFile);
			break;
		}

		// The new panel gets this GameObject before it is parented, and the new-mark badge is
		// refreshed after each switch.
		m_oControl.SendMessage("SetControl", gameObject);

		ChectNewMark();

		m_oControl.transform.parent = gameObject.transform;
	}

	IEnumerator ViewUi()
	{
		// Loops for as long as this component runs; each pass waits for the end of the frame, so
		// the bar follows GameManager frame by frame.
		while (true)
		{
			m_tCash.text = GameManager.instance.Cash.ToString();
			m_tMoney.text = GameManager.instance.Coin.ToString();
			m_tLife.text = GameManager.instance.Life.ToString();

			m_tLifeTime.text = GameManager.instance.ViewLifeTime.ToString();
		
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Runs every frame before tap handling: all "BTN"-tagged objects go back to scale 1, then the
	/// one under the first touch is scaled to GameData.BTN_PRESSSIZE, so a button looks pressed
	/// only while it is held.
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
			Ray ray = Camera.main.ScreenPointToRay(Touch.position);
			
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
		UpdateInputCheck();

		if ((iPhoneToMouse.touchCount > 0))
		{
			// Every touch is checked, but a tap on any named button below returns at once, so at
			// most one action runs per frame.
			for (int iIndex = 0; iIndex < iPhoneToMouse.touchCount; iIndex++)
			{
				iPhoneToMouse.pos Touch = iPhoneToMouse.GetTouch(iIndex);
				if (Touch.phase == TouchPhase.Ended)
				{
					RaycastHit hit;
					Ray ray = Camera.main.ScreenPointToRay(Touch.position);
					if (Physics.Raycast(ray, out hit))
					{
						if ("BtnBack" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
							GameManager.instance.NextScene("Lobby");
							return;
						}
						else if("BtnWeapon" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
							GameManager.instance.NextScene("Upgrade");
							return;
						}
						else if("BtnShop" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
							GameManager.instance.NextScene("Shop");
							return;
						}
						else if("BtnLife" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);

							// The refill popup opens only when life is below GameData.MAXLIFE; at
							// full life the tap just plays the sound.
							if (GameData.MAXLIFE > GameManager.instance.Life)
							{
								PopUpManager.instance.CreatePopUp(POPUP_CATEGORY.REFILL);
							}
							return;
						}
						else if ("Profile" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
							ChangeControl(PROFILECATEGORY.PROFILE);
							return;
						}
						else if ("Achievement" == hit.collider.gameObject.name)
						{
							SoundManager.instance.Play(eSOUNDINDEX.BUTTON);
							ChangeControl(PROFILECATEGORY.ACHIEVEMENT);
							return;
						}
					}
				}
			}
		}
	}
}
