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

	private static Vector2 s_vLastMouse;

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
		pos touch = new pos();
		Vector2 vMouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		touch.position = vMouse;
		if(Input.GetMouseButtonDown(0))
		{
			touch.phase = TouchPhase.Began;
			s_vLastMouse = vMouse;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			touch.phase = TouchPhase.Ended;
		}
		else if(vMouse != s_vLastMouse)
		{
			touch.phase = TouchPhase.Moved;
		}
		else
		{
			touch.phase = TouchPhase.Stationary;
		}
		touch.deltaPosition = vMouse - s_vLastMouse;
		return touch;
	}
}
