/*
 * Shows one bonus pop-in: the bonus item and its count must be set before Start. Start then
 * creates the matching prefab under the "Control" child, writes "+count" and springs Control in
 * from x = 500 to x = 0 over 0.4 s. When that tween ends, CompleteStart sets the flag that Update
 * watches. About one second later, Update springs Control out to x = -500. Complete then destroys
 * the whole object.
 */
using UnityEngine;
using System.Collections;

public class BonusScript : MonoBehaviour {
	public enum BONUSITEM {
		CASH=0,
		COIN,
		POWER,
		SPEED,
		DOUBLEMONEY,
		BOMB,
		HEALTH,
		/// <summary>
		/// MAX follows the last item, so its value (7) is the number of items.
		/// </summary>
		MAX
	}
	
	/// <summary>
	/// MOVE is each tween's length in seconds and HEIGHT the local y that is held throughout. SIDE
	/// is the x offset used on entry (+SIDE) and on exit (-SIDE).
	/// </summary>
	private const float MOVE	= 0.4f;
	private const float HEIGHT	= 120.0f;
	private const float SIDE	= 500.0f;

	public GameObject CASH;
	public GameObject MONEY;
	public GameObject POWER;
	public GameObject SPEED;
	public GameObject DOUBLEMONEY;
	public GameObject BOMB;
	public GameObject HEALTHUP;

	private GameObject		m_oControl;
	private GameObject		m_oItem;
	private BONUSITEM		m_eItem;
	private bool			m_bCompletStart;
	private bool			m_bCompletWait;
	private float			m_fTime;

	private	int				m_iCount;

	void Awake()
	{
		SoundManager.instance.Play((int)SOUNDINDEX.BONUS);
	}

	/// <summary>
	/// Start reads m_iCount and m_eItem, so both setters must run before it; an unset category
	/// stays at its default of 0, which is CASH.
	/// </summary>
	void	SetCount(int iCount)
	{
		m_iCount	= iCount;
	}

	void	SetCategory(BONUSITEM eItem)
	{
		m_eItem	= eItem;
	}


	void	SetItem()
	{
		switch(m_eItem)
		{
			case BONUSITEM.BOMB:
				m_oItem	= (GameObject)Instantiate(BOMB);		
				break;
			case BONUSITEM.CASH:
				m_oItem	= (GameObject)Instantiate(CASH);		
				break;
			case BONUSITEM.COIN:
				m_oItem	= (GameObject)Instantiate(MONEY);		
				break;
			case BONUSITEM.POWER:
				m_oItem	= (GameObject)Instantiate(POWER);		
				break;
			case BONUSITEM.SPEED:
				m_oItem	= (GameObject)Instantiate(SPEED);		
				break;
			case BONUSITEM.DOUBLEMONEY:
				m_oItem	= (GameObject)Instantiate(DOUBLEMONEY);		
				break;
			case BONUSITEM.HEALTH:
				m_oItem	= (GameObject)Instantiate(HEALTHUP);		
				break;

		}
		
		// Parenting to Control lets both slide tweens carry the item; it sits 40 units left of
		// Control's origin at 0.8 scale.
		m_oItem.transform.parent			= m_oControl.transform;
		m_oItem.transform.localPosition		= new Vector3(-40,0,0);
		m_oItem.transform.localScale		= new Vector3(0.8f,0.8f,0.8f);
	}

	void Start () 
	{
		m_oControl					= transform.FindChild("Control").gameObject;

		SetItem();

		TextMesh	txtCount		= m_oControl.transform.FindChild("txtCount").GetComponent<TextMesh>();
		txtCount.text				= "+" + m_iCount;

		m_oControl.transform.localPosition			= new Vector3(SIDE,HEIGHT,	0);

		Hashtable	ht				= new Hashtable();
		ht["time"]					= MOVE;
		ht["easetype"]				= iTween.EaseType.spring;

		ht["position"]				= new Vector3(0,HEIGHT,0);
		ht["islocal"]				= true;
		// iTween calls the method named in "oncomplete" on this target when the tween finishes;
		// that is the only way CompleteStart is reached.
		ht["oncompletetarget"]		= gameObject;
		ht["oncomplete"]			= "CompleteStart";

		iTween.MoveTo(m_oControl,ht);
	}
	
	void CompleteStart()
	{
		m_bCompletStart	= true;
		SoundManager.instance.Play((int)SOUNDINDEX.BULLETHITMETAL);
	}

	void Complete()
	{
		Destroy(gameObject);
	}
	
	void Update () 
	{
		if(m_bCompletStart) {
			m_fTime	+= Time.deltaTime;

			// m_bCompletWait lets this block run once. The timer starts only after arrival, so the
			// exit begins on the first frame past 1 s, waits 0.1 s, slides for 0.4 s, then
			// Complete destroys the object.
			if(1 < m_fTime && !m_bCompletWait) {
				m_bCompletWait	= true;
				iTween.Stop(m_oControl);
				SoundManager.instance.Play((int)SOUNDINDEX.BONUS);
				Hashtable	ht			= new Hashtable();
				ht["time"]				= MOVE;
				ht["delay"]				= 0.1f;
				ht["easetype"]			= iTween.EaseType.spring;
				ht["islocal"]			= true;

				ht["position"]			= new Vector3(-SIDE,HEIGHT,0);

				ht["oncompletetarget"]	= gameObject;
				ht["oncomplete"]		= "Complete";

				iTween.MoveTo(m_oControl,ht);
			}
		}	
	}
}
