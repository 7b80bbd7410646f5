using UnityEngine;
using System.Collections;

/// <summary>
/// The popups over the level's base control: made on first use and kept across levels.
/// CreatePopUp makes the category's prefab (Resources/PopUp/&lt;category&gt;), stacks it and pauses what
/// was on top; DeletePopUP takes one off and resumes the new top, or the base control.
/// Each popup raycasts through its own camera, so each is made at its own place far from the level
/// and from the other popups.
/// </summary>
public class PopUpManager : MonoBehaviour
{
	private static PopUpManager s_Instance;

	// The distance between the places of two popups.
	private const float POPUPSPACE = 10000.0f;

	private GameObject	m_oBaseControl;
	private ArrayList	m_arrPopUp = new ArrayList();//GameObject
	private int			m_iCount;

	public static PopUpManager instance
	{
		get
		{
			if(null == s_Instance)
			{
				s_Instance = FindObjectOfType(typeof(PopUpManager)) as PopUpManager;
			}
			if(null == s_Instance)
			{
				GameObject gameObject = new GameObject("PopUpManager");
				s_Instance = gameObject.AddComponent(typeof(PopUpManager)) as PopUpManager;
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(this);
	}

	public void SetBaseControl(GameObject oControl)
	{
		m_oBaseControl = oControl;
	}

	public void DeleteAll()
	{
		m_arrPopUp.Clear();
	}

	/// <summary>
	/// A popup over the others: what was on top gets Pause.
	/// </summary>
	public GameObject CreatePopUp(POPUP_CATEGORY eCategory)
	{
		GameObject oTop = GetTop();
		GameObject oPopUp = MakePopUp(eCategory);
		m_arrPopUp.Add(oPopUp);

		if(oTop) {
			oTop.SendMessage("Pause", SendMessageOptions.DontRequireReceiver);
		}
		return oPopUp;
	}

	/// <summary>
	/// An overlay: not stacked, nothing paused.
	/// </summary>
	public GameObject AddPopUp(POPUP_CATEGORY eCategory)
	{
		return MakePopUp(eCategory);
	}

	public void DeletePopUP(GameObject oPopUp)
	{
		m_arrPopUp.Remove(oPopUp);

		GameObject oTop = GetTop();
		if(oTop) {
			oTop.SendMessage("Resume", SendMessageOptions.DontRequireReceiver);
		}
	}

	private GameObject MakePopUp(POPUP_CATEGORY eCategory)
	{
		++m_iCount;
		Vector3 vPos = new Vector3(POPUPSPACE * m_iCount, 0, 0);
		return (GameObject)Instantiate(Resources.Load("PopUp/" + eCategory.ToString()), vPos, Quaternion.identity);
	}

	/// <summary>
	/// The last popup still there, else the base control.
	/// </summary>
	private GameObject GetTop()
	{
		for(int i = m_arrPopUp.Count - 1; i >= 0; --i) {
			GameObject oPopUp = (GameObject)m_arrPopUp[i];
			if(oPopUp) {
				return oPopUp;
			}
		}
		return m_oBaseControl;
	}
}
