/*
 * Flies an AI craft by feeding a smoothed steering input into its RideFlight on each physics step,
 * aiming at the point chosen by the current State. While idle it follows a formation slot beside a
 * wing leader or the waypoint tracker's target; in RandomMove it heads for a random point, and in
 * any other state it heads for the enemy. OnTargetDetected and OnTargetDetectionLost set or clear
 * the enemy and start or stop a coroutine that alternates chasing with random evasion. Awake
 * caches the components that every later step reads.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.Utility;
using FullInspector;

public class AiFlight : BaseBehavior<FullSerializerSerializer> {
	public State state = State.Idle;
	RideFlight flight;
	WaypointProgressTracker tracker;
	Transform wpTarget;
	Vector2 moveInput;
	Vector3 relTargetPos;

	public Detector detector;
	public Actor enemy = null;
    public WaypointCircuit wpCircuit = null;
    public RideFlight wingL;
    public RideFlight wingR;
    float enemyDist = 0f;
    Transform tr;
    Vector3 randomPos;

	protected override void Awake () {
		flight = GetComponent<RideFlight> ();
		tracker = GetComponent<WaypointProgressTracker> ();
		wpTarget = tracker.target;
        tr = transform;
	}

	void Start () {
        if(wpCircuit) {
            tracker.circuit = wpCircuit;
            tracker.enabled = true;
        }

        detector.ToggleUpdate(true, this);
	}

	void FixedUpdate () {
		switch (state) {
            case State.Idle:
                // The slot lies 30 units along the leader's own left (wingL) or right (wingR)
                // axis, so it turns with the leader. wingL wins when both are set. Only direction
                // is kept: the point is made local and normalized, and its x and y become the
                // input.
                if (wingL)
                    relTargetPos = tr.InverseTransformPoint (wingL.tr.position + wingL.tr.rotation * new Vector3 (-30f, 0, 0)).normalized;
                else if (wingR)
                    relTargetPos = tr.InverseTransformPoint (wingR.tr.position + wingR.tr.rotation * new Vector3 (30f, 0, 0)).normalized;
                else
                    relTargetPos = tr.InverseTransformPoint (wpTarget.position).normalized;

                // Lerp eases the input toward the new direction. With a 0.02 s fixed step the
                // blend is 0.1 here, closing 10% of the gap per step; the other branches use 0.2.
                moveInput = Vector2.Lerp (moveInput, new Vector2 (relTargetPos.x, relTargetPos.y), Time.fixedDeltaTime * 5f);
                flight.ApplyInput (moveInput, Vector2.zero, Time.fixedDeltaTime);
            break;
            case State.RandomMove:
                relTargetPos = tr.InverseTransformPoint (randomPos).normalized;
                moveInput = Vector2.Lerp (moveInput, new Vector2 (relTargetPos.x, relTargetPos.y), Time.fixedDeltaTime * 10f);
                flight.ApplyInput (moveInput, Vector2.zero, Time.fixedDeltaTime);
            break;
            // Reading enemy.tr here means enemy must be set whenever the state is neither Idle nor
            // RandomMove.
            default:
                relTargetPos = tr.InverseTransformPoint (enemy.tr.position).normalized;
                moveInput = Vector2.Lerp (moveInput, new Vector2 (relTargetPos.x, relTargetPos.y), Time.fixedDeltaTime * 10f);
                flight.ApplyInput (moveInput, Vector2.zero, Time.fixedDeltaTime);
            break;
		}
	}

    /// <summary>
    /// Each pass while enemy is set gives 10 s of Chase, then three random points up to 1000 units
    /// away for 3 s each, then one frame: about 19 s per cycle.
    /// </summary>
    IEnumerator IEnum_updateEngage() {
        while (enemy) {
            state = State.Chase;
            yield return new WaitForSeconds (10f);

            state = State.RandomMove;
            randomPos = tr.position + UnityEngine.Random.insideUnitSphere * 1000f;
            yield return new WaitForSeconds (3f);

            randomPos = tr.position + UnityEngine.Random.insideUnitSphere * 1000f;
            yield return new WaitForSeconds (3f);

            randomPos = tr.position + UnityEngine.Random.insideUnitSphere * 1000f;
            yield return new WaitForSeconds (3f);

            yield return null;

        }
    }

    public void OnTargetDetected(Actor _target) {
        enemy = _target;
        print (_target.name + " detected.");
        StopCoroutine ("IEnum_updateEngage");
        StartCoroutine ("IEnum_updateEngage");
    }

    public void OnTargetDetectionLost(Actor _target) {
        StopCoroutine ("IEnum_updateEngage");
        state = State.Idle;
        print (_target.name + "detecion lost");
        enemy = null;
    }

	public enum State{
		Idle,
		Engage,
		Chase,
		Aim,
        RandomMove
	}
}
