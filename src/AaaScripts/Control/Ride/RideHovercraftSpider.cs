/*
 * Makes a rigidbody hover over the ground from rays cast down from each hover point. When any
 * point is within 5 units of ground, gravity is turned off and the craft aligns to the averaged
 * ground normal, holds a height of 3 and uses full engine and steering. Otherwise gravity returns
 * and the input gives weaker thrust plus roll and pitch. ApplyInput does all of this with the
 * caller's deltaT, while FixedUpdate only refreshes relVel.
 */
using UnityEngine;

public class RideHovercraftSpider : Pawn {
    [FullInspector.InspectorMargin(10), FullInspector.InspectorDivider]
    [FullInspector.InspectorHeader("Hover")] public Transform[] hoverPoints;
    [SerializeField] Transform meshRoot;

    RaycastHit hit;

    Vector3 normal;

    [SerializeField] float dragOnControl = 1;
    [SerializeField] float maxEnginePoawer = 70;
    [SerializeField] float angDragOnControl = 3;
    [SerializeField] float maxSteeringTorque = 20;

    protected override void Awake() {
        tr = transform;
        rg = GetComponent<Rigidbody>();
    }

    protected override void Start() {

    }

    void FixedUpdate() {
        relVel = tr.InverseTransformVector(rg.velocity);
    }

    protected override void OnDestroy() {

    }

    public override void ApplyInput(Vector2 move, Vector2 look, float deltaT) {
        /// * Hover. */
        Vector3 tmpNormal = Vector3.zero;
        float hitPointNum = 0;
        float dist = 0;
        for(int i = 0; i < hoverPoints.Length; i++) {
            var point = hoverPoints[i];

            // Layer mask 1 limits hits to layer 0. A ray reaches 10 units, but a hit only counts
            // when it is closer than 5.
            if(Physics.Raycast(point.position, -point.up, out hit, 10, 1) && Vector3.Distance(point.position, hit.point) < 5) {
                hitPointNum++;
                tmpNormal += hit.normal;

                dist += Vector3.Distance(point.position, hit.point);
            }
        }

        if(hitPointNum > 0) {
            rg.useGravity = false;

            rg.drag = dragOnControl;
            rg.angularDrag = angDragOnControl;

            // The normal and the distance are averaged over the points that hit, so points that
            // missed do not weigh them down.
            tmpNormal = tmpNormal / (hitPointNum);
            // Smoothing the normal avoids sudden snaps when individual points gain or lose
            // contact.
            normal = Vector3.Lerp(normal, tmpNormal, deltaT * 5);


            dist = dist / (hitPointNum);

            float ang = Vector3.Angle(tr.up, normal);
            // The cross product gives the axis that rotates up toward the normal, and the torque
            // is scaled by the angle in degrees, so a larger tilt is corrected harder.
            rg.AddTorque(Vector3.Cross(tr.up, normal) * ang * 10);

            // The spring aims for a height of 3. An average distance of 2 pushes with 70 along the
            // normal, 4 pulls with 70 against it, and exactly 3 applies no force.
            float heightDiff = Mathf.Abs(3 - dist);
            if(dist < 3) rg.AddForce(normal * heightDiff * 70f);
            if(dist > 3) rg.AddForce(-normal * heightDiff * 70f);

            /// * Engine relative. */
            rg.AddForce(tr.forward * move.y * maxEnginePoawer);
            rg.AddTorque(tr.up * move.x * maxSteeringTorque);
        } else {
            rg.useGravity = true;
            rg.drag = 0;
            rg.angularDrag = 2;


            rg.AddForce(tr.forward * move.y * maxEnginePoawer * 0.3f);

            // In the air, sideways input rolls the craft and forward input pitches it, at a tenth
            // and a fifth of the steering torque.
            rg.AddTorque(tr.forward * move.x * maxSteeringTorque * -0.1f);
            rg.AddTorque(tr.right * move.y * maxSteeringTorque * -0.2f);
        }

        /// * Body tilt when drift. */
        meshRoot.localRotation =
            Quaternion.Lerp(meshRoot.localRotation, Quaternion.Euler(0, 0, move.x * -45),
            deltaT * 5);
    }
}
