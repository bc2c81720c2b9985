/*
 * Soldier AI that walks NavMesh paths, picks targets at random intervals, and aims at the current
 * target. FixedUpdate consumes the corners list one corner at a time and aims, while IEnum_fsm
 * periodically replaces the path with one near the target or near a random point. All movement and
 * aiming is skipped on clients where isEnable is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class PawnAiSoldier : PawnAi
{
    protected float t_forAim;

    protected override void Start () {
        base.Start ();

        StartCoroutine ("IEnum_fsm");
        StartCoroutine ("IEnum_findTarget");
        StartCoroutine ("IEnum_attack");
    }

    protected override void FixedUpdate () {
        if (!isEnable) 
            return;
   
        // A corner counts as reached within 0.7 units. It is then dropped, and relPos is
        // recomputed for the next corner.
        if (corners.Count > 0) {
            var relPos = corners [0] - rg.position;
            if (relPos.magnitude < 0.7f) {
                corners.RemoveAt (0);

                if (corners.Count > 0) {
                    relPos = corners [0] - rg.position;
                    var xz = new Vector2 (relPos.x, relPos.z);
                    float xzMag = xz.magnitude;

                    // A next corner less than 2 units away horizontally but more than 0.5 below
                    // triggers an upward push of 400 to hop down a ledge.
                    if (xzMag < 2f && relPos.y < -0.5f) {
                        print ("jumpDown");
                        rg.AddForce (Vector3.up * 400f);
                    }
                }
            }

            if (target) {
                // t_forAim rises 1.7 per second, so the aim point slides from 50 units straight
                // ahead to the target's chest height in about 0.59 s. It resets to 0 whenever
                // there is no target.
                t_forAim += Time.fixedDeltaTime * 1.7f;

                var dir = new Vector3 (relPos.x, 0f, relPos.z);
                Vector3 relTarget = target.tr.position - tr.position;

                Debug.DrawLine (tr.position, target.tr.position, Color.yellow);
                relMove = Vector3.Lerp (relMove, tr.InverseTransformDirection (dir).normalized, Time.fixedDeltaTime * 15f);
                relLook = Vector3.Lerp (relLook, tr.InverseTransformDirection (relTarget).normalized, Time.fixedDeltaTime * 30f);

                aimPos = Vector3.Lerp (tr.position + Vector3.up + tr.forward * 50f, target.tr.position + Vector3.up, t_forAim);
                pawn.Aim (aimPos);
            } else {
                t_forAim = 0f;

                var dir = new Vector3 (relPos.x, 0f, relPos.z);
                relDir = Vector3.Lerp (relDir, tr.InverseTransformDirection (dir).normalized, Time.fixedDeltaTime * 10f);
                aimPos = tr.position + Vector3.up + tr.forward * 100f;
                pawn.Aim (aimPos);
            }
        } else {
            // With an empty path, a new goal is sampled within 50 units of the world origin, not
            // of the pawn, on area mask 1.
            UnityEngine.AI.NavMeshHit navHit;
            UnityEngine.AI.NavMesh.SamplePosition (Random.insideUnitSphere * 50f, out navHit, 50f, 1);
            CalcPath (navHit.position, 3f);
        }
    }

    /// <summary>
    /// Re-paths near the target (a random point within 7 units, snapped within 20) every 4–7 s
    /// counting the trailing 1 s wait. With no target it picks a random goal every 4–11 s; while
    /// disabled it just polls each second.
    /// </summary>
    protected override IEnumerator IEnum_fsm() {
        while (true) {
            if (isEnable) {
                if (target) {
                    UnityEngine.AI.NavMeshHit navHit;
                    UnityEngine.AI.NavMesh.SamplePosition (target.tr.position + Random.insideUnitSphere * 7f, out navHit, 20f, 1);
                    CalcPath (navHit.position, 3f);
                    yield return new WaitForSeconds (Random.Range (2f, 5f));
                    yield return new WaitForSeconds (1f);
                } else {
                    UnityEngine.AI.NavMeshHit navHit;
                    UnityEngine.AI.NavMesh.SamplePosition (Random.insideUnitSphere * 50f, out navHit, 50f, 1);
                    CalcPath (navHit.position, 3f);
                    yield return new WaitForSeconds (Random.Range (3f, 10f));
                }
            }
            yield return new WaitForSeconds (1f);
        }
    }

    protected override IEnumerator IEnum_attack() {
        while (true) {
            yield return new WaitForSeconds (1f);
        }
    }

    /// <summary>
    /// Like the base search but fixed at 1 s, and only the master client changes target.
    /// </summary>
    protected IEnumerator IEnum_findTarget() {
        while (true) {
            if (PhotonNetwork.isMasterClient) {
                if (target) {
                    if (Random.Range (0f, 1f) < 0.5f) {
                        target = null;
                    }
                } else {
                    if (Random.Range (0f, 1f) < 0.5f) {
                        target = FindEnemy ();
                    }
                }
            }
            yield return new WaitForSeconds (1f);
        }
    }
}
