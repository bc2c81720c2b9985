/*
 * Among Actors in an overlap sphere of radius dist on lMask, picks the one most directly ahead
 * whose dot with forward beats largestDot, stores it as target and raises e_detected.
 */
using UnityEngine;
public class DetectorDistAndAngle : Detector
{
    public float dist = 10f;
    public float largestDot = 0.8f;

    public override void UpdateCheck()
    {
        Actor actor = null;
        Collider[] c = UnityEngine.Physics.OverlapSphere(tr.position, dist, lMask);
        if (c.Length > 0)
        {
            // This local copy is a rising bar, and the starting 0.8 admits only directions within
            // about 37 degrees of forward.
            float largestDot = this.largestDot;
            for (int i = 0; i < c.Length; i++)
            {
                Actor comp = c[i].GetComponent<Actor>();
                float dot = Vector3.Dot(tr.forward, (comp.tr.position - tr.position).normalized);
                if (dot > largestDot)
                {
                    largestDot = dot;
                    actor = comp;
                }
            }
        }
        if (actor)
        {
            target = actor;
            e_detected.Invoke(target);
        }
    }
}
