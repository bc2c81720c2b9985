/*
 * Trigger volume that bounces layer-8 objects off its surface. Human pawns are also switched into
 * a falling animation and airborne state.
 */
using UnityEngine;

public class PlatformCusion : MonoBehaviour
{
    public float cusionFactor;
    Transform tr;

    void Awake()
    {
        tr = transform;
    }

    void OnTriggerEnter(Collider col)
    {
        // A factor of zero or less turns the platform off entirely. Layer-8 colliders are expected
        // to carry a Controllable on the same object, because ctrl is used without a check.
        if (cusionFactor > 0 && col.gameObject.layer == 8)
        {
            Controllable ctrl = col.GetComponent<Controllable>();
            if (ctrl is PawnHuman)
            {
                PawnHuman ph = (PawnHuman)ctrl;

                ph.anim.CrossFade("FallingLoop", 0.02f);
                ph.isOnSprint = false;
                ph.tAir = 1.5f;
            }

            print("reflect !");
            // The velocity is mirrored about the platform's up axis and applied as a force. For
            // example, velocity (0,-10,0) against up (0,1,0) reflects to (0,10,0), and with a
            // factor of 50 this becomes a force of (0,500,0).
            Vector3 velocity = Vector3.Reflect(ctrl.rg.velocity, tr.up);
            ctrl.rg.AddForce(velocity * cusionFactor);
        }
    }
}
