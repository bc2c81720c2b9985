// Stand-in for UnityEngine.Transform (Unity 5.x): hierarchy with local and world pose, real quaternion maths.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTr;
		internal List<Transform> children = new List<Transform>();
		internal Vector3 lPos = Vector3.zero, lScale = Vector3.one;
		internal Quaternion lRot = Quaternion.identity;

		public Vector3 localPosition { get { return lPos; } set { lPos = value; } }
		public Quaternion localRotation { get { return lRot; } set { lRot = value; } }
		public Vector3 localScale { get { return lScale; } set { lScale = value; } }
		public Vector3 localEulerAngles { get { return lRot.eulerAngles; } set { lRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTr == null ? lPos : parentTr.localToWorldMatrix.MultiplyPoint3x4(lPos); }
			set { lPos = parentTr == null ? value : parentTr.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}
		public Quaternion rotation
		{
			get { return parentTr == null ? lRot : parentTr.rotation * lRot; }
			set { lRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			// World scale is the per-axis product of the parents' local scales, ignoring their
			// rotation, which Unity takes into account when a rotated parent is scaled unevenly.
			get { return parentTr == null ? lScale : Vector3.Scale(parentTr.lossyScale, lScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var m = Matrix4x4.TRS(lPos, lRot, lScale);
				return parentTr == null ? m : parentTr.localToWorldMatrix * m;
			}
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }
		public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) lRot = lRot * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public Transform parent { get { return parentTr; } set { SetParent(value, true); } }
		public Transform root { get { var t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p != null && p.destroyed) p = null;
			if (p == parentTr) return;
			bool wasActive = go.activeInHierarchy, wasAsset = go.isAsset;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (parentTr != null) parentTr.children.Remove(this);
			parentTr = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				if (p != null)
				{
					var ps = p.lossyScale;
					lScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
				}
				else lScale = ws;
			}
			if (!wasAsset && (wasActive != go.activeInHierarchy || go.isAsset != wasAsset)) Engine.RefreshTree(go);
		}
		public void SetSiblingIndex(int index)
		{
			// On a transform with no parent this does nothing, while Unity reorders root objects
			// within their scene.
			if (parentTr == null) return;
			parentTr.children.Remove(this);
			parentTr.children.Insert(Mathf.Clamp(index, 0, parentTr.children.Count), this);
		}

		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
	}
}
