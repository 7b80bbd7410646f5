using UnityEngine;

/// <summary>
/// The touch API the scripts use. On a phone it reads the touches; elsewhere a pressed mouse button is one
/// touch.
/// </summary>
public class iPhoneToMouse
{
	public class pos
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	private static int s_iFrame = -1;
	private static Vector2 s_vLastMouse;
	private static Vector2 s_vMouse;

	public static int touchCount
	{
		get
		{
			if(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				return 1;
			return 0;
		}
	}

	public static pos GetTouch(int index)
	{
		// The mouse of the previous frame gives the move since then.
		if(Time.frameCount != s_iFrame)
		{
			s_iFrame = Time.frameCount;
			s_vLastMouse = s_vMouse;
			s_vMouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			if(Input.GetMouseButtonDown(0))
				s_vLastMouse = s_vMouse;
		}
		pos touch = new pos();
		touch.position = s_vMouse;
		touch.deltaPosition = s_vMouse - s_vLastMouse;
		if(Input.GetMouseButtonDown(0))
			touch.phase = TouchPhase.Began;
		else if(Input.GetMouseButtonUp(0))
			touch.phase = TouchPhase.Ended;
		else if(touch.deltaPosition != Vector2.zero)
			touch.phase = TouchPhase.Moved;
		else
			touch.phase = TouchPhase.Stationary;
		return touch;
	}
}
