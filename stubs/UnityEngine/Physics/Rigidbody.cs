// Stand-in for UnityEngine.Rigidbody, ForceMode, CollisionDetectionMode (Unity 5.x), headless: integrated by the engine's fixed step (gravity, drag, force modes, MovePosition/MoveRotation).
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2 }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 centerOfMass { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		// Pending changes for the next fixed step: velocity change, angular impulse (divided by inertia then), angular velocity change, move targets.
		Vector3 m_Dv, m_AngImp, m_Dw, m_MovePos; Quaternion m_MoveRot; bool m_HasPos, m_HasRot;

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			float m = Math.Max(mass, 1e-7f), dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: m_Dv += f / m * dt; break;
				case ForceMode.Acceleration: m_Dv += f * dt; break;
				case ForceMode.Impulse: m_Dv += f / m; break;
				default: m_Dv += f; break;
			}
		}
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(f), mode);
		public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			float dt = Time.fixedDeltaTime;
			switch (mode)
			{
				case ForceMode.Force: m_AngImp += t * dt; break;
				case ForceMode.Acceleration: m_Dw += t * dt; break;
				case ForceMode.Impulse: m_AngImp += t; break;
				default: m_Dw += t; break;
			}
		}
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(t), mode);
		public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeTorque(new Vector3(x, y, z), mode);
		public void MovePosition(Vector3 p) { m_MovePos = p; m_HasPos = true; }
		public void MoveRotation(Quaternion q) { m_MoveRot = q; m_HasRot = true; }

		// Scalar inertia from the body's collider bounds (a box's mean principal moment); a unit cube without colliders.
		float Inertia()
		{
			Bounds b = new Bounds(); bool any = false;
			foreach (var c in GetComponentsInChildren<Collider>())
				if (c.Live && c.attachedRigidbody == this) { if (any) b.Encapsulate(c.bounds); else { b = c.bounds; any = true; } }
			Vector3 s = any ? b.size : Vector3.one;
			// Unity keeps a per-axis inertia tensor and rotates it with the body, while this stub
			// uses one scalar: mass times the squared diagonal of the collider bounds over 18,
			// floored at 1e-4 before the mass factor. Torque about every axis therefore meets the
			// same resistance, and a 1 kg unit cube gives 3/18, about 0.167.
			return Math.Max(mass, 1e-7f) * Math.Max((s.x * s.x + s.y * s.y + s.z * s.z) / 18f, 1e-4f);
		}

		internal void Integrate(float dt, Vector3 gravity)
		{
			Transform t = transform;
			if (isKinematic)
			{
				if (m_HasPos) t.position = m_MovePos;
				if (m_HasRot) t.rotation = m_MoveRot;
			}
			else
			{
				Vector3 v = velocity + m_Dv, w = angularVelocity + m_Dw;
				if (useGravity) v += gravity * dt;
				v *= 1f / (1f + drag * dt);
				if (m_AngImp.sqrMagnitude > 0) w += m_AngImp / Inertia();
				w *= 1f / (1f + angularDrag * dt);
				if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
				velocity = v; angularVelocity = w;
				if (m_HasPos) t.position = m_MovePos; else if (v.sqrMagnitude > 0) t.position += v * dt;
				if (m_HasRot) t.rotation = m_MoveRot;
				else if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * t.rotation;
			}
			m_Dv = m_AngImp = m_Dw = Vector3.zero; m_HasPos = m_HasRot = false;
		}
	}
}
