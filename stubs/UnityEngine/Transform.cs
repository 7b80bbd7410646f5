// Stand-in for the Unity engine: the Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_listChild = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				// Unity keeps the world position, rotation and scale when the parent changes.
				Vector3 vPos = position;
				Quaternion qRot = rotation;
				Vector3 vScale = lossyScale;
				SetParentLocal(value);
				position = vPos;
				rotation = qRot;
				Vector3 vParentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
				localScale = new Vector3(Div(vScale.x, vParentScale.x), Div(vScale.y, vParentScale.y), Div(vScale.z, vParentScale.z));
			}
		}
		private static float Div(float a, float b) { return b == 0 ? a : a / b; }

		internal void SetParentLocal(Transform value)
		{
			if(m_parent != null) m_parent.m_listChild.Remove(this);
			m_parent = value;
			if(value != null) value.m_listChild.Add(this);
		}

		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_listChild.Count; } }
		public int GetChildCount() { return m_listChild.Count; }
		public Transform GetChild(int index) { return m_listChild[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(m_listChild).GetEnumerator(); }
		public void DetachChildren() { foreach(Transform t in new List<Transform>(m_listChild)) t.parent = null; }
		public bool IsChildOf(Transform t) { for(Transform p = this; p != null; p = p.m_parent) if(p == t) return true; return false; }

		public Transform FindChild(string name) { return Find(name); }
		/// <summary>
		/// Unlike Unity, whose Find gives null when a path step has no matching child, this one
		/// makes each missing step, so it never gives null. Only the internal overload with bMake
		/// false gives null, and both overloads pass over children whose objects are marked
		/// destroyed.
		/// </summary>
		public Transform Find(string name) { return Find(name, true); }
		internal Transform Find(string name, bool bMake)
		{
			Transform cur = this;
			foreach(string strPart in name.Split('/'))
			{
				Transform next = null;
				foreach(Transform t in cur.m_listChild) if(t.name == strPart && !t.m_gameObject.m_bDestroyed) { next = t; break; }
				if(next == null)
				{
					if(!bMake) return null;
					// The scenes are not written: a child the code looks up is made blank.
					GameObject obj = new GameObject(strPart, m_gameObject.m_bAsset);
					obj.transform.SetParentLocal(cur);
					next = obj.transform;
				}
				cur = next;
			}
			return cur;
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 lossyScale
		{
			get
			{
				if(m_parent == null) return localScale;
				Vector3 p = m_parent.lossyScale;
				return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);
			}
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, v);
			return m_parent == null ? p : m_parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 p = (m_parent == null ? v : m_parent.InverseTransformPoint(v)) - localPosition;
			p = Quaternion.Inverse(localRotation) * p;
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		public Vector3 TransformDirection(Vector3 v) { return rotation * v; }
		public Vector3 InverseTransformDirection(Vector3 v) { return Quaternion.Inverse(rotation) * v; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.Self ? rotation * translation : translation;
		}
		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if(relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if(relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		// Unity 4's obsolete form: the angle is in radians, about a local axis.
		public void RotateAroundLocal(Vector3 axis, float angle) { Rotate(axis, angle * Mathf.Rad2Deg, Space.Self); }
		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if(dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, worldUp);
		}
	}
}
