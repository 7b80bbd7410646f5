using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Does Unity's part for the game: loads the first level, steps frames and plays as a phone's user does
/// (taps, presses, drags, keys), and tells what is shown. The host's commands and the tests go through it.
/// </summary>
public class Player
{
	public Player(string dataFolder)
	{
		// Unity loads the game's scripts before the first level.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(GameManager).TypeHandle);
		Engine.Reset(dataFolder);
		// A phone: the scripts take their touch paths.
		Application.platform = RuntimePlatform.IPhonePlayer;
		Engine.LoadLevelNow("Title");
		Step(1);
	}

	public string Level { get { return Application.loadedLevelName; } }
	public bool Quit { get { return Engine.QuitRequested; } }

	public void Step(int frames)
	{
		for(int i = 0; i < frames && !Engine.QuitRequested; ++i) Engine.Step();
	}

	public void Wait(float seconds) { Step(Math.Max(1, (int)Math.Ceiling(seconds / Engine.FrameTime))); }

	/// <summary>Presses on NAME and releases one frame later.</summary>
	public void Tap(string name)
	{
		Press(name);
		Release();
	}

	private List<UnityEngine.Object> m_listTemporary = new List<UnityEngine.Object>();

	public void Press(string name)
	{
		Input.SetMouse(PointOn(name), true);
		Step(1);
	}

	public void Release()
	{
		Input.SetMouse(Input.mousePosition, false);
		Step(1);
		foreach(UnityEngine.Object o in m_listTemporary) UnityEngine.Object.DestroyImmediate(o);
		m_listTemporary.Clear();
		// What the tap made (a level, a panel and its rows) starts over the next frames.
		Step(2);
	}

	/// <summary>Pressed on NAME (or where no collider is), moved by dx, dy pixels over a few frames, released.</summary>
	public void Drag(string name, float dx, float dy)
	{
		Vector3 start = name != null ? PointOn(name) : EmptyPoint();
		const int steps = 5;
		Input.SetMouse(start, true);
		Step(1);
		for(int i = 1; i <= steps; ++i)
		{
			Input.SetMouse(start + new Vector3(dx * i / steps, dy * i / steps, 0), true);
			Step(1);
		}
		Release();
	}

	/// <summary>Presses a button of the native dialog on show (the platform services stand-in).</summary>
	public void Answer(string button)
	{
		PlatformServices.Dialog.Press(button);
		Step(1);
	}

	public void Key(string name)
	{
		KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		Input.SetKey(key, true);
		Step(1);
		Input.SetKey(key, false);
		Step(1);
	}

	// ---- where to touch ----------------------------------------------------------------------

	private static Vector3 Center { get { return new Vector3(Screen.width / 2, Screen.height / 2, 0); } }

	private static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// <summary>The active object named NAME (or at a path ending in NAME, "Slot0/BtnOverHeat"), latest first, one with a
	/// collider before one without.</summary>
	public static GameObject FindActive(string name)
	{
		GameObject found = null;
		foreach(GameObject root in Engine.Roots())
			foreach(Transform t in root.GetComponentsInChildren<Transform>())
				if((t.name == name || PathOf(t).EndsWith("/" + name)) && (found == null || found.GetComponents<Collider>().Length == 0 || t.GetComponents<Collider>().Length > 0))
					found = t.gameObject;
		return found;
	}

	private static Camera CameraFor(GameObject obj)
	{
		if(obj != null)
			foreach(Camera c in obj.transform.root.GetComponentsInChildren<Camera>())
				if(c.enabled) return c;
		if(Camera.main != null) return Camera.main;
		foreach(GameObject root in Engine.Roots())
			foreach(Camera c in root.GetComponentsInChildren<Camera>())
				if(c.enabled) return c;
		return null;
	}

	/// <summary>The screen point where a camera's ray meets the object. The scenes are not written: an object the
	/// code only looked up gets a box collider in front of its camera for this one tap, and a name that is only
	/// matched in code gets a blank button in front of each active camera.</summary>
	private Vector3 PointOn(string name)
	{
		GameObject obj = FindActive(name);
		Collider[] arrCollider = obj == null ? new Collider[0] : obj.GetComponents<Collider>();
		if(arrCollider.Length > 0)
		{
			Camera cam = CameraFor(obj);
			BoxCollider box = arrCollider[0] as BoxCollider;
			Vector3 center = obj.transform.TransformPoint(box != null ? box.center : Vector3.zero);
			return cam == null ? Center : cam.WorldToScreenPoint(center);
		}
		List<Camera> listCamera = new List<Camera>();
		if(obj != null) listCamera.Add(CameraFor(obj));
		else
			foreach(GameObject root in Engine.Roots())
				foreach(Camera c in root.GetComponentsInChildren<Camera>())
					if(c.enabled) listCamera.Add(c);
		foreach(Camera cam in listCamera)
		{
			if(cam == null) continue;
			Vector3 front = cam.transform.position + cam.transform.forward * (cam.nearClipPlane + 0.01f);
			GameObject target = obj;
			if(target == null)
			{
				target = new GameObject(name);
				m_listTemporary.Add(target);
			}
			BoxCollider added = target.AddComponent<BoxCollider>();
			Vector3 scale = target.transform.lossyScale;
			added.center = target.transform.InverseTransformPoint(front);
			added.size = new Vector3(0.001f / NonZero(scale.x), 0.001f / NonZero(scale.y), 0.001f / NonZero(scale.z));
			if(obj != null) m_listTemporary.Add(added);
		}
		return Center;
	}

	private static float NonZero(float f) { return Mathf.Abs(f) < 1e-6f ? 1 : Mathf.Abs(f); }

	private static Vector3 EmptyPoint()
	{
		Camera cam = Camera.main;
		RaycastHit hit;
		for(int y = 1; y < 10; ++y)
			for(int x = 1; x < 10; ++x)
			{
				Vector3 p = new Vector3(Screen.width * x / 10, Screen.height * y / 10, 0);
				if(cam == null || !Physics.Raycast(cam.ScreenPointToRay(p), out hit)) return p;
			}
		return Center;
	}

	// ---- what is shown -----------------------------------------------------------------------

	/// <summary>The text of every visible TextMesh, by the path of its object.</summary>
	public static List<KeyValuePair<string, string>> Texts()
	{
		List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
		foreach(GameObject root in Engine.Roots())
			foreach(TextMesh mesh in root.GetComponentsInChildren<TextMesh>())
			{
				Renderer[] arr = mesh.GetComponents<Renderer>();
				if(arr.Length > 0 && !arr[0].enabled) continue;
				list.Add(new KeyValuePair<string, string>(PathOf(mesh.transform), mesh.text));
			}
		return list;
	}

	/// <summary>The text shown on the object at that path, or null.</summary>
	public static string Text(string path)
	{
		foreach(KeyValuePair<string, string> pair in Texts()) if(pair.Key == path || pair.Key.EndsWith("/" + path)) return pair.Value;
		return null;
	}

	public static List<string> ActiveRoots()
	{
		List<string> list = new List<string>();
		foreach(GameObject root in Engine.Roots()) if(root.activeInHierarchy) list.Add(root.name);
		return list;
	}

	public string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("level: " + Level);
		sb.AppendLine("objects: " + string.Join(", ", ActiveRoots()));
		foreach(KeyValuePair<string, string> pair in Texts())
			sb.AppendLine("text: " + pair.Key + " = " + pair.Value.Replace("\n", "\\n"));
		foreach(string report in Engine.Drain()) sb.AppendLine("report: " + report);
		return sb.ToString();
	}
}
