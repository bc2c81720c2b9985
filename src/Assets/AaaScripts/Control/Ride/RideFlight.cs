/*
 * Flies an aircraft ride. Start places stored items into ui slots and button bindings, converts
 * maxSpeed, and for a local ride starts the HUD coroutines and input; it then detaches the visual
 * body. FixedUpdate recomputes forward speed and thrust about every 0.1 s. From that speed it
 * derives controlFactor, which scales gravity, drag, thrust and stick input. Then it adds forces
 * and rotates the rigidbody on every step. Evade, hits and death run as coroutines that switch
 * state among Fly, Evade, Hitted and Dead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RideFlight : Ride {
    public Transform body;

    public AnimationCurve curve_evade;
    public AnimationCurve curve_hit;

    float lerpedAngleZ;
    float additionalBodyAngZ;
    float additionalBodyAngZForHit;

    bool isOnAccel;
    bool isOnDecel;
    bool isOnBoost;

    public float accelForce;

    float t;

    public bool useGravity;
    float gravity;

    public bool useAutoLeveling;

    Vector2 moveInput;

    float rotSpeed = 10;
    public float accelDelta = 10;
    public float maxSpeed = 100;

    Vector3 bodyPosSmoothDamp;

    Quaternion lerpedRgRot;

    float controlFactor = 1;

    void Start() {
        isLocal = IsLocal();
        if(s.thingSs != null) SlotItemStatic.LinkPrefab(s.thingSs, this);

        state = State.Fly;
        // Runs once in Start, so 100 kph becomes about 27.8 m/s.
        maxSpeed /= 3.6f; // Kph to m/s.

        /// * Put each thing into its ui slot. */
        for(int i = 0; s.thingSs != null && i < s.thingSs.Count; i++) {
            // Items whose uiSlotIdx is outside the slot list stay in thingSs but are not placed.
            if(s.thingSs[i].uiSlotIdx >= 0 && s.thingSs[i].uiSlotIdx < slots.Count) {
                Slot dstSlot = slots[s.thingSs[i].uiSlotIdx];
                SlotItem si = dstSlot.SetSlotItemInThisSlot(
                    s.thingSs[i], null);

                var btnIdx = ActorStatic.Get(si.s.datas, ActorData.Type.BtnIdx);
                if(si is Thing) {
                    Thing th = si as Thing;
                    if(btnIdx != null) {
                        // BtnIdx 0 binds the first button; index 1 is bound only when btnThings
                        // has a second entry.
                        if(btnIdx.val == 0) btnThings[0] = th;
                        if(btnThings.Count > 1 && btnIdx.val == 1) btnThings[1] = th;
                    }
                }
            }
        }

        hp = StatStatic.Get(s.stats, StatType.Hp);

        if(isLocal) {
            StartCoroutine("IEnum_checkLockedOn");
            StartCoroutine("IEnum_updateHud");

            localInput.Activate(this);

            UiShortCutManager.ins.InitAllShortcuts(this);
        }

        /// * Set body parent to null. */
        body.SetParent(null);
    }

    void FixedUpdate() {
        float deltaT = Time.fixedDeltaTime;
        /// * Information. */
        t += Time.fixedDeltaTime;
        // Speed-dependent values change in ticks of about 0.1 s. With accelDelta 10, holding accel
        // adds 1 per tick while below maxSpeed, and decel removes 1 per tick while moving forward.
        if(t > 0.1f) {
            relVel = tr.InverseTransformVector(rg.velocity);

            t = 0;

            // Boost adds 7 per tick up to 1.5 times maxSpeed. Without boost, speed above maxSpeed
            // bleeds thrust by 2 per tick.
            if(isOnBoost) {
                if(relVel.z < maxSpeed * 1.5f) accelForce += accelDelta * 0.7f;
            } else {
                if(relVel.z > maxSpeed) accelForce -= accelDelta * 0.2f;
            }


            if(isOnAccel && relVel.z < maxSpeed) accelForce += accelDelta * 0.1f;
            if(isOnDecel && relVel.z > 0) accelForce -= accelDelta * 0.1f;

            // Lerp clamps its factor, so control is 0 at or below zero speed and 1 from 100 m/s.
            // At 50 m/s it is 0.5, or 0.1 while Hitted.
            if(state == State.Hitted) controlFactor = Mathf.Lerp(0f, 0.2f, relVel.z * 0.01f);
            else controlFactor = Mathf.Lerp(0f, 1f, relVel.z * 0.01f);
            // Downward pull is -20 with no control and fades to 0 at full control; at
            // controlFactor 0.5 it is -10. Drag and angular drag rise from 0 to 5 in step.
            gravity = Mathf.Lerp(-20f, 0, controlFactor);

            rg.drag = Mathf.Lerp(0f, 5f, controlFactor);
            rg.angularDrag = Mathf.Lerp(0f, 5f, controlFactor);

        }

        /// * Engine force. */
        rg.AddForce(Vector3.up * gravity, ForceMode.Acceleration);
        // Thrust is multiplied by controlFactor, so it grows with forward speed.
        rg.AddForce(tr.forward * accelForce * controlFactor);

        if(useAutoLeveling) {
            // World up in local axes; up.x grows as the craft rolls.
            Vector3 up = transform.InverseTransformDirection(Vector3.up);

            // Roll is pulled toward -up.x when the nose is within about 60° of level or the roll
            // is large; otherwise it eases back to zero. Yaw input adds an extra roll.
            if(up.y > 0.5f || Mathf.Abs(up.x) > 0.5f) {
                float tmpA = -up.x * 1;
                lerpedAngleZ = Mathf.Lerp(lerpedAngleZ, tmpA, deltaT * 5);
            } else lerpedAngleZ = Mathf.Lerp(lerpedAngleZ, 0, deltaT * 5);
            // Pitch and yaw are in degrees per physics step, so a full stick turns 10° each step.
            rg.rotation *= Quaternion.Euler(
                -moveInput.y * rotSpeed,
                moveInput.x * rotSpeed,
                lerpedAngleZ) * Quaternion.Euler(0, 0, -moveInput.x * deltaT * 20);
        } else {
            // Here lerpedAngleZ is not updated and keeps its last value.
            rg.rotation *= Quaternion.Euler(-moveInput.y * rotSpeed, moveInput.x * rotSpeed, lerpedAngleZ);
        }
    }

    protected override void OnDestroy() {
    }

    public override void ApplyInput(Vector2 _move, Vector2 look, float _delT) {
        // Input is scaled by controlFactor; at 0.2 a full stick gives 0.2.
        moveInput = Vector2.Lerp(Vector2.zero, _move, controlFactor);
        relVel = tr.InverseTransformVector(rg.velocity);

        /// * Body. */
        body.position =
            Vector3.SmoothDamp(body.position, rg.position, ref bodyPosSmoothDamp, Time.fixedDeltaTime);

        lerpedRgRot = Quaternion.Lerp(lerpedRgRot, rg.rotation, _delT * 5);
        body.rotation = lerpedRgRot;
    }

    public override SlotItem ToggleBtnSlotItem(int index, bool _isOn, Actor _targetActor = null, int _optIdx = 0) {
        // Returns null when no item is bound; look input is disabled while the button is held.
        if(btnThings[index] == null) return null;
        else {
            localInput.curInput.isLookEnable = !_isOn;
            return btnThings[index].Use(null, _isOn, _targetActor);
        }
    }

    public override void UseSlotItem(SlotItem _si, SlotItemS _siS = null) {
        _si.Use(this, true, this);
    }

    public override void ToggleAccel(bool isOn) {
        isOnAccel = isOn;
    }

    public override void ToggleDecel(bool isOn) {
        isOnDecel = isOn;
    }

    public override void ToggleBoost(bool isOn) {
        if(state != State.Fly) return;

        isOnBoost = isOn;
    }

    public override void OnEnemyShotFired(Shot _shot) {
        lockedOnShots.Add(_shot);
    }

    public override void OnEnemyShotMissed(Shot _shot) {
        lockedOnShots.Remove(_shot);
    }

    IEnumerator IEnum_checkLockedOn() {
        bool isLocal = IsLocal();
        // Checks every 0.2 s on the local ride and every 0.4 s otherwise.
        WaitForSeconds wait = !isLocal ? new WaitForSeconds(0.4f) : new WaitForSeconds(0.2f);

        while(true) {
            Shot closestShot = null;
            // Search for closest projectile.
            float closestDist = 1000;
            for(int i = 0; i < lockedOnShots.Count; i++) {
                var dist = Vector3.Distance(tr.position, lockedOnShots[i].tr.position);
                if(dist < closestDist) {
                    closestDist = dist;
                    closestShot = lockedOnShots[i];
                }
            }

            if(closestShot != null) {
                if(isLocal) hud.txt_threatDist.text = closestDist.ToString("0");
            } else {
                hud.txt_threatDist.text = string.Empty;
            }
            yield return wait;
        }
    }

    IEnumerator IEnum_updateHud() {
        if(IsLocal()) {
            WaitForSeconds wait = new WaitForSeconds(0.2f);

            while(true) {
                // relVel comes from rigidbody velocity, so the shown speed is in m/s.
                hud.txt_speed.text = relVel.z.ToString("0");

                hud.txt_accel.text = accelForce.ToString("0");

                yield return wait;
            }
        }
    }

    public override void Evade() {
        // Evading is allowed only from Fly, so an evade or hit in progress blocks a new one.
        if(state != State.Fly) return;
        StartCoroutine("IEnum_evade");
    }

    IEnumerator IEnum_evade() {
        float t0 = 0;
        state = State.Evade;

        // The roll goes against the stick: negative x gives +1.
        float dirFactor = moveInput.x < 0 ? 1f : -1f;
        while(t0 < 1) {
            yield return new WaitForFixedUpdate();
            // t0 rises by 0.2 per simulated second, so the manoeuvre lasts about five seconds.
            t0 += Time.fixedDeltaTime * 0.2f;

            float t1 = curve_evade.Evaluate(t0);

            rg.rotation *=
                Quaternion.Euler(t1 * -2.5f, 0, t1 * 1.5f * dirFactor);

            // Ramps to two full turns, in the direction set by dirFactor.
            additionalBodyAngZ = Mathf.Lerp(0, 720 * dirFactor, t0);
        }

        state = State.Fly;
    }

    public override void OnHit(DmgInfo d) {
        /// * Dead. */
        if(state == State.Dead) return;


        hp.c -= d.dmg;
        // A surviving hit always shakes a local camera. While already Hitted, hits still take hp
        // but do not restart the stagger.
        if(hp.c > 0) {
            if(localInput.enabled) localInput.currentCam.DoHitShake(this, 3, 2.5f);

            if(state == State.Hitted) return;

            StopCoroutine("IEnum_onHit");
            StartCoroutine("IEnum_onHit");
        } else {
            /// * DEAD. */

            state = State.Dead;

            StartCoroutine("IEnum_onDead");
        }
    }

    IEnumerator IEnum_onHit() {
        state = State.Hitted;

        rg.AddForce(UnityEngine.Random.insideUnitSphere * 10, ForceMode.Impulse);
        rg.AddTorque(UnityEngine.Random.insideUnitSphere * 5, ForceMode.Impulse);


        float t = 0;
        // Picks a random sign, ±1, for the hit wobble.
        float rand = UnityEngine.Random.Range(0f, 1f) > 0.5 ? 1 : -1;
        while(t < 1) {
            yield return new WaitForFixedUpdate();
            t += Time.deltaTime * 1f;

            additionalBodyAngZForHit = curve_hit.Evaluate(t) * rand * 15;
        }

        state = State.Fly;
    }

    IEnumerator IEnum_onDead() {
        // Disabling the component stops FixedUpdate, so only Unity physics moves the craft from
        // now on.
        localInput.enabled = false;

        /// * This script will be controlled by physics. */
        enabled = false;

        float t = 0;

        float t0 = 0;

        /// * Start the device fall. */
        rg.useGravity = true;
        float bodyAngleZ = body.localEulerAngles.z;
        // localEulerAngles.z lies in [0, 360), so the direction is -1 unless the angle is exactly
        // 0.
        float bodyRotDir = bodyAngleZ > 0 ? -1 : 1;

        /// * Set drag, ang drag to lower. */
        rg.drag = 0.1f;
        rg.angularDrag = 0.2f;

        /// * Add random force. */
        rg.AddForce(UnityEngine.Random.insideUnitSphere * 50, ForceMode.Impulse);
        rg.AddTorque(UnityEngine.Random.insideUnitSphere * 20, ForceMode.Impulse);

        /// * Spin! */
        while(t < 1) {
            // t grows by 0.1 per second, so the loop ends after about nine seconds.
            t += Time.deltaTime * 0.1f;

            t0 += Time.deltaTime * 1;
            float t1 = ACurveManager.ins.zozzz.Evaluate(t0);

            /// * Rotate manually. */
            float bodyRotSpeed = 
                Mathf.Lerp(200, 800, Time.deltaTime * 7);
            bodyAngleZ += Time.deltaTime * bodyRotSpeed * bodyRotDir;

            additionalBodyAngZForHit = curve_hit.Evaluate(t0) * bodyRotDir * 30;
            body.localRotation = Quaternion.Euler(0, 0, bodyAngleZ + additionalBodyAngZForHit);

            localInput.currentCam.SetShake(0.12f + t1 * 5, 1 + t1 * 10);
            localInput.currentCam.UpdateCam(false, Vector2.zero, Vector2.zero, Time.deltaTime);


            // The loop breaks once t passes 0.9.
            if(t > 0.9f) {
                MonoBehaviour.print("boom!");
                break;
            }
            yield return null;
        }
    }

    void OnCollisionEnter(Collision col) {
    }
}
