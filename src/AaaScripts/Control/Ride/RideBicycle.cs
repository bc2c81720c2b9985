/*
 * Drives a bicycle rigidbody and a detached visual body that trails it, with a chase camera.
 * FixedUpdate turns the stored stick input into a forward force, a yaw step and a shifted centre
 * of mass. ApplyInput records that input and eases the body, lean and camera toward the physics
 * state.
 */
using UnityEngine;

public class RideBicycle : Ride {
    [SerializeField] Transform body;
    [SerializeField] Transform camTr;

    Vector2 moveInput;
    Vector3 bodyPosSmoothDamp;

    float speed;
    Vector3 vel;
    Quaternion lerpedBodyRot;

    Vector3 comPos;

    Vector3 lerpedRelVel;

    Vector3 lerpedVel;
    public Transform body0;

    void Start() {
        rg.centerOfMass = tr.rotation * new Vector3(0, -0.1f, 0);

        localInput.Activate(this);
        // Unparenting lets ApplyInput place the body in world space so it lags the rigidbody
        // instead of moving rigidly with it.
        body.SetParent(null);
    }

    void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);

        // Forward input shifts the centre of mass back and reverse shifts it forward: y=1 gives
        // z=-0.1, y=0 gives 0.45, and y=-1 gives 1.
        comPos = new Vector3(0, -1, Mathf.Lerp(1, -0.1f, (moveInput.y + 1) * 0.5f));
        rg.centerOfMass = comPos;

        rg.AddForce(tr.forward * Time.deltaTime * moveInput.y * 800);
        // Full sideways input yaws the rigidbody by 10 degrees every physics step.
        rg.rotation *= Quaternion.Euler(0, moveInput.x * 10, 0);
    }

    public override void ApplyInput(Vector2 _move, Vector2 _look, float _delT) {
        moveInput = _move;

        // The lean target is -7 per unit of sideways input, so body0 in this method ends up
        // rolling toward -35 degrees at full right input.
        lerpedRelVel = Vector3.Lerp(lerpedRelVel, new Vector3(moveInput.x * -7, 0, 0), _delT * 2.5f);
        lerpedVel = Vector3.Lerp(lerpedVel, rg.velocity, _delT * 2.5f);

        /// * Body. */
        body.position = Vector3.Lerp(body.position, rg.position, _delT * 5);

        lerpedBodyRot = Quaternion.Lerp(lerpedBodyRot, rg.rotation, _delT * 5);

        body0.localRotation = Quaternion.Euler(0, 0, lerpedRelVel.x * 5);
        body.rotation = lerpedBodyRot;

        camTr.position = body.position + body.rotation * new Vector3(lerpedRelVel.x * -0.3f, 1.1f, -2);
        // The look direction is blended 30% toward a fifth of the smoothed velocity, so the camera
        // turns slightly toward the direction of travel.
        camTr.rotation = Quaternion.LookRotation(Vector3.Lerp(body.position + body.right * lerpedRelVel.x * -0.2f + Vector3.up * 0.8f - camTr.position, lerpedVel * 0.2f, 0.3f));
    }

    private void OnDrawGizmos() {
        Gizmos.DrawSphere(comPos, 0.3f);
    }
}
