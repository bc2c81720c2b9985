/*
 * Trigger volume that launches layer-8 objects upward by replacing their vertical velocity. It
 * keeps their horizontal motion and ends a human pawn's sprint.
 */
using UnityEngine;

public class PlatformJump : MonoBehaviour
{
    Transform tr;

    void Awake()
    {
        tr = transform;
    }

    void OnTriggerEnter (Collider col)
    {
        if (col.gameObject.layer == 8)
        {
            Controllable ctrl = col.GetComponent<Controllable>();

            // The animator's root-motion delta is only read here for the log line below.
            Vector3 speed = ctrl.anim.deltaPosition;

            print(speed.z);

            if (ctrl is PawnHuman)
            {
                PawnHuman ph = (PawnHuman)ctrl;
                ph.isOnSprint = false;
            }

            // This value is written into the y component, so every launch sets the vertical speed
            // to 15 no matter how the object arrived.
            float z = 15;

            ctrl.rg.velocity = new Vector3(ctrl.rg.velocity.x, z, ctrl.rg.velocity.z);
        }
    }
}
