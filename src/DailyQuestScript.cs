/*
 * Builds the daily task pop-up. On start it fades in a black backdrop with an iTween value tween
 * and places one slot per daily task from GameManager on the board. Each slot shows the task's
 * title, its reward coins and a progress label. Update reads the first touch each frame. Releasing
 * on "Close" removes the pop-up, and releasing on a task button pays that task's reward once and
 * opens a coin bonus pop-up.
 */
using UnityEngine;
using System.Collections;

public class DailyQuestScript : MonoBehaviour {
	private const float HEIGHT = 70f;
	Camera m_cCamera;
	Sprite m_sBack;
	public GameObject SLOT;

	void Start () {
		m_cCamera = transform.FindChild( "Camera" ).GetComponent<Camera>();
		GameObject board = transform.FindChild( "Board" ).gameObject;

		// The backdrop starts fully transparent, and the tween below raises its alpha through
		// OnUpdateScreen.
		m_sBack = transform.FindChild( "Back" ).GetComponent<Sprite>();
		Color __color = Color.black;
		__color.a = 0f;
		m_sBack.SetColor( __color );

		Hashtable __hash = new Hashtable();
		__hash["time"] = GameData.POPUPVIEWTIME;
		__hash["easetype"] = iTween.EaseType.easeOutCubic;
		__hash["from"] = GameData.POPUPSTARTALPHA;
		__hash["to"] = GameData.POPUPENDALPHA;
		__hash["onupdate"] = "OnUpdateScreen";
		__hash["onupdatetarget"] = gameObject;
		iTween.ValueTo( gameObject, __hash );

		DailyTaskData __task = GameManager.instance.GetTask();

		for( int i = 0; i < GameData.MAX_DAILYTASK; i++ ) {
			TaskData __data = __task.arrTask[i];

			GameObject __slot = (GameObject)Instantiate( SLOT );
			__slot.transform.parent = board.transform;
			// Slot i sits at y = 80 - i*70, so slots 0, 1 and 2 land at 80, 10 and -60, stacked
			// downward.
			__slot.transform.localPosition = new Vector3( -50f, 80f-( i * HEIGHT ), -1f );
			__slot.transform.FindChild("txtTitle").GetComponent<TextMesh>().text = __data.strTitle;
			__slot.transform.FindChild("txtReward").GetComponent<TextMesh>().text = __data.iRewardCoin.ToString();

			GameObject __btn = __slot.transform.FindChild( "BtnPercent" ).gameObject;
			// The button is renamed with the slot index, which Update matches to its task.
			__btn.name = "BtnTask" + i.ToString();

			// For each task type the label is count/target as a whole percent, truncated, so 7 of
			// 20 kills gives "35%" and 1 of 3 gives "33%". The percent stays while the count is at
			// or below the target, so reaching the target exactly still shows "100%". Only above
			// the target does it read REWARD, or SUCCESS once the reward is paid. Any other type
			// leaves the label empty.
			string __strPercet = string.Empty;
			if( __data.eType == TaskType.KILL ) {
				float __percet = (float)GameManager.instance.TodayTotalKill/__data.iCount;
				__percet *= 100;
				int __value = (int)__percet;
				if( GameManager.instance.TodayTotalKill <= __data.iCount ) {//퍼센트
					__strPercet = __value.ToString() + "%";
				}	
				else {
					__strPercet = "REWARD";
					if( __data.Success )
						__strPercet = "SUCCESS";
				}
			}
			else if( __data.eType == TaskType.HEADSHOT ) {
				float __percet = (float)GameManager.instance.TodayTotalHeadShot/__data.iCount;
				__percet *= 100;
				int __value = (int)__percet;  
				if( GameManager.instance.TodayTotalHeadShot <= __data.iCount ) {//퍼센트
					__strPercet = __value.ToString() + "%";
				}	
				else {
					__strPercet = "REWARD";
					if( __data.Success )
						__strPercet = "SUCCESS";
				}
			}
			else if( __data.eType == TaskType.MISSION ) {
				float __percet = (float)GameManager.instance.TodayTotalMission/__data.iCount;
				__percet *= 100;
				int __value = (int)__percet;
				if( GameManager.instance.TodayTotalMission <= __data.iCount ) {//퍼센트
					__strPercet = __value.ToString() + "%";
				}	
				else {
					__strPercet = "REWARD";
					if( __data.Success )
						__strPercet = "SUCCESS";
				}
			}
			
			__btn.transform.FindChild( "txtPercent" ).GetComponent<TextMesh>().text = __strPercet;
		}
	}

	/// <summary>
	/// fValue is divided by 255, so the tween's from and to values are on a 0–255 scale: 127.5
	/// gives alpha 0.5.
	/// </summary>
	void OnUpdateScreen( float fValue ) {
		Color __color = Color.black;
		__color.a = fValue/255f;
		m_sBack.SetColor( __color );
	}

	/// <summary>
	/// Every BTN-tagged object in the scene is reset to unit scale each frame. Then the BTN
	/// collider under the first touch, seen through this pop-up's camera, is set to BTN_PRESSSIZE.
	/// </summary>
	void UpdateInputCheck() {
		GameObject[] __btns = GameObject.FindGameObjectsWithTag( "BTN" );
		foreach( GameObject btn in __btns ) {
			btn.transform.localScale = Vector3.one;
		}

		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			
			RaycastHit __hit;
			Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
			if( Physics.Raycast( __ray, out __hit ) ) {
				if( __hit.collider.CompareTag( "BTN" ) ) {
					__hit.collider.transform.localScale = new Vector3( GameData.BTN_PRESSSIZE, GameData.BTN_PRESSSIZE, 1f );
				}
			}
		}
	}
	
	void Update() {
		UpdateInputCheck();


		if( iPhoneToMouse.touchCount > 0 ) {
			iPhoneToMouse.pos __pos = iPhoneToMouse.GetTouch(0);
			// Actions fire only on the frame the touch is released.
			if( __pos.phase == TouchPhase.Ended ) {
				RaycastHit __hit;
				Ray __ray = m_cCamera.ScreenPointToRay( __pos.position );
				if( Physics.Raycast( __ray, out __hit ) ) {
					string __name = __hit.collider.gameObject.name;
					if( "Close" == __name ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						PopUpManager.instance.DeletePopUP( gameObject );
						Destroy( gameObject );
					}
					if( __name.Contains( "BtnTask" ) ) {
						SoundManager.instance.Play( eSOUNDINDEX.BUTTON, false );
						DailyTaskData __task = GameManager.instance.GetTask();
						for( int i = 0; i < GameData.MAX_DAILYTASK; i++ ) {
							// The button was named with its slot index.
							if( __name.Contains( i.ToString() ) ) {
								TaskData __data = __task.arrTask[i];
								// CanSuccess decides completion, and the Success flag keeps a task
								// from paying twice. The label is set directly because Start
								// computed it only once.
								if( __data.Success == false && __data.CanSuccess() ) {
									__data.Success = true;
									GameManager.instance.Coin += __data.iRewardCoin;
									__hit.collider.gameObject.transform.FindChild("txtPercent").GetComponent<TextMesh>().text = "SUCCESS";

									// The bonus pop-up is set up by SendMessage, so SetCategory
									// and SetCount are resolved by name on its scripts.
									GameObject __popup = PopUpManager.instance.AddPopUp( POPUP_CATEGORY.BONUS );
									__popup.SendMessage( "SetCategory", BonusScript.BONUSITEM.COIN );
									__popup.SendMessage( "SetCount", __data.iRewardCoin );
								}
							}
						}
					}
				}

			}
		}
	}
}
