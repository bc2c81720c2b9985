// Stand-in for Dreamteck Splines, headless: a SplineComputer holds its points (in local space) and evaluates positions
// linearly between them; SplineUsers get Build/PostBuild/LateRun from the engine's plug-in step each frame.
using UnityEngine;

namespace Dreamteck.Splines
{
	[System.Serializable]
	public struct SplinePoint
	{
		public Vector3 position;
		public SplinePoint(Vector3 position) { this.position = position; }
	}

	public class SplineComputer : MonoBehaviour
	{
		public enum Space { World }
		[SerializeField] SplinePoint[] points = new SplinePoint[0];
		public bool isClosed;
		public int pointCount { get { return points.Length; } }

		public void SetPoints(SplinePoint[] newPoints, Space space = Space.World)
		{
			points = (SplinePoint[])(newPoints ?? new SplinePoint[0]).Clone();
			if (space == Space.World) for (int i = 0; i < points.Length; i++) points[i].position = transform.InverseTransformPoint(points[i].position);
		}

		public SplinePoint[] GetPoints(Space space = Space.World)
		{
			var r = (SplinePoint[])points.Clone();
			if (space == Space.World) for (int i = 0; i < r.Length; i++) r[i].position = transform.TransformPoint(r[i].position);
			return r;
		}

		// percent 0..1 runs evenly over the segments (as Dreamteck's parameter does), each segment a straight line.
		public Vector3 EvaluatePosition(double percent)
		{
			int n = points.Length;
			if (n == 0) return transform.position;
			if (n == 1) return transform.TransformPoint(points[0].position);
			int segs = isClosed ? n : n - 1;
			double p = System.Math.Max(0d, System.Math.Min(1d, percent)) * segs;
			int i = System.Math.Min((int)p, segs - 1);
			var a = points[i].position; var b = points[(i + 1) % n].position;
			// Each segment is a straight Lerp, so the path has sharp corners at the points.
			// Dreamteck's curved spline types, such as Bezier and CatmullRom, bend between the
			// same points.
			return transform.TransformPoint(Vector3.Lerp(a, b, (float)(p - i)));
		}
	}

	public class SplineUser : MonoBehaviour
	{
		[SerializeField] SplineComputer _spline;
		public double clipFrom = 0d, clipTo = 1d;
		protected Vector3[] samples = new Vector3[0];
		public SplineComputer spline { get { return _spline; } set { _spline = value; } }

		public Vector3 EvaluatePosition(double percent)
		{
			if (_spline == null) return transform.position;
			return _spline.EvaluatePosition(clipFrom + (clipTo - clipFrom) * System.Math.Max(0d, System.Math.Min(1d, percent)));
		}

		// Samples the clipped spline (10 per point); subclasses add their own building on top.
		protected virtual void Build()
		{
			int count = Mathf.Max(2, _spline.pointCount * 10);
			if (samples.Length != count) samples = new Vector3[count];
			for (int i = 0; i < count; i++) samples[i] = EvaluatePosition((double)i / (count - 1));
		}
		protected virtual void PostBuild() { } // hook for subclasses
		protected virtual void LateRun() { } // hook for subclasses

		internal void Tick() { Build(); PostBuild(); LateRun(); }
	}
}
