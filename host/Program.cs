// The host: does what the Unity player did for the game. It builds each level's root objects,
// runs frames on simulated time and takes a player's input typed on stdin, one command a line:
//   tap <button>[#n]       press a visible, enabled button (the n-th of that name, from 1), as a
//                          finger would; nothing happens while the UI blocks input or a page's
//                          Cover hides the button
//   drag <card> <target>   drag a button (in battle also hand0..hand3) onto an object (in battle
//                          also a board cell "row,col")
//   wait <seconds>         let simulated time pass
//   screen                 print what is visible: texts, buttons, money, and in battle the board,
//                          hands and HP
//   back                   the Android back key
//   quit                   end (as does the end of the input)
// A button is named by its object's name or by the end of its path ("Menu/ButtonNg").
// Start: dotnet run --project host -- [--save <prefs file>]   (default ./save.prefs)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
	static int s_ErrorsShown;

	static int Main(string[] args)
	{
		string save = "save.prefs";
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--save") save = args[i + 1];
		Console.OutputEncoding = Encoding.UTF8;
		Start(save);
		Console.WriteLine("started (level " + Application.loadedLevel + ", save " + Engine.PrefsPath + ")");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			Run(line);
		}
		return 0;
	}

	// Boots level 0 on the given save file, as the player starts the game.
	public static void Start(string save)
	{
		Engine.PrefsPath = System.IO.Path.GetFullPath(save);
		Engine.Platform = RuntimePlatform.Android;
		Engine.LevelBuilder = BuildLevel;
		Engine.Reset();
		s_ErrorsShown = 0;
		Engine.LoadLevel(0);
		Settle(1.0f);
	}

	// The scenes held only these roots; the scene managers build the rest from prefabs.
	public static void BuildLevel(int level)
	{
		if (level == 0)
		{
			new GameObject("GameManager", typeof(GameBase));
			return;
		}
		new GameObject("UIManager", typeof(UIManager));
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.transform.position = new Vector3(480, -320, -1000);
		if (level == 1) new GameObject("MapManager", typeof(MapManager));
		else if (level == 2) new GameObject("MissionManager", typeof(MissionManager));
		else if (level == 3) new GameObject("BattleManager", typeof(BattleManager));
	}

	// One typed command, then the frames it takes to settle.
	public static void Run(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "tap":
				if (w.Length < 2) { Console.WriteLine("usage: tap <button>"); return; }
				Tap(line.Substring(4).Trim());
				break;
			case "drag":
				if (w.Length < 3) { Console.WriteLine("usage: drag <card> <target>"); return; }
				Drag(w[1], w[2]);
				break;
			case "wait":
				float s;
				if (w.Length < 2 || !float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s)) { Console.WriteLine("usage: wait <seconds>"); return; }
				Engine.Run(s);
				break;
			case "screen":
				Screen();
				return;
			case "back":
				Engine.KeyPress(KeyCode.Escape);
				break;
			default:
				Console.WriteLine("unknown command (tap, drag, wait, screen, back, quit)");
				return;
		}
		Settle(0.5f);
	}

	// Runs the given time, then on while the level's scene manager is still building its panels,
	// or a panel transition or a sequence (a fade, a realm's animation) plays (at most 5 s more).
	static void Settle(float seconds)
	{
		Engine.Run(seconds);
		for (int i = 0; i < 150 && Transitioning(); i++) Engine.Step();
		for (; s_ErrorsShown < Engine.Errors.Count; s_ErrorsShown++)
		{
			Exception e = Engine.Errors[s_ErrorsShown];
			string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Console.WriteLine("script error: " + e.GetType().Name + ": " + e.Message + " " + at);
		}
	}

	static bool Transitioning()
	{
		foreach (GameObject g in Objects())
		{
			SceneManager m = g.GetComponent<SceneManager>();
			if (m != null && !m.m_PanelReady) return true;
			foreach (UIPanelBase p in g.GetComponents<UIPanelBase>())
				if (p.IsTransitioning) return true;
			SequenceAnimation s = g.GetComponent<SequenceAnimation>();
			if (s != null && g.active && s.IsPlaying()) return true;
		}
		return false;
	}

	static List<GameObject> Objects()
	{
		List<GameObject> all = new List<GameObject>();
		foreach (GameObject r in Engine.Roots) Collect(r.transform, all);
		return all;
	}
	static void Collect(Transform t, List<GameObject> into)
	{
		into.Add(t.gameObject);
		foreach (Transform c in t) Collect(c, into);
	}

	static bool Visible(GameObject g)
	{
		for (Transform t = g.transform; t != null; t = t.parent)
			if (!t.gameObject.active) return false;
		return true;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	static bool Named(GameObject g, string name)
	{
		return g.name == name || PathOf(g.transform).EndsWith("/" + name);
	}

	// The n-th (name#n) visible object of that name that has a T.
	static T Find<T>(string spec) where T : Component
	{
		int n = 1, hash = spec.LastIndexOf('#');
		if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out n)) spec = spec.Substring(0, hash);
		else n = 1;
		foreach (GameObject g in Objects())
		{
			T c = g.GetComponent<T>();
			if (c != null && Visible(g) && Named(g, spec) && --n == 0) return c;
		}
		return null;
	}

	static void Tap(string name)
	{
		AutoSpriteControlBase button = Find<AutoSpriteControlBase>(name);
		if (button == null || !button.controlIsEnabled || button.IsHidden()) Console.WriteLine("no visible enabled button " + name);
		else if (Covered(button.transform)) Console.WriteLine("covered: a page in front hides " + name);
		else if (!UIManager.Tap(button)) Console.WriteLine("input blocked: nothing happens");
	}

	// A page's Cover spans the screen: it hides the buttons of every other object behind it.
	static bool Covered(Transform button)
	{
		foreach (GameObject g in Objects())
			if (g.name == "Cover" && Visible(g) && g.transform.root != button.root && g.transform.position.z < button.position.z) return true;
		return false;
	}

	static void Drag(string cardName, string targetName)
	{
		UIButton card = BattleCard(cardName) ?? Find<UIButton>(cardName);
		Transform target = BattleCell(targetName) ?? Find<Transform>(targetName);
		if (card == null) { Console.WriteLine("no visible card " + cardName); return; }
		if (target == null) { Console.WriteLine("no visible target " + targetName); return; }
		BoxCollider box = target.GetComponent<BoxCollider>();
		Vector3 to = target.position + (box != null ? box.center : Vector3.zero);
		if (!UIManager.Drag(card, ScreenOf(card.transform.position), ScreenOf(to))) Console.WriteLine("input blocked: nothing happens");
	}

	// The game lays out 960x640 with y running down from 0 to -640 (CardDragController).
	static Vector3 ScreenOf(Vector3 world)
	{
		return new Vector3(world.x * UnityEngine.Screen.width / 960f, (world.y + 640f) * UnityEngine.Screen.height / 640f, 0);
	}

	static MainGameController Battle()
	{
		MainGameController c = Global.g_MainGameController;
		return c != null && Visible(c.gameObject) ? c : null;
	}

	static object Field(object o, string name)
	{
		FieldInfo f = o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return f == null ? null : f.GetValue(o);
	}

	static UIButton BattleCard(string name)
	{
		MainGameController c = Battle();
		int i;
		if (c == null || !name.StartsWith("hand") || !int.TryParse(name.Substring(4), out i) || i < 0 || i > 3) return null;
		GameObject[][] hands = Field(c, "m_HandCardPool") as GameObject[][];
		return hands == null || hands[0][i] == null ? null : hands[0][i].GetComponent<UIButton>();
	}

	static Transform BattleCell(string name)
	{
		MainGameController c = Battle();
		string[] rc = name.Split(',');
		int r, col;
		if (c == null || rc.Length != 2 || !int.TryParse(rc[0], out r) || !int.TryParse(rc[1], out col) || r < 0 || r > 4 || col < 0 || col > 4) return null;
		return c.m_DropTargets[r * 5 + col].transform;
	}

	static void Screen()
	{
		Console.WriteLine("level " + Application.loadedLevel + (UIManager.instance != null && UIManager.instance.blockInput ? " (input blocked)" : ""));
		List<string> texts = new List<string>(), buttons = new List<string>();
		Dictionary<string, int> seen = new Dictionary<string, int>();
		Transform wordParent = null;
		foreach (GameObject g in Objects())
		{
			if (!Visible(g)) continue;
			SpriteText t = g.GetComponent<SpriteText>();
			// A story line written one (wide) character per object reads as one text.
			bool letter = t != null && t.Text.Length == 1 && t.Text[0] > 127;
			if (letter && wordParent != null && g.transform.parent == wordParent) texts[texts.Count - 1] += t.Text;
			else if (t != null && t.Text.Length > 0) texts.Add(g.name + "=" + t.Text);
			if (t != null && t.Text.Length > 0) wordParent = letter ? g.transform.parent : null;
			AutoSpriteControlBase b = g.GetComponent<AutoSpriteControlBase>();
			// Cards show in the board and hand lines.
			if (b == null || !b.controlIsEnabled || b.IsHidden() || g.GetComponent<CardGenerator>() != null) continue;
			int n;
			seen[g.name] = n = seen.ContainsKey(g.name) ? seen[g.name] + 1 : 1;
			MapFlag flag = g.GetComponentInParents<MapFlag>();
			buttons.Add(g.name + (n > 1 || Count(g.name) > 1 ? "#" + n : "") + (flag != null ? "(mission " + flag.GetMissionID() + ")" : ""));
		}
		Console.WriteLine("texts: " + string.Join(", ", texts));
		Console.WriteLine("buttons: " + string.Join(", ", buttons));
		if (Global.g_PlayerData != null)
			Console.WriteLine("money " + Global.g_PlayerData.m_Money + ", HP " + Global.g_PlayerData.m_HP + "/" + Global.g_PlayerData.m_HPMax);
		Console.WriteLine("ad banner " + (TapJoyBase.hideBanner ? "hidden" : "shown") + " (shown " + TapjoyPlugin.Requests.FindAll(r => r == "ShowDisplayAd").Count
			+ "x, hidden " + TapjoyPlugin.Requests.FindAll(r => r == "HideDisplayAd").Count + "x), Facebook login requests " + FacebookPlugin.LoginRequests);
		MainGameController c = Battle();
		if (c == null) return;
		byte[][] board = Field(c, "m_PlayCardPanel") as byte[][];
		byte[][] hands = Field(c, "m_HandCard") as byte[][];
		if (board != null)
			for (int r = 0; r < board.Length; r++)
				Console.WriteLine("row " + r + ": " + string.Join(" ", Array.ConvertAll(board[r], Card)));
		if (hands != null)
		{
			Console.WriteLine("your hand (hand0..hand3): " + string.Join(" ", Array.ConvertAll(hands[0], Card)));
			Console.WriteLine("enemy hand: " + string.Join(" ", Array.ConvertAll(hands[1], Card)));
		}
		if (c.m_PlayerCharacter != null && c.m_EnemyCharacter != null)
			Console.WriteLine("HP you " + c.m_PlayerCharacter.Hp + "/" + c.m_PlayerCharacter.MaxHp + ", enemy " + c.m_EnemyCharacter.Hp + "/" + c.m_EnemyCharacter.MaxHp);
	}

	static int Count(string name)
	{
		int n = 0;
		foreach (GameObject g in Objects())
		{
			AutoSpriteControlBase b = g.GetComponent<AutoSpriteControlBase>();
			if (g.name == name && b != null && Visible(g) && b.controlIsEnabled && !b.IsHidden()) n++;
		}
		return n;
	}

	// Card ids as SangokuCard reads them: suit id/13 (D C H S) and rank id%13 (0-12); 52 joker,
	// 53 super joker, 99 empty.
	static string Card(byte id)
	{
		if (id == 99) return "--";
		if (id == 52) return "JK";
		if (id == 53) return "SJ";
		return "DCHS"[id / 13] + (id % 13).ToString();
	}

	static T GetComponentInParents<T>(this GameObject g) where T : Component
	{
		for (Transform t = g.transform; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
