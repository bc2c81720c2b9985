/*
 * Drives a PawnHuman without a player. Start picks the scene's spline, takes the user's pawn as
 * the first target and starts a firing coroutine. Update turns the current state into movement and
 * look input and passes it to human.ApplyInput once per frame. In Patrol the pawn walks toward a
 * spline point and bounces back and forth along the point array, while other states only aim using
 * the last move vector. The detector callbacks swap the target, which both Update and the
 * coroutine read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using Dreamteck.Splines;

public class PawnHumanAi : BaseBehavior<FullSerializerSerializer>
{
    public enum State { Idle, Patrol, Attack, RunAway }
    public State state;
    public SplineComputer sp;
    SplinePoint[] spPoints;
    SplinePoint targetSpPoint;
    PawnHuman human;
    Transform tr;
    int spPointIdx;
    /// <summary>
    /// Walking direction along spPoints: true walks toward higher indices, false toward lower ones.
    /// </summary>
    bool isSpForwardDir = true;
    public Controllable target;
    public Detector detector;
    /// <summary>
    /// Kept across frames so the Lerp in Patrol can smooth it; non-patrol states reuse whatever
    /// value Patrol left here.
    /// </summary>
    Vector2 move = Vector2.zero;

    protected override void Awake()
    {
        base.Awake();
        tr = transform;
        human = GetComponent<PawnHuman>();
    }

    void Start()
    {
        sp = FindObjectOfType<SplineComputer>();
        target = User.ins.pawn;
        state = State.Idle;
        detector.ToggleUpdate(true, this);
        StartCoroutine("IEnum_updateEquiped");
    }

    public void OnTargetDetected(Actor _target)
    {
        // The as cast leaves target null when the detected actor is not a Controllable.
        target = _target as Controllable;
    }

    public void OnTargetLost(Actor _target)
    {
        print(_target.name);
        target = null;
        detector.ToggleUpdate(true, this);
    }

    public SplinePoint GetClosetSpPoint()
    {
        spPoints = sp.GetPoints(SplineComputer.Space.World);
        // Points farther than 99999 units are never picked; with no points the default SplinePoint
        // is returned and spPointIdx keeps its old value.
        var min = 99999f;
        var result = new SplinePoint();
        for (int i = 0; i < spPoints.Length; i++)
        {
            var dist = Vector3.Distance(spPoints[i].position, this.tr.position);
            if (dist < min)
            {
                min = dist;
                result = spPoints[i];
                // The index is recorded too, so Patrol continues from this point; for example,
                // distances 5, 2 and 3 give index 1.
                spPointIdx = i;
            }
        }
        return result;
    }

    void Update()
    {
        switch (state)
        {
            case State.Idle:
                break;
            case State.Patrol:
                {
                    // The point in the pawn's local frame, normalized: x is sideways and z is
                    // forward, so a point straight ahead gives (0, 1).
                    var dir = this.tr.InverseTransformPoint(targetSpPoint.position).normalized;
                    // Eases move toward the wanted direction by deltaTime*5 per frame, which is
                    // about 8% per frame at 60 fps, so turns blend over several frames.
                    move = Vector2.Lerp(move, new Vector2(Mathf.Clamp(dir.x, -1, 1), Mathf.Clamp(dir.z, -1, 1)), Time.deltaTime * 5);

                    #region Set shooting target
                    // A manual rifle aims from the body's frame and other weapons from the spine's
                    // frame; look takes x and y of the local direction to the target.
                    if (human.btnThings[0].type == Thing.Type.ManualRifle)
                    {
                        if (target)
                        {
                            var targetDir = (target.tr.position - tr.position).normalized;
                            var targetDir2 = human.tr.InverseTransformDirection(targetDir);
                            var look = new Vector2(targetDir2.x, targetDir2.y);
                            human.ApplyInput(move, look, Time.deltaTime);
                        }
                        else
                            human.ApplyInput(move, Vector2.zero, Time.deltaTime);
                    }
                    else
                    {
                        if (target)
                        {
                            var targetDir = (target.tr.position - tr.position).normalized;
                            var targetDir2 = human.spine.InverseTransformDirection(targetDir);
                            var look = new Vector2(targetDir2.x, targetDir2.y);
                            human.ApplyInput(move, look, Time.deltaTime);
                        }
                        else
                            human.ApplyInput(move, Vector2.zero, Time.deltaTime);
                    }
                    #endregion

                    #region Move along the spline
                    // Within 0.2 units of the point, step to the next index; at either end only
                    // the direction flips, and the step away happens on a later frame. Example:
                    // with 4 points, moving forward at index 3, the flag turns false and the pawn
                    // then heads to index 2.
                    if (Vector3.Distance(this.tr.position, targetSpPoint.position) < 0.2f)
                    {
                        if (isSpForwardDir)
                        {
                            if (spPointIdx < spPoints.Length - 1)
                            {
                                spPointIdx++;
                                targetSpPoint = spPoints[spPointIdx];
                            }
                            else
                                isSpForwardDir = false;
                        }
                        else
                        {
                            if (spPointIdx > 0)
                            {
                                spPointIdx--;
                                targetSpPoint = spPoints[spPointIdx];
                            }
                            else
                                isSpForwardDir = true;
                        }
                    }
                    #endregion
                }
                // Returning here stops the shared aiming code below from calling ApplyInput a
                // second time this frame.
                return;
        }

        // Idle, Attack and RunAway arrive here; they aim at the target but move with the last
        // stored move value.
        if (target)
        {
            var targetDir = (target.tr.position - tr.position).normalized;
            var targetDir2 = human.tr.InverseTransformDirection(targetDir);
            var look = new Vector2(targetDir2.x, targetDir2.y);
            human.ApplyInput(move, look, Time.deltaTime);
        }
        else
            human.ApplyInput(move, Vector2.zero, Time.deltaTime);
    }

    IEnumerator IEnum_updateEquiped()
    {
        while (true)
        {
            // While disconnected nothing fires, but the loop keeps polling every 0.1 s.
            if (PhotonNetwork.connected)
            {
                if (human.btnThings[0] != null)
                {
                    var equiped = (WeaponHuman)human.btnThings[0];
                    switch (equiped.type)
                    {
                        case Thing.Type.ManualRifle:
                            // 타겟이 생존해 있는 동안 계속 쏜다.
                            if (target && target.state != Controllable.State.Dead)
                            {
                                equiped.Use(human, false, target, 0);
                            }
                            // With the 0.1 s wait at the end of the loop, a rifle fires about once
                            // every 1.1 s.
                            yield return new WaitForSeconds(1);
                            break;
                        case Thing.Type.Hand:
                        case Thing.Type.Melee:
                            // 타겟이 있으면 2초 누르고 2초 쉰다.
                            if (target)
                            {
                                // 타겟이 생존해 있는 동안 누른다.
                                if (target.state != Controllable.State.Dead)
                                {
                                    equiped.Use(human, true, target, 0);
                                    yield return new WaitForSeconds(2);
                                    equiped.Use(human, false, target, 0);
                                }
                                // Rest after each attempt, so one melee cycle lasts about 4.1 s,
                                // or 2.1 s when the target is dead.
                                yield return new WaitForSeconds(2);
                            }
                            break;
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
