/*
 * Steers a flying pawn. A coroutine state machine picks a world-space steering direction in
 * targetVector, and FixedUpdate eases the pawn's RideFlight input toward that direction in local
 * space. Only Formation, FreeMove and FreeFight have cases; any other state just yields a frame
 * per loop. FreeMove wanders near the leader or around the origin until FindEnemy returns a target
 * within 1000 units, then FreeFight chases a predicted position, breaks away after passing it, and
 * turns back after repeated passes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class PawnAiFlight : PawnAi
{
    Pawn leader;
    float speedFactor = 0f;
    /// <summary>
    /// Only its direction matters, because FixedUpdate normalizes it.
    /// </summary>
    Vector3 targetVector;
    RideFlight pawnFlight;
    /// <summary>
    /// Smoothed steering input; the Vector2 conversion keeps only the local x and y of the
    /// direction.
    /// </summary>
    Vector2 move;

    public enum State{
        FreeMove,
        Flock,
        MoveTo,
        Patrol,
        Enter,
        Land,
        Docking,
        Engage,
        Hitted,
        Default,
        WarpIn,
        WarpOut,
        HyperCruise,
        WorkShop,
        Formation,
        PointAttack,
        FreeFight,
        Evade
    }
    public State state = State.FreeMove;

    protected override void Start () {
        base.Start ();
        pawnFlight = GetComponent<RideFlight> ();

        StartCoroutine ("IEnum_updateAi");
    }

    protected override void FixedUpdate() {
        // The lerp factor is twice the step, e.g. 0.04 at 0.02 s, so move closes about 4% of the
        // remaining gap each physics step.
        move = Vector2.Lerp (move, tr.InverseTransformDirection (targetVector.normalized), Time.fixedDeltaTime * 2f);
        pawnFlight.ApplyInput (move, Vector3.zero, Time.fixedDeltaTime);
    }

    IEnumerator IEnum_updateAi() {
        float t = 0f;

        while (true) {
            switch (state) {
                case State.Formation:
                    if (target) {
                        // A random 0–2 s delay before breaking formation, so pawns don't all react
                        // at once.
                        yield return new WaitForSeconds (UnityEngine.Random.Range (0f, 2f));

                        state = State.FreeFight;
                    }
                    // This runs after the target check, so a leaderless pawn ends in FreeMove even
                    // when it has a target.
                    if (!leader)
                        state = State.FreeMove;
                break;
                case State.FreeMove:
                    speedFactor = 2f;
                    if (leader) {
                        // Aims at a random point within 200 units of the leader, picked again
                        // every 0.4–0.6 s.
                        targetVector = leader.rg.position + UnityEngine.Random.insideUnitSphere * 200f - rg.position;
                        yield return new WaitForSeconds (UnityEngine.Random.Range (0.4f, 0.6f));
                    } else {
                        // Aims at a random point within 1000 units of the world origin.
                        targetVector = UnityEngine.Random.insideUnitSphere * 1000f - rg.position;
                        Debug.DrawRay (tr.position, targetVector, Color.yellow, 5f);
                        yield return new WaitForSeconds (3f);
                    }
                    target = FindEnemy (1000f);
                    if (target) {
                        state = State.FreeFight;
                    }
                break;
                case State.FreeFight:
                    if (!target) {
                        state = State.FreeMove;
                    } else {
                        // Leads the target by one second of its current velocity.
                        Vector3 predictPos = target.rg.position + target.rg.velocity;
                        Vector3 relPos = tr.InverseTransformPoint (predictPos);
                        // More than 50 units ahead on the local z axis counts as in front; this
                        // resets the pass counter t.
                        if (relPos.z > 50f) {
                            t = 0f;
                            speedFactor = 6f;
                            targetVector = predictPos - rg.position;
                            Debug.DrawRay (tr.position, targetVector * 100f, Color.red, 0.3f);
                            yield return new WaitForSeconds (UnityEngine.Random.Range (0.2f, 0.4f));
                        } else {
                            // t grows by 1.5 per overshoot: the passes at 1.5, 3.0, 4.5 and 6.0
                            // break away at random, and the fifth (7.5) turns straight back at the
                            // target until it is in front again.
                            t += 1.5f;
                            if (t < 7f) {
                                speedFactor = 7f;
                                targetVector = UnityEngine.Random.insideUnitSphere * 1000f - rg.position;
                                Debug.DrawRay (tr.position, targetVector, Color.green, 3f);
                                yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 4f));
                            } else {
                                speedFactor = 4f;
                                targetVector = target.rg.position - rg.position;
                                Debug.DrawRay (tr.position, targetVector * 100f, Color.blue, 0.8f);
                                yield return new WaitForSeconds (UnityEngine.Random.Range (0.5f, 1f));
                            }
                        }
                    }
                break;
            }
            // Ensures every loop waits at least a frame, even for states with no case.
            yield return null;
        }
    }

    IEnumerator IEnum_checkObstacleByRay() {

        while (true) {
            

            yield return new WaitForSeconds (0.5f);
        }
    }

    IEnumerator IEnum_checkObstacle() {
        while (true) {
            var dirToAvoid = Vector3.zero;
            // Sums unit vectors pointing away from each rigidbody within 50 units, yielding a
            // frame per collider to spread the work out.
            var cols = Physics.OverlapSphere (rg.position, 50f, 257);
            foreach (var col in cols) {
                var colRg = col.attachedRigidbody;
                if (colRg)
                    dirToAvoid += (rg.position - colRg.position).normalized;

                yield return null;
            }
            targetVector += dirToAvoid * 1000f;
            yield return new WaitForSeconds (0.5f);
        }
    }
}
