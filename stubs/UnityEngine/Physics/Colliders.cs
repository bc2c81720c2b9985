// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider, WheelCollider, PhysicMaterial (Unity 5.x), headless: world-space shapes from the Transform.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only the type exists here: Unity's PhysicMaterial has friction and bounciness settings, but
	/// this one has none.
	/// </summary>
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public bool isTrigger { get; set; }
		/// <summary>
		/// The material is only stored. The contact response in Physics.Tick never reads it, so
		/// friction and bounce settings have no effect, unlike Unity.
		/// </summary>
		public PhysicMaterial material { get; set; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		public Bounds bounds => Shape(out PhysShape s) ? s.Bounds() : new Bounds(transform.position, Vector3.zero);
		internal virtual bool Shape(out PhysShape s) { s = default; return false; }
		internal bool Live => this != null && m_Enabled && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool Shape(out PhysShape s) { s = PhysShape.Box(transform, center, size); return true; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override bool Shape(out PhysShape s)
		{
			Vector3 l = transform.lossyScale, c = transform.TransformPoint(center);
			float r = radius * Math.Max(Math.Abs(l.x), Math.Max(Math.Abs(l.y), Math.Abs(l.z)));
			s = new PhysShape { a = c, b = c, r = r };
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		internal override bool Shape(out PhysShape s)
		{
			Transform t = transform; Vector3 l = t.lossyScale, ax = Vector3.zero; ax[direction] = 1f;
			float sa = Math.Abs(l[direction]), so = Math.Max(Math.Abs(l[(direction + 1) % 3]), Math.Abs(l[(direction + 2) % 3]));
			float r = radius * so, half = Math.Max(0f, height * sa * 0.5f - r);
			Vector3 c = t.TransformPoint(center), d = t.rotation * ax * half;
			s = new PhysShape { a = c - d, b = c + d, r = r };
			return true;
		}
	}

	// Treated as a box of its mesh's bounds (a unit cube without a mesh).
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		internal override bool Shape(out PhysShape s)
		{
			Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
			s = PhysShape.Box(transform, b.center, b.size); return true;
		}
	}

	// Wheels are ray-based in Unity and are not hit by queries; src/ only holds references to them.
	public class WheelCollider : Collider { }

	// A world-space shape: an oriented box (c, unit axes u0..u2, half extents e) or a capsule (segment a-b, radius r; a sphere when a == b).
	internal struct PhysShape
	{
		public bool box; public Vector3 c, u0, u1, u2, e, a, b; public float r;
		public const float Skin = 0.01f;
		public Vector3 U(int i) => i == 0 ? u0 : i == 1 ? u1 : u2;

		public static PhysShape Box(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h0 = t.TransformVector(new Vector3(size.x * 0.5f, 0, 0)), h1 = t.TransformVector(new Vector3(0, size.y * 0.5f, 0)), h2 = t.TransformVector(new Vector3(0, 0, size.z * 0.5f));
			var s = new PhysShape { box = true, c = t.TransformPoint(center), e = new Vector3(h0.magnitude, h1.magnitude, h2.magnitude) };
			s.u0 = s.e.x > 1e-9f ? h0 / s.e.x : t.right; s.u1 = s.e.y > 1e-9f ? h1 / s.e.y : t.up; s.u2 = s.e.z > 1e-9f ? h2 / s.e.z : t.forward;
			return s;
		}

		public Bounds Bounds()
		{
			var bd = new Bounds();
			if (box)
			{
				Vector3 x = new Vector3(Math.Abs(u0.x) * e.x + Math.Abs(u1.x) * e.y + Math.Abs(u2.x) * e.z, Math.Abs(u0.y) * e.x + Math.Abs(u1.y) * e.y + Math.Abs(u2.y) * e.z, Math.Abs(u0.z) * e.x + Math.Abs(u1.z) * e.y + Math.Abs(u2.z) * e.z);
				bd.SetMinMax(c - x, c + x);
			}
			else { Vector3 rr = new Vector3(r, r, r); bd.SetMinMax(Vector3.Min(a, b) - rr, Vector3.Max(a, b) + rr); }
			return bd;
		}

		public Vector3 Closest(Vector3 p)
		{
			if (!box) return Seg(a, b, p);
			Vector3 d = p - c, q = c;
			for (int i = 0; i < 3; i++) { Vector3 u = U(i); q += u * Mathf.Clamp(Vector3.Dot(d, u), -e[i], e[i]); }
			return q;
		}

		// Distance from p to the surface (0 inside).
		public float Distance(Vector3 p) => box ? (Closest(p) - p).magnitude : Math.Max(0f, (Seg(a, b, p) - p).magnitude - r);

		static Vector3 Seg(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a; float l = Vector3.Dot(ab, ab);
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// Ray (unit direction d) against the shape grown by `grow`; origins inside miss, as in Unity.
		public bool Raycast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 n)
		{
			t = 0; n = Vector3.zero;
			if (box)
			{
				Vector3 p = o - c; float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int ax = -1; float sg = 0;
				for (int i = 0; i < 3; i++)
				{
					Vector3 u = U(i); float ei = e[i] + grow, po = Vector3.Dot(p, u), dd = Vector3.Dot(d, u);
					if (Math.Abs(dd) < 1e-9f) { if (Math.Abs(po) > ei) return false; continue; }
					float t1 = (-ei - po) / dd, t2 = (ei - po) / dd, s = -1f;
					if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
					if (t1 > tmin) { tmin = t1; ax = i; sg = s; }
					tmax = Math.Min(tmax, t2);
					if (tmin > tmax) return false;
				}
				if (ax < 0 || tmin < 0) return false;
				t = tmin; n = U(ax) * sg; return true;
			}
			float R = r + grow;
			if ((Seg(a, b, o) - o).sqrMagnitude < R * R) return false;
			t = float.PositiveInfinity;
			if (RaySphere(o, d, a, R, out float ts)) t = ts;
			if (RaySphere(o, d, b, R, out ts) && ts < t) t = ts;
			Vector3 ba = b - a, oa = o - a; float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
			float k2 = baba - bard * bard;
			if (k2 > 1e-9f)
			{
				float k1 = baba * Vector3.Dot(d, oa) - baoa * bard, k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - R * R * baba, h = k1 * k1 - k2 * k0;
				if (h >= 0) { float tc = (-k1 - (float)Math.Sqrt(h)) / k2, y = baoa + tc * bard; if (tc >= 0 && y > 0 && y < baba && tc < t) t = tc; }
			}
			if (float.IsPositiveInfinity(t)) return false;
			Vector3 hp = o + d * t; n = (hp - Seg(a, b, hp)).normalized; return true;
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			Vector3 oc = o - c; float b = Vector3.Dot(oc, d), h = b * b - (Vector3.Dot(oc, oc) - r * r);
			t = h < 0 ? -1f : -b - (float)Math.Sqrt(h); return t >= 0;
		}

		// Overlap of A and B within `skin`: n points from A to B (moving B by n*depth separates them); depth < 0 means a gap smaller than skin.
		public static bool Overlap(PhysShape A, PhysShape B, float skin, out Vector3 n, out float depth, out Vector3 point)
		{
			if (A.box && B.box) return BoxBox(A, B, skin, out n, out depth, out point);
			if (A.box) return BoxCap(A, B, skin, out n, out depth, out point);
			if (B.box) { bool hit = BoxCap(B, A, skin, out n, out depth, out point); n = -n; return hit; }
			SegSeg(A.a, A.b, B.a, B.b, out Vector3 p, out Vector3 q);
			Vector3 dv = q - p; float dist = dv.magnitude;
			depth = A.r + B.r - dist; n = dist > 1e-6f ? dv / dist : Vector3.up; point = p + n * (A.r - depth * 0.5f);
			return depth > -skin;
		}

		static bool BoxBox(PhysShape A, PhysShape B, float skin, out Vector3 n, out float depth, out Vector3 point)
		{
			Vector3 dc = B.c - A.c; n = Vector3.up; depth = 0; point = Vector3.zero; float best = float.PositiveInfinity;
			for (int k = 0; k < 15; k++)
			{
				Vector3 L = k < 3 ? A.U(k) : k < 6 ? B.U(k - 3) : Vector3.Cross(A.U((k - 6) / 3), B.U((k - 6) % 3));
				float m = L.magnitude; if (m < 1e-4f) continue; L /= m;
				float dist = Vector3.Dot(dc, L), o = A.Proj(L) + B.Proj(L) - Math.Abs(dist);
				if (o <= -skin) return false;
				float cmp = k < 6 ? o : o * 1.05f + 1e-4f;
				if (cmp < best) { best = cmp; depth = o; n = dist < 0 ? -L : L; }
			}
			Vector3 pa = A.Closest(B.c), pb = B.Closest(pa); point = (pa + pb) * 0.5f;
			return true;
		}

		float Proj(Vector3 L) => e.x * Math.Abs(Vector3.Dot(u0, L)) + e.y * Math.Abs(Vector3.Dot(u1, L)) + e.z * Math.Abs(Vector3.Dot(u2, L));

		static bool BoxCap(PhysShape A, PhysShape B, float skin, out Vector3 n, out float depth, out Vector3 point)
		{
			Vector3 s = (B.a + B.b) * 0.5f, bp;
			for (int i = 0; i < 6; i++) s = Seg(B.a, B.b, A.Closest(s));
			bp = A.Closest(s); Vector3 dv = s - bp; float dist = dv.magnitude;
			if (dist > 1e-5f) { n = dv / dist; depth = B.r - dist; point = bp; return depth > -skin; }
			float best = float.PositiveInfinity; n = Vector3.up;
			for (int i = 0; i < 3; i++)
			{
				Vector3 u = A.U(i); float pa = Vector3.Dot(B.a - A.c, u), pb = Vector3.Dot(B.b - A.c, u);
				float dp = A.e[i] - Math.Min(pa, pb) + B.r, dm = Math.Max(pa, pb) + B.r + A.e[i];
				if (dp < best) { best = dp; n = u; }
				if (dm < best) { best = dm; n = -u; }
			}
			depth = best; point = s; return true;
		}

		static void SegSeg(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2; float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r), s = 0, t = 0;
			if (a <= 1e-9f) t = e <= 1e-9f ? 0 : Mathf.Clamp01(f / e);
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-9f) s = Mathf.Clamp01(-c / a);
				else
				{
					float b = Vector3.Dot(d1, d2), den = a * e - b * b;
					s = den > 1e-9f ? Mathf.Clamp01((b * f - c * e) / den) : 0f; t = (b * s + f) / e;
					if (t < 0) { t = 0; s = Mathf.Clamp01(-c / a); } else if (t > 1) { t = 1; s = Mathf.Clamp01((b - c) / a); }
				}
			}
			c1 = p1 + d1 * s; c2 = p2 + d2 * t;
		}
	}
}
