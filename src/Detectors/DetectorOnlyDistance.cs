/*
 * Keeps one target by distance alone. While it holds one, it drops it with e_detectionLost once it
 * is farther than dist; otherwise it takes the nearest collider carrying any tag in targetTags,
 * raises e_detected and clears isOnUpdate.
 */
using UnityEngine;

public class DetectorOnlyDistance : Detector
{
    public float dist;
    public override void UpdateCheck()
    {
        if (target)
        {
            if (Vector3.Distance(tr.position, target.tr.position) > dist)
            {
                e_detectionLost.Invoke(target);
                target = null;
            }
        }
        else
        {
            Collider[] cols = UnityEngine.Physics.OverlapSphere(tr.position, dist, lMask);
            // This sentinel is larger than any squared distance inside the sphere while dist stays
            // under about 3162.
            float minSqrDist = 9999999f;
            Collider closest = null;
            for (int i = 0; i < cols.Length; i++)
            {
                bool hasTag = false;
                // With an empty targetTags no collider qualifies.
                for (int j = 0; j < targetTags.Length; j++)
                {
                    if (cols[i].CompareTag(targetTags[j]))
                    {
                        hasTag = true;
                        break;
                    }
                }
                if (hasTag)
                {
                    // Squared distance keeps the same ordering without a square root.
                    float sqrMagnitude = (tr.position - cols[i].transform.position).sqrMagnitude;
                    if (sqrMagnitude < minSqrDist)
                    {
                        minSqrDist = sqrMagnitude;
                        closest = cols[i];
                    }
                }
            }
            if (closest)
            {
                target = closest.GetComponent<Actor>();
                e_detected.Invoke(target);
                isOnUpdate = false;
            }
        }
    }
}
