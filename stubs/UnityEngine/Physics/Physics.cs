// Stand-in for UnityEngine.Physics, RaycastHit, Collision, ContactPoint, LayerMask (Unity 5.x), headless: queries against collider shapes, and the fixed step (bodies, overlaps, push-out, trigger/collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		int m_Mask;
		public int value { get => m_Mask; set => m_Mask = value; }
		public static implicit operator int(LayerMask m) => m.m_Mask;
		public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider => m_Collider;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
	}

	public struct ContactPoint
	{
		/// <summary>
		/// The normal and the first collider are dropped. Unlike Unity's ContactPoint, this one
		/// exposes only the point and the other collider.
		/// </summary>
		internal ContactPoint(Vector3 p, Vector3 n, Collider a, Collider b) { point = p; otherCollider = b; }
		public Vector3 point { get; }
		public Collider otherCollider { get; }
	}

	public class Collision
	{
		/// <summary>
		/// The relative velocity is dropped, so receivers get no relativeVelocity, unlike Unity's
		/// Collision.
		/// </summary>
		internal Collision(Collider other, Vector3 relVel, ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
		public Collider collider { get; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public ContactPoint[] contacts { get; }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(origin, direction, out _, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var l = Cast(origin, 0f, direction, maxDistance, layerMask);
			hitInfo = l.Count > 0 ? l[0] : default; return l.Count > 0;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, 0f, direction, maxDistance, layerMask).ToArray();
		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var l = Cast(origin, 0f, direction, maxDistance, layerMask); int n = Math.Min(l.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = l[i];
			return n;
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var l = Cast(origin, radius, direction, maxDistance, layerMask);
			hitInfo = l.Count > 0 ? l[0] : default; return l.Count > 0;
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var r = new List<Collider>();
			var cols = Colliders(layerMask, out var sh);
			for (int i = 0; i < cols.Count; i++) if (sh[i].Distance(position) <= radius) r.Add(cols[i]);
			return r.ToArray();
		}

		static List<Collider> Colliders(int mask, out List<PhysShape> shapes)
		{
			var l = new List<Collider>(); shapes = new List<PhysShape>();
			foreach (var c in Object.FindObjectsOfType<Collider>())
				if (c.Live && (mask & (1 << c.gameObject.layer)) != 0 && c.Shape(out var s)) { l.Add(c); shapes.Add(s); }
			return l;
		}

		// Ray (radius 0) or sphere cast: hits sorted nearest first; hit.point lies on the collider's surface.
		static List<RaycastHit> Cast(Vector3 o, float radius, Vector3 dir, float maxDist, int mask)
		{
			var hits = new List<RaycastHit>(); float m = dir.magnitude;
			if (m < 1e-9f) return hits;
			Vector3 d = dir / m;
			var cols = Colliders(mask, out var sh);
			for (int i = 0; i < cols.Count; i++)
				if (sh[i].Raycast(o, d, radius, out float t, out Vector3 n) && t <= maxDist)
					hits.Add(new RaycastHit { m_Collider = cols[i], distance = t, normal = n, point = o + d * t - n * radius });
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static readonly PhysPairs s_Pairs = new PhysPairs("");
		internal static void ResetState() { gravity = new Vector3(0, -9.81f, 0); s_Pairs.Clear(); }

		internal static void Tick(float dt)
		{
			foreach (var b in Object.FindObjectsOfType<Rigidbody>()) b.Integrate(dt, gravity);
			var cols = Colliders(AllLayers, out var sh); int n = cols.Count;
			var rbs = new Rigidbody[n]; var bb = new Bounds[n];
			for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; bb[i] = sh[i].Bounds(); }
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ra = rbs[i], rb = rbs[j];
					if ((ra == null && rb == null) || ra == rb) continue;
					Collider ca = cols[i], cb = cols[j];
					bool trig = ca.isTrigger || cb.isTrigger, dynA = ra != null && !ra.isKinematic, dynB = rb != null && !rb.isKinematic;
					if (!trig && !dynA && !dynB) continue;
					float skin = trig ? 0f : PhysShape.Skin; Bounds g = bb[i]; g.Expand(skin * 2f);
					if (!g.Intersects(bb[j]) || !PhysShape.Overlap(sh[i], sh[j], skin, out Vector3 nrm, out float depth, out Vector3 pt)) continue;
					if (trig) { s_Pairs.Add(ca, cb, ra, rb, true, cb, ca); continue; }
					Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
					s_Pairs.Add(ca, cb, ra, rb, false,
						new Collision(cb, vb - va, new[] { new ContactPoint(pt, -nrm, ca, cb) }),
						new Collision(ca, va - vb, new[] { new ContactPoint(pt, nrm, cb, ca) }));
					if (dynA && dynB)
					{
						if (depth > 0) { ra.transform.position -= nrm * (depth * 0.5f); rb.transform.position += nrm * (depth * 0.5f); }
						float vn = Vector3.Dot(vb - va, nrm), ia = 1f / Math.Max(ra.mass, 1e-7f), ib = 1f / Math.Max(rb.mass, 1e-7f);
						// The impulse only cancels the closing speed along the normal, and the
						// one-sided branches below do the same. No friction acts, and no bounce
						// comes from materials, unlike Unity's solver.
						if (vn < 0) { float k = -vn / (ia + ib); ra.velocity -= nrm * (k * ia); rb.velocity += nrm * (k * ib); }
					}
					else if (dynB)
					{
						if (depth > 0) rb.transform.position += nrm * depth;
						float vn = Vector3.Dot(vb, nrm); if (vn < 0) rb.velocity -= nrm * vn;
					}
					else
					{
						if (depth > 0) ra.transform.position -= nrm * depth;
						float vn = Vector3.Dot(va, nrm); if (vn > 0) ra.velocity -= nrm * vn;
					}
					if (depth > 0)
						for (int k = 0; k < n; k++)
							if (rbs[k] != null && (rbs[k] == ra || rbs[k] == rb)) { cols[k].Shape(out var s); sh[k] = s; bb[k] = s.Bounds(); }
				}
			s_Pairs.Flush(c => ((Collider)c).Live, (p, forA) => new Collision(forA ? (Collider)p.b : (Collider)p.a, Vector3.zero, new ContactPoint[0]));
		}
	}

	// Overlapping collider pairs of this step against the last one: Enter/Stay/Exit messages (to each collider's GameObject and its body's GameObject).
	internal sealed class PhysPairs
	{
		internal sealed class Pair { public Component a, b, ra, rb; public bool trig; public object argA, argB; }
		readonly string m_Suffix;
		Dictionary<long, Pair> m_Prev = new Dictionary<long, Pair>(), m_Now = new Dictionary<long, Pair>();
		public PhysPairs(string suffix) { m_Suffix = suffix; }
		public void Clear() { m_Prev.Clear(); m_Now.Clear(); }
		static long Key(Component a, Component b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
		}
		public void Add(Component a, Component b, Component ra, Component rb, bool trig, object argA, object argB) =>
			m_Now[Key(a, b)] = new Pair { a = a, b = b, ra = ra, rb = rb, trig = trig, argA = argA, argB = argB };

		public void Flush(Func<Component, bool> live, Func<Pair, bool, object> exitArg)
		{
			var ev = new List<KeyValuePair<Pair, string>>();
			foreach (var kv in m_Now)
			{
				m_Prev.TryGetValue(kv.Key, out var o);
				if (o != null && o.trig != kv.Value.trig) ev.Add(new KeyValuePair<Pair, string>(o, "Exit"));
				ev.Add(new KeyValuePair<Pair, string>(kv.Value, o != null && o.trig == kv.Value.trig ? "Stay" : "Enter"));
			}
			foreach (var kv in m_Prev)
				if (!m_Now.ContainsKey(kv.Key) && live(kv.Value.a) && live(kv.Value.b)) ev.Add(new KeyValuePair<Pair, string>(kv.Value, "Exit"));
			var t = m_Prev; m_Prev = m_Now; m_Now = t; m_Now.Clear();
			foreach (var e in ev)
			{
				Pair p = e.Key; bool exit = e.Value == "Exit";
				string msg = (p.trig ? "OnTrigger" : "OnCollision") + e.Value + m_Suffix;
				Send(p.a, p.ra, msg, p.trig ? p.b : exit ? exitArg(p, true) : p.argA);
				Send(p.b, p.rb, msg, p.trig ? p.a : exit ? exitArg(p, false) : p.argB);
			}
		}

		static void Send(Component c, Component body, string msg, object arg)
		{
			if (c == null) return;
			GameObject go = c.gameObject;
			go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (body != null && body.gameObject != go) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public static partial class Engine
	{
		static partial void PhysicsFixedStep(float dt) { Physics.Tick(dt); Physics2D.Tick(dt); }
		static partial void PhysicsReset() { Physics.ResetState(); Physics2D.ResetState(); }
	}
}
