/*
 * Drives a car by setting its rigidbody velocity directly instead of using wheel forces.
 * ApplyInput stores the move input, and each physics step FixedUpdate turns it into forward speed
 * and yaw. ApplyInput also smooths a detached visual body toward the rigidbody. GetIn starts the
 * engine sound and detaches that body. Copies not owned by this client are made kinematic in
 * Start.
 */
using UnityEngine;

public class RideCar : Ride {
    [FullInspector.InspectorHeader("Car")]
    [FullInspector.InspectorMargin(10), SerializeField, FullInspector.InspectorDivider] Transform meshRoot;

    RaycastHit hit;

    public WheelCollider[] wheelFs, wheelRs;

    Vector2 moveInput;

    public Vector3 centerOfMass;
    float hoverHeightR;

    [SerializeField] AudioClip ac_engineStart;
    [SerializeField] AudioClip ac_engineOn;

    [SerializeField] Transform body;

    public float maxSpeed = 150;
    float speed;
    Vector3 vel;
    Vector3 bodyPosSmoothDamp;
    Quaternion lerpedBodyRot;

    protected override void Awake() {
        base.Awake();
        // Applied only here, so changing centerOfMass after Awake has no effect.
        rg.centerOfMass = centerOfMass;
    }

    void Start() {
        isLocal = IsLocal();

        hp = StatStatic.Get(s.stats, StatType.Hp);

        /// * Local only. */
        if(isLocal) {
            UiControl.ins.Init(this);
        }

        /// * If not mine, set isKinematic to true. It will use interpolation with PhotonView, instead of physics. */
        if(!pView.isMine) rg.isKinematic = true;
    }

    void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);

        // Input is added to the current forward speed every physics step, so holding it builds
        // speed. For example, 20 plus an input of 1 gives 21, then 22 on the next step, until
        // clamped at ±maxSpeed.
        speed = Mathf.Clamp(relVel.z + moveInput.y, -maxSpeed, maxSpeed);

        vel = rg.rotation * new Vector3(0, 0, speed);
        // Only the horizontal part is replaced; the vertical velocity is kept so gravity still
        // acts.
        rg.velocity = new Vector3(vel.x, rg.velocity.y, vel.z);

        // Angular velocity is overwritten each step, so a stick value of 1 turns at 2 rad/s about
        // the vertical axis and any other spin is removed.
        rg.angularVelocity = new Vector3(0, moveInput.x * 2, 0);
    }

    public override void GetIn(Pawn _rider) {
        base.GetIn(_rider);

        aSource.enabled = true;
        aSource.PlayOneShot(ac_engineStart);
        // After one second the one-shot start sound gives way to the engine clip.
        LeanTween.delayedCall(1, () => {
            aSource.clip = ac_engineOn;
            aSource.Play();
        });
        // Detached so ApplyInput can smooth it toward the rigidbody separately.
        body.SetParent(null);
    }

    public override void GetOut() {
        base.GetOut();

        aSource.enabled = false;
    }

    public override void ApplyInput(Vector2 move, Vector2 look, float _delT) {
        moveInput = move;

        body.position =
            Vector3.SmoothDamp(body.position, rg.position, ref bodyPosSmoothDamp, Time.fixedDeltaTime);

        // With _delT 0.02 the factor is 0.1, so the body closes a tenth of the rotation gap on
        // each call.
        lerpedBodyRot = Quaternion.Lerp(lerpedBodyRot, rg.rotation, _delT * 5);
        body.rotation = lerpedBodyRot;

    }
}
