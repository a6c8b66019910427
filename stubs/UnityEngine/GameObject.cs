// Stand-in for UnityEngine.GameObject (Unity 3): a named node with a Transform and components,
// its own `active` flag (Unity 3: a child's activity is its own flag), Find, SetActiveRecursively.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_Live;          // part of the scene (false: a prefab template)
		internal bool m_KeepOnLoad;

		public int layer { get; set; }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool live)
		{
			this.name = name;
			m_Live = live;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (live) Engine.s_Roots.Add(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				if (!m_Live) return;
				// Activating only sends Awake to behaviours that have not had it yet, and
				// deactivating only stops coroutines. Unity also sends OnEnable or OnDisable to
				// the object's behaviours at these points, and this stub never does.
				if (value) Engine.AwakeObject(this); else Engine.StopCoroutines(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> all = new List<GameObject>();
			m_Transform.Collect(all);
			foreach (GameObject g in all)
			{
				bool was = g.m_Active;
				g.m_Active = state;
				if (g.m_Live && was && !state) Engine.StopCoroutines(g);
			}
			if (state && m_Live) foreach (GameObject g in all) Engine.AwakeObject(g);
		}

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_Live && m_Active && c is MonoBehaviour mb) Engine.CallAwake(mb);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component[] GetComponents(Type type) { return m_Components.FindAll(c => type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }

		// Unity 3: only components on active objects are returned (unless includeInactive).
		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<GameObject> all = new List<GameObject>();
			m_Transform.Collect(all);
			List<Component> res = new List<Component>();
			foreach (GameObject g in all)
				if (includeInactive || g.m_Active)
					foreach (Component c in g.m_Components) if (type.IsInstanceOfType(c)) res.Add(c);
			return res.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
		}

		// Calls the method of that name on every MonoBehaviour of this object.
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour)) continue;
				// When no MonoBehaviour here has a method of that name, nothing happens in this
				// stub. Unity, by default, logs an error that the message has no receiver.
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
				if (m != null) Engine.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
		}

		// Finds an active scene object by name or by path ("A/B", "/Root/B").
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject g in Engine.LiveObjects())
			{
				if (!g.m_Active) continue;
				Transform t = g.m_Transform;
				int i = parts.Length - 1;
				while (i >= 0 && (object)t != null && t.name == parts[i]) { t = t.m_Parent; i--; }
				if (i < 0 && (!name.StartsWith("/") || (object)t == null)) return g;
			}
			return null;
		}
	}
}
