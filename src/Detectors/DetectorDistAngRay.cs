/*
 * Works like the angle detector but aims at each Actor's centreOffset and requires a ray on
 * lMask_ray to reach that Actor first. e_detected fires only when the seen Actor changes, and a
 * target that stays unseen long enough is dropped through e_detectionLost.
 */
using UnityEngine;
public class DetectorDistAngRay : Detector
{
    [SerializeField]
    LayerMask lMask_ray;
    RaycastHit hit;
    public float dist = 10f;
    public float largestDot = 0.8f;
    public override void UpdateCheck()
    {
        Actor actor = null;
        Collider[] c = UnityEngine.Physics.OverlapSphere(tr.position, dist, lMask);
        if (c.Length > 0)
        {
            float largestDot = this.largestDot;
            for (int i = 0; i < c.Length; i++)
            {
                Actor comp = c[i].GetComponent<Actor>();
                Vector3 dirToTarget = (comp.tr.position + comp.centerOffset - tr.position).normalized;
                float dot = Vector3.Dot(tr.forward, dirToTarget);
                if (dot > largestDot)
                {
                    if (UnityEngine.Physics.Raycast(tr.position, dirToTarget, out hit, dist, lMask_ray))
                    {
                        // The ray must stop at this Actor's own transform, so anything nearer on
                        // lMask_ray blocks the sighting.
                        if (hit.transform == comp.tr)
                        {
                            largestDot = dot;
                            actor = comp;
                            // Takes the first visible candidate above the threshold, not the
                            // best-aligned one.
                            break;
                        }
                    }
                }
            }
        }

        if (actor)
        {
            if (actor != lastDetectedActor)
            {
                target = actor;
                lastDetectedActor = actor;
                e_detected.Invoke(target);
            }
        }
        else if (target)
        {
            // Each check without a sighting subtracts updateInterval, and the timer resets to
            // t_detecionLost once loss fires.
            t0_detecionLost -= updateInterval;
            if (t0_detecionLost < 0f)
            {
                t0_detecionLost = t_detecionLost;
                e_detectionLost.Invoke(target);
                target = null;
                lastDetectedActor = actor;
            }
        }
    }
}
