/*
 * On impact, sends an OnHit message carrying fixed damage and the projectile's travel direction to
 * the collider it struck.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    Rigidbody rg;

    void Awake() {
        // Cached so each collision can read the velocity without another component lookup.
        rg = GetComponent<Rigidbody>();
    }

    public void OnCollisionEnter(Collision col) {
        print("puck!");
        // Only the first contact is used. DontRequireReceiver lets the projectile hit walls and
        // other objects with no OnHit handler without errors.
        col.contacts[0].otherCollider.SendMessage("OnHit", new DmgInfo() {
            dmg = 100f,
            force = rg.velocity.normalized
        }, SendMessageOptions.DontRequireReceiver);
    }

    public void OnCollisionStay(Collision col) {
    }
}
