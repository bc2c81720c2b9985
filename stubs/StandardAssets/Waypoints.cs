// Stand-in for Unity Standard Assets' UnityStandardAssets.Utility WaypointCircuit and WaypointProgressTracker, headless:
// the circuit is the loop through its waypoints (its child transforms in order unless set); the tracker moves its target ahead of it.
using UnityEngine;

namespace UnityStandardAssets.Utility
{
	public class WaypointCircuit : MonoBehaviour
	{
		public struct RoutePoint
		{
			public Vector3 position, direction;
			public RoutePoint(Vector3 position, Vector3 direction) { this.position = position; this.direction = direction; }
		}

		public Transform[] waypoints = new Transform[0];

		public Transform[] Waypoints
		{
			get
			{
				if (waypoints != null && waypoints.Length > 0) return waypoints;
				var list = new Transform[transform.childCount];
				for (int i = 0; i < list.Length; i++) list[i] = transform.GetChild(i);
				return list;
			}
		}

		public float Length
		{
			get { var w = Waypoints; float len = 0f; for (int i = 0; i < w.Length; i++) len += Vector3.Distance(w[i].position, w[(i + 1) % w.Length].position); return len; }
		}

		public Vector3 GetRoutePosition(float dist)
		{
			var w = Waypoints;
			if (w.Length == 0) return transform.position;
			float len = Length;
			if (len <= 0f) return w[0].position;
			dist = Mathf.Repeat(dist, len);
			for (int i = 0; i < w.Length; i++)
			{
				Vector3 a = w[i].position, b = w[(i + 1) % w.Length].position;
				float seg = Vector3.Distance(a, b);
				// Positions here are always straight-line interpolation between neighbouring
				// waypoints, while the Standard Assets circuit, with its smoothRoute option on,
				// curves through them with Catmull-Rom splines.
				if (dist <= seg || i == w.Length - 1) return seg > 0f ? Vector3.Lerp(a, b, dist / seg) : a;
				dist -= seg;
			}
			return w[0].position;
		}

		public RoutePoint GetRoutePoint(float dist)
		{
			Vector3 p = GetRoutePosition(dist), ahead = GetRoutePosition(dist + 0.1f);
			return new RoutePoint(p, (ahead - p).normalized);
		}
	}

	public class WaypointProgressTracker : MonoBehaviour
	{
		public WaypointCircuit circuit;
		public float lookAheadForTargetOffset = 5f, lookAheadForTargetFactor = 0.1f, lookAheadForSpeedOffset = 10f, lookAheadForSpeedFactor = 0.2f;
		public Transform target;
		public float progressDistance;
		float speed;
		Vector3 lastPosition;

		void Start()
		{
			if (target == null) target = new GameObject(name + " Waypoint Target").transform;
			progressDistance = 0f;
			lastPosition = transform.position;
		}

		void Update()
		{
			if (circuit == null || target == null) return;
			float dt = Time.deltaTime;
			if (dt > 0f) speed = Mathf.Lerp(speed, (transform.position - lastPosition).magnitude / dt, dt);
			lastPosition = transform.position;
			// the progress point moves on as far as the tracked object got past it along the route
			var here = circuit.GetRoutePoint(progressDistance);
			float ahead = Vector3.Dot(transform.position - here.position, here.direction);
			// Progress jumps by the whole distance the object is ahead along the route, whereas
			// the Standard Assets tracker adds half the gap's length on each frame the object is
			// past the point.
			if (ahead > 0f) progressDistance += ahead;
			target.position = circuit.GetRoutePoint(progressDistance + lookAheadForTargetOffset + lookAheadForTargetFactor * speed).position;
			var dir = circuit.GetRoutePoint(progressDistance + lookAheadForSpeedOffset + lookAheadForSpeedFactor * speed).direction;
			if (dir != Vector3.zero) target.rotation = Quaternion.LookRotation(dir);
		}
	}
}
