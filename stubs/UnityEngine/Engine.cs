// Stand-in only (no Unity counterpart): drives the engine stand-in for the host and the tests.
//
//   Engine.Reset()                 clears the scene, time, input, coroutines, pending level, the
//                                  Resources cache, Errors/JavaCalls; PlayerPrefs
//                                  re-read from PrefsPath. Keeps the settings below.
//   Engine.ResourcesRoot           folder of Resources.Load (default: nearest "Resources" folder
//                                  upward from the current dir, else from AppContext.BaseDirectory)
//   Engine.PrefsPath               PlayerPrefs file (null: kept in memory only)
//   Engine.LevelBuilder            Action<int>: builds level n's root objects when it loads; their
//                                  Awake runs when the builder returns (all of them exist by then)
//   Engine.Platform                Application.platform (default Android)
//   Engine.LoadLevel(n)            loads level n now (what Application.LoadLevel does at frame end)
//   Engine.Step()                  runs one frame of FrameTime (1/30 s) simulated time
//   Engine.Run(seconds)            runs frames for that simulated time
//   Engine.Roots                   live root objects (scene order), for screen prints and tests
//   Engine.Errors                  exceptions thrown by scripts (Unity logs them and goes on)
//   Engine.Log                     where Debug.Log writes (default Console.Error; null: dropped)
//   Engine.JavaCalls               AndroidJavaObject calls, recorded
//
// Frame order: time advances; one queued input event is applied; Start for behaviours not started
// yet; Update; coroutines; OnGUI (Event.current = that input event, else Repaint);
// then Destroy and a pending Application.LoadLevel.
//
// Input simulation: Engine.MouseDown(pos, button), MouseMove(pos), MouseUp(pos, button) and
// KeyPress(key) queue events; each Step applies the next one (one per frame, in order):
// Input.mousePosition = pos (screen pixels, y up), GetKeyDown is true in the frame that applies
// the event, and that frame's OnGUI sees Event.current with type MouseDown / MouseUp / MouseDrag
// (a move while button 0 is held, else MouseMove) / KeyDown. Back key: KeyPress(KeyCode.Escape).
// Input.mousePosition can also be set directly (it holds until the next applied event).
// Screen.width/height: settable, 960x640.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 30f;
		public static string ResourcesRoot { get; set; } = FindResources();
		public static string PrefsPath { get; set; }
		public static Action<int> LevelBuilder { get; set; }
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;
		public static TextWriter Log { get; set; } = Console.Error;
		public static List<Exception> Errors { get; } = new List<Exception>();
		public static List<string> JavaCalls { get; } = new List<string>();

		internal static readonly List<GameObject> s_Roots = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly Queue<Event> s_Events = new Queue<Event>();
		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> s_Methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
		internal static int s_Frame, s_PendingLevel = -1, s_LoadedLevel;
		internal static double s_Time;
		static List<MonoBehaviour> s_DeferredAwake;

		static string FindResources()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return Path.Combine(d.FullName, "Resources");
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		public static GameObject[] Roots { get { return s_Roots.FindAll(g => !g.m_Destroyed).ToArray(); } }

		public static void Reset()
		{
			foreach (GameObject g in s_Roots.ToArray()) DestroyNow(g);
			s_Roots.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Events.Clear();
			Errors.Clear(); JavaCalls.Clear();
			s_Frame = 0; s_Time = 0; s_PendingLevel = -1; s_LoadedLevel = 0;
			Time.deltaTime = 0; Event.current = null;
			Input.Reset(); PlayerPrefs.Reset(); Resources.s_Cache.Clear();
		}

		public static void MouseDown(Vector3 position, int button = 0) { s_Events.Enqueue(new Event { type = EventType.MouseDown, button = button, m_ScreenPosition = position }); }
		public static void MouseUp(Vector3 position, int button = 0) { s_Events.Enqueue(new Event { type = EventType.MouseUp, button = button, m_ScreenPosition = position }); }
		public static void MouseMove(Vector3 position) { s_Events.Enqueue(new Event { m_Move = true, m_ScreenPosition = position }); }
		public static void KeyPress(KeyCode key) { s_Events.Enqueue(new Event { type = EventType.KeyDown, keyCode = key, m_ScreenPosition = Input.mousePosition }); }

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < n; i++) Step();
		}

		public static void Step()
		{
			s_Frame++;
			Time.deltaTime = FrameTime;
			s_Time += Time.deltaTime;
			Event input = s_Events.Count > 0 ? s_Events.Dequeue() : null;
			if (input != null) Input.Apply(input);

			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in LiveObjects())
				foreach (Component c in g.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
			foreach (MonoBehaviour b in list)
				if (Runs(b) && !b.m_Started)
				{
					b.m_Started = true;
					object r = CallMessage(b, "Start");
					if (r is IEnumerator e) StartCoroutine(b, e);
				}
			foreach (MonoBehaviour b in list) if (Runs(b) && b.m_Started) CallMessage(b, "Update");

			foreach (Coroutine c in s_Coroutines.ToArray()) if (!c.m_Done && Ready(c)) Advance(c);
			s_Coroutines.RemoveAll(c => c.m_Done);

			Event.current = input ?? new Event { type = EventType.Repaint, m_ScreenPosition = Input.mousePosition };
			foreach (MonoBehaviour b in list) if (Runs(b) && b.m_Started) CallMessage(b, "OnGUI");
			Event.current = null;

			foreach (KeyValuePair<Object, double> d in s_DestroyQueue.ToArray())
				if (d.Value <= s_Time + 1e-6) { s_DestroyQueue.Remove(d); DestroyNow(d.Key); }
			if (s_PendingLevel >= 0) LoadLevel(s_PendingLevel);
		}

		public static void LoadLevel(int index)
		{
			s_PendingLevel = -1;
			foreach (GameObject g in s_Roots.ToArray()) if (!g.m_KeepOnLoad) DestroyNow(g);
			s_LoadedLevel = index;
			// As a scene load: every object of the level exists before the first Awake runs.
			List<MonoBehaviour> deferred = s_DeferredAwake = new List<MonoBehaviour>();
			try { LevelBuilder?.Invoke(index); }
			finally { s_DeferredAwake = null; }
			foreach (MonoBehaviour b in deferred) if (!b.m_Destroyed && b.m_GameObject.m_Active) CallAwake(b);
		}

		static bool Runs(MonoBehaviour b) { return !b.m_Destroyed && b.m_GameObject.m_Active && b.m_Awoken && b.m_GameObject.m_Live; }

		// Live scene objects, depth first in scene order.
		internal static List<GameObject> LiveObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject g in s_Roots) if (!g.m_Destroyed) g.m_Transform.Collect(all);
			return all;
		}

		// ---- lifecycle ----
		internal static void CallAwake(MonoBehaviour b)
		{
			if (b.m_Awoken) return;
			if (s_DeferredAwake != null) { if (!s_DeferredAwake.Contains(b)) s_DeferredAwake.Add(b); return; }
			b.m_Awoken = true;
			CallMessage(b, "Awake");
		}
		internal static void AwakeObject(GameObject g)
		{
			foreach (Component c in g.m_Components.ToArray())
				if (c is MonoBehaviour mb && g.m_Active && !c.m_Destroyed) CallAwake(mb);
		}

		static object CallMessage(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name, 0);
			return m == null ? null : Call(b, m, null);
		}

		internal static object Call(object target, MethodInfo m, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}
		static void Report(Exception e) { Errors.Add(e); Debug.LogException(e); }

		// A Unity message: the most derived instance method of that name (any access) with that
		// many parameters.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			Tuple<Type, string, int> key = Tuple.Create(type, name, parameters);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition) { found = m; break; }
			return s_Methods[key] = found;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			if (!owner.m_GameObject.m_Active)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.m_Done = true;
				return c;
			}
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if (s_Frame < c.m_ResumeFrame) return false;
			if (c.m_Wait is WaitForSeconds) return s_Time >= c.m_ResumeTime - 1e-6;
			if (c.m_Wait is Coroutine n) return n.m_Done;
			if (c.m_Wait is WWW w) return w.isDone;
			return true;
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try { more = c.m_Routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || c.m_Done) { c.m_Done = true; return; }
			c.m_Wait = c.m_Routine.Current;
			c.m_ResumeFrame = s_Frame + 1;
			if (c.m_Wait is WaitForSeconds w) c.m_ResumeTime = s_Time + w.m_Seconds;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines) if (ReferenceEquals(c.m_Owner, owner)) c.m_Done = true;
		}
		internal static void StopCoroutines(GameObject g)
		{
			foreach (Coroutine c in s_Coroutines) if (ReferenceEquals(c.m_Owner.m_GameObject, g)) c.m_Done = true;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, float t)
		{
			if ((object)obj != null) s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			GameObject owner = go ?? comp?.m_GameObject;
			if ((object)owner != null && !owner.m_Live) return;     // prefab templates are assets: kept
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				go.m_Transform.Collect(all);
				go.m_Transform.SetParentRaw(null);
				s_Roots.Remove(go);
				foreach (GameObject g in all)
				{
					g.m_Destroyed = true;
					StopCoroutines(g);
					foreach (Component c in g.m_Components) c.m_Destroyed = true;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform) return;
				comp.m_Destroyed = true;
				comp.m_GameObject.m_Components.Remove(comp);
				if (comp is MonoBehaviour mb) StopCoroutines(mb);
			}
			else obj.m_Destroyed = true;
		}
	}
}
