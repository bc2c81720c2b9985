// Stand-in for Unity's player loop (the host's side, not Unity API): the world of objects, messages in Unity's order,
// coroutines, Invoke, deferred destroys, Instantiate's deep copy, serialized-field defaults, scenes and resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Engine
	{
		static List<GameObject> objects = new List<GameObject>();
		static List<Component> components = new List<Component>();
		static List<Component> pendingStart = new List<Component>();
		static List<Coroutine> routines = new List<Coroutine>();
		static List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static List<(MonoBehaviour mb, string name, float at, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<string> sceneOrder = new List<string>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static List<(AsyncOperation op, string name, LoadSceneMode mode)> loads = new List<(AsyncOperation, string, LoadSceneMode)>();
		internal static string activeScene = "";
		static int deferDepth;
		static List<Component> deferred = new List<Component>();
		internal static bool inFixed;
		/// <summary>Everything Debug.Log printed, for a host or test to read.</summary>
		public static readonly List<string> logs = new List<string>();
		/// <summary>Exceptions thrown inside messages and coroutines (logged, as Unity does, and kept here).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		static partial void PhysicsFixedStep(float dt);
		static partial void PhysicsReset();
		static partial void PluginsFrame();
		static partial void PluginsReset();
		static partial void UiReset();
		static partial void GraphicsReset();

		// ---- host API ----
		public static void Step(float dt = 0.02f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.unscaledTime += dt;
			Time.realtimeSinceStartup += dt;
			ProcessSceneLoads(false);
			RunStarts();
			float scaled = dt * Time.timeScale;
			float target = Time.frameTime + scaled;
			// Every fixed step due in the frame runs, however large dt is; Unity caps the
			// simulated time per frame with Time.maximumDeltaTime, so a long frame there runs
			// fewer FixedUpdates.
			while (Time.fixedTime + Time.fixedDeltaTime <= target + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				inFixed = true;
				Broadcast("FixedUpdate");
				PhysicsFixedStep(Time.fixedDeltaTime);
				ResumeRoutines(2);
				inFixed = false;
			}
			Time.frameTime = target;
			Time.frameDelta = scaled;
			Broadcast("Update");
			ProcessSceneLoads(true);
			ResumeRoutines(0);
			RunInvokes();
			Broadcast("LateUpdate");
			PluginsFrame();
			ResumeRoutines(3);
			ProcessDestroys();
			Input.EndFrame();
		}

		public static void Run(float seconds, float dt = 0.02f)
		{
			int n = Mathf.Max(1, Mathf.RoundToInt(seconds / dt));
			for (int i = 0; i < n; i++) Step(dt);
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
			objects = new List<GameObject>(); components = new List<Component>(); pendingStart = new List<Component>();
			routines = new List<Coroutine>(); destroys.Clear(); invokes.Clear(); deferred.Clear(); deferDepth = 0;
			scenes.Clear(); sceneOrder.Clear(); resources.Clear(); loads.Clear();
			activeScene = ""; inFixed = false;
			logs.Clear(); exceptions.Clear();
			Time.Reset(); Input.Reset(); Screen.Reset(); Application.Reset(); PlayerPrefs.Reset(); Random.Reset(0);
			PhysicsReset(); PluginsReset(); UiReset(); GraphicsReset();
		}

		public static void AddScene(string name, Action build) { scenes[name] = build; if (!sceneOrder.Contains(name)) sceneOrder.Add(name); }
		public static void AddResource(string path, Object asset) { resources[path] = asset; }
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			g.asset = true;
			return g;
		}

		// ---- world ----
		internal static void Register(GameObject g)
		{
			objects.Add(g);
		}
		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => !g.destroyed && !g.isAsset).ToList(); }
		internal static IEnumerable<Object> FindAll(Type type)
		{
			var list = new List<Object>();
			foreach (var g in LiveObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) list.Add(g);
				foreach (var c in g.comps) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list;
		}
		internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
		{
			if (!includeInactive && !root.activeInHierarchy) yield break;
			yield return root;
			foreach (var c in root.tr.children.ToList())
				foreach (var g in Tree(c.go, includeInactive)) yield return g;
		}

		internal static Component AddComponent(GameObject g, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(g.tr)) return g.tr;
				var old = g.tr;
				var t = (Transform)Activator.CreateInstance(type, true);
				t.go = g; t.lPos = old.lPos; t.lRot = old.lRot; t.lScale = old.lScale; t.parentTr = old.parentTr; t.children = old.children;
				foreach (var c in t.children) c.parentTr = t;
				if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = t;
				g.comps[0] = t; g.tr = t;
				InitSerialized(t);
				return t;
			}
			var comp = (Component)Activator.CreateInstance(type, true);
			comp.go = g;
			InitSerialized(comp);
			g.comps.Add(comp);
			components.Add(comp);
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && g.GetComponent(rt) == null) AddComponent(g, rt);
			Refresh(comp);
			return comp;
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (var g in Tree(root, true).ToList())
				foreach (var c in g.comps.ToList()) Refresh(c);
		}

		internal static void Refresh(Component c)
		{
			if (c.destroyed || c.go.isAsset) return;
			if (deferDepth > 0) { if (!deferred.Contains(c)) deferred.Add(c); return; }
			bool active = c.go.activeInHierarchy;
			if (active && !c.awoken) { c.awoken = true; CallMethod(c, "Awake", null, false); if (c.destroyed) return; active = c.go.activeInHierarchy; }
			bool on = active && (!(c is Behaviour b) || b.enabledFlag);
			if (on && !c.onEnabled)
			{
				c.onEnabled = true;
				if (!c.started && !pendingStart.Contains(c)) pendingStart.Add(c);
				CallMethod(c, "OnEnable", null, false);
			}
			else if (!on && c.onEnabled)
			{
				c.onEnabled = false;
				CallMethod(c, "OnDisable", null, false);
				if (!c.go.activeInHierarchy && c is MonoBehaviour mb) StopRoutines(mb, r => true);
			}
		}

		static void RunStarts()
		{
			for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++)
			{
				var list = pendingStart.ToList();
				pendingStart.Clear();
				foreach (var c in list)
				{
					if (c.destroyed || c.started) continue;
					if (!c.onEnabled) { pendingStart.Add(c); continue; }
					c.started = true;
					var r = CallMethod(c, "Start", null, false) as IEnumerator;
					if (r != null && c is MonoBehaviour mb) StartRoutine(mb, r, null);
				}
				if (pendingStart.All(c => !c.onEnabled || c.started || c.destroyed)) break;
			}
		}

		static void Broadcast(string message)
		{
			foreach (var c in components.ToList())
				if (c.onEnabled && c.started && !c.destroyed) CallMethod(c, message, null, false);
		}

		// ---- messages by reflection ----
		static Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Any(x => x.GetParameters().Length == m.GetParameters().Length && x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return methodCache[(type, name)] = list.ToArray();
		}

		internal static bool HasMethod(object target, string name) { return Methods(target.GetType(), name).Length > 0; }

		/// <summary>Calls a method by name at any access level, with the argument where it takes one. Returns its result.</summary>
		public static object CallMethod(object target, string name, object arg, bool hasArg)
		{
			var ms = Methods(target.GetType(), name);
			if (ms.Length == 0) return null;
			MethodInfo m = null;
			if (hasArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
			if (m == null) m = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null && hasArg) m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].HasDefaultValue);
			if (m == null) return null;
			try
			{
				var ps = m.GetParameters();
				object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Send(IList<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var g in targets)
			{
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (var c in g.comps.ToList())
					if (!c.destroyed && Methods(c.GetType(), name).Length > 0) { received = true; CallMethod(c, name, value, value != null); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Count > 0)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- coroutines and Invoke ----
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner == null || routine == null) return null;
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			routines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Report(e); more = false; }
			if (!more || co.finished) { co.finished = true; routines.Remove(co); return; }
			object y = co.routine.Current;
			co.waitOn = null;
			co.frame = Time.frameCount;
			switch (y)
			{
				case WaitForSeconds w: co.kind = 1; co.until = Time.time + w.seconds; break;
				case WaitForFixedUpdate _: co.kind = 2; break;
				case WaitForEndOfFrame _: co.kind = 3; break;
				case Coroutine c: co.kind = 4; co.waitOn = c; break;
				case AsyncOperation op: co.kind = 5; co.waitOn = op; break;
				case IEnumerator e: co.kind = 4; co.waitOn = StartRoutine(co.owner, e, null); break;
				default: co.kind = 0; break;
			}
		}

		static void ResumeRoutines(int phase)
		{
			foreach (var co in routines.ToList())
			{
				if (co.finished) continue;
				if (co.owner.destroyed) { co.finished = true; routines.Remove(co); continue; }
				bool due;
				switch (co.kind)
				{
					case 0: due = phase == 0 && co.frame < Time.frameCount; break;
					case 1: due = phase == 0 && Time.time >= co.until - 1e-5f && co.frame < Time.frameCount; break;
					case 2: due = phase == 2; break;
					case 3: due = phase == 3; break;
					case 4: due = phase == 0 && (co.waitOn == null || ((Coroutine)co.waitOn).finished); break;
					default: due = phase == 0 && ((AsyncOperation)co.waitOn).isDone; break;
				}
				if (due) Advance(co);
			}
		}

		internal static void StopRoutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var co in routines.Where(c => c.owner == (object)owner && match(c)).ToList()) { co.finished = true; routines.Remove(co); }
		}

		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat) { invokes.Add((mb, name, Time.time + time, repeat)); }
		internal static void CancelInvokes(MonoBehaviour mb, string name) { invokes.RemoveAll(i => i.mb == (object)mb && (name == null || i.name == name)); }
		static void RunInvokes()
		{
			foreach (var inv in invokes.ToList())
			{
				if (!invokes.Contains(inv) || Time.time < inv.at - 1e-5f) continue;
				invokes.Remove(inv);
				if (inv.mb.destroyed || !inv.mb.go.activeInHierarchy) continue;
				if (inv.repeat > 0) invokes.Add((inv.mb, inv.name, inv.at + inv.repeat, inv.repeat));
				CallMethod(inv.mb, inv.name, null, false);
			}
		}

		// ---- destroy ----
		internal static void ScheduleDestroy(Object o, float t) { destroys.Add((o, Time.time + t)); }
		static void ProcessDestroys()
		{
			foreach (var d in destroys.ToList())
				if (Time.time >= d.at - 1e-5f) { destroys.Remove(d); DestroyNow(d.obj); }
			if (objects.Count(g => g.destroyed) > 64) { objects.RemoveAll(g => g.destroyed); components.RemoveAll(c => c.destroyed); }
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject g) { DestroyTree(g, true); return; }
			if (o is Transform t) { DestroyTree(t.go, true); return; }
			if (o is Component c)
			{
				EndComponent(c, true);
				c.go.comps.Remove(c);
				return;
			}
			o.destroyed = true;
		}

		static void DestroyTree(GameObject g, bool detach)
		{
			if (g.destroyed) return;
			foreach (var c in g.comps.ToList()) if (c.onEnabled) { c.onEnabled = false; CallMethod(c, "OnDisable", null, false); }
			foreach (var child in g.tr.children.ToList()) DestroyTree(child.go, false);
			foreach (var c in g.comps.ToList()) EndComponent(c, false);
			g.destroyed = true;
			if (detach && g.tr.parentTr != null) g.tr.parentTr.children.Remove(g.tr);
		}

		static void EndComponent(Component c, bool disable)
		{
			if (c.destroyed) return;
			if (disable && c.onEnabled) { c.onEnabled = false; CallMethod(c, "OnDisable", null, false); }
			if (c is MonoBehaviour mb) { StopRoutines(mb, r => true); CancelInvokes(mb, null); }
			if (c.awoken) CallMethod(c, "OnDestroy", null, false);
			c.destroyed = true;
		}

		// ---- Instantiate ----
		static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent, bool worldStays = false)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original as Component)?.go;
			if (srcGo == null) return CloneAsset(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			deferDepth++;
			GameObject copy;
			try
			{
				copy = CopyTree(srcGo, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component sc) CopyFields(sc, (Component)pair.Value, map);
				copy.name = srcGo.name + "(Clone)";
				if (parent != null) copy.tr.SetParent(parent, worldStays);
				if (pos.HasValue) copy.tr.position = pos.Value;
				if (rot.HasValue) copy.tr.rotation = rot.Value;
				RefreshTree(copy);
			}
			finally { deferDepth--; }
			if (deferDepth == 0) FlushDeferred();
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name);
			g.layer = src.layer; g.tag = src.tag; g.selfActive = src.selfActive; g.isStatic = src.isStatic;
			map[src] = g;
			for (int i = 0; i < src.comps.Count; i++)
			{
				var sc = src.comps[i];
				if (sc.destroyed) continue;
				Component c;
				if (i == 0)
				{
					c = sc.GetType() == typeof(Transform) ? g.tr : AddComponent(g, sc.GetType());
					g.tr.lPos = ((Transform)sc).lPos; g.tr.lRot = ((Transform)sc).lRot; g.tr.lScale = ((Transform)sc).lScale;
					c = g.tr;
				}
				else
				{
					c = (Component)Activator.CreateInstance(sc.GetType(), true);
					c.go = g;
					g.comps.Add(c);
					components.Add(c);
				}
				if (c is Behaviour b) b.enabledFlag = ((Behaviour)sc).enabledFlag;
				map[sc] = c;
			}
			foreach (var child in src.tr.children)
			{
				var cg = CopyTree(child.go, map);
				cg.tr.parentTr = g.tr;
				g.tr.children.Add(cg.tr);
			}
			return g;
		}

		static Object CloneAsset(Object original)
		{
			// Unlike Unity, which instantiates a non-GameObject asset from its serialized data (so
			// constructors and field initializers run and unserialized fields keep their initial
			// values), this skips every constructor and copies every field, private or not,
			// through CloneValue.
			var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
			for (var t = original.GetType(); t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, CloneValue(f.GetValue(original), map));
			copy.id = copy.GetHashCode() == 0 ? 0 : new Object().id;
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			bool full = IsFullInspector(src.GetType());
			for (var t = src.GetType(); t != null && !coreTypes.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly) f.SetValue(dst, CloneValue(f.GetValue(src), map, full));
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool full = false)
		{
			if (v == null || v is string || v is Delegate || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var type = v.GetType();
			// A struct comes back as the same boxed value, so Object references inside it still
			// point at the original's objects; Unity serializes serializable struct fields and
			// remaps references that lead into the copied hierarchy.
			if (type.IsValueType) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array arr)
			{
				var a = Array.CreateInstance(type.GetElementType(), arr.Length);
				map[v] = a;
				for (int i = 0; i < arr.Length; i++) a.SetValue(CloneValue(arr.GetValue(i), map, full), i);
				return a;
			}
			// Any generic list or dictionary is deep-copied, even on components that are not
			// FullInspector; Unity's serializer does not handle dictionaries, so there the clone's
			// dictionary field keeps whatever its initializer made.
			if (type.IsGenericType && (v is IList || v is IDictionary))
			{
				var n = Activator.CreateInstance(type);
				map[v] = n;
				if (v is IList l) foreach (var x in l) ((IList)n).Add(CloneValue(x, map, full));
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n)[CloneValue(e.Key, map, full)] = CloneValue(e.Value, map, full);
				return n;
			}
			// FullInspector (BaseBehavior) serializes plain classes too, so its copies get their own graphs
			if (!type.IsSerializable && !(full && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) || type.Assembly == typeof(object).Assembly) return v;
			var copy = RuntimeHelpers.GetUninitializedObject(type);
			map[v] = copy;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(copy, f.IsNotSerialized ? (f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null) : CloneValue(f.GetValue(v), map, full));
			return copy;
		}

		static void FlushDeferred()
		{
			var list = deferred.ToList();
			deferred.Clear();
			foreach (var c in list) Refresh(c);
		}

		// ---- serialized-field defaults (what Unity's serializer gives a component saved in a scene) ----
		internal static void InitSerialized(object target, int depth = 0)
		{
			if (depth > 7) return;
			bool full = IsFullInspector(target.GetType());
			for (var t = target.GetType(); t != null && t != typeof(object) && !coreTypes.Contains(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral || f.GetValue(target) != null) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					var v = DefaultFor(f.FieldType, full, depth);
					if (v != null) f.SetValue(target, v);
				}
		}

		static bool IsFullInspector(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.IsGenericType && t.Name == "BaseBehavior`1") return true;
			return false;
		}

		static object DefaultFor(Type ft, bool full, int depth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsValueType || ft.IsInterface || ft.IsAbstract || typeof(Object).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) return null;
			if (ft.IsArray) return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
			if (ft.IsGenericType)
			{
				var def = ft.GetGenericTypeDefinition();
				if (def == typeof(List<>) || (full && (typeof(IDictionary).IsAssignableFrom(ft) || typeof(IEnumerable).IsAssignableFrom(ft)) && ft.GetConstructor(Type.EmptyTypes) != null))
					return Activator.CreateInstance(ft);
			}
			if ((ft.IsSerializable || full) && ft.Assembly != typeof(object).Assembly && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && ft.IsSerializable)
			{
				var v = Activator.CreateInstance(ft, true);
				InitSerialized(v, depth + 1);
				return v;
			}
			return null;
		}

		// ---- scenes ----
		internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode, bool async)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return null; }
			var op = new AsyncOperation();
			loads.Add((op, name, mode));
			if (!async) op.progressValue = 0.9f;
			return op;
		}

		static void ProcessSceneLoads(bool afterUpdate)
		{
			foreach (var l in loads.ToList())
			{
				if (afterUpdate)
				{
					// Async loads reach 0.9 by fixed steps of 0.3 after each Update, so they take
					// three frames whatever the scene holds; Unity's progress follows the actual
					// loading work.
					if (l.op.progressValue < 0.9f) l.op.progressValue = Mathf.Min(0.9f, l.op.progressValue + 0.3f);
					continue;
				}
				if (l.op.progressValue < 0.9f - 1e-4f || !l.op.allowSceneActivation) continue;
				loads.Remove(l);
				LoadNow(l.name, l.mode);
				l.op.progressValue = 1f;
				l.op.done = true;
			}
		}

		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (var g in LiveObjects().Where(g => g.tr.parentTr == null && !g.keep).ToList()) DestroyTree(g, false);
				activeScene = name;
			}
			deferDepth++;
			try { scenes[name](); }
			finally { deferDepth--; }
			FlushDeferred();
			int index = sceneOrder.IndexOf(name);
			foreach (var c in components.ToList())
				if (!c.destroyed && c.onEnabled) CallMethod(c, "OnLevelWasLoaded", index, true);
		}
	}
}
