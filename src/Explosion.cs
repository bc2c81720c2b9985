/*
 * Damages and pushes every collider matching mask 256 within 5 units. Grenade reaches the private
 * Init through SendMessage.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
    public LayerMask lMask_forExplosion;

    private void Init(DmgInfo d) {
        Transform tr = transform;
        Collider[] cols = Physics.OverlapSphere (tr.position, 5f, 256);
        for (int i = 0; i < cols.Length; i++) {
            Vector3 dir = cols [i].transform.position - tr.position;
            // For a target due east the outward direction is halved and added to up, then scaled
            // by 90, giving (45, 90, 0).
            Vector3 force = (dir.normalized * 0.5f + Vector3.up) * 90f;
            cols [i].SendMessage("OnHit", new DmgInfo{dmg = d.dmg, force = force}, SendMessageOptions.DontRequireReceiver);
        }
    }
}
