// Stand-in for UnityEngine.Physics2D, Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D, RaycastHit2D, Collision2D (Unity 5.x), headless: the 3D stand-in's rules in x-y.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum CollisionDetectionMode2D { None = 0, Continuous = 1 }

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
		internal virtual void Shape(out PhysShape2D s) { s = new PhysShape2D { c = transform.TransformPoint(offset) }; }
		internal bool Live => this != null && enabled && gameObject.activeInHierarchy;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override void Shape(out PhysShape2D s)
		{
			Transform t = transform; Vector2 h0 = t.TransformVector(new Vector3(size.x * 0.5f, 0, 0)), h1 = t.TransformVector(new Vector3(0, size.y * 0.5f, 0));
			s = new PhysShape2D { box = true, c = t.TransformPoint(offset), e0 = h0.magnitude, e1 = h1.magnitude };
			s.u0 = s.e0 > 1e-9f ? h0 / s.e0 : Vector2.right; s.u1 = s.e1 > 1e-9f ? h1 / s.e1 : Vector2.up;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override void Shape(out PhysShape2D s)
		{
			Vector3 l = transform.lossyScale;
			s = new PhysShape2D { c = transform.TransformPoint(offset), r = radius * Math.Max(Math.Abs(l.x), Math.Abs(l.y)) };
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		public float gravityScale { get; set; } = 1f;
		public bool freezeRotation { get; set; }
		/// <summary>
		/// The mode is only stored. Integrate moves a body by velocity*dt without sweeping, so
		/// Continuous does not stop fast bodies passing through thin colliders as it does in Unity.
		/// </summary>
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector2 position { get => transform.position; set { Transform t = transform; t.position = new Vector3(value.x, value.y, t.position.z); } }
		public float rotation { get => transform.eulerAngles.z; set => Turn(value - transform.eulerAngles.z); }
		Vector2 m_Dv, m_MovePos; float m_MoveRot; bool m_HasPos, m_HasRot;
		public void MovePosition(Vector2 p) { m_MovePos = p; m_HasPos = true; }
		void Turn(float deg) { if (deg != 0) transform.rotation = Quaternion.AngleAxis(deg, Vector3.forward) * transform.rotation; }

		internal void Integrate(float dt, Vector2 gravity)
		{
			if (bodyType == RigidbodyType2D.Static) { m_Dv = Vector2.zero; m_HasPos = m_HasRot = false; return; }
			if (bodyType == RigidbodyType2D.Dynamic)
			{
				Vector2 v = velocity + m_Dv + gravity * (gravityScale * dt);
				velocity = v * (1f / (1f + drag * dt));
				angularVelocity = freezeRotation ? 0f : angularVelocity / (1f + angularDrag * dt);
			}
			if (m_HasPos) position = m_MovePos; else if (velocity.sqrMagnitude > 0) position += velocity * dt;
			if (m_HasRot) rotation = m_MoveRot; else if (!freezeRotation) Turn(angularVelocity * dt);
			m_Dv = Vector2.zero; m_HasPos = m_HasRot = false;
		}
	}

	/// <summary>
	/// Only the collider and the point are kept. Unity's RaycastHit2D also carries normal, distance
	/// and fraction.
	/// </summary>
	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;
		public Vector2 point { get; set; }
		public Collider2D collider => m_Collider;
		public static implicit operator bool(RaycastHit2D h) => h.m_Collider != null;
	}

	public struct ContactPoint2D
	{
		/// <summary>
		/// Every argument is ignored, so a contact carries no point or normal, unlike Unity.
		/// </summary>
		internal ContactPoint2D(Vector2 p, Vector2 n, Collider2D a, Collider2D b) { }
	}

	public class Collision2D
	{
		/// <summary>
		/// Every argument is ignored. OnCollision*2D receivers get an object with no colliders,
		/// contacts or relative velocity, unlike Unity's Collision2D.
		/// </summary>
		internal Collision2D(Collider2D self, Collider2D other, Vector2 relVel, ContactPoint2D[] contacts) { }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = -5, AllLayers = -1;
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, 0f, direction, distance, layerMask);
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, radius, direction, distance, layerMask);

		static List<Collider2D> Colliders(int mask, out List<PhysShape2D> shapes)
		{
			var l = new List<Collider2D>(); shapes = new List<PhysShape2D>();
			foreach (var c in Object.FindObjectsOfType<Collider2D>())
				if (c.Live && (mask & (1 << c.gameObject.layer)) != 0) { c.Shape(out var s); l.Add(c); shapes.Add(s); }
			return l;
		}

		// Nearest hit of a ray or circle cast; a zero direction tests the circle at the origin.
		static RaycastHit2D Cast(Vector2 o, float radius, Vector2 dir, float maxDist, int mask)
		{
			var best = new RaycastHit2D(); float m = dir.magnitude, bt = float.PositiveInfinity;
			Vector2 d = m > 1e-9f ? dir / m : Vector2.zero;
			var cols = Colliders(mask, out var sh);
			for (int i = 0; i < cols.Count; i++)
			{
				if ((!queriesHitTriggers && cols[i].isTrigger) || !sh[i].Raycast(o, d, radius, out float t, out Vector2 n)) continue;
				if (t > maxDist || t >= bt || (t == 0 && !queriesStartInColliders)) continue;
				bt = t;
				best = new RaycastHit2D { m_Collider = cols[i], point = t == 0 ? o : o + d * t - n * radius };
			}
			return best;
		}

		static readonly PhysPairs s_Pairs = new PhysPairs("2D");
		internal static void ResetState() { gravity = new Vector2(0, -9.81f); queriesHitTriggers = queriesStartInColliders = true; s_Pairs.Clear(); }

		internal static void Tick(float dt)
		{
			foreach (var b in Object.FindObjectsOfType<Rigidbody2D>()) b.Integrate(dt, gravity);
			var cols = Colliders(AllLayers, out var sh); int n = cols.Count; var rbs = new Rigidbody2D[n];
			for (int i = 0; i < n; i++) rbs[i] = cols[i].attachedRigidbody;
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody2D ra = rbs[i], rb = rbs[j];
					if ((ra == null && rb == null) || ra == rb) continue;
					Collider2D ca = cols[i], cb = cols[j];
					bool trig = ca.isTrigger || cb.isTrigger, dynA = ra != null && ra.bodyType == RigidbodyType2D.Dynamic, dynB = rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
					if (!trig && !dynA && !dynB) continue;
					if (!PhysShape2D.Overlap(sh[i], sh[j], trig ? 0f : PhysShape.Skin, out Vector2 nrm, out float depth, out Vector2 pt)) continue;
					if (trig) { s_Pairs.Add(ca, cb, ra, rb, true, cb, ca); continue; }
					Vector2 va = ra != null ? ra.velocity : Vector2.zero, vb = rb != null ? rb.velocity : Vector2.zero;
					s_Pairs.Add(ca, cb, ra, rb, false,
						new Collision2D(ca, cb, vb - va, new[] { new ContactPoint2D(pt, -nrm, ca, cb) }),
						new Collision2D(cb, ca, va - vb, new[] { new ContactPoint2D(pt, nrm, cb, ca) }));
					if (dynA && dynB)
					{
						if (depth > 0) { ra.position -= nrm * (depth * 0.5f); rb.position += nrm * (depth * 0.5f); }
						float vn = Vector2.Dot(vb - va, nrm), ia = 1f / Math.Max(ra.mass, 1e-7f), ib = 1f / Math.Max(rb.mass, 1e-7f);
						// As in the 3D step, only the closing normal speed is removed. No friction
						// or bounce applies.
						if (vn < 0) { float k = -vn / (ia + ib); ra.velocity -= nrm * (k * ia); rb.velocity += nrm * (k * ib); }
					}
					else if (dynB)
					{
						if (depth > 0) rb.position += nrm * depth;
						float vn = Vector2.Dot(vb, nrm); if (vn < 0) rb.velocity -= nrm * vn;
					}
					else
					{
						if (depth > 0) ra.position -= nrm * depth;
						float vn = Vector2.Dot(va, nrm); if (vn > 0) ra.velocity -= nrm * vn;
					}
					if (depth > 0)
						for (int k = 0; k < n; k++)
							if (rbs[k] != null && (rbs[k] == ra || rbs[k] == rb)) { cols[k].Shape(out var s); sh[k] = s; }
				}
			s_Pairs.Flush(c => ((Collider2D)c).Live, (p, forA) => forA ? new Collision2D((Collider2D)p.a, (Collider2D)p.b, Vector2.zero, new ContactPoint2D[0]) : new Collision2D((Collider2D)p.b, (Collider2D)p.a, Vector2.zero, new ContactPoint2D[0]));
		}
	}

	// A shape in x-y: an oriented rectangle (c, unit axes u0/u1, half extents e0/e1) or a circle (c, r).
	internal struct PhysShape2D
	{
		public bool box; public Vector2 c, u0, u1; public float e0, e1, r;
		Vector2 U(int i) => i == 0 ? u0 : u1;
		float E(int i) => i == 0 ? e0 : e1;
		public Vector2 Closest(Vector2 p)
		{
			if (!box) return c;
			Vector2 d = p - c; return c + u0 * Mathf.Clamp(Vector2.Dot(d, u0), -e0, e0) + u1 * Mathf.Clamp(Vector2.Dot(d, u1), -e1, e1);
		}
		float Proj(Vector2 L) => box ? e0 * Math.Abs(Vector2.Dot(u0, L)) + e1 * Math.Abs(Vector2.Dot(u1, L)) : r;

		// Ray (unit d, or zero for an overlap test at o) against the shape grown by `grow`; an origin inside hits at t = 0.
		public bool Raycast(Vector2 o, Vector2 d, float grow, out float t, out Vector2 n)
		{
			t = 0; n = -d;
			if (!box)
			{
				Vector2 oc = o - c; float R = r + grow, cc = Vector2.Dot(oc, oc) - R * R;
				if (cc <= 0) return true;
				float b = Vector2.Dot(oc, d), h = b * b - cc;
				if (h < 0 || d == Vector2.zero) return false;
				t = -b - (float)Math.Sqrt(h); n = (o + d * t - c).normalized; return t >= 0;
			}
			Vector2 p = o - c; float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int ax = -1; float sg = 0;
			for (int i = 0; i < 2; i++)
			{
				Vector2 u = U(i); float ei = E(i) + grow, po = Vector2.Dot(p, u), dd = Vector2.Dot(d, u);
				if (Math.Abs(dd) < 1e-9f) { if (Math.Abs(po) > ei) return false; continue; }
				float t1 = (-ei - po) / dd, t2 = (ei - po) / dd, s = -1f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tmin) { tmin = t1; ax = i; sg = s; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (ax < 0 || tmin <= 0) return tmax >= 0;
			t = tmin; n = U(ax) * sg; return true;
		}

		// As PhysShape.Overlap: n from A to B, depth > -skin.
		public static bool Overlap(PhysShape2D A, PhysShape2D B, float skin, out Vector2 n, out float depth, out Vector2 point)
		{
			if (!A.box && !B.box)
			{
				Vector2 dv = B.c - A.c; float dist = dv.magnitude;
				n = dist > 1e-6f ? dv / dist : Vector2.up; depth = A.r + B.r - dist; point = A.c + n * (A.r - depth * 0.5f);
				return depth > -skin;
			}
			if (!A.box) { bool hit = Overlap(B, A, skin, out n, out depth, out point); n = -n; return hit; }
			if (!B.box)
			{
				Vector2 q = A.Closest(B.c), dv = B.c - q; float dist = dv.magnitude; point = q;
				if (dist > 1e-5f) { n = dv / dist; depth = B.r - dist; return depth > -skin; }
				n = Vector2.up; depth = float.PositiveInfinity;
				for (int i = 0; i < 2; i++)
				{
					float l = Vector2.Dot(B.c - A.c, A.U(i)), pen = A.E(i) - Math.Abs(l) + B.r;
					if (pen < depth) { depth = pen; n = A.U(i) * (l < 0 ? -1f : 1f); }
				}
				return true;
			}
			Vector2 dc = B.c - A.c; n = Vector2.up; depth = float.PositiveInfinity;
			for (int k = 0; k < 4; k++)
			{
				Vector2 L = k < 2 ? A.U(k) : B.U(k - 2); float dist = Vector2.Dot(dc, L), o = A.Proj(L) + B.Proj(L) - Math.Abs(dist);
				if (o <= -skin) { point = Vector2.zero; return false; }
				if (o < depth) { depth = o; n = dist < 0 ? -L : L; }
			}
			Vector2 pa = A.Closest(B.c); point = (pa + B.Closest(pa)) * 0.5f;
			return true;
		}
	}
}
