/*
 * Receives OnHit messages aimed at a shield collider and forwards them to the owning Controllable
 * as a block.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    [SerializeField] private Controllable ctrl;

    void Awake()
    {
        // Looks this up in the parent hierarchy at Awake, replacing any value set in the
        // inspector.
        ctrl = GetComponentInParent<Controllable>();
    }

    void OnHit(DmgInfo _d)
    {
        ctrl.OnBlock(_d);
    }
}
