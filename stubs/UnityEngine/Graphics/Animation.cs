// Stand-in for UnityEngine.Animator, AnimatorStateInfo, StateMachineBehaviour, AnimationCurve, Keyframe (Unity 5.x), headless: parameters, current state per layer and layer weights are kept; clips (art) are not played, root motion is what the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1 }

	public struct AnimatorStateInfo
	{
		internal int m_Name, m_Path; internal float m_Time;
		public float normalizedTime => m_Time;
		public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Path; }
	}

	public abstract class ScriptableObject : Object
	{
	}

	// Unity calls these from the state machine of the controller; here the Animator calls those the host bound to a state (Animator.AddBehaviour).
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		static uint[] crcTable;
		public static int StringToHash(string name) { int h = Crc(name); lock (names) names[h] = name; return h; }
		internal static int Crc(string name)
		{
			if (crcTable == null) { var t = new uint[256]; for (uint i = 0; i < 256; i++) { uint c = i; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[i] = c; } crcTable = t; }
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return (int)~crc;
		}
		static string NameOf(int hash) { lock (names) return names.TryGetValue(hash, out var n) ? n : null; }

		[Serializable] class LayerState { public int hash; public float time, length = 1f, weight; public bool playing; public LayerState Clone() => (LayerState)MemberwiseClone(); }
		[Serializable] class Params
		{
			public Animator owner;
			public Dictionary<int, float> floats = new Dictionary<int, float>();
			public Dictionary<int, int> ints = new Dictionary<int, int>();
			public Dictionary<int, bool> bools = new Dictionary<int, bool>();
			public Dictionary<int, float> lengths = new Dictionary<int, float>();
			public List<LayerState> layers = new List<LayerState>();
			public Dictionary<int, List<StateMachineBehaviour>> behaviours = new Dictionary<int, List<StateMachineBehaviour>>();
			public Params Copy(Animator a)
			{
				var p = new Params { owner = a, floats = new Dictionary<int, float>(floats), ints = new Dictionary<int, int>(ints), bools = new Dictionary<int, bool>(bools), lengths = new Dictionary<int, float>(lengths), behaviours = behaviours };
				foreach (var l in layers) p.layers.Add(l.Clone());
				return p;
			}
		}
		Params m_P;
		// instantiated copies get their own parameter set
		Params P => m_P != null && m_P.owner == this ? m_P : (m_P = m_P == null ? new Params { owner = this } : m_P.Copy(this));
		LayerState L(int layer)
		{
			if (layer < 0) layer = 0;
			var ls = P.layers;
			while (ls.Count <= layer) ls.Add(new LayerState { weight = ls.Count == 0 ? 1f : 0f });
			return ls[layer];
		}

		public Vector3 deltaPosition { get; set; }
		public AnimatorCullingMode cullingMode { get; set; } = AnimatorCullingMode.AlwaysAnimate;
		public float speed { get; set; } = 1f;

		/// <summary>
		/// A parameter that was never set reads as zero or false, and setting an unknown name
		/// creates it, where Unity has only the controller's parameters and warns about others.
		/// </summary>
		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
		public void SetFloat(int id, float value) => P.floats[id] = value;
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => P.floats.TryGetValue(id, out var v) ? v : 0f;
		public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
		public void SetInteger(int id, int value) => P.ints[id] = value;
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => P.ints.TryGetValue(id, out var v) ? v : 0;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => P.bools[id] = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) => P.bools.TryGetValue(id, out var v) && v;
		// without a controller no transition consumes a trigger: it stays set
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => P.bools[id] = true;

		public float GetLayerWeight(int layerIndex) => layerIndex == 0 ? 1f : L(layerIndex).weight;
		public void SetLayerWeight(int layerIndex, float weight) { if (layerIndex != 0) L(layerIndex).weight = weight; }

		// Host side (not Unity API): a behaviour on a state, as the controller asset binds it; entering, updating and leaving that state call it.
		public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
		{
			int h = StringToHash(stateName);
			if (!P.behaviours.TryGetValue(h, out var list)) P.behaviours[h] = list = new List<StateMachineBehaviour>();
			list.Add(behaviour);
		}
		static readonly StateMachineBehaviour[] noBehaviours = new StateMachineBehaviour[0];
		IList<StateMachineBehaviour> Behaviours(LayerState l) => l.playing && P.behaviours.TryGetValue(l.hash, out var list) ? list : noBehaviours;

		void Enter(int hash, int layer, float nTime, bool restart)
		{
			var l = L(layer);
			if (layer < 0) layer = 0;
			bool enter = restart || !(l.playing && l.hash == hash);
			if (enter) { var info = GetCurrentAnimatorStateInfo(layer); foreach (var b in Behaviours(l)) b.OnStateExit(this, info, layer); }
			l.hash = hash; l.playing = true;
			l.length = P.lengths.TryGetValue(hash, out var len) && len > 0f ? len : 1f;
			if (!float.IsNegativeInfinity(nTime)) l.time = nTime;
			else if (enter) l.time = 0f;
			if (enter) foreach (var b in Behaviours(l)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(layer), layer);
		}
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(StringToHash(stateName), layer, normalizedTime);
		/// <summary>
		/// Any hash becomes the current state, even one that no state has, and a layer of -1 means
		/// layer 0; Unity warns about an unknown state and with -1 looks through the layers for it.
		/// </summary>
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash, layer, normalizedTime, false);
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => CrossFade(StringToHash(stateName), transitionDuration, layer, normalizedTime);
		/// <summary>
		/// CrossFade ignores transitionDuration and switches at once with no blend, where Unity
		/// blends the two states over that time.
		/// </summary>
		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => Enter(stateNameHash, layer, normalizedTime, true);

		// current state of layer 0 (for hosts and tests)
		public string currentState => GetCurrentStateName(0);
		public string GetCurrentStateName(int layer) { var l = L(layer); return l.playing ? NameOf(l.hash) ?? l.hash.ToString() : null; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var l = L(layerIndex); string n = NameOf(l.hash);
			return new AnimatorStateInfo { m_Name = l.hash, m_Path = n != null ? StringToHash((layerIndex == 0 ? "Base Layer" : "Layer" + layerIndex) + "." + n) : l.hash, m_Time = l.time };
		}

		public void Update(float deltaTime)
		{
			foreach (var l in P.layers) if (l.playing) l.time += deltaTime * speed / l.length;
			for (int i = 0; i < P.layers.Count; i++) foreach (var b in Behaviours(P.layers[i])) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(i), i);
		}
		// Unity evaluates an enabled Animator once per frame after the scripts' Update
		void LateUpdate() { Update(Time.deltaTime); }
	}

	[Serializable]
	public struct Keyframe
	{
		float m_Time, m_Value, m_InTangent, m_OutTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
		public float time { get => m_Time; set => m_Time = value; }
		public float value { get => m_Value; set => m_Value = value; }
		public float inTangent { get => m_InTangent; set => m_InTangent = value; }
		public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time)); } }
		// cubic Hermite between keys with their tangents (infinite tangent = step), clamped outside the keys
		public float Evaluate(float time)
		{
			var k = m_Keys; int n = k.Length;
			if (n == 0) return 0f;
			if (time <= k[0].time) return k[0].value;
			if (time >= k[n - 1].time) return k[n - 1].value;
			int i = 0; while (k[i + 1].time < time) i++;
			Keyframe a = k[i], b = k[i + 1];
			float dt = b.time - a.time; if (dt <= 0f) return b.value;
			if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
		}
	}
}
