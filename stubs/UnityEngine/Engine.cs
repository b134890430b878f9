// Stand-in for the Unity engine's player loop: object registry, messages, activation, cloning, destroying, placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static bool building;
		internal static string levelToLoad;
		static float fixedAcc;
		const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static void Register(GameObject go) { all.Add(go); }

		// Scene objects, depth first from the roots in creation order.
		internal static List<GameObject> Scene()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in all.ToArray()) if (go.transform.parentT == null) foreach (Transform t in go.transform.Subtree()) list.Add(t.gameObject);
			return list;
		}
		internal static string PathOf(GameObject go) { return go.transform.parentT == null ? go.name : PathOf(go.transform.parentT.gameObject) + "/" + go.name; }

		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (!types.TryGetValue(name, out Type t))
				types[name] = t = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
					.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
			return t;
		}

		// What a prefab held that no placeholder rule gives, shipped with the game in Resources/Prefabs.txt,
		// one fact a line: "PATH: Component ..." (the scripts a prefab carries) or "Class.field: N" (an array's length).
		static Dictionary<string, string> facts;
		internal static string Fact(string key)
		{
			if (facts == null)
			{
				facts = new Dictionary<string, string>();
				string file = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "Prefabs.txt");
				if (System.IO.File.Exists(file))
					foreach (string l in System.IO.File.ReadAllLines(file))
						if (!l.StartsWith("#") && l.IndexOf(':') > 0) facts[l.Substring(0, l.IndexOf(':')).Trim()] = l.Substring(l.IndexOf(':') + 1).Trim();
			}
			return facts.TryGetValue(key, out string v) ? v : null;
		}

		static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static MethodInfo Method(Type type, string name, bool withArg)
		{
			var key = (type, name, withArg);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
			{
				var ms = t.GetMethods(Inst | BindingFlags.DeclaredOnly).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod).ToList();
				m = ms.FirstOrDefault(x => x.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return methods[key] = m;
		}

		// Calls a message by name as Unity does; an exception is logged and the frame goes on.
		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = Method(c.GetType(), name, arg != null);
			if (m == null) return false;
			try
			{
				object r = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
				// Any message that returns an IEnumerator is run here as a coroutine, including
				// Invoke targets. In Unity, Start can be a coroutine this way, but Awake and
				// Update cannot.
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (Exception e) { LogException(e); }
			return true;
		}
		static void Safe(Action a) { try { a(); } catch (Exception e) { LogException(e); } }
		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Console.WriteLine("Exception: " + string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_"))));
		}

		internal static void SetLive(Component c, bool live)
		{
			if (c.live == live || !(c is Behaviour)) return;
			c.live = live;
			if (c is MonoBehaviour) Call(c, live ? "OnEnable" : "OnDisable", null);
			if (!live && c is MonoBehaviour mb) mb.StopAllCoroutines();
		}
		static void Activate(GameObject go) { foreach (Component c in go.components.ToArray()) Activate(c); }
		static void Activate(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken) { c.awoken = true; if (c is MonoBehaviour) Call(c, "Awake", null); }
			if (c is Behaviour b && b.en && c.gameObject.activeInHierarchy && !c.destroyed) SetLive(c, true);
		}
		static void Deactivate(GameObject go) { foreach (Component c in go.components.ToArray()) SetLive(c, false); }

		// Runs a change of activity or parent and sends Awake/OnEnable/OnDisable where the activity in the hierarchy changed.
		internal static void ChangeActive(GameObject go, Action change)
		{
			var sub = go.transform.Subtree().Select(t => t.gameObject).ToList();
			var before = sub.Select(g => g.activeInHierarchy).ToList();
			change();
			for (int i = 0; i < sub.Count; i++)
			{
				bool now = sub[i].activeInHierarchy;
				if (now && !before[i]) Activate(sub[i]); else if (!now && before[i]) Deactivate(sub[i]);
			}
		}

		// prefab: the component is one the prefab carried (a placeholder's, a fact's); one that the code adds gets no object references, as in Unity.
		internal static Component Add(GameObject go, Type type, bool prefab = true)
		{
			if (type == typeof(Transform)) return go.transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			if (go.placeholder) Fill(c, prefab);
			go.components.Add(c);
			if (go.activeInHierarchy) Activate(c);
			return c;
		}

		internal static Transform NewChild(Transform parent, string name)
		{
			var g = new GameObject(name, true, parent.gameObject.asset);
			g.transform.parentT = parent;
			parent.children.Add(g.transform);
			return g.transform;
		}

		// A component added to a placeholder gets its public fields still null filled the way a prefab holds them.
		static readonly List<Component> filling = new List<Component>();
		static void Fill(Component c, bool prefab)
		{
			filling.Add(c);
			try { FillFields(c, prefab); } finally { filling.Remove(c); }
		}
		static void FillFields(Component c, bool prefab)
		{
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (f.IsInitOnly || f.IsNotSerialized) continue;
				Type t = f.FieldType;
				object v = f.GetValue(c);
				string fact = Fact(c.GetType().Name + "." + f.Name);
				if (fact == "none" || !prefab && typeof(Object).IsAssignableFrom(t.IsArray ? t.GetElementType() : t) && (v != null || !t.IsArray)) continue;
				string[] at = prefab && fact != null && fact.StartsWith(".") ? fact.Split(' ', StringSplitOptions.RemoveEmptyEntries) : null;
				if (t.IsArray)
				{
					Type et = t.GetElementType();
					var a = (Array)v ?? Array.CreateInstance(et, at?.Length ?? (prefab && int.TryParse(fact?.Split(' ')[0], out int n) ? n : 0));
					for (int i = 0; i < a.Length; i++) if (a.GetValue(i) == null) a.SetValue(at != null ? At(c, et, at[i]) : Blank(c, et, f.Name + "[" + i + "]"), i);
					f.SetValue(c, a);
				}
				else if (v == null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
				else if (v == null && at != null)
				{
					object o = At(c, t, at[0]);
					if (o is SpriteRoot s && s.animations.Length == 0) s.animations = at.Skip(1).Select(n => new UVAnimation { name = n }).ToArray();
					f.SetValue(c, o);
				}
				else if (v == null)
				{
					object o = Blank(c, t, f.Name);
					if (fact != null && o is Object x && (x as GameObject ?? (x as Component)?.gameObject) is GameObject g) Carry(g, fact);
					f.SetValue(c, o);
				}
			}
		}
		// "Class.field: ./PATH ...": the object a field holds is at PATH from the script's object (".." its parent), one an
		// element; after the one PATH of a sprite, the animations it holds.
		static object At(Component c, Type t, string path)
		{
			Transform x = c.transform;
			foreach (string p in path.Split('/')) x = p == "." ? x : p == ".." ? x.parentT : x.Find(p);
			return t == typeof(GameObject) ? x.gameObject : t == typeof(Transform) ? x : x.gameObject.GetComponent(t);
		}
		// "PATH: Script ..." or "Class.field: Script ...": the scripts that a prefab's object carries, and no others.
		internal static void Carry(GameObject go, string fact, bool close = true)
		{
			foreach (string s in fact.Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				if (s[0] == '#') { go.tag = s.Substring(1); continue; }	// "#TAG": the object's tag
				if (s[0] == '@') { float[] p = s.Substring(1).Split(',').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray(); go.transform.localPosition = new Vector3(p[0], p[1], p[2]); continue; }	// "@X,Y,Z": where it sits
				Type t = FindType(s);
				if (t == null) Debug.LogError("AddComponent: no type " + s);
				else if (!go.components.Any(t.IsInstanceOfType)) Add(go, t);
			}
			if (close) go.closed = true;
		}
		// "PATH/CHILD: ..." (PATH may hold "*"): what a child of the prefab loaded from Resources/PATH carries.
		internal static void Children(GameObject go, string path)
		{
			Fact("");
			foreach (var kv in facts)
			{
				int i = kv.Key.LastIndexOf('/');
				if (i > 0 && i < kv.Key.Length - 1 && System.Text.RegularExpressions.Regex.IsMatch(path, "^" + System.Text.RegularExpressions.Regex.Escape(kv.Key.Substring(0, i)).Replace("\\*", ".*") + "$"))
					Carry(go.transform.Find(kv.Key.Substring(i + 1)).gameObject, kv.Value, false);
			}
		}
		// A new child named after the field, with what it holds; "Class.field: N prefab": the array's elements are prefabs, outside the scene.
		static Transform Place(Component owner, string name)
		{
			bool asset = Fact(owner.GetType().Name + "." + name.Split('[')[0])?.EndsWith(" prefab") == true;
			return Held(owner, name, asset ? new GameObject(name, true, true).transform : NewChild(owner.transform, name));
		}
		// "Class.field/PATH: Script ...": an object that the field's object holds at PATH, and the scripts it carries.
		static Transform Held(Component owner, string name, Transform t)
		{
			string key = owner.GetType().Name + "." + name + "/";
			foreach (var kv in facts.Where(k => k.Key.StartsWith(key)).ToList())
				Carry(t.Find(kv.Key.Substring(key.Length)).gameObject, kv.Value, false);
			return t;
		}
		static object Blank(Component owner, Type t, string name)
		{
			GameObject go = owner.gameObject;
			if (t == typeof(string)) return "";
			if (t == typeof(GameObject)) return Place(owner, name).gameObject;
			if (t == typeof(Transform)) return Place(owner, name);
			if (typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
				// A screen's panel is the screen's root.
				if (t.Name == "UIPanel" && name == "panel")
				{
					GameObject root = go.transform.root.gameObject;
					return root.components.FirstOrDefault(x => x.GetType() == t) ?? Add(root, t);
				}
				// A script being filled (a reference back), or the scene's one of a script that is a singleton (static `instance`).
				foreach (Component x in filling) if (x.GetType() == t) return x;
				if (t.GetMember("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Length > 0 && !go.asset)
					foreach (GameObject g in Scene()) foreach (Component x in g.components) if (x.GetType() == t) return x;
				return Add(Place(owner, name).gameObject, t);
			}
			if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract)
			{
				try { var o = (Object)Activator.CreateInstance(t, true); o.name = name; return o; } catch (Exception) { }
			}
			return null;
		}

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return original.Copy();
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyObject(src, map);
			root.name = src.name + "(Clone)";
			if (pos.HasValue) root.transform.position = pos.Value;
			if (rot.HasValue) root.transform.rotation = rot.Value;
			foreach (var kv in map.ToList()) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			foreach (Transform t in root.transform.Subtree().ToList()) if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
			return map[original];
		}
		static GameObject CopyObject(GameObject s, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.name, s.placeholder, false) { tag = s.tag, layer = s.layer };
			g.activeSelfFlag = s.activeSelfFlag;
			g.closed = s.closed;
			map[s] = g; map[s.transform] = g.transform;
			g.transform.localPosition = s.transform.localPosition; g.transform.localRotation = s.transform.localRotation; g.transform.localScale = s.transform.localScale;
			foreach (Component sc in s.components)
			{
				if (sc is Transform) continue;
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				c.gameObject = g;
				if (c is Behaviour b) b.en = ((Behaviour)sc).en;
				g.components.Add(c);
				map[sc] = c;
			}
			foreach (Transform ch in s.transform.children)
			{
				Transform ct = CopyObject(ch.gameObject, map).transform;
				ct.parentT = g.transform;
				g.transform.children.Add(ct);
			}
			return g;
		}
		// Scripts copy their serialized fields (public or [SerializeField]); engine components copy all their fields.
		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
		{
			bool script = s is MonoBehaviour;
			for (Type t = s.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Inst | BindingFlags.DeclaredOnly))
				{
					if (script && (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))) continue;
					f.SetValue(d, Remap(f.GetValue(s), map));
				}
		}
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v is Array a)
			{
				var b = (Array)a.Clone();
				for (int i = 0; i < b.Length; i++) if (b.GetValue(i) is Object) b.SetValue(Remap(b.GetValue(i), map), i);
				return b;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			return v;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			if (obj is GameObject go)
			{
				bool was = go.activeInHierarchy;
				foreach (Transform ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (Component c in go.components.ToArray()) Kill(c);
				go.destroyed = true;
				if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
				all.Remove(go);
			}
			else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
			else if (obj is Component c) { Kill(c); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}
		static void Kill(Component c)
		{
			if (c.destroyed) return;
			SetLive(c, false);
			if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy", null);
			c.destroyed = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, method = method };
			co.stack.Push(e);
			routines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co)
		{
			co.frame = Time.frameCount;
			co.wait = null;
			while (!co.done)
			{
				if (co.stack.Count == 0) { co.done = true; break; }
				IEnumerator e = co.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); co.done = true; break; }
				if (!more) { co.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator n) { co.stack.Push(n); continue; }
				// Only WaitForSeconds, a Coroutine and a WWW are waited on. Any other yielded
				// value resumes on a later frame, after Update. In Unity, a WaitForEndOfFrame
				// resumes at the end of the same frame and a WaitForFixedUpdate after the next
				// fixed step.
				if (y is WaitForSeconds w) { float until = Time.time + w.seconds; co.wait = () => Time.time >= until; }
				else if (y is Coroutine other) co.wait = () => other.done;
				else if (y is WWW www) co.wait = () => www.isDone;
				break;
			}
		}

		// One frame of the player loop.
		internal static void Frame()
		{
			fixedAcc += Time.deltaTime;
			Time.inFixed = true;
			while (fixedAcc >= Time.fixedDeltaTime)
			{
				fixedAcc -= Time.fixedDeltaTime;
				// The fixed steps run before Start, and only started scripts get FixedUpdate. So a
				// new script's first FixedUpdate comes a frame after its Start. In Unity, Start
				// runs before the first FixedUpdate in the same frame.
				foreach (Component c in Live()) if (c is MonoBehaviour mb) { if (mb.started) Call(c, "FixedUpdate", null); } else Safe(c.HostFixed);
			}
			Time.inFixed = false;
			var live = Live();
			foreach (Component c in live)
				if (c is MonoBehaviour mb && !mb.started && !c.destroyed && mb.live) { mb.started = true; Call(c, "Start", null); }
			foreach (Component c in live)
				if (!c.destroyed && c.gameObject.activeInHierarchy) { if (c is MonoBehaviour mb) { if (mb.started && mb.live) Call(c, "Update", null); } else Safe(c.HostFrame); }
			foreach (Coroutine co in routines.ToArray())
			{
				if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
				else if (co.frame < Time.frameCount && (co.wait == null || co.wait())) Step(co);
			}
			routines.RemoveAll(co => co.done);
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.rate > 0) i.time += i.rate; else invokes.Remove(i);
				// The result of Call is ignored, so an invoked method that doesn't exist is
				// skipped silently. Unity logs an error that the method couldn't be called.
				Call(i.owner, i.method, null);
			}
			foreach (Component c in Live()) if (c is MonoBehaviour mb && mb.started) Call(c, "LateUpdate", null);
			foreach (var kv in destroyQueue.ToArray())
				if (kv.Value <= Time.time) { destroyQueue.Remove(kv); DestroyNow(kv.Key); }
			if (levelToLoad != null) LoadNow();
		}
		static List<Component> Live()
		{
			var l = new List<Component>();
			foreach (GameObject go in Scene()) if (go.activeInHierarchy) foreach (Component c in go.components) if (!(c is Behaviour b) || b.en) l.Add(c);
			return l;
		}

		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static void LoadNow()
		{
			string name = levelToLoad;
			levelToLoad = null;
			foreach (GameObject go in all.ToArray()) if (go.transform.parentT == null && !go.keep) DestroyNow(go);
			Application.loadedLevelName = name;
			building = true;
			try { scenes[name](); }
			catch (Exception e) { LogException(e); }
			finally { building = false; }
		}
	}
}
