// Stand-in for UnityEngine.Resources (Unity 3), reading Engine.ResourcesRoot:
// Load(path) gives <path>.prefab -> a prefab (a template GameObject graph: not alive, no Awake,
// not found by GameObject.Find, not updated; Instantiate makes live copies), <path>.txt/.bytes ->
// TextAsset, <path>.png/.jpg -> Texture2D; missing -> null. Loads are cached per path
// (Engine.Reset clears the cache).
//
// Prefab file format (Resources/**/X.prefab):
//   # comment line
//   Title                                   <- an object line: its path; the first is the root
//   	UIPanel                             <- a component line (indented with a tab): type name, then field=value pairs
//   	TitlePanel myPanel=@Title:UIPanel m_Speed=1.5 m_Label="two words"
//   Title/StartButton inactive              <- child of Title (path = parent path + "/" + name); "inactive" sets active=false
//   	Transform localPosition=(0,1,0)     <- Transform line sets fields on the object's own transform
//   	UIButton scriptWithMethodToInvoke=@Title:TitlePanel methodToInvoke=OnPressStart
//   	BoxCollider size=(2,2,1)
// An object line may also set GameObject members after the path: `Title/Target layer=9`.
// Values (converted to the field's type):
// - `@Title/StartButton` -> that GameObject of the same prefab; `@Title/StartButton:UIButton` -> its
//   component of that type (also base types). A GameObject link given to a Component field takes
//   that object's component of the field's type.
// - `$English/Prefabs/CardObject` -> Resources.Load of that path (prefab, TextAsset or Texture),
//   exact path under Resources/.
// - numbers, `true`/`false`, enum member names, `"quoted string"` (use \" for a quote) or a bare
//   word as string, `null`.
// - `(x,y)` / `(x,y,z)` / `(r,g,b,a)` for Vector2 / Vector3 / Color / Rect-like structs (the
//   struct's fields in order; a Color of three values has a=1).
// - `[a,b,c]` -> array or List<T> of any of the above (whitespace after commas allowed inside []
//   and ()).
// - Field names: public or private instance fields or settable properties, looked up on the type
//   and its bases. Dotted/indexed paths reach nested values: `m_Lines[0].m_Text="x"`,
//   `transitions[2].duration=0.5` (arrays and lists grow to the index; null objects are created).
// - Objects get Awake when instantiated (if active), Start before their first Update.
// - On Instantiate, links inside the prefab are remapped to the copy; links to other
//   prefabs/assets are kept.
// - GetComponent(s)InChildren skip inactive objects (Unity 3), so keep a root script's object active.
// An unknown component type, field, object or resource throws a FormatException "file:line: ...".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (!s_Cache.TryGetValue(path, out o))
			{
				try { o = s_Cache[path] = LoadFile(path); }
				catch { s_Cache.Remove(path); throw; }
			}
			return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
		}

		static Object LoadFile(string path)
		{
			string b = Path.Combine(Engine.ResourcesRoot, path), name = Path.GetFileName(path);
			if (File.Exists(b + ".prefab")) return Prefab.Parse(path, b + ".prefab");
			foreach (string ext in new[] { ".txt", ".bytes" })
				if (File.Exists(b + ext)) return new TextAsset { name = name, text = File.ReadAllText(b + ext) };
			foreach (string ext in new[] { ".png", ".jpg" })
				if (File.Exists(b + ext)) return new Texture2D { name = name };
			return null;
		}
	}

	// Parses the prefab format above into a template graph.
	static class Prefab
	{
		static Dictionary<string, Type> s_Types;

		sealed class Ctx
		{
			public string file; public int line;
			public Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
			public Exception Fail(string msg) { return new FormatException(file + ":" + line + ": " + msg); }
		}

		public static GameObject Parse(string resPath, string file)
		{
			Ctx ctx = new Ctx { file = file };
			List<KeyValuePair<int, KeyValuePair<object, List<string>>>> pending = new List<KeyValuePair<int, KeyValuePair<object, List<string>>>>();
			GameObject root = null, current = null;
			string[] lines = File.ReadAllLines(file);
			for (int i = 0; i < lines.Length; i++)
			{
				ctx.line = i + 1;
				string raw = lines[i], t = raw.Trim();
				if (t.Length == 0 || t.StartsWith("#")) continue;
				List<string> tokens = Split(t, ' ', ctx);
				object target;
				if (!char.IsWhiteSpace(raw[0]))
				{
					string p = tokens[0];
					int slash = p.LastIndexOf('/');
					current = new GameObject(slash < 0 ? p : p.Substring(slash + 1), false);
					if (ctx.objects.ContainsKey(p)) throw ctx.Fail("object '" + p + "' defined twice");
					if ((object)root == null)
					{
						if (slash >= 0) throw ctx.Fail("the root path '" + p + "' has a '/'");
						root = current;
					}
					else
					{
						GameObject parent;
						if (slash < 0 || !ctx.objects.TryGetValue(p.Substring(0, slash), out parent))
							throw ctx.Fail("no parent object for '" + p + "' (define the parent first, under the root '" + root.name + "')");
						current.m_Transform.m_Parent = parent.m_Transform;
						parent.m_Transform.m_Children.Add(current.m_Transform);
					}
					ctx.objects[p] = current;
					if (tokens.Remove("inactive")) current.m_Active = false;
					target = current;
				}
				else
				{
					if ((object)current == null) throw ctx.Fail("component line before any object line");
					Type type = FindType(tokens[0]);
					if (type == null) throw ctx.Fail("unknown component type '" + tokens[0] + "'");
					target = type == typeof(Transform) ? current.m_Transform : current.AddComponent(type);
				}
				tokens.RemoveAt(0);
				pending.Add(new KeyValuePair<int, KeyValuePair<object, List<string>>>(i + 1, new KeyValuePair<object, List<string>>(target, tokens)));
			}
			if ((object)root == null) throw ctx.Fail("no object line");
			Resources.s_Cache[resPath] = root;     // links back to this prefab resolve to it
			foreach (var p in pending)
			{
				ctx.line = p.Key;
				foreach (string field in p.Value.Value)
				{
					int eq = field.IndexOf('=');
					if (eq <= 0) throw ctx.Fail("expected name=value, got '" + field + "'");
					Assign(p.Value.Key, field.Substring(0, eq).Split('.'), 0, field.Substring(eq + 1), ctx);
				}
			}
			return root;
		}

		static Type FindType(string name)
		{
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, Type>();
				foreach (Type t in typeof(Object).Assembly.GetTypes())
				{
					if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) continue;
					s_Types[t.FullName] = t;
					s_Types[t.Name] = s_Types.ContainsKey(t.Name) && s_Types[t.Name] != t ? null : t;
				}
			}
			Type found;
			if (s_Types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())     // components of a host or test assembly
				if (a != typeof(Object).Assembly)
					foreach (Type t in a.GetTypes())
						if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) return t;
			return null;
		}

		// Splits at `sep` outside quotes, () and [].
		static List<string> Split(string s, char sep, Ctx ctx)
		{
			List<string> res = new List<string>();
			StringBuilder cur = new StringBuilder();
			int depth = 0; bool quote = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (quote)
				{
					if (c == '\\' && i + 1 < s.Length) { cur.Append(c).Append(s[++i]); continue; }
					if (c == '"') quote = false;
				}
				else if (c == '"') quote = true;
				else if (c == '(' || c == '[') depth++;
				else if (c == ')' || c == ']') depth--;
				else if (depth == 0 && (sep == ' ' ? char.IsWhiteSpace(c) : c == sep))
				{
					if (cur.Length > 0 || sep != ' ') res.Add(cur.ToString().Trim());
					cur.Clear();
					continue;
				}
				cur.Append(c);
			}
			if (quote || depth != 0) throw ctx.Fail("unbalanced quotes or brackets in '" + s + "'");
			if (cur.Length > 0 || (sep != ' ' && res.Count > 0)) res.Add(cur.ToString().Trim());
			return res;
		}

		static MemberInfo FindMember(Type type, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, flags);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(name, flags);
				if (p != null && p.CanRead && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static Type ElementType(Type t)
		{
			if (t.IsArray) return t.GetElementType();
			if (t.IsGenericType && typeof(IList).IsAssignableFrom(t)) return t.GetGenericArguments()[0];
			return null;
		}

		static object Create(Type t, Ctx ctx)
		{
			if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsArray) throw ctx.Fail("cannot create a " + t.Name + " on the way; set it first");
			return Activator.CreateInstance(t, true);
		}

		// Sets segs[i..] on obj (a boxed struct is changed in place) and returns obj.
		static object Assign(object obj, string[] segs, int i, string value, Ctx ctx)
		{
			string seg = segs[i], name = seg;
			int idx = -1, b = seg.IndexOf('[');
			if (b >= 0)
			{
				name = seg.Substring(0, b);
				if (!seg.EndsWith("]") || !int.TryParse(seg.Substring(b + 1, seg.Length - b - 2), out idx)) throw ctx.Fail("bad index in '" + seg + "'");
			}
			MemberInfo m = FindMember(obj.GetType(), name);
			if (m == null) throw ctx.Fail(obj.GetType().Name + " has no field or property '" + name + "'");
			FieldInfo f = m as FieldInfo;
			PropertyInfo p = m as PropertyInfo;
			Type mt = f != null ? f.FieldType : p.PropertyType;
			bool last = i == segs.Length - 1;
			object cur = last && idx < 0 ? null : (f != null ? f.GetValue(obj) : p.GetValue(obj));
			object nv;
			if (idx < 0) nv = last ? Convert(value, mt, ctx) : Assign(cur ?? Create(mt, ctx), segs, i + 1, value, ctx);
			else
			{
				Type et = ElementType(mt);
				if (et == null) throw ctx.Fail(name + " is not an array or list");
				IList list = (IList)cur;
				if (mt.IsArray && (list == null || list.Count <= idx))
				{
					Array a = Array.CreateInstance(et, idx + 1);
					if (list != null) ((Array)list).CopyTo(a, 0);
					list = a;
				}
				else if (list == null) list = (IList)Create(mt, ctx);
				while (list.Count <= idx) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
				list[idx] = last ? Convert(value, et, ctx) : Assign(list[idx] ?? Create(et, ctx), segs, i + 1, value, ctx);
				nv = list;
			}
			if (f != null) f.SetValue(obj, nv);
			else if (p.CanWrite) p.SetValue(obj, nv);
			else if (mt.IsValueType || last) throw ctx.Fail(name + " cannot be set");
			return obj;
		}

		static object Convert(string v, Type t, Ctx ctx)
		{
			if (v == "null")
			{
				if (t.IsValueType) throw ctx.Fail("null for a " + t.Name);
				return null;
			}
			if (v.StartsWith("@")) return Link(v.Substring(1), t, ctx);
			if (v.StartsWith("$"))
			{
				Object a = Resources.Load(v.Substring(1));
				if (a == null) throw ctx.Fail("no resource '" + v.Substring(1) + "' under " + Engine.ResourcesRoot);
				return Adapt(a, t, v, ctx);
			}
			if (v.StartsWith("["))
			{
				Type et = t == typeof(object) ? typeof(object) : ElementType(t);
				if (et == null || !v.EndsWith("]")) throw ctx.Fail("a list given for a " + t.Name);
				List<string> items = v.Length == 2 ? new List<string>() : Split(v.Substring(1, v.Length - 2), ',', ctx);
				IList list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Create(t.IsInterface ? typeof(List<>).MakeGenericType(et) : t, ctx);
				for (int k = 0; k < items.Count; k++)
					if (t.IsArray) list[k] = Convert(items[k], et, ctx); else list.Add(Convert(items[k], et, ctx));
				return list;
			}
			if (v.StartsWith("("))
			{
				if (!t.IsValueType || t.IsPrimitive || t.IsEnum || !v.EndsWith(")")) throw ctx.Fail("a tuple given for a " + t.Name);
				List<string> items = Split(v.Substring(1, v.Length - 2), ',', ctx);
				FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (items.Count > fields.Length) throw ctx.Fail("too many values for a " + t.Name);
				object box = Activator.CreateInstance(t);
				if (t == typeof(Color)) box = Color.white;
				for (int k = 0; k < items.Count; k++) fields[k].SetValue(box, Convert(items[k], fields[k].FieldType, ctx));
				return box;
			}
			if (v.StartsWith("\""))
			{
				if (v.Length < 2 || !v.EndsWith("\"")) throw ctx.Fail("unterminated string " + v);
				StringBuilder s = new StringBuilder();
				for (int k = 1; k < v.Length - 1; k++) s.Append(v[k] == '\\' && k + 1 < v.Length - 1 ? v[++k] : v[k]);
				if (t == typeof(string) || t == typeof(object)) return s.ToString();
				v = s.ToString();
			}
			if (t == typeof(string) || t == typeof(object)) return v;
			try
			{
				if (t.IsEnum) return Enum.Parse(t, v.Replace('|', ','));
				if (t == typeof(bool)) return bool.Parse(v);
				if (t.IsPrimitive) return System.Convert.ChangeType(t == typeof(float) || t == typeof(double) ? v.TrimEnd('f', 'F') : v, t, CultureInfo.InvariantCulture);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
			{
				throw ctx.Fail("'" + v + "' is not a " + t.Name);
			}
			throw ctx.Fail("cannot give '" + v + "' to a " + t.Name);
		}

		static object Link(string link, Type t, Ctx ctx)
		{
			int colon = link.IndexOf(':');
			string path = colon < 0 ? link : link.Substring(0, colon);
			GameObject go;
			if (!ctx.objects.TryGetValue(path, out go)) throw ctx.Fail("no object '" + path + "' in this prefab (define it before or after, with its full path)");
			if (colon < 0) return Adapt(go, t, link, ctx);
			string tname = link.Substring(colon + 1);
			foreach (Component c in go.m_Components)
				for (Type ct = c.GetType(); ct != null; ct = ct.BaseType)
					if (ct.Name == tname || ct.FullName == tname) return Adapt(c, t, link, ctx);
			throw ctx.Fail("object '" + path + "' has no " + tname + " component (list it before using it)");
		}

		static object Adapt(Object o, Type t, string what, Ctx ctx)
		{
			if (t.IsInstanceOfType(o)) return o;
			GameObject go = o as GameObject;
			if ((object)go != null && typeof(Component).IsAssignableFrom(t))
			{
				Component c = go.GetComponent(t);
				if ((object)c != null) return c;
			}
			if (o is Component comp && t == typeof(GameObject)) return comp.gameObject;
			throw ctx.Fail(what + " is a " + o.GetType().Name + ", not a " + t.Name);
		}
	}

	// Instantiate: deep copy of a GameObject graph (components by MemberwiseClone; links inside
	// the graph, also in arrays, lists, dictionaries, structs and the game's own plain objects, go
	// to the copies; delegates are dropped, as Unity does not copy them), brought alive.
	static class Cloner
	{
		static readonly Dictionary<Type, bool> s_Deep = new Dictionary<Type, bool>();
		static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if ((object)src == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> all = new List<GameObject>();
			src.m_Transform.Collect(all);
			List<GameObject> copies = new List<GameObject>();
			List<Component> comps = new List<Component>();
			foreach (GameObject s in all)
			{
				GameObject g = new GameObject(s.name, false) { m_Active = s.m_Active, layer = s.layer };
				g.m_Components.Clear();
				foreach (Component c in s.m_Components)
				{
					Component cc = (Component)c.ShallowCopy();
					cc.m_GameObject = g;
					g.m_Components.Add(cc);
					map[c] = cc;
					if (cc is Transform tc)
					{
						g.m_Transform = tc;
						tc.m_Children = new List<Transform>();
						tc.m_Parent = s == src ? null : (Transform)map[c.transform.m_Parent];
						if ((object)tc.m_Parent != null) tc.m_Parent.m_Children.Add(tc);
					}
					else comps.Add(cc);
				}
				map[s] = g;
				copies.Add(g);
			}
			foreach (Component cc in comps)
			{
				FixFields(cc, typeof(Component), map);
				cc.OnCloned();
			}
			GameObject root = copies[0];
			root.name = src.name + "(Clone)";
			foreach (GameObject g in copies) g.m_Live = true;
			Engine.s_Roots.Add(root);
			if (position.HasValue) root.m_Transform.position = position.Value;
			if (rotation.HasValue) root.m_Transform.rotation = rotation.Value;
			foreach (GameObject g in copies) if (g.m_Active && !g.m_Destroyed) Engine.AwakeObject(g);
			return (Object)map[original];
		}

		static bool NeedsDeep(Type t)
		{
			bool deep;
			if (s_Deep.TryGetValue(t, out deep)) return deep;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsPointer) return s_Deep[t] = false;
			if (!t.IsValueType) return s_Deep[t] = true;
			s_Deep[t] = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (NeedsDeep(f.FieldType)) return s_Deep[t] = true;
			return false;
		}

		static void FixFields(object obj, Type stop, Dictionary<object, object> map)
		{
			for (Type t = obj.GetType(); t != stop && t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(obj);
					if (v != null && NeedsDeep(v.GetType())) f.SetValue(obj, Copy(v, map));
				}
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object r;
			if (v is Object) return map.TryGetValue(v, out r) ? r : v;
			if (v is Delegate) return null;
			Type t = v.GetType();
			if (!NeedsDeep(t)) return v;
			if (map.TryGetValue(v, out r)) return r;
			if (v is Array a)
			{
				Array c = (Array)a.Clone();
				map[v] = c;
				if (NeedsDeep(t.GetElementType()) || t.GetElementType() == typeof(object))
					for (int i = 0; i < c.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
				return c;
			}
			bool system = t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System");
			if (system && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				map[v] = c;
				foreach (object e in (IList)v) if (!(e is Delegate)) c.Add(Copy(e, map));
				return c;
			}
			if (system && v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary c = (IDictionary)Activator.CreateInstance(t);
				map[v] = c;
				foreach (DictionaryEntry e in d) c.Add(Copy(e.Key, map), Copy(e.Value, map));
				return c;
			}
			if (t.IsValueType)
			{
				object box = s_Clone.Invoke(v, null);
				FixFields(box, null, map);
				return box;
			}
			if (t.Assembly != typeof(Object).Assembly) return v;   // other library objects stay shared
			object copy = s_Clone.Invoke(v, null);
			map[v] = copy;
			FixFields(copy, null, map);
			return copy;
		}
	}
}
