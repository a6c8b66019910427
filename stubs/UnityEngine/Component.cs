// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and Transform (Unity 3).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.m_Transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public AudioSource audio { get { return m_GameObject.audio; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		// Called on a fresh copy made by Instantiate (engine state that must not be shared).
		internal virtual void OnCloned() { }
	}

	/// <summary>
	/// Unlike Unity's Behaviour, this stub has no enabled property, so a single component cannot be
	/// switched off.
	/// </summary>
	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		internal override void OnCloned() { m_Awoken = m_Started = false; }

		/// <summary>
		/// Only the IEnumerator form of StartCoroutine exists here, while Unity also accepts a
		/// method name.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		/// <summary>
		/// Unlike Unity, the stub exposes no localScale property. Local scale starts at one and
		/// changes only when the parent setter recomputes it to keep the world scale.
		/// </summary>
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		public Vector3 position
		{
			get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 r = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return (object)m_Parent == null ? r : m_Parent.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if ((object)m_Parent != null) p = m_Parent.InverseTransformPoint(p);
			Vector3 d = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(d.x, m_LocalScale.x), Div(d.y, m_LocalScale.y), Div(d.z, m_LocalScale.z));
		}
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				if (ReferenceEquals(value, m_Parent)) return;
				Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
				SetParentRaw(value);
				position = wp; rotation = wr;
				Vector3 ps = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
		}
		internal void SetParentRaw(Transform p)
		{
			if ((object)m_Parent != null) m_Parent.m_Children.Remove(this);
			else Engine.s_Roots.Remove(m_GameObject);
			m_Parent = p;
			if ((object)p != null) p.m_Children.Add(this);
			else if (m_GameObject.m_Live && !m_GameObject.m_Destroyed) Engine.s_Roots.Add(m_GameObject);
		}

		public Transform root { get { Transform t = this; while ((object)t.m_Parent != null) t = t.m_Parent; return t; } }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		// Child by name or by path "A/B" (inactive children included).
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				t = t.m_Children.Find(c => c.name == part);
				if ((object)t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		internal void Collect(List<GameObject> into)
		{
			into.Add(m_GameObject);
			foreach (Transform c in m_Children) c.Collect(into);
		}
	}
}
