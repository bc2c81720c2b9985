/*
 * Keeps a rigidbody floating by casting one ray down from its origin. Within hoverHeight, a spring
 * force rises as the gap closes, drag falls with speed, and engine thrust, steering and tilt are
 * applied. Between one and two hoverHeights the craft is pulled down, and beyond that nothing is
 * applied. Update tilts the mesh each frame from the input stored by ApplyInput.
 */
using UnityEngine;

public class RideHovercraft : Pawn {
    [SerializeField] Transform meshRoot;
    RaycastHit hit;

    [SerializeField, FullInspector.InspectorDivider]
    [FullInspector.InspectorMargin(10), FullInspector.InspectorHeader("Hover")]
    float dragOnControl = 1;
    [SerializeField] float maxEnginePoawer = 70;
    [SerializeField] float angDragOnControl = 3;
    [SerializeField] float maxSteeringTorque = 20;

    public float hoverHeight = 3.5f;
    Vector2 moveInput;

    public Vector3 centerOfMass;
    float hoverHeightR;
    public float maxSpeed = 150;

    protected override void Awake() {
        tr = transform;
        rg = GetComponent<Rigidbody>();

        rg.centerOfMass = centerOfMass;
        // The cached reciprocal turns the spring force into a fraction of hoverHeight. A
        // hoverHeight of zero makes it infinite.
        hoverHeightR = 1f / hoverHeight;
    }

    protected override void Start() {

    }

    void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);
    }

    protected override void OnDestroy() {

    }

    public override void ApplyInput(Vector2 move, Vector2 look, float deltaT) {
        moveInput = move;

        relVel = tr.InverseTransformVector(rg.velocity);

        if(Physics.Raycast(transform.position, -transform.up, out hit, hoverHeight)) {
            // The speed fraction sets the drag: at 75 with maxSpeed 150, drag is lerp(1, 0.4, 0.5)
            // = 0.7. Lerp clamps, so above maxSpeed the drag stays 0.4.
            float factor = relVel.magnitude / maxSpeed;
            rg.drag = Mathf.Lerp(dragOnControl, 0.4f, factor);

            /// * Float. */
            float relHeight = hoverHeight - hit.distance;
            // With a hoverHeight of 3.5 and a hit at 1.5, relHeight is 2, the fraction is about
            // 0.571 and the force is about 57 along the ground normal.
            float hoverForce = relHeight * hoverHeightR;
            rg.AddForce(hit.normal * hoverForce * 100f);


            /// * Engine relative. */
            if(relVel.z < maxSpeed)
                rg.AddRelativeForce(0f, 0f, move.y * maxEnginePoawer);

            /// * Rotational relative. */
            rg.AddRelativeTorque(0f, move.x * maxSteeringTorque, 0f);

            /// * Tilt. */
            rg.AddTorque(Vector3.Cross(transform.up, hit.normal) * 20);
        } else if(Physics.Raycast(transform.position, -transform.up, out hit, hoverHeight * 2f)) {

            rg.drag = 0;

            // The downward pull grows with the excess height: a hit at 5 gives (5 - 3.5) * 10 =
            // 15, and the pull is capped at 40.
            float dstMul = Mathf.Min((hit.distance - hoverHeight) * 10, 40);
            rg.AddForce(Vector3.down * dstMul);
        }
    }

    /// <summary>
    /// This runs per frame with Time.deltaTime, separate from the physics work done in ApplyInput.
    /// </summary>
    void Update() {
        /// * Body tilt when drift. */
        meshRoot.localRotation = 
            Quaternion.Lerp(meshRoot.localRotation, Quaternion.Euler(0, 0, moveInput.x * -45),
            Time.deltaTime * 5);
    }

    /// <summary>
    /// Returns the unnormalized normal of triangle ABC. Its length is twice the triangle's area,
    /// and swapping B and C flips its direction.
    /// </summary>
    Vector3 GetNormal(Vector3 A, Vector3 B, Vector3 C) {
        // Find vectors corresponding to two of the sides of the triangle.
        Vector3 side1 = B - A;
        Vector3 side2 = C - A;

        // Cross the vectors to get a perpendicular vector.
        return Vector3.Cross(side1, side2);
    }
}
