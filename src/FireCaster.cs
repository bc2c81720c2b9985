/*
 * Flies a fire-starting projectile that hovers without gravity for five seconds, then falls with a
 * small forward push. On entering a trigger it casts rays as long as its sphere radius in up to
 * six directions. It spawns a Fire at the first hit point and stops probing after the first
 * direction that hits anything.
 */
using UnityEngine;
using System.Collections;

public class FireCaster : MonoBehaviour {
    public Fire p_fire;
    Transform tr;
    Rigidbody rg;
    float dist, distDiagonal;
    RaycastHit[] hits;

    private void Awake() {
        tr = transform;
        rg = GetComponent<Rigidbody> ();
        SphereCollider col = GetComponent<SphereCollider> ();
        dist = col.radius;
        distDiagonal = dist * Mathf.Pow (2, 0.5f);
    }

    private IEnumerator Start() {
        rg.useGravity = false;
        yield return new WaitForSeconds (5f);
        rg.useGravity = true;
        rg.AddForce (tr.forward * 3f, ForceMode.VelocityChange);
    }

    private bool CheckCollision(Vector3 dir, float dist) {
        // RaycastAll does not sort its results, so hits[0] is any one of the hits along the ray,
        // not necessarily the nearest.
        hits = Physics.RaycastAll (tr.position, dir, dist, 1);
        if (hits.Length > 0) {
            Instantiate (p_fire, hits [0].point, Quaternion.identity);
            return true;
        }
        return false;
    }

    private void OnTriggerEnter(Collider col) {
       if (CheckCollision (Vector3.up, dist)) return; 
       if (CheckCollision (Vector3.down, dist)) return;
       if (CheckCollision (tr.forward, dist)) return;
       // Rotating forward about world Y by 90, 180 and 270 degrees probes right, back and left of
       // its heading, after up, down and forward.
       if (CheckCollision (Quaternion.Euler (0f, 90f, 0f) * tr.forward, dist)) return;
       if (CheckCollision (Quaternion.Euler (0f, 180f, 0f) * tr.forward, dist)) return;
       if (CheckCollision (Quaternion.Euler (0f, 270f, 0f) * tr.forward, dist)) return;
    }
}
