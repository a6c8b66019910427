// Stand-in for UnityEngine's static services (Unity 3): Time, Screen, Debug, Input, Event,
// Application, PlayerPrefs. Time and input are simulated by Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)Engine.s_Time; } }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 960 by 640 screen that code can also set here, unlike Unity, where these are
		/// read-only and give the real display size.
		/// </summary>
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
	}

	public static class Debug
	{
		/// <summary>
		/// Goes to Engine.Log, and is dropped when that is null, unlike Unity, which always writes
		/// to its own console and log.
		/// </summary>
		public static void Log(object message) { Engine.Log?.WriteLine(message); }
		public static void LogError(object message) { Engine.Log?.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Engine.Log?.WriteLine(e); }
	}

	public enum KeyCode { Escape = 27 }

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, Repaint = 7 }

	// The OnGUI event of this frame: a simulated mouse/key event (Engine.MouseDown...) or Repaint.
	public sealed class Event
	{
		public static Event current { get; internal set; }
		public EventType type { get; set; }
		public int button { get; set; }
		public KeyCode keyCode { get; set; }
		internal Vector3 m_ScreenPosition;
		internal bool m_Move;
	}

	public static class Input
	{
		internal static bool[] s_Held = new bool[3];
		internal static Dictionary<KeyCode, int> s_KeyFrame = new Dictionary<KeyCode, int>();

		public static Vector3 mousePosition { get; set; }
		public static bool GetKeyDown(KeyCode key) { int f; return s_KeyFrame.TryGetValue(key, out f) && f == Engine.s_Frame; }

		internal static void Reset()
		{
			s_Held = new bool[3];
			s_KeyFrame.Clear(); mousePosition = Vector3.zero;
		}
		// Applies a queued event to the input state of the current frame.
		internal static void Apply(Event e)
		{
			mousePosition = e.m_ScreenPosition;
			if (e.m_Move) e.type = s_Held[0] ? EventType.MouseDrag : EventType.MouseMove;
			else if (e.type == EventType.MouseDown) s_Held[e.button] = true;
			else if (e.type == EventType.MouseUp) s_Held[e.button] = false;
			else if (e.type == EventType.KeyDown) s_KeyFrame[e.keyCode] = Engine.s_Frame;
		}
	}

	public enum RuntimePlatform
	{
		IPhonePlayer = 8, Android = 11
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static int loadedLevel { get { return Engine.s_LoadedLevel; } }
		// The level loads at the end of the frame (Engine.LevelBuilder builds it).
		public static void LoadLevel(int index) { Engine.s_PendingLevel = index; }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, which opens the URL in the system's browser or
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { }
	}

	// Keys live in the file Engine.PrefsPath (one "type<TAB>key<TAB>value" line each, \-escaped),
	// written on every Set and on Save; with no path they stay in memory.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null && s_LoadedFrom == Engine.PrefsPath) return s_Values;
				s_Values = new Dictionary<string, object>();
				s_LoadedFrom = Engine.PrefsPath;
				if (s_LoadedFrom != null && File.Exists(s_LoadedFrom))
					foreach (string line in File.ReadAllLines(s_LoadedFrom, Encoding.UTF8))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string v = Unescape(p[2]);
						s_Values[Unescape(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return s_Values;
			}
		}
		internal static void Reset() { s_Values = null; }
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T t ? t : defaultValue; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void Save()
		{
			if (Engine.PrefsPath == null) return;
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : "s";
				b.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t')
					.Append(Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(Engine.PrefsPath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Engine.PrefsPath, b.ToString(), new UTF8Encoding(false));
		}
	}
}
