// Stand-in for iTween, the tweening plugin the game used, which is not in the repository. Only the
// members the scripts call: MoveTo, ScaleTo, ColorTo (Hashtable form and (Color, time) form), ValueTo,
// ShakePosition, Stop, Pause, Resume, and the EaseType and LoopType values they name.
// Each tween is an iTween component on the tweened object. Its Update advances by Time.deltaTime
// (after "delay"), applies the eased value, and at the end sets the exact target, sends "oncomplete"
// (with "oncompleteparams") to "oncompletetarget" (default: the tweened object) and removes itself.
// Looping tweens ("loop", "pingPong") run until stopped. Hashtable keys read: time, delay, easetype,
// looptype (enum or name), position, path, movetopath, islocal, scale, color, includechildren, from,
// to, onupdate, onupdatetarget, oncomplete, oncompletetarget, oncompleteparams.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, spring, easeInSine, easeInOutSine, easeInQuart, easeInBounce, easeOutCubic }

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, Scale, Color, Value, Shake }

	Kind m_eKind;
	float m_fTime;
	float m_fDelay;
	float m_fElapsed;
	EaseType m_eEase;
	LoopType m_eLoop;
	bool m_bLocal;
	bool m_bStarted;
	bool m_bReverse;	// the backward half of a ping-pong
	bool m_bPaused;
	bool m_bDone;

	// Start and end values: Vector3 (move, scale, shake amount), Color, or float (ValueTo with numbers).
	object m_oFrom;
	object m_oTo;
	Vector3[] m_arrPath;	// MoveTo along "path" instead of to "position"
	bool m_bMoveToPath;
	Vector3 m_vShake;	// the offset a shake has put on the position

	string m_strOnUpdate;
	GameObject m_oUpdateTarget;
	string m_strOnComplete;
	GameObject m_oCompleteTarget;
	object m_oCompleteParams;

	// ---- the calls the scripts make ----

	public static void MoveTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Move, args);
		t.m_oTo = args["position"];
		t.m_arrPath = args["path"] as Vector3[];
		t.m_bMoveToPath = !(args["movetopath"] is bool) || (bool)args["movetopath"];
		Run(t);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Scale, args);
		t.m_oTo = args["scale"];
		Run(t);
	}

	public static void ColorTo(GameObject target, Color color, float time)
	{
		Hashtable args = new Hashtable();
		args["color"] = color;
		args["time"] = time;
		ColorTo(target, args);
	}

	// Colours the object's renderer material and, unless "includechildren" is false, each child's
	// with a tween of its own (so stopping the parent leaves the children's running).
	public static void ColorTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Color, args);
		t.m_oTo = args["color"];
		Run(t);

		if (!(args["includechildren"] is bool) || (bool)args["includechildren"]) {
			Transform tr = target.transform;
			for (int i = 0; i < tr.childCount; i++) {
				ColorTo(tr.GetChild(i).gameObject, args);
			}
		}
	}

	// Sends each step's value to "onupdate": a float for numbers (ints included), else a Vector3 or a
	// Color as "from" is.
	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, Kind.Value, args);
		t.m_oFrom = Number(args["from"]);
		t.m_oTo = Number(args["to"]);
		Run(t);
	}

	// Jolts the position by up to amount on each axis, fading out over time, and puts it back at the end.
	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		Hashtable args = new Hashtable();
		args["time"] = time;
		iTween t = Launch(target, Kind.Shake, args);
		t.m_oTo = amount;
		Run(t);
	}

	// Ends the object's tweens where they are, without their oncomplete.
	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) {
			t.End();
		}
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) {
			t.m_bPaused = true;
		}
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) {
			t.m_bPaused = false;
		}
	}

	// ---- the tween ----

	// A new move, scale or colour tween on an object replaces the one of the same kind running there.
	static iTween Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (kind == Kind.Move || kind == Kind.Scale || kind == Kind.Color) {
			foreach (iTween old in target.GetComponents<iTween>()) {
				if (old.m_eKind == kind) {
					old.End();
				}
			}
		}

		iTween t = target.AddComponent<iTween>();
		t.m_eKind = kind;
		t.m_fTime = ToFloat(args["time"], 1.0f);
		t.m_fDelay = ToFloat(args["delay"], 0.0f);
		t.m_eEase = ToEnum(args["easetype"], EaseType.linear);
		t.m_eLoop = ToEnum(args["looptype"], LoopType.none);
		t.m_bLocal = args["islocal"] is bool && (bool)args["islocal"];
		t.m_strOnUpdate = args["onupdate"] as string;
		t.m_oUpdateTarget = (args["onupdatetarget"] as GameObject) ?? target;
		t.m_strOnComplete = args["oncomplete"] as string;
		t.m_oCompleteTarget = (args["oncompletetarget"] as GameObject) ?? target;
		t.m_oCompleteParams = args["oncompleteparams"];
		return t;
	}

	// A tween with no time, no delay and no loop is done at once.
	static void Run(iTween t)
	{
		if (t.m_fTime <= 0 && t.m_fDelay <= 0 && t.m_eLoop == LoopType.none) {
			t.Begin();
			t.Finish();
		}
	}

	void Update()
	{
		if (m_bDone || m_bPaused) {
			return;
		}

		float dt = Time.deltaTime;
		if (m_fDelay > 0) {
			m_fDelay -= dt;
			if (m_fDelay > 0) {
				return;
			}
			dt = -m_fDelay;
			m_fDelay = 0;
		}
		if (!m_bStarted) {
			Begin();
		}

		m_fElapsed += dt;
		if (m_fElapsed >= m_fTime) {
			if (m_eLoop == LoopType.none) {
				Finish();
				return;
			}
			m_fElapsed = m_fTime > 0 ? m_fElapsed % m_fTime : 0;
			if (m_eLoop == LoopType.pingPong) {
				m_bReverse = !m_bReverse;
			}
		}

		float f = m_fTime > 0 ? m_fElapsed / m_fTime : 1;
		Step(Ease(m_eEase, m_bReverse ? 1 - f : f));
	}

	// Reads the start value when the tween begins (after its delay).
	void Begin()
	{
		m_bStarted = true;
		switch (m_eKind) {
		case Kind.Move:
			m_oFrom = m_bLocal ? transform.localPosition : transform.position;
			if (m_arrPath != null && m_bMoveToPath && m_arrPath.Length > 0 && m_arrPath[0] != (Vector3)m_oFrom) {
				Vector3[] arrPath = new Vector3[m_arrPath.Length + 1];
				arrPath[0] = (Vector3)m_oFrom;
				m_arrPath.CopyTo(arrPath, 1);
				m_arrPath = arrPath;
			}
			break;
		case Kind.Scale:
			m_oFrom = transform.localScale;
			break;
		case Kind.Color:
			Renderer r = gameObject.renderer;
			m_oFrom = (r != null && r.material != null) ? r.material.color : Color.white;
			break;
		}
	}

	// Applies the value at eased fraction p (0 is the start, 1 the target).
	void Step(float p)
	{
		if (m_eKind == Kind.Shake) {
			Vector3 a = (Vector3)m_oTo;
			float fade = 1 - p;
			Vector3 v = new Vector3(UnityEngine.Random.Range(-a.x, a.x) * fade,
			                        UnityEngine.Random.Range(-a.y, a.y) * fade,
			                        UnityEngine.Random.Range(-a.z, a.z) * fade);
			ShakeTo(v);
		} else if (m_arrPath != null && m_arrPath.Length > 1) {
			float s = p * (m_arrPath.Length - 1);
			int i = System.Math.Max(0, System.Math.Min((int)System.Math.Floor(s), m_arrPath.Length - 2));
			Apply(Lerp(m_arrPath[i], m_arrPath[i + 1], s - i));
		} else {
			Apply(Lerp(m_oFrom, m_oTo, p));
		}
	}

	void Apply(object v)
	{
		switch (m_eKind) {
		case Kind.Move:
			if (m_bLocal) {
				transform.localPosition = (Vector3)v;
			} else {
				transform.position = (Vector3)v;
			}
			break;
		case Kind.Scale:
			transform.localScale = (Vector3)v;
			break;
		case Kind.Color:
			Renderer r = gameObject.renderer;
			if (r != null && r.material != null) {
				r.material.color = (Color)v;
			}
			break;
		case Kind.Value:
			if (!string.IsNullOrEmpty(m_strOnUpdate) && m_oUpdateTarget != null) {
				m_oUpdateTarget.SendMessage(m_strOnUpdate, v, SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}

	// Moves by the change of shake offset, so movement made by others in the meantime is kept.
	void ShakeTo(Vector3 v)
	{
		Vector3 pos = transform.position;
		transform.position = new Vector3(pos.x - m_vShake.x + v.x, pos.y - m_vShake.y + v.y, pos.z - m_vShake.z + v.z);
		m_vShake = v;
	}

	// Sets the exact target, sends oncomplete and removes the tween.
	void Finish()
	{
		m_bDone = true;
		if (m_eKind == Kind.Shake) {
			ShakeTo(Vector3.zero);
		} else if (m_arrPath != null && m_arrPath.Length > 0) {
			Apply(m_arrPath[m_arrPath.Length - 1]);
		} else {
			Apply(m_oTo);
		}

		if (!string.IsNullOrEmpty(m_strOnComplete) && m_oCompleteTarget != null) {
			m_oCompleteTarget.SendMessage(m_strOnComplete, m_oCompleteParams, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}

	// Stops where it is (a shake puts the position back) and removes the tween.
	void End()
	{
		if (m_bDone) {
			return;
		}
		m_bDone = true;
		if (m_eKind == Kind.Shake) {
			ShakeTo(Vector3.zero);
		}
		Destroy(this);
	}

	// ---- helpers ----

	// Easing curves: each runs from 0 at t = 0 to exactly 1 at t = 1.
	static float Ease(EaseType e, float t)
	{
		float u = 1 - t;
		switch (e) {
		case EaseType.easeInSine:
			return 1 - (float)System.Math.Cos(t * System.Math.PI / 2);
		case EaseType.easeInOutSine:
			return (1 - (float)System.Math.Cos(t * System.Math.PI)) / 2;
		case EaseType.easeInQuart:
			return t * t * t * t;
		case EaseType.easeOutCubic:
			return 1 - u * u * u;
		case EaseType.spring:		// overshoots, then settles
			return 1 - (float)System.Math.Cos(t * System.Math.PI * 2.5) * u * u;
		case EaseType.easeInBounce:	// small hops growing into the target
			return (float)System.Math.Abs(System.Math.Cos(u * System.Math.PI * 1.5)) * t * t;
		default:
			return t;
		}
	}

	static object Lerp(object a, object b, float p)
	{
		if (a is Vector3) {
			Vector3 x = (Vector3)a, y = (Vector3)b;
			return new Vector3(x.x + (y.x - x.x) * p, x.y + (y.y - x.y) * p, x.z + (y.z - x.z) * p);
		}
		if (a is Color) {
			Color x = (Color)a, y = (Color)b;
			return new Color(x.r + (y.r - x.r) * p, x.g + (y.g - x.g) * p, x.b + (y.b - x.b) * p, x.a + (y.a - x.a) * p);
		}
		float f = (float)a;
		return f + ((float)b - f) * p;
	}

	// Numbers become floats; Vector3 and Color stay as they are.
	static object Number(object o)
	{
		if (o is Vector3 || o is Color) {
			return o;
		}
		return ToFloat(o, 0.0f);
	}

	static float ToFloat(object o, float fDefault)
	{
		return o == null ? fDefault : System.Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture);
	}

	static T ToEnum<T>(object o, T eDefault) where T : struct
	{
		if (o is T) {
			return (T)o;
		}
		T e;
		if (o is string && System.Enum.TryParse<T>((string)o, true, out e)) {
			return e;
		}
		return eDefault;
	}
}
