// Stand-in for UnityEngine.Events (Unity 5.x): UnityAction delegates and UnityEvent(<T0>) with persistent (inspector-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// One inspector-wired call: target object + method name (kept as data so Instantiate remaps the target onto the copy).
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public bool dynamic, hasArgument;
		public object argument;
		public Object objectArgument;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] List<Delegate> m_Calls = new List<Delegate>();
		List<Delegate> Calls => m_Calls ?? (m_Calls = new List<Delegate>());
		List<PersistentCall> Persistent => m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>());

		protected void AddCall(Delegate d) { if (d != null) Calls.Add(d); }
		/// <summary>
		/// This clears only runtime listeners, as Unity does. The stub has no RemoveListener, so a
		/// single runtime listener cannot be detached on its own.
		/// </summary>
		public void RemoveAllListeners() { Calls.Clear(); }

		// Host side: what the inspector wires (a method of a UnityEngine.Object), optionally with a fixed argument.
		protected void AddPersistent(Delegate d, bool dynamic, bool hasArg, object arg)
		{
			var t = d.Target as Object;
			if (ReferenceEquals(t, null)) throw new ArgumentException("A persistent listener must be a method of a UnityEngine.Object");
			Persistent.Add(new PersistentCall { target = t, methodName = d.Method.Name, dynamic = dynamic, hasArgument = hasArg, argument = arg is Object ? null : arg, objectArgument = arg as Object });
		}
		/// <summary>
		/// Unity offers persistent wiring only in the editor, through UnityEventTools. This stub
		/// exposes it on the event itself so host code can wire listeners at run time.
		/// </summary>
		public void AddPersistentListener<TArg>(UnityAction<TArg> call, TArg argument) { AddPersistent(call, false, true, argument); }

		// Persistent calls first, then runtime ones (a snapshot: changes during Invoke apply next time); calls on destroyed objects are skipped.
		protected void InvokePersistent(object[] args)
		{
			foreach (var p in Persistent.ToArray())
			{
				if (p == null || p.target == null || string.IsNullOrEmpty(p.methodName)) continue;
				var a = p.dynamic ? args : p.hasArgument ? new[] { ReferenceEquals(p.objectArgument, null) ? p.argument : p.objectArgument } : new object[0];
				var m = Find(p.target.GetType(), p.methodName, a);
				if (m == null) throw new MissingMethodException(p.target.GetType().Name, p.methodName);
				try { m.Invoke(p.target, a); } catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}
		protected List<T> RuntimeCalls<T>() where T : Delegate
		{
			var l = new List<T>();
			foreach (var d in Calls) { var o = d.Target as Object; if (ReferenceEquals(o, null) || o != null) l.Add((T)d); }
			return l;
		}

		static MethodInfo Find(Type t, string name, object[] a)
		{
			for (; t != null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					var ps = m.GetParameters();
					if (ps.Length != a.Length) continue;
					bool ok = true;
					for (int i = 0; i < ps.Length; i++)
						if (a[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(a[i])) ok = false;
					if (ok) return m;
				}
			return null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction call) { AddCall(call); }
		public void AddPersistentListener(UnityAction call) { AddPersistent(call, false, false, null); }
		public void Invoke() { InvokePersistent(new object[0]); foreach (var c in RuntimeCalls<UnityAction>()) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public UnityEvent() { }
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void AddPersistentListener(UnityAction<T0> call) { AddPersistent(call, true, false, null); }
		public void Invoke(T0 arg0) { InvokePersistent(new object[] { arg0 }); foreach (var c in RuntimeCalls<UnityAction<T0>>()) c(arg0); }
	}
}
